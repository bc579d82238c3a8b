/*
 * Shows a goods entry: the gold object is visible only for gold products, and the count label only
 * when count is above zero, so the default count hides it.
 */
using UnityEngine;

/// <summary>
/// 재화 구성 아이템
/// </summary>
public class GoodsItem : MonoBehaviour
{
    [SerializeField]
    private GameObject gold;
    [SerializeField]
    private UILabel	countLabel = null;

    public void UpdateUI(ProductEnum _productEnum, int count = 0)
    {
        gold.SetActive(false);

        if (_productEnum == ProductEnum.Gold)
        {
            gold.SetActive(true);
        }

        if (count > 0)
        {
            countLabel.text = count.ToString();
            countLabel.gameObject.SetActive(true);
        }
        else
        {
            countLabel.gameObject.SetActive(false);
        }
    }
}
