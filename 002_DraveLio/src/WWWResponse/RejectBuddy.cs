/*
 * Declares no fields; only what Empty provides comes back.
 */
namespace WWWResponse
{

    public class RejectBuddy : Empty
    {
        #region LOAD_PARAM                
        #endregion LOAD_PARAM
    }
}
