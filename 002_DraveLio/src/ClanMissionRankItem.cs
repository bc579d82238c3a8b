/*
 * Fills one clan mission ranking row with a nickname, point value and rank, using a boundary
 * object for top ranks and a text label for the rest.
 */
using UnityEngine;

public class ClanMissionRankItem : UICustomScrollItem
{
    public UILabel name;

    public UILabel point;

    public GameObject[] boundarys;

    public UILabel ranking;

    public void UpdateUI(string nickName, int value, int rank)
    {
        int rankingValue;   // 순위

        for (int i = 0; i < boundarys.Length; i++)
        {
            boundarys[i].SetActive(false);
        }

        ranking.gameObject.SetActive(false);

        // Rank is 1-based. With three boundary objects, rank 3 shows boundarys[2], rank 4 shows
        // the label "4", and rank 0 or below shows "-".
        rankingValue = rank - 1;

        name.text = nickName;

        point.text = value.ToString();

        if (rankingValue < 0)
        {
            ranking.gameObject.SetActive(true);
            ranking.text = "-";
        }
        else if (rankingValue < boundarys.Length)
        {
            boundarys[rankingValue].SetActive(true);
            ranking.gameObject.SetActive(false);
        }
        else
        {
            ranking.gameObject.SetActive(true);
            ranking.text = rank.ToString();
        }
    }
}
