/*
 * Returns Light for Dark and Dark for every other value, Unknown included.
 */
using UnityEngine;

public static partial class TeamTypeExtension{
	public static TeamType InverseTeam(this TeamType _team)
	{
		if (_team == TeamType.Dark){
			return TeamType.Light;
		}else{
			return TeamType.Dark;
		}
	}
}
