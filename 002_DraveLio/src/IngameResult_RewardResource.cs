/*
 * Shows one gold, cash or card reward: it builds the card and an effect under rootTrans, reveals
 * them with a sound after 0.1 s, then after presentTime passes the card to the callback and hides
 * the root.
 */
using System;
using System.Collections;
using UnityEngine;

public class IngameResult_RewardResource : MonoBehaviour
{
	[SerializeField]
	private GameObject root;

	[SerializeField]
	private UILabel titleLabel;

	[SerializeField]
	private Transform rootTrans;

	[SerializeField]
	private AddedCardItem cardPrefab;

	[SerializeField]
	private GameObject effectPrefab;

	[SerializeField]
	private AudioClip openSfx;

	[SerializeField]
	private float presentTime = 1.5f;

	private AddedCardItem cardItem;

	private Action<AddedCardItem> finishCallback;

	public void Start()
	{
		root.SetActive(value: false);
	}

	public void UpdateUI(string _title, int _itemType, int _itemValue, int _itemCount, Action<AddedCardItem> _finishCallback)
	{
		base.gameObject.SetActive(value: true);
		root.SetActive(value: false);
		titleLabel.text = _title;
		cardItem = UnityEngine.Object.Instantiate(cardPrefab, rootTrans);
		cardItem.transform.localPosition = Vector3.zero;
		cardItem.transform.localScale = Vector3.one;
		// Other item types leave the card's content unset.
		switch ((ProductEnum)_itemType)
		{
		case ProductEnum.Gold:
			cardItem.UpdateGoldUI(_itemCount);
			break;
		case ProductEnum.Cash:
			cardItem.UpdateCashUI(_itemCount);
			break;
		case ProductEnum.Card:
			cardItem.UpdateCardUI(_itemValue, _itemCount, 0, true);
			break;
		}
		cardItem.FinishRotateCard();
		// The effect is placed with the prefab's own local position and scale under the new
		// parent.
		Vector3 localPosition = effectPrefab.transform.localPosition;
		Vector3 localScale = effectPrefab.transform.localScale;
		GameObject obj = UnityEngine.Object.Instantiate(effectPrefab, rootTrans);
		obj.transform.localPosition = localPosition;
		obj.transform.localScale = localScale;
		finishCallback = _finishCallback;
		StartCoroutine(PresentAsync());
	}

	private IEnumerator PresentAsync()
	{
		yield return new WaitForSeconds(0.1f);
		root.SetActive(value: true);
		AudioManager.PlaySFX2D(openSfx, AudioLoopType.NonLoop);
		yield return new WaitForSeconds(presentTime);
		// The callback gets the card before the root is hidden, so it can move the card elsewhere.
		if (finishCallback != null)
		{
			finishCallback(cardItem);
		}
		root.SetActive(value: false);
	}
}
