/*
 * Offers premium booster extension products in a fixed set of item slots, with a message chosen by
 * type. With type 1, a plain close asks for confirmation first, while a successful purchase in any
 * slot closes the popup straight away.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace ShopUI
{
	public class DisplayBoosterExtendPopup : BasePopup
	{
		[SerializeField]
		private UILabel messageLabel;

		[SerializeField]
		private BoosterExtendItem[] goodsList;

		private int type;


		//====================================================================================================
		// 활성화 및 비활성화
		//--------------------------------------------------------------------------------------------------------------------------

		public void UpdateUI(int _type)
		{
			this.type = _type;

			// 메시지
			this.messageLabel.text = StringTable.Get(string.Format("PACKSLOT_PREMIUM_MSG_EXTEND_{0}", this.type));

			// 프로덕트 리스트
			List<ProductData> productList = MainSystem.shop.GetProductList(ProductEnum.PremiumBoosterExtend) ?? new List<ProductData>();
			productList.Sort(ShopData.CompareForShop);

			for (int i = 0; i < this.goodsList.Length; i++)
			{
				BoosterExtendItem item = this.goodsList[i];
				// Slots beyond the product count are hidden, and products beyond the slot count
				// are not shown; e.g. 3 slots and 2 products hide slot 2.
				bool flag = i < productList.Count;

				item.gameObject.SetActive(flag);

				if (flag == true)
				{
					// Subscribed on every UpdateUI call, so calling it again adds another handler
					// to the same slot.
					item.OnPurchaseSucceedEvent += this.OnPurchaseSucceed;
					item.UpdateUI(productList[i]);
				}
			}
		}

		public override bool Close()
		{
			if (this.type == 1)
			{
				// Returns true while the alert is open; base.Close in the callback skips this
				// override, so the alert is not shown a second time.
				MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "PACKSLOT_PREMIUM_MSG_EXTEND_ALERT_1", true, () => base.Close());
				return true;
			}
			else
			{
				return base.Close();
			}
		}


		//====================================================================================================
		// 이벤트
		//--------------------------------------------------------------------------------------------------------------------------

		private void OnPurchaseSucceed()
		{
			// Calls base.Close so the type 1 confirmation is skipped after a purchase.
			base.Close();
		}
	}
}
