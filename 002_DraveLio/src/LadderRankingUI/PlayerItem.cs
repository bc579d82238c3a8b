/*
 * One leaderboard row. UpdateUI stores the player and shows the rank as an image for the top ranks
 * or as text, the rank-change marker, and the player's details. UpdateBackGround toggles the
 * background and gives the local user's row a glow. The glow is created once per item and then
 * only switched on or off, since rows may be reused for other players. Clicking opens the player
 * info popup.
 */
using System;
using UnityEngine;

namespace LadderRankingUI
{
	public class PlayerItem : MonoBehaviour
	{
		[SerializeField] private FoilCardItem	foilCard;
		[SerializeField] private UILabel		nameLabel;
		[SerializeField] private UILabel		levelLabel;
		[SerializeField] private UILabel		pointLabel;
		[SerializeField] private UISprite[]		tierSprite;
		[SerializeField] private UILabel		clanLabel;
		[SerializeField] private UISprite		countrySprite;

		[SerializeField] private GameObject[]	rankImageToggle;
		[SerializeField] private GameObject		rankTextToggle;
		[SerializeField] private UILabel		rankTextLabel;
		[SerializeField] private GameObject		changeToggle;
		[SerializeField] private GameObject[]	changeDeltaToggle;
		[SerializeField] private UILabel[]		changeDeltaLabel;
		[SerializeField] private GameObject		changeNewToggle;
		[SerializeField] private GameObject		backgroundToggle;

		[SerializeField] private Texture2D tutorialGlowAtlas;
		[SerializeField] private Shader rankGlowShader;

		private WWWResponse.LadderRankingList.Player data;

		private UITexture ownRankGlow;

		public void UpdateBackGround(bool isVisible)
		{
			if(backgroundToggle == null) return;

			backgroundToggle.SetActive(isVisible);

			// Relies on UpdateUI having set data first.
			bool isOwnRank = data.Usn == MainSystem.user.Usn;

			if(isOwnRank && ownRankGlow == null && tutorialGlowAtlas != null && rankGlowShader != null)
			{
				UIWidget backgroundWidget = backgroundToggle.GetComponent<UIWidget>();
				ownRankGlow = NGUITools.AddWidget<UITexture>(backgroundWidget.transform.parent.gameObject, backgroundWidget.depth + 1);
				ownRankGlow.name = "Own Rank Glow";

				// The glow extends 7 units past the background on each side.
				ownRankGlow.SetAnchor(backgroundToggle, -7, -7, 7, 7);
				ownRankGlow.mainTexture = tutorialGlowAtlas;
				ownRankGlow.shader = rankGlowShader;
				ownRankGlow.uvRect = new Rect(0.75f, 0.25f, 0.25f, 0.25f);
				ownRankGlow.type = UIBasicSprite.Type.Sliced;
				ownRankGlow.border = new Vector4(14, 14, 14, 14);
				ownRankGlow.color = new Color(0.48f, 0.70f, 1, 0.85f);
			}

			if(ownRankGlow != null)
			{
				ownRankGlow.gameObject.SetActive(isOwnRank);
			}
		}

		public void UpdateUI(WWWResponse.LadderRankingList.Player _data, bool _isChangeVisible)
		{
			data = _data;

			bool hasRank = data.rank > 0;
			bool hasOldRank = data.old_rank > 0;

			int i;
			// Ranks 1 to N each light their own image. Rank 0 or ranks above N light none.
			for (i = 0; i < rankImageToggle.Length; i++)
				rankImageToggle[i].SetActive(i == data.rank - 1);

			// Text is used when there is no rank or the rank is past the images; no rank shows
			// "-".
			rankTextToggle.SetActive(hasRank == false || data.rank > rankImageToggle.Length);
			rankTextLabel.text = hasRank == false ? "-" : data.rank.ToString();

			changeToggle.SetActive(_isChangeVisible);

			int change = data.old_rank - data.rank;
			// A move up (old 10, now 7, change 3) gives -1 + 1 = 0. No change gives 1. A drop (old
			// 5, now 9, change -4) gives 2, and the label then shows 4.
			int changeType = 0.CompareTo(change) + 1;
			change = Mathf.Abs(change);

			for (i = 0; i < changeDeltaToggle.Length; ++i)
				changeDeltaToggle[i].SetActive(hasRank && hasOldRank && i == changeType);
			// The label is written even when the arrows are hidden, and capped at "999+".
			changeDeltaLabel[changeType].text = (change <= 999) ? change.ToString() : "999+";

			// The new marker appears for players ranked now but not before.
			changeNewToggle.SetActive(hasRank && hasOldRank == false);

			nameLabel.text = data.Name;
			foilCard.SetPortraitB(data.card_id, data.foil_id);
			foilCard.SetFrameEffectVisible(false);
			levelLabel.text = data.lv.ToString();
			pointLabel.text = data.score.ToString();
			tierSprite[0].spriteName = StringTable.GetTierSprite(data.tier);
			tierSprite[1].spriteName = StringTable.GetTierGradeSprite(data.tier, data.tier_grade);
			// Clan names arrive URL-encoded; an empty name shows the localized no-clan text.
			if (string.IsNullOrEmpty(data.clan_name))
				clanLabel.text = StringTable.Get("CLAN_NOT");
			else clanLabel.text = WWWHelper.UrlDecode(data.clan_name);

			// An unknown emblem leaves the previous sprite in place.
			CountryProperty country = GameBridge.GetCountry(data.country_emblem);
			if (null != country)
				countrySprite.spriteName = country.COUNTRY_RESOURCE;
		}

		private void OnClick()
		{
			CardProperty prop = GameBridge.GetCardProperty(data.card_id);
			// The faction comes from the player's card, or 0 when the card is not found.
			AccountUI.PlayerInfoPopup.Show(data.Usn, prop != null ? (int)prop.FACTION : 0, false);
		}
	}
}
