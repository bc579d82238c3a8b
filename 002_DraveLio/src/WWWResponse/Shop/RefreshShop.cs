/*
 * Shop refresh payload. It holds the product list, coin shop history, resource and package groups,
 * extended cards and event slots, plus now, next_call_time, data_hash and new_master_data_flag.
 * Specific corrections come in three forms: an array, a decompress group and a compressed string.
 */
namespace WWWResponse.Shop
{
    public class RefreshShop : Empty
    {
        #region LOAD_PARAM
        public long          now;
        public string        data_hash;
        public int new_master_data_flag;
        public long          next_call_time;
        public Product[]     shop_list;
        public TokenProductState coin_shop_history;
        public ResourceGroup resource;
        public ResourceGroup_Compress resource_compress;
        public SpecificCorrection[] specific_correction;
        public SpecCorrectDecompressGroup specific_decompress_group;
        public string specific_correction_compress;
        public PackagesGroup packages;
        public Product_ExtendCard[] extend_card;
        public Event_Slot_Info[] shop_event_slot_info;        
        #endregion LOAD_PARAM
    }
}
