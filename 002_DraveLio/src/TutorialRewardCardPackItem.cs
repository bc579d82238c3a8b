/*
 * Shows one selectable card pack in the tutorial reward popup. Init stores the card id, resets the
 * pack to its unselected look, and sets its sprite and name from that id. OnSelect passes the item
 * to CallbackCardPackItem, which TutorialRewardCardPackPopup uses to highlight it.
 */
using UnityEngine;

public class TutorialRewardCardPackItem: MonoBehaviour
{
	public delegate void Callback_CardPackItem(TutorialRewardCardPackItem item);
	private int cardID;
	[SerializeField]
	private UISprite selectiveSprite;
	[SerializeField]
	private UISprite unSelectiveEffect;
	[SerializeField]
	private UILabel cardPackName;
	[SerializeField]
	private TweenScale tweenScale;
	[SerializeField]
	private TweenColor tweenColor;
	public int CardID
	{
		get
		{
			return this.cardID;
		}
	}
	public event TutorialRewardCardPackItem.Callback_CardPackItem CallbackCardPackItem;
	public void Init(int _cardID)
	{
		this.cardID = _cardID;
		this.SelectiveCardEffect(false);
		this.SetCardUI();
		this.SetCardName();
	}
	public void OnSelect()
	{
		if (this.CallbackCardPackItem != null)
		{
			this.CallbackCardPackItem(this);
		}
	}
	/// <summary>
	/// Sprite and name keys are built from the id, so card 12 uses CARDPACK_12 and CARD_12.
	/// </summary>
	private void SetCardUI()
	{
		Util.SetSpriteName(this.selectiveSprite, string.Format("CARDPACK_{0}", this.cardID));
	}
	private void SetCardName()
	{
		this.cardPackName.text = StringTable.Get(string.Format("CARD_{0}", this.cardID));
	}
	/// <summary>
	/// Both states keep the pack sprite shown. The unselected state adds the unSelectiveEffect
	/// overlay and plays both tweens in reverse; the selected state removes the overlay and plays
	/// them forward.
	/// </summary>
	public void SelectiveCardEffect(bool isShow)
	{
		if (isShow)
		{
			this.selectiveSprite.gameObject.SetActive(true);
			this.unSelectiveEffect.gameObject.SetActive(false);
			this.tweenScale.enabled = isShow;
			this.tweenScale.PlayForward();
			this.tweenColor.enabled = isShow;
			this.tweenColor.PlayForward();
		}
		else
		{
			this.selectiveSprite.gameObject.SetActive(true);
			this.unSelectiveEffect.gameObject.SetActive(true);
			this.tweenScale.enabled = isShow;
			this.tweenScale.PlayReverse();
			this.tweenColor.enabled = isShow;
			this.tweenColor.PlayReverse();
		}
	}
	public void OnInformation()
	{
		CardInfoPopup.Show(this.cardID, 0, 1, 0, CardInfoEnum.DECKEDIT_CARD_KNOWN);
	}
}
