/*
 * Android IUIView that stores the callback with a UIViewCallback to get a request code. It then
 * passes the location and that code to a static Java method.
 */
using DraveLio.Internal;
using UnityEngine;

namespace DraveLio
{
    public class UIViewAndroid : IUIView
    {
        private AndroidJavaClass uiviewAndroidClass;
        private UIViewCallback uiviewCallback;

        public UIViewAndroid()
        {
            uiviewAndroidClass = new AndroidJavaClass("com.fenreto.unity.NMGUIViewUnity");
            uiviewCallback = new UIViewCallback();
        }

        public void Show(int location, UIView.UIViewDelegate callback)
        {
            // The callback is registered before the native call so its code exists when Java is
            // invoked.
            int requestCode = uiviewCallback.SetUIViewCallback(location, callback);
            uiviewAndroidClass.CallStatic("nmg_uiview_show", new object[] { location, requestCode } );
        }
    }
}
