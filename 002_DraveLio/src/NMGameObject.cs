/*
 * Registers this persistent component with CallbackManager and routes each incoming string, as a
 * CallbackMessage, to the handler found by its number.
 */
using UnityEngine;
using DraveLio.Internal;

public class NMGameObject : MonoBehaviour {

    private void Awake()
    {
        // Please do not change the name 'FenretoGameObject'.
        if (CallbackManager.FenretoGameObject != this)
        {
            CallbackManager.FenretoGameObject = this;
        }

        DontDestroyOnLoad(this.gameObject);
    }

    private void OnDestroy()
    {
        // Clears only its own registration, so a newer instance stays registered.
        if (CallbackManager.FenretoGameObject == this)
        {
            CallbackManager.FenretoGameObject = null;
        }
    }

    public void Callback(string res)
    {
        CallbackMessage msg = new CallbackMessage(res);

        CallbackManager.OnResponse mcb = CallbackManager.GetHandler(msg.GetHandlerNum());

        // Unmatched messages are dropped.
        if (mcb != null)
        {
            mcb(msg);
        }
    }
}
