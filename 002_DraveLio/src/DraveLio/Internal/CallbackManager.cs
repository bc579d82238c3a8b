using System.Collections.Generic;

namespace DraveLio.Internal
{
    /// <summary>
    /// Numbers the handlers of native requests. The number travels with the request and comes
    /// back in the answer (CallbackMessage.GetHandlerNum), which NMGameObject routes here.
    /// </summary>
    public static class CallbackManager
    {
        public delegate void OnResponse(CallbackMessage message);

        /// <summary>The object native answers are sent to; set by NMGameObject.</summary>
        public static NMGameObject FenretoGameObject;

        private static readonly Dictionary<int, OnResponse> handlers = new Dictionary<int, OnResponse>();
        private static int lastHandlerNum;

        /// <summary>
        /// Numbers start at 1, so 0 stays free for "no handler".
        /// </summary>
        public static int AddHandler(OnResponse handler)
        {
            int num = ++lastHandlerNum;
            handlers[num] = handler;
            return num;
        }

        /// <summary>
        /// Handlers stay registered, since some requests (auth status) answer more than once.
        /// Null for an unknown number.
        /// </summary>
        public static OnResponse GetHandler(int handlerNum)
        {
            OnResponse handler;
            return handlers.TryGetValue(handlerNum, out handler) ? handler : null;
        }
    }
}
