/*
 * One row in the level-up package reward list. It shows the reward count and required level, and
 * derives one of three states from purchase, level and taken status. EventPopup reuses these rows,
 * sorts them with Compare and receives take clicks through OnTakeEvent.
 */
using System;
using UnityEngine;


namespace ShopUI
{
	public class EventPopupLevelUpItem : MonoBehaviour
	{
		[SerializeField]
		private UISprite rewardSprite;
		[SerializeField]
		private UILabel rewardLabel;

		[SerializeField]
		private UILabel achieveLabel;

		[SerializeField]
		private GameObject deactivateToggle;
		[SerializeField]
		private GameObject enableToggle;
		[SerializeField]
		private GameObject disableToggle;

		// 내부 변수
		//==========================================================================================

		private WWWResponse.Shop.Resource_LvupPackage property;

		// 외부 속성
		//==========================================================================================

		public int Level
		{
			get { return property.level; }
		}

		public bool IsLevelPassed
		{
			// Compares the user's level in the package's faction with this row's level.
			get { return MainSystem.user.GetLevel(property.faction) >= Level; }
		}

		public bool IsDeactivated { get; private set; }

		// 델리게이트 이벤트
		//==========================================================================================

		public event Action<EventPopupLevelUpItem> OnTakeEvent;


		//====================================================================================================
		// 로직
		//==========================================================================================

		public void UpdateUI(bool _isPurchased, LvupPackageUserData _product, WWWResponse.Shop.Resource_LvupPackage _property)
		{
			property = _property;

			// Deactivated when the user data reports this level sold out; with no user data it
			// never is.
			IsDeactivated = (_product != null && _product.IsSoldOut(Level));

			// Reward
			rewardLabel.text = StringTable.GetNumber("G", property.item_count);

			// Achive
			achieveLabel.text = string.Format(StringTable.Get("LVUP_PACKAGE_LV_COMPLETE"), Level);

			bool deactivated = IsDeactivated;
			// Exactly one toggle is on: deactivated; otherwise enabled when purchased and the
			// level is reached; otherwise disabled.
			bool enabled = _isPurchased && IsLevelPassed;

			deactivateToggle.SetActive(deactivated);
			enableToggle.SetActive(!deactivated && enabled);
			disableToggle.SetActive(!deactivated && !enabled);
		}

		public void ShowRewardEffect()
		{
			MainSystem.ui.main.Menu.ShowRewardEffect(ProductEnum.Cash, Util.ToFloating<UISprite>(Util.ToCopy<UISprite>(rewardSprite)));
		}


		// 이벤트
		//==========================================================================================

		public void OnTakeClick()
		{
			if (OnTakeEvent != null)
			{
				OnTakeEvent(this);
			}
		}



		// 정적 함수
		//==========================================================================================
		public static int Compare(EventPopupLevelUpItem _a, EventPopupLevelUpItem _b)
		{
			// false sorts before true, so active rows come first, then ascending level:
			// (active,10), (deactivated,5), (active,3) are ordered as 3, 10, 5.
			int compareValue = _a.IsDeactivated.CompareTo(_b.IsDeactivated);
			if (compareValue == 0)
			{
				compareValue = _a.Level.CompareTo(_b.Level);
			}
			return compareValue;
		}
	}
}
