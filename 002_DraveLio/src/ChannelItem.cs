/*
 * Keeps one login-screen toggle in step with whether its sign-in channel is connected. Awake picks
 * the source once: the Google channel uses PortClerk's Changed event and Refresh, and other
 * channels use DraveLioDK's connect and disconnect success events. OnDestroy detaches from that
 * same source. A click either goes to PortClerk or asks DraveLioDK to connect or disconnect, and
 * the success event then redraws the toggle.
 */
using UnityEngine;
using DraveLio;

/// <summary>
/// Login-screen entry for one sign-in channel. The Google channel goes through PortClerk, and every
/// other channel goes through DraveLioDK events.
/// </summary>
public class ChannelItem : MonoBehaviour
{
	[SerializeField]
	private int channel = Facebook.CHANNEL_CODE;

	[SerializeField]
	private UIToggle connectedToggle;

	bool clerk;

	void Awake()
	{
		// OnDestroy reads clerk to choose which events to detach from, so channel must not change
		// after Awake or the handlers would be left attached.
		this.clerk = this.channel == Google.CHANNEL_CODE;
		if (this.clerk)
		{
			SWFA.Port.PortClerk.Changed += this.UpdateUI;
			SWFA.Port.PortClerk.Refresh();
		}
		else
		{
			DraveLioDK.OnDisconnectingChannelSucceedEvent += this.UpdateUI;
			DraveLioDK.OnConnectingChannelSucceedEvent += this.UpdateUI;
		}

		// Draws the toggle once at start, because the subscribed events only fire on later
		// changes.
		this.UpdateUI();
	}

	void UpdateUI()
	{
		if (this.clerk)
			SWFA.Port.PortClerk.ApplyEntry(
				this.connectedToggle,
				SWFA.Port.PortClerk.Linked,
				SWFA.Port.PortClerk.SignedInHere ? "Signed in with Google" : "Google account linked",
				SWFA.Port.PortClerk.OptionOffText);
		else
			this.connectedToggle.value = DraveLioDK.IsChannelConnected(this.channel);
	}

	void OnDestroy()
	{
		if (this.clerk)
		{
			SWFA.Port.PortClerk.Changed -= this.UpdateUI;
		}
		else
		{
			DraveLioDK.OnDisconnectingChannelSucceedEvent -= this.UpdateUI;
			DraveLioDK.OnConnectingChannelSucceedEvent -= this.UpdateUI;
		}
	}

	void OnClick()
	{
		if (this.clerk)
		{
			SWFA.Port.PortClerk.OnLinkEntryClick();
			return;
		}

		// The toggle's current value is the known state: on means connected, so a click asks for
		// the opposite.
		if (this.connectedToggle.value)
			DraveLioDK.DisconnectChannel(this.channel);
		else
			DraveLioDK.ConnectChannel(this.channel);
	}
}
