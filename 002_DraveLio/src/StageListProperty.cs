#pragma warning disable 0219
#pragma warning disable 0414
#pragma warning disable 0114
#pragma warning disable 108


/// <summary>
/// One stage table row. GetKey returns STAGE_ID, so rows are looked up by stage id.
/// </summary>
public class StageListProperty : IProperty<int>
{
//public:
	public int					GetKey() { return (int)STAGE_ID; }

//public:
	public NmIntImpl			STAGE_ID;
	public NmIntImpl			RESOURCE_LEVEL;
	public NmIntImpl			ENTRY;
	public	int					NEED_TIER;
	public string				JSON;
	public string				NAVIDATA;
	public string				WAIT_IMG;
	public string				SEASON;
	public string				GAME_CONFIG;
};
