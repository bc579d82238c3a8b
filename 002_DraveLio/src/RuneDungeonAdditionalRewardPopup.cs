/*
 * Popup for the rune dungeon's additional reward, in one of two modes. Guide mode describes the
 * grade range in the reward table and shows one sample icon; result mode shows the rune material
 * actually received. SetRewardGuideMode or SetReward picks the mode, and UpdateUI draws it by
 * placing a RuneItem under runeRoot.
 */
using UnityEngine;

public class RuneDungeonAdditionalRewardPopup : BasePopup
{
    [SerializeField]
    private RuneItem runePrefab;
    [SerializeField]
    private Transform runeRoot;

    [SerializeField]
    private GameObject rewardInfo;
    [SerializeField]
    private UILabel rewardInfoLabel;

    [SerializeField]
    private GameObject rewardResult;
    [SerializeField]
    private UILabel rewardResultTitleLabel;
    [SerializeField]
    private UILabel rewardResultPercentLabel;

    /// <summary>
    /// Selects guide mode in UpdateUI; when false, the stored reward is shown instead.
    /// </summary>
    private bool rewardGuide;
    private WWWResponse.Reward attandanceReward;

    private int rewardStart;
    private int rewardFinish;
    private string goodsTypeName;

    public override void Start()
    {
        // Start resets the mode and the stored reward, so a SetRewardGuideMode or SetReward call
        // made before Start runs is lost.
        rewardGuide = false;
        attandanceReward = null;

        base.Start();
    }

    public void SetRewardGuideMode(bool b)
    {
        rewardInfo.SetActive(true);
        rewardResult.SetActive(false);
        rewardGuide = true;
    }

    public void SetReward(WWWResponse.Reward reward)
    {
        rewardInfo.SetActive(false);
        rewardResult.SetActive(true);
        attandanceReward = reward;
    }

    public void UpdateUI()
    {
        if (rewardGuide)
        {
            if (rewardInfoLabel == null)
                return;
            RuneDungeonData.Reward[] rewardList = GameBridge.GetRuneDungeonRewardList();
            if (rewardList != null)
            {
                // With an empty list both grades stay 0; when the list is null or empty,
                // goodsTypeName keeps its previous value.
                rewardStart = rewardFinish = 0;
                if (rewardList.Length > 0)
                {
                    // The last two digits of EQUIP_VALUE are the grade, e.g. 30102 gives 2. The
                    // first and last entries give the start and end of the range.
                    rewardStart = ((int)rewardList[0].EQUIP_VALUE % 100);
                    rewardFinish = ((int)rewardList[rewardList.Length - 1].EQUIP_VALUE % 100);

                    goodsTypeName = StringTable.GetProductName((ProductEnum)rewardList[0].GOODS_TYPE.Value, 0);
                    RuneItem comp = Instantiate(runePrefab);
                    CommonItemProperty property = GameBridge.GetCommonItemProperty(rewardList[0].EQUIP_VALUE.Value);
                    // The sample icon uses the first entry's icon with grade 0.
                    comp.UpdateMaterial(property.ICON_RESOURCE, 0);
                    comp.transform.parent = runeRoot;
                    comp.transform.localScale = Vector3.one;
                }
            }

            // Both grades become string table keys such as DUNGEON_TEXT_GRADE_2.
            string stringStart = StringTable.Get(string.Format("DUNGEON_TEXT_GRADE_{0}", rewardStart));
            string stringFinish = StringTable.Get(string.Format("DUNGEON_TEXT_GRADE_{0}", rewardFinish));

            rewardInfoLabel.text = string.Format(StringTable.Get("DUNGEON_TEXT_ADDITIONAL_REWARD_DESC"), goodsTypeName, stringStart, stringFinish);
        }
        else
        {
            // Needs a reward with at least one material; otherwise nothing is shown.
            if(attandanceReward != null && attandanceReward.rune_list.material != null && attandanceReward.rune_list.material.Length > 0)
            {
                // The same last-two-digits rule gives the grade, which sets both the icon's grade
                // and the RUNE_PROMOTION_DESC key.
                int localItemId = attandanceReward.rune_list.material[0].item_id % 100;
                RuneItem comp = Instantiate(runePrefab);
                CommonItemProperty property = GameBridge.GetCommonItemProperty(attandanceReward.rune_list.material[0].item_id);
                comp.UpdateMaterial(property.ICON_RESOURCE, localItemId);
                comp.transform.parent = runeRoot;
                comp.transform.localScale = Vector3.one;

                GameBridge.GetRuneDungeonRewardList();

                rewardResultTitleLabel.text = StringTable.GetProductName((ProductEnum)property.GOODS_TYPE.Value, attandanceReward.rune_list.material[0].item_id);
                rewardResultPercentLabel.text = StringTable.Get(string.Format("RUNE_PROMOTION_DESC_{0}", localItemId));
            }
        }
    }
}
