using DraveLio.Internal;

namespace DraveLio
{
    /// <summary>
    /// Opens a page in the SDK's common web view.
    /// </summary>
    public class CommonWebView
    {
        private static ICommonWebView commonWebView;
        private static ICommonWebView CommonWebViewImpl
        {
            get
            {
                if (commonWebView == null)
                {
                    commonWebView = ClassLoader.GetTargetClass("CommonWebView") as ICommonWebView;
                    Log.Debug("[CommonWebView] Version : " + commonWebView.VERSION);
                }
                return commonWebView;
            }
        }

        /// <summary>
        /// Shows the page over a dimmed game screen.
        /// </summary>
        public static void ShowDimed(string url, UIView.UIViewDelegate callback)
        {
            Log.Debug("[CommonWebView] ShowDimed: " + url);
            CommonWebViewImpl.Show(url, "{\"useDim\":true}", callback);
        }
    }
}
