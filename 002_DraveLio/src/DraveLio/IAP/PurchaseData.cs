/*
 * Parses a server response for a purchase and turns it, together with platform details from the
 * caller, into a JSON request body. The constructor normalizes the platform code and parses
 * immediately, setting result. A result of 0 means the response was usable, and toJSONString
 * produces text only in that case. Setters let the caller fill in account, country and token
 * values between construction and serialization.
 */
using System;
using LitJson;

namespace DraveLio.IAP
{
    /// <summary>
    /// PurchaseData
    /// </summary>
    public class PurchaseData
    {
        private long transactionId = 0L;
        private int amount = 0;
        private string applicationId = string.Empty;
        private string applicationKey = string.Empty;
        private string productId = string.Empty;
        private string accessToken = string.Empty;
        private string platformId = string.Empty;
        private string platformCode = string.Empty;
        private string accountSeq = string.Empty;
        /// <summary>
        /// Country defaults to "KR" unless setCountryCode replaces it before toJSONString.
        /// </summary>
        private string countryCode = "KR";
        private string urlInfo = string.Empty;
        private string serverResponse = string.Empty;
        private string productTypeCd = string.Empty;

        /// <summary>
        /// -1 means there was no response text, -999 means parsing threw, and any other value is
        /// the response's resCode. It starts at -1, so an unparsed object never serializes.
        /// </summary>
        private int result = -1;

        /// <summary>
        /// Known platform names map case-insensitively to two-letter codes, so "Kakao" becomes "KK"
        /// and "BAND" becomes "BA". Any other name passes through unchanged, and a null
        /// platformCode throws NullReferenceException at ToLower.
        /// </summary>
        public PurchaseData(string platformId, string platformCode, string serverResponse)
        {
            string _platfromCD = string.Empty;
            if (platformCode.ToLower().Equals("kakao"))
            {
                _platfromCD = "KK";
            }
            else if (platformCode.ToLower().Equals("fenreto"))
            {
                _platfromCD = "NM";
            }
            else if (platformCode.ToLower().Equals("facebook"))
            {
                _platfromCD = "FB";
            }
            else if (platformCode.ToLower().Equals("band"))
            {
                _platfromCD = "BA";
            }
            else if (platformCode.ToLower().Equals("afreeca"))
            {
                _platfromCD = "AF";
            }
            else
            {
                _platfromCD = platformCode;
            }

            this.platformId = platformId;
            // accountSeq starts equal to platformId, and setAccountSeq can replace it before
            // serializing.
            this.accountSeq = platformId;
            this.platformCode = _platfromCD;
            this.serverResponse = serverResponse;

            // Parsing runs last, so the raw response is kept in serverResponse even when parsing
            // fails.
            parseResponse(serverResponse);
        }

        public int getResult()
        {
            return result;
        }

        public string getApplicationId()
        {
            return applicationId;
        }

        public long getTransactionId()
        {
            return transactionId;
        }

        public string getProductId()
        {
            return productId;
        }

        public string getPlatformCode()
        {
            return platformCode;
        }

        public string getPlatformId()
        {
            return platformId;
        }

        public string getAccountSeq()
        {
            return accountSeq;
        }

        public void setApplicationId(string applicationId)
        {
            this.applicationId = applicationId;
        }

        public void setAccountSeq(string accountSeq)
        {
            this.accountSeq = accountSeq;
        }

        public void setCountryCode(string countryCode)
        {
            this.countryCode = countryCode;
        }

        public void setAccessToken(string accessToken)
        {
            this.accessToken = accessToken;
        }

