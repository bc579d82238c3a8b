/*
 * Fills one reward card for a given reward id, win count and user tier. It fetches the tier's
 * reward list, shows the pack reached at the current win count in the guarantee group and the pack
 * for one more win in the win group. It switches to alternative groups when an entry has no
 * reward, the pack has no cards, or there is no next entry. UpdateRareRewardData fills the extra
 * slots of either group from the pack's fixed-grade cards.
 */
using System.Collections.Generic;
using UnityEngine;

public class IngameResult_ArcadeRewardItem : MonoBehaviour
{
	[SerializeField]
	[Header("Group")]
	private GameObject guaranteeGroup;

	[SerializeField]
	private GameObject winRewardGroup;

	[SerializeField]
	private GameObject noGuaranteeGroup;

	[SerializeField]
	private GameObject limitWinRewardGroup;

	[SerializeField]
	private GameObject noGuaranteeRewardGroup;

	[SerializeField]
	private GameObject noWinRewardGroup;

	[SerializeField]
	[Header("Guarante Reward")]
	private GameObject[] guaranteeCardObj;

	[SerializeField]
	private UISprite[] guaranteeCardImg;

	[SerializeField]
	private UILabel[] guaranteCardLabel;

	[SerializeField]
	[Header("Win Reward")]
	private GameObject[] winCardObj;

	[SerializeField]
	private UISprite[] winCardImg;

	[SerializeField]
	private UILabel[] winCardLabel;

	[SerializeField]
	private UILabel winStateLabel;

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void UpdateUI(int _rewardId, int _winCount, int _userTier)
	{
		// num is the next win count; the list is indexed by win count, so entry _winCount is the
		// current reward and entry num the reward after one more win.
		int num = _winCount + 1;
		List<ArcedeModeReward> arcadeModeRewardList = GameBridge.GetArcadeModeRewardList(_rewardId, _userTier);
		if (arcadeModeRewardList != null && arcadeModeRewardList.Count > 0)
		{
			ArcedeModeReward arcedeModeReward = arcadeModeRewardList[_winCount];
			ArcedeModeReward arcedeModeReward2 = ((arcadeModeRewardList.Count > num) ? arcadeModeRewardList[num] : null);
			PackProperty packProperty = null;
			// A REWARD_COUNT of zero or less means nothing is guaranteed at this count, so the
			// no-guarantee group replaces the guarantee group.
			if (arcedeModeReward.REWARD_COUNT <= 0)
			{
				guaranteeGroup.SetActive(value: false);
				noGuaranteeGroup.SetActive(value: true);
				noGuaranteeRewardGroup.SetActive(value: false);
			}
			else
			{
				packProperty = GameBridge.GetPack(arcedeModeReward.REWARD_VALUE, true);
				if (packProperty != null && packProperty.CARD_AMOUNT > 0)
				{
					guaranteeGroup.SetActive(value: true);
					noGuaranteeGroup.SetActive(value: false);
					// Slot 0 shows the pack's total card amount with the grade 1 icon in white;
					// slots 1 onward are filled by UpdateRareRewardData.
					guaranteeCardObj[0].SetActive(value: true);
					guaranteeCardImg[0].spriteName = StringTable.GetGradeIconSprite(1);
					guaranteeCardImg[0].color = Color.white;
					guaranteCardLabel[0].text = $"x {packProperty.CARD_AMOUNT}";
					for (int i = 0; i < guaranteeCardObj.Length - 1; i++)
					{
						UpdateRareRewardData(guaranteeCardObj, guaranteeCardImg, guaranteCardLabel, packProperty, i);
					}
					bool active = true;
					// The no-extra-reward group is shown only if every slot from 1 on ended up
					// hidden; with three slots and fixed grades 3 then 0, slot 1 is shown and the
					// group stays hidden.
					for (int j = 1; j < guaranteeCardObj.Length; j++)
					{
						if (guaranteeCardObj[j].gameObject.activeSelf)
						{
							active = false;
						}
					}
					noGuaranteeRewardGroup.SetActive(active);
				}
				else
				{
					guaranteeGroup.SetActive(value: false);
					noGuaranteeGroup.SetActive(value: false);
					noGuaranteeRewardGroup.SetActive(value: false);
				}
			}
			// When the list has no entry for num, the current count is the last listed one, so the
			// limit group is shown instead of a next reward.
			if (arcadeModeRewardList.Count <= num)
			{
				winRewardGroup.SetActive(value: false);
				limitWinRewardGroup.SetActive(value: true);
				noWinRewardGroup.SetActive(value: false);
			}
			else
			{
				// arcedeModeReward2 was taken from entry num here, since Count > num.
				packProperty = GameBridge.GetPack(arcedeModeReward2.REWARD_VALUE, true);
				if (packProperty != null && packProperty.CARD_AMOUNT > 0)
				{
					winRewardGroup.SetActive(value: true);
					limitWinRewardGroup.SetActive(value: false);
					winCardObj[0].SetActive(value: true);
					winCardImg[0].spriteName = StringTable.GetGradeIconSprite(1);
					winCardImg[0].color = Color.white;
					winCardLabel[0].text = $"x {packProperty.CARD_AMOUNT}";
					for (int k = 0; k < winCardObj.Length - 1; k++)
					{
						UpdateRareRewardData(winCardObj, winCardImg, winCardLabel, packProperty, k);
					}
					bool active2 = true;
					for (int l = 1; l < winCardObj.Length; l++)
					{
						if (winCardObj[l].gameObject.activeSelf)
						{
							active2 = false;
						}
					}
					noWinRewardGroup.SetActive(active2);
				}
				else
				{
					winRewardGroup.SetActive(value: false);
					limitWinRewardGroup.SetActive(value: false);
					noWinRewardGroup.SetActive(value: false);
				}
			}
		}
		// The title uses the next win count even when the list was empty or missing.
		winStateLabel.text = string.Format(StringTable.Get("ARCADE_REWARD_TITLE_WIN"), num);
	}

	private void UpdateRareRewardData(GameObject[] arrObj, UISprite[] arrCardImg, UILabel[] arrLable, PackProperty packProp, int index)
	{
		// Fixed-card entry index is shown in slot index+1 because slot 0 holds the total; a grade
		// of 0 or less hides the slot, otherwise the icon colour comes from the configured grade
		// colour.
		int num = index + 1;
		if (packProp.GetFixCardGrade(index) > 0)
		{
			arrObj[num].gameObject.SetActive(value: true);
			arrCardImg[num].spriteName = StringTable.GetGradeIconSprite(packProp.GetFixCardGrade(index));
			arrCardImg[num].color = MainSystem.config.GetGradeColor(packProp.GetFixCardGrade(index)).Basic;
			arrLable[num].text = $"x {packProp.GetFixCardAmount(index)}";
		}
		else
		{
			arrObj[num].gameObject.SetActive(value: false);
		}
	}
}
