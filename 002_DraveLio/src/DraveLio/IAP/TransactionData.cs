/*
 * Builds the JSON body for a transaction request from fixed store, game, platform, item, world and
 * mode values, plus optional key-value parameters written as a payload array. Values are set
 * through the constructors and setters, then toJSONString serializes them. Every fixed property is
 * written, even when empty.
 */
using System;
using System.Collections.Generic;
using System.Text;
using LitJson;

namespace DraveLio.IAP
{
    public class TransactionData
    {
        private string storeType = string.Empty;
        private string gameCode = string.Empty;
        private string platformId = string.Empty;
        private string platformCode = string.Empty;
        private string itemId = string.Empty;
        private string worldId = string.Empty;
        private string modeFlag = string.Empty;
        /// <summary>
        /// Extra parameters for the payload. The dictionary starts empty, so a transaction without
        /// any parameters produces no payload property.
        /// </summary>
        private Dictionary<string, string> param = new Dictionary<string, string>();

        /// <summary>
        /// Defaults to GooglePlay, the "fenreto" platform code and mode flag "FR", with an empty
        /// platform id.
        /// </summary>
        public TransactionData(string gameCode)
        {
            storeType = StoreType.GooglePlay.ToString();
            this.gameCode = gameCode;
            platformCode = "fenreto";
            modeFlag = "FR";
        }

        /// <summary>
        /// Takes every value from the caller; only modeFlag has a default, "FR", as in the
        /// one-argument constructor.
        /// </summary>
        public TransactionData(string storeType, string gameCode, string platformId, string platformCode)
        {
            this.storeType = storeType;
            this.gameCode = gameCode;
            this.platformId = platformId;
            this.platformCode = platformCode;
            modeFlag = "FR";
        }

        public string getStoreType()
        {
            return this.storeType;
        }

        public string getGameCode()
        {
            return this.gameCode;
        }

        public string getPlatformId()
        {
            return this.platformId;
        }

        public string getPlatformCode()
        {
            return this.platformCode;
        }

        public string getItemId()
        {
            return this.itemId;
        }

        public string getWorldId()
        {
            return this.worldId;
        }

        public string getModeFlag()
        {
            return this.modeFlag;
        }

        public void setItemId(string itemId)
        {
            this.itemId = itemId;
        }

        public void setWorldId(string worldId)
        {
            this.worldId = worldId;
        }

        public void setModeFlag(string modeFlag)
        {
            this.modeFlag = modeFlag;
        }

        public void addParam(string k, string v)
        {
            // Dictionary.Add throws ArgumentException for a key that is already present, so each
            // key can be added only once. It throws NullReferenceException after addParams(null).
            param.Add(k, v);
        }

        public void addParams(Dictionary<string, string> vs)
        {
            // Replaces the whole set with the caller's dictionary rather than copying it, which
            // discards earlier addParam entries. Later addParam calls then change the caller's
            // dictionary too, and passing null makes toJSONString skip the payload.
            param = vs;
        }

        public Dictionary<string, string> getParams()
        {
            return param;
        }

        public string getParam(string k)
        {
            // Throws KeyNotFoundException when k was never added.
            return param[k];
        }

        public string toJSONString()
        {
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            try
            {
                JsonWriter jsonWriter = new JsonWriter(stringBuilder);
                jsonWriter.WriteObjectStart();

                jsonWriter.WritePropertyName(ItemKeys.STORE_CD);
                jsonWriter.Write(storeType);

                jsonWriter.WritePropertyName(ItemKeys.GAME_CD);
                jsonWriter.Write(gameCode);

                jsonWriter.WritePropertyName(ItemKeys.PLATFORM_ID);
                jsonWriter.Write(platformId);

                jsonWriter.WritePropertyName(ItemKeys.PLATFORM_CD);
                jsonWriter.Write(platformCode);

                jsonWriter.WritePropertyName(ItemKeys.ITEM_ID);
                jsonWriter.Write(itemId);

                jsonWriter.WritePropertyName(ItemKeys.WORLD_ID);
                jsonWriter.Write(worldId);

                jsonWriter.WritePropertyName(ItemKeys.MODE_FLAG);
                jsonWriter.Write(modeFlag);

                if (param != null && param.Count > 0)
                {
                    // Each pair becomes its own one-property object, in the dictionary's
                    // enumeration order. For example, parameters a=1 and b=2 give
                    // "payload":[{"a":"1"},{"b":"2"}].
                    jsonWriter.WritePropertyName(ItemKeys.PAYLOAD);
                    jsonWriter.WriteArrayStart();

                    foreach (KeyValuePair<string, string> pair in param)
                    {
                        jsonWriter.WriteObjectStart();
                        jsonWriter.WritePropertyName(pair.Key);
                        jsonWriter.Write(pair.Value);
                        jsonWriter.WriteObjectEnd();
                    }

                    jsonWriter.WriteArrayEnd();
                }

                jsonWriter.WriteObjectEnd();
            }
            catch (Exception e)
            {
                // On an exception, the partial text written so far is returned.
                Console.WriteLine(e.ToString());
            }

            return stringBuilder.ToString();
        }
    }
}
