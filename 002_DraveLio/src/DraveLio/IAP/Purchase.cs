/*
 * Represents one store purchase and converts it to and from JSON. A Purchase is built in one of
 * two ways. One takes separate values, where null arguments leave field defaults in place. The
 * other reads a JSON string key by key. Both take sdkVersion from IAP.getVersion(). toJSONString
 * returns the serialized object as text, while toJSONWriter writes the same properties into a
 * writer the caller owns. The transaction id and product id are each written under two keys, and
 * the output can be read back by the JSON constructor.
 */
using System;
using System.Text;
using LitJson;

namespace DraveLio.IAP
{
    /// <summary>
    /// Purchase
    /// </summary>
    public class Purchase : IPurchase
    {
        /// <summary>
        /// These key names are used both for reading and for writing. They are public static
        /// fields, not constants, so reassigning one changes the format for every Purchase.
        /// </summary>
        public static string KEY_TID = "tId";
        public static string KEY_TRANACTIONID = "transactionId";
        public static string KEY_STORE_TYPE = "storeType";
        public static string KEY_APPID = "applicationId";
        public static string KEY_ITEMID = "itemId";
        public static string KEY_PRODUCTID = "productId";
        public static string KEY_TRANACTIONID_ONMARKET = "marketTID";
        public static string KEY_CURRENCY_CODE_ONMARKET = "currencyCodeOnMarket";
        public static string KEY_AMOUNT_MICROS_ONMARKET = "amountMicrosOnMarket";
        public static string KEY_IP_ADDR = "ipaddr";
        public static string KEY_PURCHASEDATA = "purchaseData";
        public static string KEY_SIGNATURE = "signature";
        public static string KEY_RECEIPT = "receiptData";
        public static string KEY_PROMO_FLAG = "promoFlag";
        public static string KEY_ADID = "adid";
        public static string KEY_SDK_VER = "sdkVer";
        public static string KEY_PLATFORM_ID = "platformId";
        public static string KEY_NMDEVICE_KEY = "nmDeviceKey";
        public static string KEY_ORIGIN_SUBS_KEY = "originSubsKey";

        /// <summary>
        /// The defaults keep every string non-null. All start as empty text except promoFlag, which
        /// starts at "N", the same value the JSON constructor substitutes for an empty flag.
        /// </summary>
        private long transactionId = 0L;
        private string storeType = string.Empty;
        private string applicationId = string.Empty;
        private string productId = string.Empty;
        private string transactionIdOnMarket = string.Empty;
        private string currencyCodeOnMarket = string.Empty;
        private string amountMicrosOnMarket = string.Empty;
        private string ipaddr = string.Empty;
        private string purchaseData = string.Empty;
        private string receipt = string.Empty;
        private string signature = string.Empty;
        private string promoFlag = "N";
        private string adid = string.Empty;
        private string sdkVersion = string.Empty;
        private string platformId = string.Empty;
        private string nmDeviceKey = string.Empty;
        private string originSubsKey = string.Empty;

        public Purchase()
        {
        }

        /// <summary>
        /// The arguments are positional strings in an order that differs from the field order
        /// (purchaseData, receipt, signature, then currency and amount), so callers must match this
        /// list exactly. There is no originSubsKey argument, so it stays empty and toJSONString
        /// omits it.
        /// </summary>
        public Purchase(string storeType,
            string applicationId,
            long transactionId,
            string productId,
            string transactionIdOnMarket,
            string purchaseData,
            string receipt,
            string signature,
            string currencyCodeOnMarket,
            string amountMicrosOnMarket,
            string ipaddr,
            string promoFlag,
            string adid,
            string platformId,
            string nmDeviceKey)
        {
            this.transactionId = transactionId;

            // Each null argument is skipped, so its field keeps the default. For example, a null
            // promoFlag leaves "N" and a null ipaddr leaves an empty string.
            if (storeType != null)
                this.storeType = storeType;

            if (applicationId != null)
                this.applicationId = applicationId;

            if (productId != null)
                this.productId = productId;

            if (transactionIdOnMarket != null)
                this.transactionIdOnMarket = transactionIdOnMarket;

            if (currencyCodeOnMarket != null)
                this.currencyCodeOnMarket = currencyCodeOnMarket;

            if (amountMicrosOnMarket != null)
                this.amountMicrosOnMarket = amountMicrosOnMarket;

            if (ipaddr != null)
                this.ipaddr = ipaddr;

            if (signature != null)
                this.signature = signature;

            if (receipt != null)
                this.receipt = receipt;

            if (purchaseData != null)
                this.purchaseData = purchaseData;

            if (promoFlag != null)
                this.promoFlag = promoFlag;

            if (adid != null)
                this.adid = adid;

            if (platformId != null)
                this.platformId = platformId;

            if (nmDeviceKey != null)
                this.nmDeviceKey = nmDeviceKey;

            sdkVersion = IAP.getVersion();
        }

