/*
 * Static entry point that forwards Show to a platform IUIView, which ClassLoader resolves under
 * the name "UIView".
 */
using DraveLio.Internal;
using UnityEngine;

namespace DraveLio
{
    public class UIView
    {
        private static IUIView uiview;
        private static IUIView UIViewImpl
        {
            get
            {
                if (uiview == null)
                {
                    // A failed lookup or cast leaves null, so the lookup runs again on the next
                    // access.
                    uiview = ClassLoader.GetTargetClass("UIView") as IUIView;
                }
                return uiview;
            }
        }

        public delegate void UIViewDelegate(UIViewState uiViewState);

        public static void Show(int location, UIViewDelegate callback)
        {
            Log.Debug("[UIView] Show: " + location.ToString());
            UIViewImpl.Show(location, callback);
        }
    }
}
