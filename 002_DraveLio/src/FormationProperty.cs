/*
 * Holds one formation row keyed by FORM_ID: card placement timing and spacing, a position offset,
 * and 26 byte-sized monster location slots. The slots live in LocationData, and each LOC_n
 * property reads and writes the Value of element n, so indexed code and per-name access see the
 * same data.
 */
using System;
using UnityEngine;
using Fenreto;

public class FormationProperty : IProperty<int>
{
	public NmIntImpl FORM_ID;	// 사용자에게 노출되는 포메이션 번호
	public NmFloatImpl TIME_INTERVAL;	// 카드들간 배치 시간차 ( N )
	public NmFloatImpl DISTANCE_INTERVAL;  // 카드들간의 거리 ( M )
	public NmFloatImpl OFFSET_X;  // 자쿠 가로 위치
	public NmFloatImpl OFFSET_Z;  // 자쿠 세로 위치

	#region Monster Location Param
	/// <summary>
	/// Excluded from serialization, so its contents change only through the LOC_n properties or by
	/// writing LocationData[n].Value directly. Readonly fixes only the array reference, not the
	/// elements.
	/// </summary>
	[NonSerialized]
	public readonly NmByteImpl[] LocationData = {
		new NmByte(0), new NmByte(0), new NmByte(0), new NmByte(0), new NmByte(0), new NmByte(0), new NmByte(0),
		new NmByte(0), new NmByte(0), new NmByte(0), new NmByte(0), new NmByte(0), new NmByte(0), new NmByte(0),
		new NmByte(0), new NmByte(0), new NmByte(0), new NmByte(0), new NmByte(0), new NmByte(0), new NmByte(0),
		new NmByte(0), new NmByte(0), new NmByte(0), new NmByte(0), new NmByte(0)
	};

	/// <summary>
	/// LOC_0 through LOC_25 all follow this pattern: setting LOC_3 = 7 stores 7 in
	/// LocationData[3].Value, and reading LOC_3 returns it.
	/// </summary>
	public byte LOC_0
	{
		set { LocationData[0].Value = value; }
		get { return LocationData[0].Value; }
	}
	public byte LOC_1
	{
		set { LocationData[1].Value = value; }
		get { return LocationData[1].Value; }
	}
	public byte LOC_2
	{
		set { LocationData[2].Value = value; }
		get { return LocationData[2].Value; }
	}
	public byte LOC_3
	{
		set { LocationData[3].Value = value; }
		get { return LocationData[3].Value; }
	}
	public byte LOC_4
	{
		set { LocationData[4].Value = value; }
		get { return LocationData[4].Value; }
	}
	public byte LOC_5
	{
		set { LocationData[5].Value = value; }
		get { return LocationData[5].Value; }
	}
	public byte LOC_6
	{
		set { LocationData[6].Value = value; }
		get { return LocationData[6].Value; }
	}
	public byte LOC_7
	{
		set { LocationData[7].Value = value; }
		get { return LocationData[7].Value; }
	}
	public byte LOC_8
	{
		set { LocationData[8].Value = value; }
		get { return LocationData[8].Value; }
	}
	public byte LOC_9
	{
		set { LocationData[9].Value = value; }
		get { return LocationData[9].Value; }
	}
	public byte LOC_10
	{
		set { LocationData[10].Value = value; }
		get { return LocationData[10].Value; }
	}
	public byte LOC_11
	{
		set { LocationData[11].Value = value; }
		get { return LocationData[11].Value; }
	}
	public byte LOC_12
	{
		set { LocationData[12].Value = value; }
		get { return LocationData[12].Value; }
	}
	public byte LOC_13
	{
		set { LocationData[13].Value = value; }
		get { return LocationData[13].Value; }
	}
	public byte LOC_14
	{
		set { LocationData[14].Value = value; }
		get { return LocationData[14].Value; }
	}
	public byte LOC_15
	{
		set { LocationData[15].Value = value; }
		get { return LocationData[15].Value; }
	}
	public byte LOC_16
	{
		set { LocationData[16].Value = value; }
		get { return LocationData[16].Value; }
	}
	public byte LOC_17
	{
		set { LocationData[17].Value = value; }
		get { return LocationData[17].Value; }
	}
	public byte LOC_18
	{
		set { LocationData[18].Value = value; }
		get { return LocationData[18].Value; }
	}
	public byte LOC_19
	{
		set { LocationData[19].Value = value; }
		get { return LocationData[19].Value; }
	}
	public byte LOC_20
	{
		set { LocationData[20].Value = value; }
		get { return LocationData[20].Value; }
	}
	public byte LOC_21
	{
		set { LocationData[21].Value = value; }
		get { return LocationData[21].Value; }
	}
	public byte LOC_22
	{
		set { LocationData[22].Value = value; }
		get { return LocationData[22].Value; }
	}
	public byte LOC_23
	{
		set { LocationData[23].Value = value; }
		get { return LocationData[23].Value; }
	}
	public byte LOC_24
	{
		set { LocationData[24].Value = value; }
		get { return LocationData[24].Value; }
	}
	public byte LOC_25
	{
		set { LocationData[25].Value = value; }
		get { return LocationData[25].Value; }
	}

	/// <summary>
	/// Must equal the length of LocationData and the number of LOC_n properties. Adding a slot
	/// means adding an array element and a property and raising this count; otherwise loops bounded
	/// by it miss slots or run past the array.
	/// </summary>
	public const int LocationCount = 26;
	#endregion

	/// <summary>
	/// Supplies the IProperty&lt;int&gt; key, which is FORM_ID converted to int.
	/// </summary>
	public int GetKey()
	{
		return FORM_ID;
	}
}
