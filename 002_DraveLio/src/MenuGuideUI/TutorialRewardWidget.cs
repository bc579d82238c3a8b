/*
 * Fills the tutorial reward slots. It picks a unit ID and a progress count from either a stored
 * setting (for an invalid user) or the current user's data, then fetches that unit's reward list.
 * Each slot gets the entry at the same index, marked received once progress reaches that slot.
 */
using UnityEngine;

namespace MenuGuideUI
{
    public class TutorialRewardWidget : MonoBehaviour
    {
        [SerializeField]
        private TutorialRewardItem[] rewardList;

        public void UpdateUI()
        {
            int mode = 0;
            int unitId = 0;
            // An invalid user always has progress 0, so no slot is marked received, and the unit
            // ID comes from the stored key "Tutorial.UnitID" with 0 as the default.
            if (MainSystem.user.IsInvalid == true)
            {
                mode = 0;
                unitId = DraveLioDK.GetInt("Tutorial.UnitID", 0);
            }
            else
            {
                mode = MainSystem.user.MenuGuide.GetBattleWinCount();
                unitId = MainSystem.user.GetCurrentLeaderCardId();
            }

            // When no reward list is returned, the slots are left unchanged.
            var dic = GameBridge.GetTutorialRewardList(unitId);

            if (dic != null)
            {
                for (int i = 0; i < rewardList.Length; i++)
                {
                    // Slot i counts as received when the win count is at least i + 1; with mode 2,
                    // slots 0 and 1 are marked and the rest are not.
                    rewardList[i].UpdateUI(i + 1 <= mode, dic[i]);
                }
            }
        }
    }
}
