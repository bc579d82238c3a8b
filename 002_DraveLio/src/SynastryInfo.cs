/*
 * Shows a popup for one card that lists up to five superior and five weak card ids, each as a
 * clickable CardItem in its grid, or shows the off root when the card's data has ENABLE_CHECK at
 * zero. Show loads the prefab, parents it and calls UpdateUI, which fetches the data and
 * subscribes to the target card's release so the popup destroys itself. OnDestroy removes that
 * handler and closes the tooltip. Clicking a listed card fills the tooltip labels and toggles it.
 */
using UnityEngine;

public class SynastryInfo : MonoBehaviour
{
	[SerializeField]
	private CardItem prefab;
	
	[SerializeField]
	private GameObject OnRoot;

	[SerializeField]
	private GameObject OffRoot;
	
	[SerializeField]
	private UIGrid SuperiorityGrid;
	
	[SerializeField]
	private UIGrid WeakGrid;

	[SerializeField]
	private Vector3 offset = Vector3.zero;
	
	[SerializeField]
	private CommonTooltip tooltipAreaToggle;

	[SerializeField]
	private Transform tooltipAreaParent;

	[SerializeField]
	private UILabel tooltipAreaTitleLabel;

	[SerializeField]
	private UILabel tooltipAreaDescLabel;
	
	TooltipUtil tooltip = new TooltipUtil();
	CardItem card = null;
	SynastryInfoProperty synastryProp = null;
	
	public bool IsEnabled
	{
		// False until UpdateUI has found data for the card, and false when ENABLE_CHECK is zero.
		get { return synastryProp != null && synastryProp.ENABLE_CHECK > 0;	}
	}

	void Awake()
	{
		if (tooltipAreaToggle != null) {
			tooltip.OnOpenEvent += tooltipAreaToggle.Open;
			tooltip.OnCloseEvent += tooltipAreaToggle.Close;
		}
		tooltip.Close();
	}

	public void UpdateUI(CardItem _card)
	{
		card = _card;
		// Releasing the target card now destroys this popup through Close, and OnDestroy removes
		// the handler again.
		card.OnReleaseEvent += OnTargetCardRelease;
		
		// If no data exists for the card, nothing below runs and both roots keep their prefab
		// state.
		synastryProp = GameBridge.GetSynastryInfo(card.CardId);
		if (synastryProp != null)
		{
			if (synastryProp.ENABLE_CHECK > 0)
			{
				// SetUnit skips ids of zero or less, so a grid may end up with fewer than five
				// items.
				SetUnit(SuperiorityGrid, 
					synastryProp.SUPERIORITY_1, 
					synastryProp.SUPERIORITY_2, 
					synastryProp.SUPERIORITY_3, 
					synastryProp.SUPERIORITY_4, 
					synastryProp.SUPERIORITY_5);
				SetUnit(WeakGrid, synastryProp.WEAK_1, synastryProp.WEAK_2, synastryProp.WEAK_3, synastryProp.WEAK_4, synastryProp.WEAK_5);
				OnRoot.SetActive(true);
				OffRoot.SetActive(false);
			}
			else
			{
				SuperiorityGrid.gameObject.SetActive(false);
				WeakGrid.gameObject.SetActive(false);
				OnRoot.SetActive(false);
				OffRoot.SetActive(true);
			}
		}
	}
	public void CaculatePosition(Transform target)
	{
		transform.position = target.position;
		
		Vector3 newPosition = Vector3.zero;
		// The offset flips toward the origin on each axis. With offset.x 100, a target at x -2
		// gives +100 and a target at x 3 gives -100.
		newPosition.x = (transform.position.x < 0f) ? offset.x : -offset.x;
		newPosition.y = (transform.position.y < 0f) ? offset.y : -offset.y;
		newPosition.z = offset.z;

		transform.localPosition += newPosition;
	}

	void SetUnit(UIGrid grid, params int[] cardIds)
	{
		for (int i = 0; i < cardIds.Length; i++)
		{
			if (cardIds[i] > 0)
			{
				var item = ResourceManager.Instantiate(prefab);
				item.name = string.Format("unit_{0}", cardIds[i]);
				item.transform.parent = grid.transform;
				item.transform.localScale = Vector3.one;

				item.OnClickEvent += OnTooltipCardClick;
				item.UpdateUI(cardIds[i], 0, CardInfoEnum.NONE);
			}
		}
	}

	public void Close()
	{
		if (gameObject != null)
		{
			Destroy(gameObject);
		}
	}

	void OnTargetCardRelease(CardItem _card)
	{
		Close();
	}

	void OnTooltipCardClick(CardItem _card)
	{
		if (tooltipAreaToggle != null)
		{
			Vector3 pos = _card.transform.position;
			Vector3 offsetPos = tooltipAreaParent.localPosition;
			// This keeps the tooltip area's horizontal distance but flips its sign, so a card left
			// of x 0 gets the tooltip on its right.
			offsetPos.x = ((pos.x < 0f) ? 1 : -1) * Mathf.Abs(offsetPos.x);
			tooltipAreaToggle.transform.position = pos;
			tooltipAreaParent.localPosition = offsetPos;
			tooltipAreaTitleLabel.text = StringTable.GetCardName(_card.CardId);
			// The description key is built from the id, so id 12 gives "CARD_TIP_12".
			tooltipAreaDescLabel.text = StringTable.Get(string.Format("CARD_TIP_{0}", _card.CardId));
			tooltip.Toggle(_card);
		}
	}

	void OnDestroy()
	{
		if (card != null)
		{
			card.OnReleaseEvent -= OnTargetCardRelease;
		}
		tooltip.Close();
	}
	
	
	public static SynastryInfo Show(Transform parentTM, CardItem _card)
	{
		// If the loaded object has no SynastryInfo component, the caller receives null and no
		// setup runs.
		SynastryInfo info = ResourceManager.Instantiate(
                ResourceManager.Load<GameObject>("UI/Card/Card_Info_Detailed.prefab", false)).
                GetComponent<SynastryInfo>();
		if (info != null)
		{
			info.transform.parent = parentTM;
			info.transform.localScale = Vector3.one;
			info.transform.localPosition = Vector3.zero;

			info.UpdateUI(_card);
		}
		return info;
	}
}