        public Purchase(string json)
        {
            // A null json leaves every field at its default, including an empty sdkVersion,
            // because the return comes before IAP.getVersion() is called.
            if (json == null)
                return;

            try
            {
                // Keys are read in a fixed order inside one try block. Reading an absent key
                // throws, and the catch only logs, so fields read before the failure keep their
                // parsed values and later ones keep their defaults. For example, without
                // "marketTID" the ids, store type and product id are set, while ipaddr stays
                // empty, promoFlag stays "N" and sdkVersion stays empty.
                JsonData jsonData = JsonMapper.ToObject(json);

                // Convert.ToInt64 on the text form accepts a JSON number or a numeric string, so
                // 12345 and "12345" both give 12345. Other text throws and leaves every field at
                // its default.
                transactionId = System.Convert.ToInt64(jsonData[KEY_TRANACTIONID].ToString());
                storeType = jsonData[KEY_STORE_TYPE].ToString();
                applicationId = jsonData[KEY_APPID].ToString();
                productId = jsonData[KEY_PRODUCTID].ToString();

                // A present but empty productId falls back to itemId when that key exists:
                // {"productId":"","itemId":"gem_100"} gives "gem_100". If itemId is missing too,
                // productId stays empty.
                if (productId == null || productId.Length <= 0)
                {
                    if (Utility.jsonDataContainsKey(jsonData, KEY_ITEMID))
                    {
                        productId = jsonData[KEY_ITEMID].ToString();
                    }
                }

                transactionIdOnMarket = jsonData[KEY_TRANACTIONID_ONMARKET].ToString();
                currencyCodeOnMarket = jsonData[KEY_CURRENCY_CODE_ONMARKET].ToString();
                amountMicrosOnMarket = jsonData[KEY_AMOUNT_MICROS_ONMARKET].ToString();
                ipaddr = jsonData[KEY_IP_ADDR].ToString();
                if (ipaddr == null || ipaddr.Length <= 0)
                {
                    ipaddr = "0.0.0.0";
                }

                promoFlag = jsonData[KEY_PROMO_FLAG].ToString();
                if (promoFlag == null || promoFlag.Length <= 0)
                {
                    promoFlag = "N";
                }

                purchaseData = jsonData[KEY_PURCHASEDATA].ToString();
                signature = jsonData[KEY_SIGNATURE].ToString();
                receipt = jsonData[KEY_RECEIPT].ToString();
                adid = jsonData[KEY_ADID].ToString();
                platformId = jsonData[KEY_PLATFORM_ID].ToString();
                nmDeviceKey = jsonData[KEY_NMDEVICE_KEY].ToString();

                // sdkVersion comes from IAP.getVersion(), never from the "sdkVer" key in the
                // input.
                sdkVersion = IAP.getVersion();

                // This key is read last, after sdkVersion. When it is absent, as in toJSONString
                // output for an empty originSubsKey, the exception is caught with every other
                // field already set.
                originSubsKey = jsonData[KEY_ORIGIN_SUBS_KEY].ToString();
            }
            catch (Exception e)
            {
                // Failures are only written to the console, and the caller receives a Purchase
                // with no indication of where parsing stopped.
                Console.WriteLine(e.ToString());
            }
        }

        /// <summary>
        /// Getters return the stored values unchanged; transactionId is the only field that can be
        /// changed after construction.
        /// </summary>
        public long getTransactionId()
        {
            return transactionId;
        }

        public void setTransactionId(long transactionId)
        {
            this.transactionId = transactionId;
        }

        public string getStoreType()
        {
            return storeType;
        }

        public string getApplicationId()
        {
            return applicationId;
        }

        public string getProductId()
        {
            return productId;
        }

        public string getTransactionIdOnMarket()
        {
            return transactionIdOnMarket;
        }

        public string getCurrencyCodeOnMarket()
        {
            return currencyCodeOnMarket;
        }

        public string getAmountMicrosOnMarket()
        {
            return amountMicrosOnMarket;
        }

        public string getIpaddr()
        {
            return ipaddr;
        }

        public string getPurchaseData()
        {
            return purchaseData;
        }

        public string getSignature()
        {
            return signature;
        }

        public string getReceipt()
        {
            return receipt;
        }

        public string getPromoFlag()
        {
            return promoFlag;
        }

        public string getAdid()
        {
            return adid;
        }

        public string getSdkVersion()
        {
            return sdkVersion;
        }

        public string getPlatformId()
        {
            return platformId;
        }

        public string getNMDeviceKey()
        {
            return nmDeviceKey;
        }

        public string getOriginSubsKey()
        {
            return originSubsKey;
        }

