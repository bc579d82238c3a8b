/*
 * Shows a given array of ranked players in a scrolling list that recycles listAreaCount PlayerItem
 * rows, all created hidden in Awake. UpdateUI stores the array, raises the list panel above its
 * parent, hooks the wrap callback and lays out the list. Rows are drawn with the rank-change
 * marker hidden.
 */
using UnityEngine;

namespace LadderRankingUI
{
	public class PrevRankingPopup : BasePopup
	{
		[SerializeField] private UIPanel listAreaPanel;
		[SerializeField] private UIScrollView listAreaScroll;
		[SerializeField] private UIWrapContent listAreaGrid;
		[SerializeField] private int listAreaCount;
		[SerializeField] private UIToggle listAreaToggle;

		[SerializeField] private PlayerItem listAreaPrefab;
		private PlayerItem[] itemList;

		private WWWResponse.LadderRankingList.Player[] dataList;

		private void Awake()
		{
			itemList = new PlayerItem[listAreaCount];
			for (int i = 0; i < itemList.Length; i++)
			{
				PlayerItem item = ResourceManager.Instantiate(listAreaPrefab);
				item.name = string.Format("Item_{0:00}", i);
				item.transform.parent = listAreaGrid.transform;
				item.transform.localScale = Vector3.one;
				item.gameObject.SetActive(false);
				itemList[i] = item;
			}
		}

		public void UpdateUI(WWWResponse.LadderRankingList.Player[] _dataList)
		{
			dataList = _dataList;

			listAreaPanel.depth = NGUITools.FindInParents<UIPanel>(transform).depth + 1;
			listAreaGrid.onInitializeItem += UpdatePlayerUI;

			UpdateListUI();
		}

		private void UpdatePlayerUI(GameObject _object, int _wrap, int _real)
		{
			WWWResponse.LadderRankingList.Player[] dataList = this.dataList;
			// Wrap indices are 0 and below, so they are negated to array positions; out-of-range
			// positions are skipped.
			_real = -_real;

			if (0 <= _real && _real < dataList.Length)
				itemList[_wrap].UpdateUI(dataList[_real], false);
		}

		private void UpdateListUI()
		{
			WWWResponse.LadderRankingList.Player[] dataList = this.dataList;
			// An empty array turns the list toggle off and activates no rows.
			bool hasData = dataList.Length != 0;

			listAreaToggle.value = hasData;
			if (hasData)
			{
				for (int i = 0; i < itemList.Length; i++)
					itemList[i].gameObject.SetActive(i < dataList.Length);
				// Thirty entries give minIndex -29, matching the negated indices in
				// UpdatePlayerUI.
				listAreaGrid.minIndex = -(dataList.Length - 1);
				listAreaGrid.SortAlphabetically();

				// With fewer entries than rows, scrolling stays inside the panel and no wrapping
				// is hooked up.
				if (dataList.Length < itemList.Length)
				{
					listAreaScroll.restrictWithinPanel = true;
					listAreaPanel.onClipMove = null;
				}
				else listAreaPanel.onClipMove = OnClipMove;
				listAreaScroll.ResetPosition();
			}
		}

		private void OnClipMove(UIPanel _panel)
		{
			listAreaGrid.WrapContent();
		}
	}
}
