using UnityEngine;

/// <summary>
/// 서버에서 받은 상점목록 db데이터들의 정보를 보관하는 구조체들
/// </summary>
namespace WWWResponse.Shop
{
    #region ▶server 상점product list 정보

    /// <summary>
    /// These are structs, so reading an element out of an array gives a copy; changes must be
    /// written back to the array slot to stick.
    /// </summary>
    [System.Serializable]
    public struct PackagesGroup
    {
        public Product_LvupPackage[] levelup_package_list;
        public Product_SpecialPackage[] special_package_list;
    }

    /// <summary>
    /// 상점 상품리스트 한개
    /// </summary>
    [System.Serializable]
    public struct Product
    {
        public int group_id;            //상품 그룹 ID  
        public int goods_id;            //상품그룹에 속한 상품ID
        public int goods_type;            //보상ID type (1:코인, 2:포인트)
        public int goods_value;         //보상ID value (코인Id, 포인트Id)
        public int goods_count;         //보상갯수
        public int stock;               //구매가능 수량
        /// <summary>
        /// Held as a long, while expire_time below is an int.
        /// </summary>
        public long next_refresh_time;  // 상품 재노출 일자
        public int buy_cnt;              // 상품구매량
        public int slot_no;   // 슬롯번호
        public int item_type;                //아이템 단가유형
        public int item_qty;                  //아이템금액
        public int price_type;          //재화타입
        public int price_value;         //재화가격
        public int expire_time;         //상품 노출 종료 일자
        /// <summary>
        /// May hold several IDs for one product.
        /// </summary>
        public int[] personal_card;      //운영툴에서 넘어온 유저양식 ID 
        public int spot_condition;//조건형유저양식 스팟출력 조건설계값

    }
    /// <summary>
    /// 카드판매 전용 구조체
    /// </summary>
    [System.Serializable]
    public struct Product_ExtendCard
    {
        public int faction_type; //진영타입
        public int chart_id;     //캐릭터id
        public long expire_time;  //만료 일자
        public int step;         //단계
    }
    /// <summary>
    /// 상품이 레벨업패키지일때
    /// </summary>
    [System.Serializable]
    public struct Product_LvupPackage
    {
        /// <summary>
        /// package_id ties this entry to the Resource_LvupPackage rows with the same package_id.
        /// </summary>
        public int goods_id;            //상품ID
        public int package_id;          //패키지ID
        public Reward[] reward_list;    //달성보상리스트
        /// <summary>
        /// One entry per level step; reward_state reports that step's state for this package.
        /// </summary>
        [System.Serializable]
        public struct Reward
        {
            public int level;           //단계
            public int reward_state;    //상품상태
        }
    }

    /// <summary>
    /// 상품이 스페셜패키지일때
    /// </summary>
    [System.Serializable]
    public struct Product_SpecialPackage
    {
        public int group_id;      // 그룹아이디
        public int goods_id;      // 상품아이디
        public bool is_bonus; // 리롤유무
        public int last_bonus_index;
        public Product_SpecialPackageItem[] item_list; // 상품리스트정보
        /// <summary>
        /// The item's index is kept as a field rather than taken from its array position.
        /// </summary>
        [System.Serializable]
        public struct Product_SpecialPackageItem
        {
            public int product_id; // 상품아이디
            public int index; // 인덱스
            public int buy_state; // 구매상태 ( 0 - 구매불가 1- 구매가능  2- 구매완료 )


        }
    }
    #endregion

    #region ▶screver 상점정보 속 resorce data 정보

    /// <summary>
    /// Fields are public and named in the server's snake_case because serialization maps them by
    /// name, so renaming a field silently leaves it at its default value.
    /// </summary>
    [System.Serializable]
    public struct ResourceGroup
    {
        public Resource_ShopGoods[] shop_goods;
        public Resource_Package[] package_list;
        public Resource_DailyPackage[] daily_package;
        public Resource_LvupPackage[] levelup_package;
        /// <summary>
        /// Unlike its neighbours this is a single value holding its own group and item arrays, not
        /// an array of entries.
        /// </summary>
        public Resource_SpecialPackage special_package;
        public Resource_TokenEventGoods[] coin_event_goods;
        public Resource_CardSlot[] shop_card_slot;
        public Resource_ExtendCard[] extend_card;
        public Resource_GoodsPreview[] goods_preview;
    }

