/*
 * Game settings read from JSON by Unity's JsonUtility. Create is the only entry point, and it
 * parses a whole JSON string into a new instance.
 */
using UnityEngine;

[System.Serializable]
public class GameSettingInfo {
	public string ip;
	public int port;
	public int levelid;
	public DeckSettingInfo[] deckinfo;
	public UserSettingInfo[] userinfo;

	//level.json
	public int mode;

	/// <summary>
	/// Public field names must match the JSON keys; keys not present leave fields at their
	/// defaults.
	/// </summary>
	public static GameSettingInfo Create(string _json)
	{	//json Object로 설정해서 읽어와서 파싱함.
		return JsonUtility.FromJson<GameSettingInfo>(_json);
	}
}
