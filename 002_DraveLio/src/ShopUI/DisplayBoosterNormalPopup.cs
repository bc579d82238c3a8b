/*
 * Shows the premium booster bonus percent and the premium booster products in fixed item slots,
 * and closes itself once any purchase succeeds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace ShopUI
{
	public class DisplayBoosterNormalPopup : BasePopup
	{
		const int DEFAULT_BOOST = 100;

		[SerializeField]
		private UILabel descLabel;
		
		[SerializeField]
		private UILabel effectLabel;
		
		[SerializeField]
		private BoosterNormalItem[] itemList;


		//====================================================================================================
		// 활성화 및 비활성화
		//--------------------------------------------------------------------------------------------------------------------------

		public void UpdateUI()
		{
			// The config value times 100, minus 100, gives the bonus percent: 1.5 becomes 150 -
			// 100 and is shown as "+ 50%"; the int cast drops any fraction.
			int boost = (int)(GameBridge.GetRewardConfig().PREMIUM_BOOST_1.Value * 100) - DEFAULT_BOOST;

			// 메시지
			this.descLabel.text = string.Format(StringTable.Get("REWARD_PREMIUM_BUY_GUIDE"), boost);
			this.effectLabel.text = string.Format("+ {0}%", boost);

			// 프로덕트 리스트
			List<ProductData> productList = MainSystem.shop.GetProductList(ProductEnum.PremiumBooster) ?? new List<ProductData>();
			productList.Sort(ShopData.CompareForShop);

			for (int i = 0; i < this.itemList.Length; i++)
			{
				BoosterNormalItem item = this.itemList[i];
				// Slots past the product count are hidden; each call adds another purchase handler
				// to the shown slots.
				bool flag = i < productList.Count;

				item.gameObject.SetActive(flag);

				if (flag == true)
				{
					item.OnPurchaseSucceedEvent += this.OnPurchaseSucceed;
					item.UpdateUI(productList[i]);
				}
			}
		}


		private void OnPurchaseSucceed()
		{
			this.Close();
		}
	}
}
