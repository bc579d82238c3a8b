namespace ClanUI
{
    //지난주, 이번주 랭킹 및 기여도
    public class ClanContribution
    {
        public int curContribution;
        public int prevContribution;
        public int curRanking;
        public int prevRanking;
    }
}
