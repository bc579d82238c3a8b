/*
 * Table row giving a mission group's image name and the localization keys for its title and
 * description, keyed by MISSION_GROUP_ID.
 */
using UnityEngine;

public class CollectionProperty : IProperty<int>
{
	public int		MISSION_GROUP_ID;
	public string	IMG_NAME;
	public string	LOCAL_KEY_TITLE;
	public string	LOCAL_KEY_DESC;

	public int GetKey() { return MISSION_GROUP_ID; }
}
