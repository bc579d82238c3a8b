using DraveLio.Internal;

namespace DraveLio
{
    /// <summary>
    /// Wraps a view's delegate as a CallbackManager handler; the native view answers with its
    /// state under "uiViewState".
    /// </summary>
    public class UIViewCallback
    {
        /// <summary>
        /// Returns the handler number to send with the request; 0 for a null callback.
        /// </summary>
        public int SetUIViewCallback(int location, UIView.UIViewDelegate callback)
        {
            if (callback == null)
            {
                return 0;
            }

            CallbackManager.OnResponse handler = delegate(CallbackMessage message)
            {
                Log.Debug("[UIViewCallback] location " + location + ": " + message);
                callback((UIViewState)message.GetInt("uiViewState"));
            };

            return CallbackManager.AddHandler(handler);
        }
    }
}
