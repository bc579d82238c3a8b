/*
 * Reward slot showing either a card pack or a gold amount, chosen by the toggle value. It forwards
 * NGUI press, drag and tooltip calls to its public events. A press starts a long-press timer, and
 * release or drag stops it, so OnLongPressEvent fires only after an uninterrupted hold of the
 * camera's tooltip delay.
 */
using System;
using System.Collections;
using UnityEngine;

namespace LadderRankingUI
{
	public class VictoryRewardItem : MonoBehaviour
	{
		[SerializeField]
		private UIToggle rewardTypeToggle;

		[SerializeField]
		private PackImgSetting cardPackSprite;

		[SerializeField]
		private UILabel cardPackLabel;

		[SerializeField]
		private UILabel goldLabel;

		[SerializeField]
		private UILabel goldLimitLabel;

		private PackProperty cardPackProperty;

		private Coroutine longPressCoroutine;

		public PackProperty CardPackProperty => cardPackProperty;

		public event Action<VictoryRewardItem> OnClickEvent;

		public event Action<VictoryRewardItem> OnReleaseEvent;

		public event Action<VictoryRewardItem> OnPressEvent;

		public event Action<VictoryRewardItem> OnLongPressEvent;

		public event Action<VictoryRewardItem, Vector2> OnDragEvent;

		public event Action<VictoryRewardItem> OnCloseTooltipEvent;

		/// <summary>
		/// Clears every label and hides the toggle until one of the UpdateUI overloads runs.
		/// </summary>
		private void Awake()
		{
			InitializeUI();
			UpdateToggleUI(tf: false);
		}

		private void InitializeUI()
		{
			if (null != cardPackSprite)
			{
				cardPackSprite.Set(string.Empty, string.Empty);
			}
			if (null != cardPackLabel)
			{
				cardPackLabel.text = string.Empty;
			}
			if (null != goldLabel)
			{
				goldLabel.text = string.Empty;
			}
			if (null != goldLimitLabel)
			{
				goldLimitLabel.text = string.Empty;
			}
		}

		private void UpdateToggleUI(bool tf)
		{
			NGUITools.SetActiveSelf(((Component)rewardTypeToggle).gameObject, tf);
		}

		/// <summary>
		/// The pack variant sets the toggle true and keeps the property for tooltip lookups. The
		/// gold variant sets it false and leaves any earlier pack property in place.
		/// </summary>
		public void UpdateUI(PackProperty _cardPack)
		{
			rewardTypeToggle.value = true;
			UpdateToggleUI(tf: true);
			cardPackProperty = _cardPack;
			if (null != cardPackSprite)
			{
				cardPackSprite.Set(cardPackProperty.RESOURCE, cardPackProperty.EFFECT);
			}
			if (null != cardPackLabel)
			{
				cardPackLabel.text = $"x{cardPackProperty.CARD_AMOUNT}";
			}
		}

		public void UpdateUI(int _gold, int _limit)
		{
			rewardTypeToggle.value = false;
			UpdateToggleUI(tf: true);
			if (null != goldLabel)
			{
				goldLabel.text = _gold.ToString();
			}
			if (null != goldLimitLabel)
			{
				goldLimitLabel.text = string.Format(StringTable.Get("TIER_GOLD_MAX"), _limit);
			}
		}

		public void OnClickTooltip()
		{
			if (this.OnClickEvent != null)
			{
				this.OnClickEvent(this);
			}
		}

		public void OnCloseTooltip()
		{
			if (this.OnCloseTooltipEvent != null)
			{
				this.OnCloseTooltipEvent(this);
			}
		}

		/// <summary>
		/// Any pending long-press timer is stopped first, so repeated presses never run two timers.
		/// A press restarts the timer; a release only raises the release event.
		/// </summary>
		public void OnPress(bool _isPressed)
		{
			if (longPressCoroutine != null)
			{
				StopCoroutine(longPressCoroutine);
			}
			if (_isPressed)
			{
				if (this.OnPressEvent != null)
				{
					this.OnPressEvent(this);
				}
				longPressCoroutine = StartCoroutine(LongPressAsync());
			}
			else if (this.OnReleaseEvent != null)
			{
				this.OnReleaseEvent(this);
			}
		}

		public void OnDrag(Vector2 _delta)
		{
			if (longPressCoroutine != null)
			{
				StopCoroutine(longPressCoroutine);
			}
			if (this.OnDragEvent != null)
			{
				this.OnDragEvent(this, _delta);
			}
		}

		private IEnumerator LongPressAsync()
		{
			// Waits for the NGUI tooltip delay through a nested coroutine before raising the
			// long-press event.
			yield return StartCoroutine(TordeVia.SWCoroutineManager.WaitForSeconds(UICamera.current.tooltipDelay));
			if (this.OnLongPressEvent != null)
			{
				this.OnLongPressEvent(this);
			}
		}
	}
}
