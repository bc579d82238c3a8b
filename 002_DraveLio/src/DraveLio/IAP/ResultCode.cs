/*
 * Integer result codes, kept as public static fields rather than constants; OK is 0, the same
 * success value that PurchaseData's result uses.
 */
namespace DraveLio.IAP
{
    public class ResultCode
    {
        public static int OK = 0;
        public static int INITIALIZE_FAIL = 1;
        public static int PARAMETER_INVALIDATE = 2;
        public static int MARKET_ERROR = 3;
        public static int NO_SUPPORTED_API = 4;
        public static int EXCEPTION_OCCURE = 6;
        public static int NO_SUPPORTED_GOOGLEPLAY = 8;

        public static int ITEM_INVALIDATE = 8;
        public static int PURCHASE_INCOMPLETE = 9;
    }
}