    /// <summary>
    /// Each string carries the compressed form of the ResourceGroup field with the same name, so
    /// names and order should be kept in step with ResourceGroup when either changes.
    /// </summary>
    [System.Serializable]
    public struct ResourceGroup_Compress
    {
        public string shop_goods;
        public string package_list;
        public string daily_package;
        public string levelup_package;
        public string special_package;
        public string coin_event_goods;
        public string shop_card_slot;
        public string extend_card;
        public string goods_preview;
    }

    /// <summary>
    /// 코인 이벤트 상품
    /// </summary>
    [System.Serializable]
    public struct Resource_TokenEventGoods
    {
        public int coin_id;
        public int coin_value;
        public int goods_id;
        public int sort;
        public int goods_count;
        public string goods_open_img;
        public string details_info;
        public int event_id;
        public int display_tier_min;
        public string img_url;
        public int prefab_type;
        public int empty_display_option;
        public int goods_type;
        public int goods_value;
        public string spr_url;
        public int display_option;
        public int goods_stock;        
    }

    /// <summary>
    /// 코인 이벤트 상품 구매 내역
    /// </summary>
    [System.Serializable]
    public struct TokenProductHistory
    {
        public int goods_id; //구매상품 아이디        
        public int buy_count; //구매한 개수
    }
    /// <summary>
    /// Purchase history for one token event, keyed by event_no; each entry pairs a goods_id with
    /// how many were bought.
    /// </summary>
    [System.Serializable]
    public struct TokenProductState
    {        
        public int event_no;               
        public TokenProductHistory[] history;
    }

    /// <summary>
    /// 슬롯 설계서 리소스
    /// </summary>
    [System.Serializable]
    public struct Resource_CardSlot
    {
        public int goods_id;
        public int slot_no;
        public int slot_open_tier;
        public int slot_grade;
        public int slot_visible_tier;

    }

    /// <summary>
    /// 데일리 패키지 정보
    /// </summary>
    [System.Serializable]
    public struct Resource_DailyPackage
    {
        public int item_count;
        public int item_type;
        public int item_value;
        public int daily_package_id;
        public int day;
    }

    /// <summary>
    /// These names are camelCase while the matching Product_ExtendCard uses snake_case; each must
    /// keep the spelling the data uses.
    /// </summary>
    [System.Serializable]
    public struct Resource_ExtendCard
    {
        public int chartID;
        public int factionType;
        public int goodsID;
        public int step;
    }

    [System.Serializable]
    public struct Resource_GoodsPreview
    {
        public int goods_id;
        public long preview_start_time;
    }
        
    /// <summary>
    /// 상품이 LVUP 패키지일때 resource data
    /// </summary>
    [System.Serializable]
    public struct Resource_LvupPackage
    {
        public int item_type;
        public int item_value;
        public int item_count;
        public int package_id;
        public int level;
        public int faction;
    }

    /// <summary>
    /// 상품이 일반 패키지일때 resource data
    /// </summary>
    [System.Serializable]
    public struct Resource_Package
    {
        public int item_count;
        public int item_type;
        public int package_id;
        public int item_value;
    }


    /// <summary>
    /// 상품이 스페셜 패키지일때 설계서 데이터
    /// </summary>
    [System.Serializable]
    public struct Resource_SpecialPackage
    {
        public Resource_SpecialPackageGroup[] group; //스페셜 패키지 상품리스트
        public Resource_SpecialPackageItem[] item; //스페셜 패키지 상품리스트

        /// <summary>
        /// Holds exactly five product slots as separate fields, so a sixth slot needs three new
        /// fields here and in the data.
        /// </summary>
        [System.Serializable]
        public struct Resource_SpecialPackageGroup
        {
            public int special_package_id;
            public int slot_composition;
            public int same_product_bonus;
            public int main_chararacter_id;
            public string text_key;
            public int product1_grade;
            public int product1_number;
            public int product1_item;
            public int product2_grade;
            public int product2_number;
            public int product2_item;
            public int product3_grade;
            public int product3_number;
            public int product3_item;
            public int product4_grade;
            public int product4_number;
            public int product4_item;
            public int product5_grade;
            public int product5_number;
            public int product5_item;
        }

        /// <summary>
        /// 보상할 리소스정보
        /// </summary>
        [System.Serializable]
        public struct Resource_SpecialPackageItem
        {
            public int product_id;      // 상품아이디
            public int special_package_Id; // 그룹아이디
            public int item_type; // 보상아이템으로 0 - gold 1 - 포인트
            public int item_value; // 보상량
            public int item_count;  // 보상유닛수
            public int bonus_check;  //리롤시 제외가능여부
            public int same_product_check;  //패키지상품 리롤 시 동일상품중첩가능여부
            public int grade_type;
        }
    }
    #endregion
}
