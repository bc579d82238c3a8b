/*
 * Resource balances plus the inventory as Login.Item id and quantity pairs.
 */
namespace WWWResponse
{

    public class RuneMaterialSell : Resource
    {
        #region LOAD_PARAM
        public Login.Item[] inventory;
        #endregion
    }
}
