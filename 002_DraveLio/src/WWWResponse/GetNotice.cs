/*
 * Response whose only payload is an array of Notice entries.
 */
namespace WWWResponse
{
    public class GetNotice : Empty
    {
        #region LOAD_PARAM
        public Notice[] notice;
        #endregion LOAD_PARAM
    }
}
