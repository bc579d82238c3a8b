/*
 * Support menu popup whose buttons open help, guide, community, coupon and policy pages. Awake
 * shows or hides four of the buttons from server feature flags, then relayouts the grid. Coupon
 * redemption runs in two steps: the coupon view closes with a result, and a rewarded result
 * triggers a reward request whose response fills a reward popup.
 */
using DraveLio;
using System;
using UnityEngine;

public class SupportPopup : BasePopup
{
	[SerializeField]
	private UIGrid grid;

	[SerializeField]
	private GameObject[] buttonToggle;

	private void Awake() {
		// Only indices 0, 1, 4 and 5 are toggled; the other buttons keep their prefab state.
		// Reposition follows so the hidden buttons leave no gaps.
		buttonToggle[0].SetActive(MainSystem.server.feature.helpdesk_yn);
		buttonToggle[1].SetActive(MainSystem.server.feature.guide_yn);
		buttonToggle[4].SetActive(MainSystem.server.feature.community_yn);
		buttonToggle[5].SetActive(MainSystem.server.feature.coupon_yn);
		grid.Reposition();
	}

	public void OnCustomerSupportClick() {
		CustomerSupportViewConfiguration customerSupportViewConfiguration = new CustomerSupportViewConfiguration();
		customerSupportViewConfiguration.UseDim = true;
		CustomerSupportViewConfiguration configuration = customerSupportViewConfiguration;
		CustomerSupport.SetViewConfiguration(configuration);
		UIView.Show(CustomerSupport.FAQ, (UIViewState _result) => { });
	}

	public void OnGuideClick() {
		CustomerSupportViewConfiguration customerSupportViewConfiguration = new CustomerSupportViewConfiguration();
		customerSupportViewConfiguration.UseDim = true;
		CustomerSupportViewConfiguration configuration = customerSupportViewConfiguration;
		CustomerSupport.SetViewConfiguration(configuration);
		UIView.Show(CustomerSupport.GUIDE, (UIViewState _result) => { });
	}

	public void OnTermsClick() {
		// The policy pages take a locale parameter from GetLocale.
		Application.OpenURL(string.Format("http://help.example/policy/terms_of_service.asp?locale={0}", GetLocale()));
	}

	public void OnPrivacyClick() {
		Application.OpenURL(string.Format("http://help.example/policy/privacy_policy.asp?locale={0}", GetLocale()));
	}

	public void OnCommunityClick() {
		string communityUrl = MainSystem.server.GetCommunityUrl(StringTable.language);
		// With no community URL for the current language, view 99 is shown instead of a web view.
		if (string.IsNullOrEmpty(communityUrl)) {
			UIView.Show(99, delegate {
			});
		} else {
			CommonWebView.ShowDimed(communityUrl, (UIViewState _result) => { });
		}
	}

	public void OnCouponClick() {
		// An invalid user gets a failure toast and never sees the coupon view.
		if (MainSystem.user.IsInvalid) {
			MainSystem.ui.main.Popup.CreateToast("OPTION_MSG_FAIL");
		} else {
			UIView.Show(Coupon.COUPON, delegate (UIViewState _result) {
				if (_result == UIViewState.REWARDED) {
					WWWHelper.CouponReward(OnCouponReward);
				}
			});
		}
	}

	/// <summary>
	/// Adds cash and gold entries only when their amounts are positive, then starts showing items;
	/// the return value reports whether the response succeeded.
	/// </summary>
	private bool OnCouponReward(WWWResponse.CouponReward _response) {
		if (WWWError.IsSuccess(_response)) {
			CouponRewardPopup couponRewardPopup = MainSystem.ui.main.Popup.CreatePopup<CouponRewardPopup>();
			if ((bool)couponRewardPopup) {
				if (_response.item.added_cash > 0) {
					couponRewardPopup.addItemData(ProductEnum.Cash, _response.item.added_cash);
				}
				if (_response.item.added_gold > 0) {
					couponRewardPopup.addItemData(ProductEnum.Gold, _response.item.added_gold);
				}
				couponRewardPopup.ShowNextItem();
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Maps the device country code to a page locale: KR gives ko, JP gives ja, and every other
	/// code gives en.
	/// </summary>
	private string GetLocale() {
		string countryCode = DraveLioDK.CountryCode;
		string locale = "en";
		if (countryCode.Equals("KR", StringComparison.Ordinal)) {
			locale = "ko";
		} else if (countryCode.Equals("JP", StringComparison.Ordinal)) {
			locale = "ja";
		}
		return locale;
	}
}
