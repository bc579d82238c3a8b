using System.Collections.Generic;
using WWWResponse;

// 레벨업 패키지 구매 정보 클래스
// 레벨별 아이템 수령 여부가 포함되어 있음
public class LvupPackageUserData
{
    // key : 레벨, value : 수령 여부
    private Dictionary<int, bool> levelTable = new Dictionary<int, bool>();

    public int GoodsId { get; private set; }

    public LvupPackageUserData(WWWResponse.Shop.Product_LvupPackage _data)
    {
        GoodsId = _data.goods_id;

        if (_data.reward_list != null)
        {
            for (int i = 0; i < _data.reward_list.Length; i++)
            {
                // Any state other than 1 counts as not taken. For duplicate levels, the last entry
                // wins.
                levelTable[_data.reward_list[i].level] = _data.reward_list[i].reward_state == 1; // 1 : 수령함,  2 : 수령 안함
            }
        }
    }

    // 수령 여부를 변경함
    public void Take(int _level)
    {
        // Levels missing from the reward list are added as taken.
        levelTable[_level] = true;
    }

    // 현 레벨의 아이템을 수령했는지 확인
    public bool IsSoldOut(int _level)
    {
        bool result = false;

        // Unknown levels report not taken.
        if (levelTable.TryGetValue(_level, out result) == false)
        {
            return false;
        }

        return result;
    }
}
