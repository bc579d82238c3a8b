/*
 * Lists every foil card in a pack: one item per entry from GameBridge, each drawn against the
 * given tier. The list panel draws above the popup. A null pack list leaves the grid empty.
 */
using UnityEngine;

namespace ShopUI
{
    public class FoilCardListPopup : BasePopup
    {
        [SerializeField] private UIPanel listPanel;
        [SerializeField] private FoilCardListPopupItem listPrefab;
        [SerializeField] private UIGrid listGrid;

        public void UpdateUI(int _packId, int _tier)
        {
            listPanel.depth = parent.Depth + 1;
            var foilList = GameBridge.GetFoilPackList(_packId);
            if (foilList != null)
            {
                for (int i = 0; i < foilList.Count; i++)
                {
                    var data = foilList[i];
                    var item = ResourceManager.Instantiate(listPrefab);
                    item.transform.parent = listGrid.transform;
                    item.transform.localScale = Vector3.one;
                    item.UpdateUI(data, _tier);
                }
                listGrid.Reposition();
            }
        }
    }
}
