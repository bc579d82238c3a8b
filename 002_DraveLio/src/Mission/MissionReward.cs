/*
 * Renders a single reward as an icon from a numeric reward type, id and count, choosing among
 * goods, card pack, ticket and single or wild card sprites. Each public UpdateUI overload takes
 * these values from a different data record and passes them to the private UpdateUI. That method
 * asks MainSystem.mission for the icon name, effect and grade, hides the variants, then shows and
 * fills the one that matches the type. Clicks arrive through OnIconClick, which raises
 * OnIconClickEvent for the owning row.
 */
using UnityEngine;
using DG.Tweening;
using System;
using UnityEngine.UI;

namespace Mission
{
	public class MissionReward : MonoBehaviour
	{
		#region Variable

		public PackImgSetting rewardIcon_CardPack;
		public UISprite rewardIcon_SingleCard;
		public UISprite rewardIcon_WildCard;
		public UISprite rewardIcon_Goods;
		public UISprite rewardIcon_Ticket;

		public UISprite rewardGrade;

		public UISprite factionIcon;

		public GameObject LeaderCardFrame;
		public GameObject FactionCardFrame;

		public event Action OnIconClickEvent;

		[SerializeField, Header("Prefab 내부에 Prefab 이 있는 경우 동적 생성을 위한 링크")]
		private RuneItem slotPrefab;

		[Header("동적 생성된 Prefab의 Parent Transform")]

		[SerializeField]
		private Transform prefabParent = default;

		[SerializeField]
		private UIToggle runeIconToggle = default;

		private RuneItem _runeIcon;
	
		/// <summary>
		/// Creates the rune item on first read under prefabParent and reuses it afterwards; with no
		/// prefabParent it returns the cached value, which is null if none was ever created.
		/// </summary>
		private RuneItem RuneIcon
		{
			get
			{
				if (null != prefabParent && null == _runeIcon)
				{
					_runeIcon = Instantiate(slotPrefab, prefabParent);
				}
				return _runeIcon;
			}
		}

		#endregion

		public void UpdateUI(DailyMissionBonusData data, bool isSmall = false)
		{
			UpdateUI(data.REWARD_TYPE, data.REWARD_ID, data.REWARD_VALUE, isSmall);
		}

		/// <summary>
		/// The info record is not read: this always renders type 11, which enables only the ticket
		/// sprite, with id 0 and count 1.
		/// </summary>
		public void UpdateUI(DailyMissionInfoData info, bool isSmall)
		{
			UpdateUI(11, 0, 1, isSmall);
		}

		public void UpdateUI(DailyMissionWrapper info, bool isSmall)
		{
			int ticket = MainSystem.user.Ticket;
			string gachaIcon = string.Empty;

			// Only type 12 takes its pack art from the record's RESOURCE; every other type passes
			// an empty gachaIcon.
			if (info.REWARD_TYPE == 12)
			{
				gachaIcon = info.RESOURCE;
			}

			UpdateUI(info.REWARD_TYPE, info.REWARD_ID, info.REWARD_VALUE, isSmall, gachaIcon);
		}

		/// <summary>
		/// A null info returns without changes, so the icon keeps what it showed before.
		/// </summary>
		public void UpdateUI(MissionInfoData info, bool isSmall = false)
		{
			if (info != null)
			{
				UpdateUI(info.REWARD_TYPE, info.REWARD_ID, info.REWARD_VALUE, isSmall);
			}
		}

		public void UpdateUI(int _itemType, int _itemValue, int _itemCount)
		{
			UpdateUI(_itemType, _itemValue, _itemCount, false);
		}

