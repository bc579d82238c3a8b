/*
 * Holds the item id and optional reserved text for the start of a purchase. Both are read from
 * JSON and written back, with both keys always present.
 */
using System;
using System.Text;
using LitJson;

namespace DraveLio.IAP
{
    /// <summary>
    /// PurchaseStartData
    /// </summary>
    public class PurchaseStartData
    {
        private string itemId = string.Empty;
        private string reserved = string.Empty;

        public PurchaseStartData(string json)
        {
            if (json == null)
                return;

            try
            {
                JsonData jsonData = JsonMapper.ToObject(json);

                // itemId is required. If it is missing, the exception is caught before reserved is
                // read, so both stay empty; a null json has the same effect.
                itemId = jsonData[ItemKeys.ITEM_ID].ToString();

                if (Utility.jsonDataContainsKey(jsonData, ItemKeys.RESERVED))
                {
                    reserved = jsonData[ItemKeys.RESERVED].ToString();
                }
            }
            catch (Exception e)
            {
                // The exception is only logged, so the caller sees empty values rather than an
                // error.
                Console.WriteLine(e.ToString());
            }
        }

        public string getReserved()
        {
            return this.reserved;
        }

        public string getItemId()
        {
            return this.itemId;
        }

        public string toJSONString()
        {
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            try
            {
                JsonWriter jsonWriter = new JsonWriter(stringBuilder);

                jsonWriter.WriteObjectStart();

                jsonWriter.WritePropertyName(ItemKeys.ITEM_ID);
                jsonWriter.Write(itemId);

                jsonWriter.WritePropertyName(ItemKeys.RESERVED);
                // reserved is written even when empty, so the output always has exactly these two
                // properties.
                jsonWriter.Write(reserved);

                jsonWriter.WriteObjectEnd();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }

            return stringBuilder.ToString();
        }
    }
}
