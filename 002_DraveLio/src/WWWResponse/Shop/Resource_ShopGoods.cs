namespace WWWResponse.Shop
{
    /// <summary>
    /// 상품이 일반 상품일때 resource data: one goods of the shop as the server describes it - what
    /// it gives, its price and how the price grows with each purchase, when and to whom it is
    /// shown, and its stock. Fields are named in the server's snake_case, since serialization maps
    /// them by name.
    /// </summary>
    [System.Serializable]
    public class Resource_ShopGoods
    {
        public int goods_id;
        public string google_id;
        public int goods_type;
        public int goods_value;
        public int goods_count;
        public int goods_bonus_count;
        public int goods_mail_send;
        public int category;
        public int price_type;
        public int price_value;
        public float price_sale;
        public int price_add;
        public int price_add_limit;
        public float bonus_rate;
        public int refresh_time;
        public int stock;
        public int total_stock;
        public bool is_limitted;
        public int display_form;
        public int display_tier;
        public int display_tier_max;
        public int display_faction;
        public string display_start;
        public string display_end;
        public int empty_display_option;
        public int new_goods_notice;
        public int recommend;
        public int ribbon;
        public int sort;
        public int package_show_text;
        public int resource_text_key;
        public string details_Info;
        public string spr_url;
        public string img_url;
    }
}
