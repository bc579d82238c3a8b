/*
 * Clan join suggestion popup: closing it stores 1 under "Clan.JoinInduction" through DraveLioDK,
 * points the guide hand at the clan menu when a menu exists, then closes normally.
 */
using DraveLio;
using UnityEngine;

namespace ClanUI
{
    /// <summary>
    /// 길드 추천 팝업, 닫혔을때의 로직
    /// </summary>
    public class ClanInducedPopup : BasePopup
    {
        [SerializeField]
        private UIWidget completeWidget;

        private void Awake()
        {
            completeWidget.SetAnchor(MainSystem.ui.main.gameObject);
        }

        public override bool Close()
        {
            DraveLioDK.SetInt("Clan.JoinInduction", 1);

            if (null != MainSystem.ui.main.Menu)
                MainSystem.ui.main.Menu.ShowGuideHand(true, GlobalMenuEnum.Clan);

            return base.Close();
        }
    }
}
