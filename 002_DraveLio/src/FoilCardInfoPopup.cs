/*
 * Popup for a foil card that shows the card name, acquisition text and, when one exists, the
 * leader training skill linked to the card. Show creates the popup through the main UI's popup
 * manager and fills it at once with UpdateUI.
 */
using UnityEngine;

public class FoilCardInfoPopup : BasePopup
{
	[SerializeField]
	private UILabel infoNameLabel;

	[SerializeField]
	private UILabel infoDescLabel;

	[SerializeField]
	private GameObject skillToggle;

	[SerializeField]
	private UISprite skillSprite;

	[SerializeField]
	private UILabel skillTitleLabel;

	[SerializeField]
	private UILabel skillDescLabel;

	public void UpdateUI(int _cardId, int _foilId)
	{
		infoNameLabel.text = StringTable.GetCardName(_cardId);
		infoDescLabel.text = StringTable.Get("FOIL_ACQUIRE_INFO");
		// The training entry id is the card id times 100 plus 15, e.g. card 42 looks up 4215; the
		// skill section is hidden when no entry is returned.
		LeaderTraining.LeaderTrainingInfoProperty leaderTrainingInfoProperty = GameBridge.GetLeaderTrainingInfoProperty(_cardId * 100 + 15);
		skillToggle.SetActive(leaderTrainingInfoProperty != null);
		if (leaderTrainingInfoProperty != null)
		{
			// The icon uses the training icon name with "_ON" appended, and the localized training
			// title is inserted into the TRAINING_TITLE_FOIL format string.
			Util.SetSpriteName(skillSprite, leaderTrainingInfoProperty.TRAINING_ICON + "_ON");
			skillTitleLabel.text = string.Format(StringTable.Get("TRAINING_TITLE_FOIL"), StringTable.Get(leaderTrainingInfoProperty.TRAINING_TITLE));
			skillDescLabel.text = LeaderTraining.Description.GetTrainingDesc(leaderTrainingInfoProperty.TRAINING_DESC, leaderTrainingInfoProperty.TRAINING_ID, leaderTrainingInfoProperty.TRAINING_1, leaderTrainingInfoProperty.TRAINING_F, _useColor: true);
		}
	}

	public static void Show(int _cardId, int _foilId)
	{
		FoilCardInfoPopup foilCardInfoPopup = MainSystem.ui.main.Popup.CreatePopup<FoilCardInfoPopup>();
		foilCardInfoPopup.UpdateUI(_cardId, _foilId);
	}
}
