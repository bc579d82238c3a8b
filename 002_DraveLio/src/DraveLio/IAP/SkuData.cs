/*
 * Collects the parameters of a SKU list request and serializes them to JSON. Game code, source and
 * kind type are always written; the other values are added only when they are non-empty.
 */
using System;
using System.Text;
using LitJson;

namespace DraveLio.IAP
{
    public class SkuData
    {
        /// <summary>
        /// Fields start empty so that an unset optional value is left out of the JSON. A null
        /// passed in through the constructor or a setter throws at its Length check instead.
        /// </summary>
        private string storeType = string.Empty;
        private string gameCode = string.Empty;
        private string platformId = string.Empty;
        private string nationCode = string.Empty;
        private string languageCode = string.Empty;
        private string worldId = string.Empty;
        /// <summary>
        /// kindType and source default to IAPSku constants, so the two essential properties always
        /// have a value unless a setter replaces them.
        /// </summary>
        private string kindType = IAPSku.KIND_TYPE_DEFAULT;
        private string source = IAPSku.SKU_SOURCE_STORE;

        public SkuData(string storeType, string gameCode, string plaformId)
        {
            this.storeType = storeType;
            this.gameCode = gameCode;
            this.platformId = plaformId;
        }

        // Optional
        public void setStoreType(StoreType storeType)
        {
            // Stores the enum member's name; for example, StoreType.GooglePlay becomes
            // "GooglePlay".
            this.storeType = storeType.ToString();
        }

        // Optional
        public void setStoreType(string storeType)
        {
            this.storeType = storeType;
        }

        // Optional
        public void setPlatformId(string platformId)
        {
            this.platformId = platformId;
        }

        // Optional
        public void setNationCode(string nationCode)
        {
            this.nationCode = nationCode;
        }

        // Optional
        public void setLanguageCode(string languageCode)
        {
            this.languageCode = languageCode;
        }

        public void setKindType(string kindType)
        {
            this.kindType = kindType;
        }

        public void setSource(string source)
        {
            this.source = source;
        }

        public string toJSONString()
        {
            StringBuilder stringBuilder = new StringBuilder();
            try
            {
                JsonWriter jsonWriter = new JsonWriter(stringBuilder);
                // Property order is fixed: the three essential values first, then each optional
                // value that is non-empty.
                jsonWriter.WriteObjectStart();

                // The game code is written unconditionally, even when empty.
                jsonWriter.WritePropertyName(IAPSku.PARAM_GAME_CD);
                jsonWriter.Write(gameCode);

                // Essential
                jsonWriter.WritePropertyName(IAPSku.PARAM_SKU_SOURCE);
                jsonWriter.Write(source);

                // Essential
                jsonWriter.WritePropertyName(IAPSku.PARAM_KIND_TYPE);
                jsonWriter.Write(kindType);

                // Optional
                if (storeType.Length > 0)
                {
                    jsonWriter.WritePropertyName(IAPSku.PARAM_STORE_CD);
                    jsonWriter.Write(storeType);
                }

                // Optional
                if (platformId.Length > 0)
                {
                    jsonWriter.WritePropertyName(IAPSku.PARAM_PLATFORM_ID);
                    jsonWriter.Write(platformId);
                }

                // Optional
                if (nationCode.Length > 0)
                {
                    jsonWriter.WritePropertyName(IAPSku.PARAM_NATION_CD);
                    jsonWriter.Write(nationCode);
                }

                // Optional
                if (languageCode.Length > 0)
                {
                    jsonWriter.WritePropertyName(IAPSku.PARAM_LANG_CD);
                    jsonWriter.Write(languageCode);
                }

                // Optional
                if (worldId.Length > 0)
                {
                    jsonWriter.WritePropertyName(IAPSku.PARAM_WORLD_ID);
                    jsonWriter.Write(worldId);
                }

                jsonWriter.WriteObjectEnd();
            }
            catch (Exception e)
            {
                // A null optional value throws NullReferenceException at its Length check. The
                // catch logs it and returns the partial, unterminated text written so far.
                Console.WriteLine(e.ToString());
            }

            return stringBuilder.ToString();
        }
    }
}
