/*
 * Confirmation popup for spending a pass item on leader training. UpdateUI fills the three labels
 * and the icon from one LeaderTrainingProperty, and the YES and NO click handlers raise their
 * matching event and then close the popup. The labels are set only in UpdateUI, so it has to run
 * before the popup is shown.
 */
using System;
using UnityEngine;

namespace LeaderTraining
{
    internal class PassCardAlertPopup : BasePopup
    {
        [SerializeField]
        private UILabel labelText;

        [SerializeField]
        private UISprite sprIcon;

        [SerializeField]
        private UILabel labelCount;

        [SerializeField]
        private UILabel labelText2;

        public event Action OnYES;

        public event Action OnNO;

        public void UpdateUI(LeaderTrainingProperty leaderTrainingProperty)
        {
            // Item names come from the string table under "ITEM_NAME_" followed by the item ID, so
            // a PASS_ITEM_ID of 5 looks up ITEM_NAME_5.
            labelText.text = string.Format(StringTable.Get("LEADER_TRAINING_CONFIRM_PASS_1"), StringTable.Get(string.Format("ITEM_NAME_{0}", leaderTrainingProperty.PASS_ITEM_ID)));
            // The held count is read from the inventory once, when UpdateUI runs, and does not
            // refresh afterwards.
            labelCount.text = string.Format(StringTable.Get("LEADER_TRAINING_CONFIRM_PASS_2"), InventorySystem.Common.GetItemCount(leaderTrainingProperty.PASS_ITEM_ID));
            // The format takes two names: the required item as {0} and the pass item as {1}.
            labelText2.text = string.Format(StringTable.Get("LEADER_TRAINING_CONFIRM_PASS_3"), StringTable.Get(string.Format("ITEM_NAME_{0}", leaderTrainingProperty.REQ_ITEM_ID)), StringTable.Get(string.Format("ITEM_NAME_{0}", leaderTrainingProperty.PASS_ITEM_ID)));
            sprIcon.spriteName = GameBridge.GetCommonItemProperty(leaderTrainingProperty.PASS_ITEM_ID).RESOURCE;
        }

        public void OnClickYES()
        {
            // Subscribers run before Close, so they see the popup still open, and Close runs even
            // when no one has subscribed.
            if (OnYES != null)
            {
                OnYES();
            }
            Close();
        }

        public void OnClickNO()
        {
            if (OnNO != null)
            {
                OnNO();
            }
            Close();
        }
    }
}
