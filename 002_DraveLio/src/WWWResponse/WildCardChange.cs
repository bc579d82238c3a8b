/*
 * Mission payload plus the wild card id and the obtained card id and count.
 */
namespace WWWResponse
{

    public class WildCardChange : Mission
    {
        #region LOAD_PARAM
        public int   wild_card_id;
        public int   obtain_card_id;
        public int   obtain_card_count;
        #endregion LOAD_PARAM
    }
}
