/*
 * Returns the mode and the update_deck ids as an int array.
 */
namespace WWWResponse
{

    //	아케이드 덱 리스트 업데이트
    public class UpdateArcadeDeckList : Empty
    {
        #region LOAD_PARAM
        public int   mode;
        public int[] update_deck;
        #endregion LOAD_PARAM
    }
}
