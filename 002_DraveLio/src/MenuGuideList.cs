/*
 * Fills a popup grid with reward widgets, one per entry of the menu guide mission currently held
 * by the mission system, each cloned from a prefab and then given that entry's data.
 */
using UnityEngine;
using Mission;

public class MenuGuideList : BasePopup
{
    [SerializeField]
    private MissionWrapper curGuideMission;
    [SerializeField]
    private MissionReward rewardPrefab;
    [SerializeField]
    private UIGrid grid;

    public void UpdateUI()
    {
        // The mission is read again on every call. When it is null, nothing is added to the grid.
        this.curGuideMission = MainSystem.mission.CurrentMenuGuideMission;
        if (curGuideMission != null)
        {
            for (int i = 0; i < curGuideMission.MissionCount; i++)
            {
                MissionInfoData svrMission = curGuideMission.GetMissionInfo(i);
                MissionReward reward = ResourceManager.Instantiate<MissionReward>(rewardPrefab, grid.transform);
                reward.gameObject.SetActive(true);
                // The scale and position are reset so each clone sits at unit size at the grid's
                // origin.
                reward.transform.localScale = Vector3.one;
                reward.transform.localPosition = Vector3.zero;

                reward.UpdateUI(svrMission, false);
            }
        }
    }
}