		private void UpdateUI(int type, int id, int value, bool isSmall, string gachaIcon = "")
		{
			string iconName = MainSystem.mission.GetRewardIcon(type, id, isSmall);
			string rewardEffect = MainSystem.mission.GetRewardEffect(type, id, isSmall);

			
			// The grade sprite is filled here but hidden at once; only a type 6 reward that is not
			// a wild card shows it again below.
			MainSystem.mission.GetRewardGrade(rewardGrade, type, id, value, isSmall);
			rewardGrade.gameObject.SetActive(false);

			rewardIcon_SingleCard.gameObject.SetActive(false);
			rewardIcon_WildCard.gameObject.SetActive(false);

			// Goods, pack and ticket visibility is decided here from the type alone, and the
			// switch below only sets sprites, so a type must appear in both places to show a
			// filled icon.
			rewardIcon_Goods.gameObject.SetActive(
				type == 1
				|| type == 2
				|| type == 3
				|| type == 14
				|| type == 31
				|| type == 28
				|| type == 33
				);

			rewardIcon_CardPack.gameObject.SetActive(
					type == 32
				|| type == 7
				|| type == 10
				|| type == 12
				|| type == 9
				);

			rewardIcon_Ticket.gameObject.SetActive(type == 11);

			// Types 5, 8, 13, 25 to 27 and 29 set no sprite, and with the resets above they show
			// no icon variant.
			switch (type)
			{
				case 1:
				case 2:
				case 3:
				case 14:
				case 24:
				case 28:
				case 30:
				case 31:
				case 33:
					Util.SetSpriteName(rewardIcon_Goods, iconName);
					break;

				case 5:
				case 25:
				case 26:
				case 27:
				case 29:
					break;

				case 6:
					// An unknown card id breaks out with both card sprites and the grade still
					// hidden.
					var cardData = GameBridge.GetCardProperty(id);
					if (cardData == null)
						break;
					// When AD (IsWildCard) is true, portrait A is used and the grade stays hidden;
					// any other card uses portrait B with its grade shown.
					bool AD = cardData.IsWildCard;

					rewardGrade.gameObject.SetActive(!AD);
					rewardIcon_SingleCard.gameObject.SetActive(!AD);
					rewardIcon_WildCard.gameObject.SetActive(AD);

					if (AD)
						StringTable.GetPortraitA(rewardIcon_WildCard, id, (int)cardData.TYPE);
					else
						StringTable.GetPortraitB(rewardIcon_SingleCard, id, (int)cardData.TYPE);
					break;

				case 8:
					break;

				case 7:
				case 9:
				case 32:
					rewardIcon_CardPack.Set(iconName, rewardEffect);
					break;

				case 10:
					rewardIcon_CardPack.Set(iconName, string.Empty);
					break;
				case 11:
					Util.SetSpriteName(rewardIcon_Ticket, iconName);
					break;

				case 13:
					break;

				case 12:
					// gachaIcon is empty here unless the call came through the DailyMissionWrapper
					// overload.
					rewardIcon_CardPack.Set(gachaIcon, rewardEffect);
					break;
			}

			// When a rune toggle is linked, it is switched off on every refresh.
			if (null != runeIconToggle)
			{
				runeIconToggle.value = false;
			}


			// Both frames are cleared first so a row reused for another type drops them; only a
			// full-size type 6 reward turns them back on.
			LeaderCardFrame.SetActive(false);
			FactionCardFrame.SetActive(false);

			if (!isSmall && type == 6)
			{
				CardProperty cardProperty = GameBridge.GetCardProperty(id);

				if (cardProperty == null)
				{
					LeaderCardFrame.SetActive(false);
					FactionCardFrame.SetActive(false);
					return;
				}

				// For a known card the faction frame always shows, with its icon taken from the
				// card's ERA, while the leader frame follows IsFrame.
				factionIcon.spriteName = StringTable.GetEraSprite2((int)cardProperty.ERA);

				LeaderCardFrame.SetActive(cardProperty.IsFrame);
				FactionCardFrame.SetActive(true);
			}
		}

		/// <summary>
		/// Does nothing when no listener is attached.
		/// </summary>
		public void OnIconClick()
		{
			if (OnIconClickEvent != null)
			{
				OnIconClickEvent();
			}
		}
	}
}