        public string toJSONString()
        {
            // Returns null unless result is 0, so callers must check for null before using the
            // text.
            if (result != 0)
                return null;

            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            try
            {
                JsonWriter jsonWriter = new JsonWriter(stringBuilder);

                jsonWriter.WriteObjectStart();

                jsonWriter.WritePropertyName(ItemKeys.APP_ID);
                jsonWriter.Write(applicationId);

                jsonWriter.WritePropertyName(ItemKeys.PRODUCT_ID);
                jsonWriter.Write(productId);

                jsonWriter.WritePropertyName(ItemKeys.ACCOUNT_SEQ);
                jsonWriter.Write(accountSeq);

                jsonWriter.WritePropertyName(ItemKeys.USER_ID);
                jsonWriter.Write(platformId);

                jsonWriter.WritePropertyName(ItemKeys.AMOUNT);
                // amount is written as a JSON number; every other property is written as a string.
                jsonWriter.Write(amount);

                jsonWriter.WritePropertyName(ItemKeys.APP_KEY);
                jsonWriter.Write(applicationKey);

                jsonWriter.WritePropertyName(ItemKeys.ACCESS_TOKEN);
                jsonWriter.Write(accessToken);

                jsonWriter.WritePropertyName(ItemKeys.PLATFORM_CD);
                jsonWriter.Write(platformCode);

                jsonWriter.WritePropertyName(ItemKeys.PLATFORM_ID);
                jsonWriter.Write(platformId);

                jsonWriter.WritePropertyName(ItemKeys.SERVER_RESP);
                // The raw response is embedded as one escaped string value, not as a nested
                // object.
                jsonWriter.Write(serverResponse);

                jsonWriter.WritePropertyName(ItemKeys.COUNTRY_CD);
                jsonWriter.Write(countryCode);

                jsonWriter.WritePropertyName(ItemKeys.URL_INFO);
                jsonWriter.Write(urlInfo);

                jsonWriter.WritePropertyName(ItemKeys.PRODUCT_TYPE_CD);
                jsonWriter.Write(productTypeCd);

                jsonWriter.WriteObjectEnd();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }

            return stringBuilder.ToString();
        }

        private void parseResponse(string serverResponse)
        {
            if (serverResponse == null || serverResponse.Length == 0)
            {
                result = -1;
                return;
            }

            try
            {
                JsonData jsonData = JsonMapper.ToObject(serverResponse);
                result = System.Convert.ToInt32(jsonData["resCode"].ToString());

                // A non-zero resCode stops parsing here and stays as result, leaving every other
                // field at its default.
                if (result != 0)
                    return;

                // transactionId and applicationId are required once resCode is zero. If either is
                // missing, or transactionId is not numeric, the catch sets result to -999 and
                // toJSONString then returns null.
                transactionId = System.Convert.ToInt64(jsonData["transactionId"].ToString());
                applicationId = jsonData["applicationId"].ToString();

                if (JSONParser.hasKey(jsonData, "amount"))
                    amount = System.Convert.ToInt32(jsonData["amount"].ToString());

                if (JSONParser.hasKey(jsonData, "productId"))
                    productId = jsonData["productId"].ToString();

                if (JSONParser.hasKey(jsonData, "applicationKey"))
                    applicationKey = jsonData["applicationKey"].ToString();

                // Values under "Etc01" take precedence: its amount replaces any top-level amount
                // and must be present, or parsing fails with -999. The token comes from "strMac"
                // when present, otherwise from "token". For example,
                // {"resCode":0,"transactionId":77,"applicationId":"a","amount":100,"Etc01":{"token":"t","amount":120}}
                // gives amount 120, accessToken "t" and result 0.
                if (JSONParser.hasKey(jsonData, "Etc01"))
                {
                    JsonData jsonData2 = jsonData["Etc01"];

                    if (JSONParser.hasKey(jsonData2, "strMac"))
                        accessToken = jsonData2["strMac"].ToString();
                    else if (JSONParser.hasKey(jsonData2, "token"))
                        accessToken = jsonData2["token"].ToString();

                    amount = System.Convert.ToInt32(jsonData2["amount"].ToString());
                }

                if (JSONParser.hasKey(jsonData, "productTypeCd"))
                    productTypeCd = jsonData["productTypeCd"].ToString();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                result = -999;
            }
        }
    }
}
