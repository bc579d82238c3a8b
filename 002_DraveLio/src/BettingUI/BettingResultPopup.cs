/*
 * Result popup hosting one result widget, created on the first UpdateUI and reused after that. OK
 * raises OnCloseEvent and then pops the popup.
 */
using System;
using UnityEngine;

namespace BettingUI
{
	public class BettingResultPopup : BasePopup
	{
		[SerializeField]
		private BettingResultWidget widgetPrefab;

		[SerializeField]
		private Transform widgetParent;

		private BettingResultWidget widget;

		public event Action OnCloseEvent;

		public void UpdateUI()
		{
			// Creation and the OK subscription happen only once, so repeated UpdateUI calls
			// neither duplicate the widget nor add handlers.
			if (widget == null)
			{
				widget = ResourceManager.Instantiate(widgetPrefab);
				widget.transform.parent = widgetParent;
				widget.transform.localScale = Vector3.one;
				widget.transform.localPosition = Vector3.zero;
				widget.OnOkClickEvent += OnOkClick;
			}
			AudioClip audioClip = ResourceManager.Load<AudioClip>("sound/BGM/BGM_RESULT_win.mp3", true);
			AudioClip audioClip2 = ResourceManager.Load<AudioClip>("sound/BGM/BGM_RESULT_lose.mp3", true);
			// Always plays the full reveal with both clips; the widget picks which clip to play.
			widget.UpdateUI(_isSkip: true, audioClip, audioClip2);
		}

		private void OnOkClick()
		{
			if (this.OnCloseEvent != null)
			{
				this.OnCloseEvent();
			}
			MainSystem.ui.main.Popup.PopPopup(parent);
		}

		public override bool Close()
		{
			// Returning true without closing keeps the popup open while the widget refuses back.
			if (!widget.IsBackEnabled())
			{
				return true;
			}
			return base.Close();
		}
	}
}
