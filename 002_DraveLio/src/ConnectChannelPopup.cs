/*
 * Popup that shows a single sign-in entry and keeps its toggle in step with PortClerk. Awake
 * subscribes UpdateUI to PortClerk.Changed, shows only the Google area, moves it to where the
 * Facebook toggle's parent sat and hides that parent, then calls PortClerk.Refresh and draws once;
 * OnDestroy unsubscribes. The Facebook and Apple handlers connect or disconnect a DraveLioDK
 * channel depending on a toggle's current value, while the Google click goes to PortClerk.
 */
using UnityEngine;
using DG.Tweening;
using SWFA.Port;

public class ConnectChannelPopup : BasePopup
{
    [SerializeField]
    GameObject channelAreaGoogle;
    [SerializeField]
    GameObject channelAreaApple;

    [SerializeField]
    UIToggle connectAreaFacebookToggle;

    [SerializeField]
    UIToggle connectAreaGoogleToggle;

    [SerializeField]
    UIToggle connectAreaAppleToggle;

    void Awake()
    {
        // Subscribing before Refresh means that if Refresh raises Changed, the entry is also
        // redrawn then.
        PortClerk.Changed += UpdateUI;
        // Google 하나만 표시
        channelAreaGoogle.SetActive(true);
        channelAreaApple.SetActive(false);

        if (connectAreaFacebookToggle != null && connectAreaFacebookToggle.transform.parent != null)
        {
            Transform controlArea = connectAreaFacebookToggle.transform.parent;
            channelAreaGoogle.transform.localPosition = controlArea.localPosition;
            controlArea.gameObject.SetActive(false);
        }

        PortClerk.Refresh();
        UpdateUI();
    }

    void UpdateUI()
    {
        PortClerk.ApplyEntry(connectAreaGoogleToggle, PortClerk.SignedInHere,
            "Signed in with Google", PortClerk.SignInOffText);
    }

    void OnDestroy()
    {
        PortClerk.Changed -= UpdateUI;
    }

    public void OnFacebookClick()
    {
        // The toggle value is read as the current link state: on leads to a disconnect, off to a
        // connect.
        if (connectAreaFacebookToggle.value)
        {
            // 연결 끊기
            DraveLioDK.DisconnectChannel(DraveLio.Facebook.CHANNEL_CODE);
        }
        else
        {
            DraveLioDK.ConnectChannel(DraveLio.Facebook.CHANNEL_CODE);
        }
    }

    public void OnGoogleClick()
    {
        PortClerk.OnSignInEntryClick();
    }

    public void OnAppleClick()
    {
        if (connectAreaGoogleToggle.value)
        {
            // 연결 끊기
            DraveLioDK.DisconnectChannel(DraveLio.GameCenter.CHANNEL_CODE);
        }
        else
        {
            DraveLioDK.ConnectChannel(DraveLio.GameCenter.CHANNEL_CODE);
        }
    }
}
