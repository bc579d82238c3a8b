/*
 * Shows one stage row of the dungeon list. UpdateUI stores the stage's id, level, recommended tier
 * and team, and colours the row by comparing the tier with MainSystem.user.HighestTier. The click
 * handlers then either show a toast for a locked row, open the reward popup, or record the id in
 * MainSystem.user.runeDungeon and fade to the deck-edit scene.
 */
using UnityEngine;

public class RuneDungeonListItem : MonoBehaviour 
{
	[SerializeField] UILabel titleLabel;
	[SerializeField] UILabel descLabel;
	[SerializeField] GameObject checkHasMissionCard;
	[SerializeField] GameObject dimmedSprite;
	[SerializeField] UISprite dungeonThemeSprite;
	int dungeonId = -1;
	int dungeonLevel = -1;
	int recommandTier = 0;
	TeamType teamType = TeamType.Unknown;
	
	/// <summary>
	/// Set on the first accepted scene change and never cleared here, so repeated clicks or calls
	/// start only one fade per instance.
	/// </summary>
	bool loadNextScene = false;

	public void UpdateUI( int _dungeonId, int _dungeonLevel, int _recommandTier, string spriteName, TeamType _teamType )
	{
		dungeonId = _dungeonId;
		dungeonLevel = _dungeonLevel;
		recommandTier = _recommandTier;
		teamType = _teamType;
		
		titleLabel.text = string.Format( StringTable.Get( "DUNGEON_TITLE_LEVEL"), _dungeonLevel);
		descLabel.text = string.Format( StringTable.Get( "RUNE_TEXT_RECOMMEND_TIER"),recommandTier);

		GameBridge.Setting.GetMissionCardLevelByDifficulity(_dungeonLevel);
		// A tier equal to HighestTier counts as reached; e.g. with HighestTier 3, rows with
		// recommended tier up to 3 are white and checked, and a tier 4 row is grey.
		if (recommandTier <= MainSystem.user.HighestTier)
		{
			descLabel.color = Color.white;
			checkHasMissionCard.gameObject.SetActive(true);
		}
		else
		{
			descLabel.color = Color.gray;
			checkHasMissionCard.gameObject.SetActive(false);
		}

		if (dimmedSprite != null)
		{
			dimmedSprite.SetActive(recommandTier > MainSystem.user.HighestTier);
			titleLabel.color = recommandTier <= MainSystem.user.HighestTier ? new Color(0.9764706f, 0.5058824f, 0.007843138f, 1f) : Color.gray;
		}

		if (dungeonThemeSprite != null)
		{
			dungeonThemeSprite.spriteName = spriteName;
		}
	}

	public void OnClick()
	{
		if (recommandTier > MainSystem.user.HighestTier)
		{
			string msg = string.Format(StringTable.Get( "DUNGEON_NOTICE_LIMIT_TIER_NEW"),recommandTier, recommandTier);
			MainSystem.ui.main.Popup.CreateToast(msg);
		}
		else
		{
			if (loadNextScene == false)
			{
				loadNextScene = true;
				MainSystem.user.runeDungeon.dungeonId = dungeonId;
				MainSystem.RunSystemCoroutine(MainSystem.FadeLevel(SceneEnum.RuneDungeonDeckEdit), () => { });
			}
		}
	}

	/// <summary>
	/// Same path as the unlocked branch of OnClick but without the tier check, returning the
	/// started coroutine so a caller can wait on it; returns null once a change has already been
	/// started.
	/// </summary>
	public TordeVia.SWCoroutine GotoRunDungeonDeckEdit()
    {
		if (loadNextScene == false)
		{
			loadNextScene = true;
			MainSystem.user.runeDungeon.dungeonId = dungeonId;
			return MainSystem.RunSystemCoroutine(MainSystem.FadeLevel(SceneEnum.RuneDungeonDeckEdit), () => { });
		}

		return null;
    }

	public void OnClick_Item()
	{
		var popup = MainSystem.ui.main.Popup.CreatePopup<RuneDungeonAbleRewardPopup>();
		if (popup)
		{
			popup.UpdateUI(dungeonId, teamType);
		}
	}
}
