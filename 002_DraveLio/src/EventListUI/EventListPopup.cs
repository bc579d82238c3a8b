/*
 * Fills the event list popup when it opens. For each of four event sources that is ongoing, it
 * instantiates an EventItem under the grid and fills it. It then sorts the items and reorders
 * their transforms to match before the grid lays them out. An empty-state object shows when no
 * item was added.
 */
namespace EventListUI
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class EventListPopup : BasePopup
    {
        [SerializeField] private UIPanel listPanel;
        [SerializeField] private EventItem listPrefab;
        [SerializeField] private UIGrid listGrid;
        [SerializeField] private GameObject listEmptyToggle;

        private List<EventItem> itemList = new List<EventItem>();

        public void UpdateUI()
        {
            // Keeps the list panel drawn one depth above the parent popup.
            listPanel.depth = parent.Depth + 1;

            CheckEvent(MainSystem.user.GameEvent.CreditBooster);
            CheckEvent(MainSystem.user.GameEvent.Token.CurrentEvent);
            CheckEvent(MainSystem.user.GameEvent.BoardGame);
            CheckEvent(MainSystem.user.GameEvent.Consume);

            itemList.Sort();

            // Sibling order follows the sorted list, so the grid lays rows out in that order.
            for (int i = 0; i < itemList.Count; i++)
                itemList[i].transform.SetSiblingIndex(i);

            listGrid.Reposition();
            listEmptyToggle.SetActive(itemList.Count <= 0);
        }

        private void CheckEvent(GameEventData.CommonData _data)
        {
            if (_data.IsOngoing())
            {
                EventItem item = ResourceManager.Instantiate(listPrefab);
                item.transform.parent = listGrid.transform;
                item.transform.localScale = Vector3.one;
                item.UpdateUI(_data);

                itemList.Add(item);
            }
        }

        public override IEnumerator OpenPopupAsync(string parameter)
        {
            UpdateUI();

            return base.OpenPopupAsync(parameter);
        }
    }
}
