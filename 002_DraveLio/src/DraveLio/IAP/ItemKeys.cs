/*
 * Holds the JSON property names that PurchaseData, PurchaseStartData and TransactionData write.
 * They are public static strings rather than constants, so assigning one at run time changes every
 * JSON produced afterwards.
 */
namespace DraveLio.IAP
{
    public class ItemKeys
    {
        /// <summary>
        /// Names are case-sensitive as written and mix camelCase with forms such as "StoreCD" and
        /// "Nation", so each must match its reader exactly.
        /// </summary>
        public static string APP_ID = "applicationId";
        public static string APP_NAME = "applicationName";
        public static string APP_KEY = "applicationKey";
        public static string USER_NAME = "userName";
        public static string USER_ID = "userId";
        public static string ITEM_ID = "itemId";
        public static string PRODUCT_ID = "productId";
        public static string PRODUCT_NAME = "productName";
        public static string AMOUNT = "amount";
        public static string ACCESS_TOKEN = "accessToken";
        public static string URL_INFO = "urlInfo";
        public static string NOTIFY_URL = "notifyUrl";
        public static string SUCC_URL = "succUrl";
        public static string ERROR_URL = "errorUrl";
        public static string BASE_URL = "baseUrl";
        public static string INIT_URL = "initUrl";
        public static string IS_SCREEN_ORIENTATION_LANDSCAPE = "isLandscape";
        public static string DEVICE_ID = "deviceId";
        public static string CHNL_SITE_CD = "channelSiteCode";
        public static string CHNL_SITE_ID = "channelSiteID";
        public static string ACCOUNT_SEQ = "accountSeq";
        public static string LOCALE = "locale";
        public static string IS_FLASHBACK = "isFlashback";

        /// <summary>
        /// STORE_CD, GAME_CD, PLATFORM_ID, PLATFORM_CD, ITEM_ID, WORLD_ID and MODE_FLAG are the
        /// fixed keys of TransactionData's JSON. PurchaseData also writes PLATFORM_ID and
        /// PLATFORM_CD.
        /// </summary>
        public static string PLATFORM_CD = "platformCode";
        public static string PLATFORM_ID = "platformId";
        public static string STORE_CD = "StoreCD";
        public static string NATION_CD = "Nation";
        public static string COUNTRY_CD = "CountryCD";
        public static string STATE_CD = "StateCD";
        public static string LANG_CD = "Language";
        public static string GAME_CD = "gameCode";

        public static string CURRENCY_CD = "currencyCode";
        public static string MODE_FLAG = "modeFlag";
        /// <summary>
        /// PAYLOAD is the key of the array that TransactionData writes from its extra parameters.
        /// </summary>
        public static string PAYLOAD = "payload";
        public static string WORLD_ID = "worldId";
        public static string PRODUCT_TYPE_CD = "productTypeCd";

        /// <summary>
        /// RESERVED is optional when PurchaseStartData reads it, but PurchaseStartData always
        /// writes it when serializing.
        /// </summary>
        public static string RESERVED = "reserved";

        public static string IS_PURCHASE = "isPurchase";

        /// <summary>
        /// SERVER_RESP carries PurchaseData's raw server response text as one string value.
        /// </summary>
        public static string SERVER_RESP = "serverResponse";
    }
}
