/*
 * Fills one row of the arcade reward table. It shows the point threshold, puts the pack's total
 * card count in slot 0 with the common-grade icon, and places the pack's fixed-grade cards in the
 * remaining slots. A yellow-green glow marks the current row.
 */
using UnityEngine;

public class Arcade_Reward_Item : MonoBehaviour
{
    [SerializeField] UILabel pointValue = default;
    [SerializeField] private UISprite[] rewardCard = new UISprite[4];
    [SerializeField] private UILabel[] rewardCount = new UILabel[4];
    [SerializeField] private UISprite spriteGlow;

    void Start()
    {
    }
    
    void Update()
    {
    }

    public void InitValue(int _point, int _packId, bool isCurrent, bool isBest)
    {
        pointValue.text = _point.ToString();

        PackProperty packProperty = GameBridge.GetPack(_packId, true);
        // Slot 0 always shows the pack's CARD_AMOUNT.
        UpdateCardCountRewardData(0, packProperty.CARD_AMOUNT);

        // The loop runs Length minus 1 times, so with four slots, fixed entries 0 to 2 fill slots
        // 1 to 3.
        for (int i = 0; i < rewardCard.Length - 1; i++)
        {
            UpdateRareRewardData(i + 1, packProperty.GetFixCardGrade(i), packProperty.GetFixCardAmount(i));
        }

        if (isCurrent)
        {
            spriteGlow.gameObject.SetActive(true);
            spriteGlow.color = new Color(0.9f, 1.0f, 0, 1);
        }
        else
        {
            spriteGlow.gameObject.SetActive(false);
        }
    }

    private void UpdateCardCountRewardData(int _index, int _amount)
    {
        rewardCard[_index].gameObject.SetActive(true);
        rewardCard[_index].spriteName = StringTable.GetGradeIconSprite((int)CardGradeEnum.COMMON);
        rewardCard[_index].color = Color.white;
        rewardCount[_index].text = string.Format("x {0}", _amount);
    }

    private void UpdateRareRewardData(int _index, int _grade, int _amount)
    {
        // Grade 0 means there is no fixed card, so the slot is hidden and its count label is left
        // untouched.
        if (_grade == 0)
        {
            rewardCard[_index].gameObject.SetActive(false);
        }
        else
        {
            rewardCard[_index].gameObject.SetActive(true);
            rewardCard[_index].spriteName = StringTable.GetGradeIconSprite(_grade);
            // Unlike slot 0, which stays white, fixed-grade slots take the colour configured for
            // their grade.
            rewardCard[_index].color = MainSystem.config.GetGradeColor(_grade).Basic;
            rewardCount[_index].text = string.Format("x {0}", _amount);
        }
    }
}
