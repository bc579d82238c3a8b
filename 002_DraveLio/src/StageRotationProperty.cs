#pragma warning disable 0219
#pragma warning disable 0414
#pragma warning disable 0114
#pragma warning disable 108

using System;
using System.Collections.Generic;

public class StageRotationProperty : IProperty<int>
{
//public:
	public int					GetKey() { return (int)MODE_ID * 100 + (int)NEED_TIER; }

	public void ParsingStageList()
	{
		StageList = new List<int>();

		// Example: ["101","102/103"] gives 101, 102, 103. Empty and non-numeric pieces are
		// skipped. This must run before GetStageIdByTime, which reads StageList.
		var separator = new char[]{ '[' , ']' , ',' , '"' , '/' };
		string[] parsedArray = STAGE_ARRAY.Split( separator );

		for ( int i = 0; i < parsedArray.Length; ++i )
		{
			int ridArray;
			if ( int.TryParse( parsedArray[i] , out ridArray ) )
			{
				StageList.Add( ridArray );
			}
		}
	}

	public int GetStageIdByTime()
	{
		if ( 0 == StageList.Count )
		{
			return -1;
		}

		DateTime dateTime = DateTime.UtcNow;
		// This uses minutes since UTC midnight divided by DURATION_MIN, modulo StageList.Count.
		// Example: 14:05 is 845, and with 10 that gives period 84. DURATION_MIN must be
		// nonzero.
		int index = ( ( 60 * dateTime.Hour + dateTime.Minute ) / DURATION_MIN.Value ) % StageList.Count;
		return StageList[index];
	}

//public:
	public NmIntImpl			MODE_ID;
	public NmIntImpl			NEED_TIER;
	public NmIntImpl			PLAYERS;
	public NmIntImpl			DURATION_MIN;
	public string				STAGE_ARRAY;

//public:
	public List<int>			StageList;
};