        /// <summary>
        /// Builds standalone JSON object text. The transaction id is written as a string under both
        /// "transactionId" and "tId", and productId under both "itemId" and "productId", so a
        /// reader expecting either name finds it.
        /// </summary>
        public string toJSONString()
        {
            StringBuilder stringBuilder = new StringBuilder();
            try
            {
                JsonWriter writer = new JsonWriter(stringBuilder);
                writer.WriteObjectStart();
                writer.WritePropertyName(KEY_TRANACTIONID);
                writer.Write(System.Convert.ToString(transactionId));

                writer.WritePropertyName(KEY_TID);
                writer.Write(System.Convert.ToString(transactionId));

                writer.WritePropertyName(KEY_STORE_TYPE);
                writer.Write(storeType);

                writer.WritePropertyName(KEY_APPID);
                writer.Write(applicationId);

                writer.WritePropertyName(KEY_ITEMID);
                writer.Write(productId);

                writer.WritePropertyName(KEY_PRODUCTID);
                writer.Write(productId);

                writer.WritePropertyName(KEY_TRANACTIONID_ONMARKET);
                writer.Write(transactionIdOnMarket);

                writer.WritePropertyName(KEY_CURRENCY_CODE_ONMARKET);
                writer.Write(currencyCodeOnMarket);

                writer.WritePropertyName(KEY_AMOUNT_MICROS_ONMARKET);
                writer.Write(amountMicrosOnMarket);

                writer.WritePropertyName(KEY_IP_ADDR);
                writer.Write(ipaddr);

                writer.WritePropertyName(KEY_PURCHASEDATA);
                writer.Write(purchaseData);

                writer.WritePropertyName(KEY_SIGNATURE);
                writer.Write(signature);

                writer.WritePropertyName(KEY_RECEIPT);
                writer.Write(receipt);

                writer.WritePropertyName(KEY_PROMO_FLAG);
                writer.Write(promoFlag);

                writer.WritePropertyName(KEY_ADID);
                writer.Write(adid);

                writer.WritePropertyName(KEY_SDK_VER);
                writer.Write(sdkVersion);

                writer.WritePropertyName(KEY_PLATFORM_ID);
                writer.Write(platformId);

                writer.WritePropertyName(KEY_NMDEVICE_KEY);
                writer.Write(nmDeviceKey);

                // originSubsKey is the only optional property and is omitted when empty. A
                // purchase built from separate values, where it stays empty, therefore serializes
                // without it.
                if (originSubsKey != null && originSubsKey.Length > 0)
                {
                    writer.WritePropertyName(KEY_ORIGIN_SUBS_KEY);
                    writer.Write(originSubsKey);
                }

                writer.WriteObjectEnd();
            }
            catch (Exception e)
            {
                // On any exception the builder's partial text is returned, which may be an
                // unterminated object.
                Console.WriteLine(e.ToString());
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Writes the same properties as toJSONString into the caller's writer as one complete
        /// object. The writer must be at a point where a value is allowed, such as an array element
        /// or after a property name.
        /// </summary>
        public void toJSONWriter(ref JsonWriter writer)
        {
            try
            {
                writer.WriteObjectStart();

                writer.WritePropertyName(KEY_TRANACTIONID);
                writer.Write(System.Convert.ToString(transactionId));

                writer.WritePropertyName(KEY_TID);
                writer.Write(System.Convert.ToString(transactionId));

                writer.WritePropertyName(KEY_STORE_TYPE);
                writer.Write(storeType);

                writer.WritePropertyName(KEY_APPID);
                writer.Write(applicationId);

                writer.WritePropertyName(KEY_ITEMID);
                writer.Write(productId);

                writer.WritePropertyName(KEY_PRODUCTID);
                writer.Write(productId);

                writer.WritePropertyName(KEY_TRANACTIONID_ONMARKET);
                writer.Write(transactionIdOnMarket);

                writer.WritePropertyName(KEY_CURRENCY_CODE_ONMARKET);
                writer.Write(currencyCodeOnMarket);

                writer.WritePropertyName(KEY_AMOUNT_MICROS_ONMARKET);
                writer.Write(amountMicrosOnMarket);

                writer.WritePropertyName(KEY_IP_ADDR);
                writer.Write(ipaddr);

                writer.WritePropertyName(KEY_PURCHASEDATA);
                writer.Write(purchaseData);

                writer.WritePropertyName(KEY_SIGNATURE);
                writer.Write(signature);

                writer.WritePropertyName(KEY_RECEIPT);
                writer.Write(receipt);

                writer.WritePropertyName(KEY_PROMO_FLAG);
                writer.Write(promoFlag);

                writer.WritePropertyName(KEY_ADID);
                writer.Write(adid);

                writer.WritePropertyName(KEY_SDK_VER);
                writer.Write(sdkVersion);

                writer.WritePropertyName(KEY_PLATFORM_ID);
                writer.Write(platformId);

                writer.WritePropertyName(KEY_NMDEVICE_KEY);
                writer.Write(nmDeviceKey);

                if (originSubsKey != null && originSubsKey.Length > 0)
                {
                    writer.WritePropertyName(KEY_ORIGIN_SUBS_KEY);
                    writer.Write(originSubsKey);
                }

                writer.WriteObjectEnd();
            }
            catch (Exception e)
            {
                // An exception is only logged and leaves the caller's writer partway through this
                // object, so later writes continue from there.
                Console.WriteLine(e.ToString());
            }
        }
    }
}
