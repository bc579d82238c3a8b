/*
 * Routes UIView location codes to pages. Support and coupon pages open in the system browser from
 * constants URLs, while terms and location info only report whether the constants are available.
 * Any other location fails on the next frame. CommonWebViewManaged opens any given URL the same
 * way and ignores the configuration string.
 */
namespace DraveLio
{
    /// <summary>
    /// UIView.Show(location, callback): pages with a known address open in the
    /// system browser.
    /// </summary>
    public class UIViewManaged : IUIView
    {
        public void Show(int location, UIView.UIViewDelegate callback)
        {
            switch (location)
            {
                // Nothing is opened for these: the callback gets OPENED once constants are
                // available and FAILED if they can't be loaded.
                case Locations.TermsOfService:
                case Locations.LocationInfo:
                {
                    // Terms of service and location info.
                    ManagedSdk.EnsureConstants(ok => callback(ok ? UIViewState.OPENED : UIViewState.FAILED));
                    break;
                }

                case Locations.SupportHome:
                case Locations.SupportFaq:
                case Locations.SupportInquiry:
                case Locations.SupportGuide:
                case Locations.SupportHistory:
                {
                    // Only the guide location gets "guide"; home, FAQ, inquiry and history all
                    // open the faq section.
                    string section = location == Locations.SupportGuide ? "guide" : "faq";
                    string consult = ManagedSdk.Url("consultUrl");
                    // An empty consultUrl passes null, which OpenExternal answers with FAILED on
                    // the next frame.
                    ManagedSdk.OpenExternal(string.IsNullOrEmpty(consult) ? null : consult + "?urlparam=" + section, callback,
                        UIViewState.CLOSED);
                    break;
                }

                case Locations.Coupon:
                {
                    string couponUrl = ManagedSdk.Url("couponUrl");
                    // REWARDED makes every return from the browser within the repeat window report
                    // REWARDED again.
                    ManagedSdk.OpenExternal(string.IsNullOrEmpty(couponUrl) ? null : couponUrl + "/coupon/events?ext=1", callback,
                        UIViewState.REWARDED);
                    break;
                }

                default:
                {
                    // No address for the rest: answer the callback so nothing waits.
                    ManagedSdk.Later(() => { if (callback != null) callback(UIViewState.FAILED); });
                    break;
                }
            }
        }
    }

    /// <summary>
    /// The common web view, opened in the system browser.
    /// </summary>
    public class CommonWebViewManaged : ICommonWebView
    {
        public string VERSION { get { return "1.3.0.4007.4"; } }
        public int COMMON_WEBVIEW { get { return Locations.CommonWebView; } }

        public void Show(string url, UIView.UIViewDelegate callback)
        {
            ManagedSdk.OpenExternal(url, callback, UIViewState.CLOSED);
        }

        public void Show(string url, string configuration, UIView.UIViewDelegate callback)
        {
            ManagedSdk.OpenExternal(url, callback, UIViewState.CLOSED);
        }
    }
}
