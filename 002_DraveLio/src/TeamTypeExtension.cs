using UnityEngine;

/// <summary>
/// Helpers for the two-sided TeamType.
/// </summary>
public static class TeamTypeExtension{
	public static int ToInt(this TeamType _target)
	{

		// The enum's underlying value, used as an integer index or id.
		return (int)_target;
	}

	public static TeamType InverseTeam(this TeamType _team)
	{
		// Any value other than Dark, Unknown included, maps to Dark.
		if (_team == TeamType.Dark){
			return TeamType.Light;
		}else{
			return TeamType.Dark;
		}
	}
}
