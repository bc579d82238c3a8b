/// <summary>
/// Classifies BattleEnum values for battle rules through extension predicates. Observer and Replay
/// have no rules of their own. They resolve to the watched mode from MainSystem.observerInfo or to
/// ReplaySystem.BattleEnum and ask again. Clan_Friendly_1vs1 reads UnitManager.FriendlyBattleRules:
/// mask 2 enables training and equipment, and mask 1 enables leader training. Leader training is
/// also open for Clan_Other_2vs2 and otherwise follows IsEnableTrainingAndEquip. IsArcadeMode
/// relies on the enum order between Arcade_1vs1 and Arcade_TotalWar. Ranking points count only in
/// ladder modes, On_1vs1 and On_2vs2. IsNoLeader is true for Arcade_TotalWar, played or watched.
/// </summary>
public static class BattleEnumExtension
{
	public static bool Is2vs2(this BattleEnum _target)
	{
		if (_target == BattleEnum.Clan_Friendly_2vs2 || _target == BattleEnum.Clan_Other_2vs2 || _target == BattleEnum.On_2vs2 || _target == BattleEnum.Arcade_2vs2)
		{
			return true;
		}
		return false;
	}

	public static bool IsLadderMode(this BattleEnum _target)
	{
		return _target == BattleEnum.On_1vs1 || _target == BattleEnum.On_2vs2;
	}

	public static bool IsEnableTrainingAndEquip(this BattleEnum _target)
	{
		switch (_target)
		{
		case BattleEnum.On_1vs1:
		case BattleEnum.On_2vs2:
		case BattleEnum.Off_Rune:
		case BattleEnum.Off_Rune_AT:
			return true;
		case BattleEnum.Clan_Friendly_1vs1:
			return (UnitManager.FriendlyBattleRules & 2) != 0;
		case BattleEnum.Observer:
			return ((BattleEnum)MainSystem.observerInfo.targetGameInfo.mode).IsEnableTrainingAndEquip();
		case BattleEnum.Replay:
			return ReplaySystem.BattleEnum.IsEnableTrainingAndEquip();
		default:
			return false;
		}
	}

	public static bool IsEnableLeaderTraining(this BattleEnum _target)
	{
		switch (_target)
		{
		case BattleEnum.Clan_Friendly_1vs1:
			return (UnitManager.FriendlyBattleRules & 1) != 0;
		case BattleEnum.Clan_Other_2vs2:
			return true;
		case BattleEnum.Observer:
			return ((BattleEnum)MainSystem.observerInfo.targetGameInfo.mode).IsEnableLeaderTraining();
		case BattleEnum.Replay:
			return ReplaySystem.BattleEnum.IsEnableLeaderTraining();
		default:
			return _target.IsEnableTrainingAndEquip();
		}
	}

	public static bool IsArcadeMode(this BattleEnum _target)
	{
		if (_target >= BattleEnum.Arcade_1vs1 && _target <= BattleEnum.Arcade_TotalWar)
		{
			return true;
		}
		return false;
	}

	public static bool IsRuneMode(this BattleEnum _target)
	{
		if (_target == BattleEnum.Off_Rune || _target == BattleEnum.Off_Rune_AT)
		{
			return true;
		}
		return false;
	}

	public static bool IsPvPMode(this BattleEnum _target)
	{
		switch (_target)
		{
		case BattleEnum.On_1vs1:
		case BattleEnum.On_2vs2:
		case BattleEnum.Arcade_1vs1:
		case BattleEnum.Arcade_2vs2:
		case BattleEnum.Arcade_Draft:
		case BattleEnum.Arcade_FreeMatch:
		case BattleEnum.Arcade_EnergyBoost:
		case BattleEnum.Arcade_AI_3vs3:
		case BattleEnum.Arcade_TotalWar:
		case BattleEnum.Clan_Friendly_1vs1:
		case BattleEnum.Clan_Friendly_2vs2:
		case BattleEnum.Clan_Other_2vs2:
		case BattleEnum.Observer:
			return true;
		default:
			return false;
		}
	}

	public static bool IsValidRankingPointMode(this BattleEnum _target)
	{
		return _target.IsLadderMode();
	}

	public static bool IsNoLeader(this BattleEnum _target)
	{
		switch (_target)
		{
		case BattleEnum.Arcade_TotalWar:
			return true;
		case BattleEnum.Replay:
			if (ReplaySystem.BattleEnum == BattleEnum.Arcade_TotalWar)
			{
				return true;
			}
			return false;
		case BattleEnum.Observer:
			if (MainSystem.observerInfo.targetGameInfo != null && MainSystem.observerInfo.targetGameInfo.mode == (int)BattleEnum.Arcade_TotalWar)
			{
				return true;
			}
			return false;
		default:
			return false;
		}
	}

	public static bool IsCustomAction(this BattleEnum _target)
	{
		if (_target == BattleEnum.Off_Tutorial || _target == BattleEnum.Off_PreviewUnit)
		{
			return true;
		}
		return false;
	}
}
