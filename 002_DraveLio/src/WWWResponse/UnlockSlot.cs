/*
 * Returns now and open_time as longs.
 */
namespace WWWResponse
{   
    public class UnlockSlot : Empty
    {
        #region LOAD_PARAM
        public long   now;
        public long   open_time;
        #endregion
    }
}
