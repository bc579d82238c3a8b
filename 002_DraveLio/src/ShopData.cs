/*
 * Caches the shop catalogue and the player's shop state sent by the server, and answers shop
 * lookups for the rest of the game. ResetFromResponse is the main entry point. It records the data
 * hash and sync time, decompresses any compressed resource blocks, and passes each array to a
 * ReadFromResponse overload that rebuilds one table. Goods tables are read before the product,
 * preview and user-progress tables that look them up. Lists by category, type, recommendation and
 * token coin are built on first request and cached, and reloading their source data drops those
 * caches. Card slot and event slot data sit in static dictionaries that all instances share.
 * Further public overloads take store SKUs, level-up package progress and extension card progress.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using DraveLio.IAP;

public class ShopData
{
    /// <summary>
    /// Data hash of the last applied refresh. It stays empty until ResetFromResponse runs and is
    /// emptied again by Clear.
    /// </summary>
    private string hash = string.Empty;

    /// <summary>
    /// Upper bound used by GetPromotionHistory for positional access.
    /// </summary>
    public int PromotionHistoryCount { get { return dicPromotionHistory.Count; } }
    /// <summary>
    /// Promotion history keyed by product id. IsNewProductPromotion treats a product with no entry,
    /// or with an end_time already reached, as a new promotion.
    /// </summary>
    private ListMap<int, WWWResponse.PromotionProduct.Promotion> dicPromotionHistory = new ListMap<int, WWWResponse.PromotionProduct.Promotion>();
    public string Hash { get { return hash; } }
    /// <summary>
    /// Goods resource rows keyed by goods_id. The preview and product readers call GetResource on
    /// this table, so it must be filled before they run.
    /// </summary>
    private ListMap<int, WWWResponse.Shop.Resource_ShopGoods> shopGoodsTable = new ListMap<int, WWWResponse.Shop.Resource_ShopGoods>();
    /// <summary>
    /// Package rows grouped by package_id, since one package can have several rows.
    /// </summary>
    private ListMap<int, List<WWWResponse.Shop.Resource_Package>> packageTable = new ListMap<int, List<WWWResponse.Shop.Resource_Package>>();
    /// <summary>
    /// Preview products keyed by goods id. Only previews with a matching goods row are kept. They
    /// are appended to category and recommendation lists and included in the refresh-time scan.
    /// </summary>
    private ListMap<int, LocalProductData> previewTable = new ListMap<int, LocalProductData>();
    /// <summary>
    /// Live products keyed by ProductId. This is the source for every cached product list below.
    /// </summary>
    private ListMap<int, ProductData> productTable = new ListMap<int, ProductData>();
    /// <summary>
    /// Category and type caches built on demand by the GetProductList overloads. They are cleared
    /// whenever productTable is reloaded or partly replaced.
    /// </summary>
    private ListMap<ProductCategoryEnum, List<LocalProductData>> cachedCategoryTable = new ListMap<ProductCategoryEnum, List<LocalProductData>>();
    private ListMap<ProductEnum, List<ProductData>> cachedTypeTable = new ListMap<ProductEnum, List<ProductData>>();

    /// <summary>
    /// Specific correction rows keyed by pack_id.
    /// </summary>
    private ListMap<int, WWWResponse.Shop.SpecificCorrection> specialProbDic = new ListMap<int, WWWResponse.Shop.SpecificCorrection>();
    /// <summary>
    /// Server time of the last ResetFromResponse. It is passed to each product's GetRefreshTime as
    /// the base time.
    /// </summary>
    private long syncTime = 0L;

    /// <summary>
    /// Daily package rows grouped by daily_package_id.
    /// </summary>
    private Dictionary<int, List<WWWResponse.Shop.Resource_DailyPackage>> dailyPackageDic = new Dictionary<int, List<WWWResponse.Shop.Resource_DailyPackage>>();

    /// <summary>
    /// Holds the same list objects that lvupPackageTable stores as values, so sorting a list here
    /// also sorts it in the table.
    /// </summary>
    private List<List<WWWResponse.Shop.Resource_LvupPackage>> lvupPackageList = new List<List<WWWResponse.Shop.Resource_LvupPackage>>();
    private ListMap<int, List<WWWResponse.Shop.Resource_LvupPackage>> lvupPackageTable = new ListMap<int, List<WWWResponse.Shop.Resource_LvupPackage>>();
    /// <summary>
    /// Player progress on level-up packages, keyed by goods_id.
    /// </summary>
    private ListMap<int, LvupPackageUserData> lvupPackageUserTable = new ListMap<int, LvupPackageUserData>();

    /// <summary>
    /// Scratch package data. Groups are keyed by special_package_id, items by product_id and player
    /// products by goods_id.
    /// </summary>
    private ListMap<int, ScratchResourceGroupData> scratchResourceGroupList = new ListMap<int, ScratchResourceGroupData>();
    private ListMap<int, ScratchResourceItemData> scratchResourceItemList = new ListMap<int, ScratchResourceItemData>();
    private ListMap<int, ScratchProductData> scratchProductList = new ListMap<int, ScratchProductData>();

    /// <summary>
    /// Token event goods keyed by goods_id. The next table caches the goods of each coin id and is
    /// emptied whenever these goods are reloaded.
    /// </summary>
    private ListMap<int, TokenEventProductData> tokenEventProductTable = new ListMap<int, TokenEventProductData>();
    private ListMap<int, List<TokenEventProductData>> cachedEventGroupTable = new ListMap<int, List<TokenEventProductData>>();

    /// <summary>
    /// Player extension card progress. The next table holds the property rows grouped by CHART_ID;
    /// each group is sorted, and the groups are ordered by chart id.
    /// </summary>
    private List<ExtendCardUserData> extendCardUserList = new List<ExtendCardUserData>();
    private ListMap<int, List<ExtendCardProperty>> extendCardDataTable = new ListMap<int, List<ExtendCardProperty>>();

    /// <summary>
    /// Set by Invalidate and cleared by ResetFromResponse. While set, SetHash asks for a refresh
    /// even when the hash is unchanged.
    /// </summary>
    private bool isInvalidated;

    /// <summary>
    /// Store SKUs keyed by item id. It stays null until the first SKU list is read, which is why
    /// GetSKUData checks for null.
    /// </summary>
    private ListMap<string, IAPSku> purchaseDic;

    public long SyncTime
    {
        get { return syncTime; }
    }


    /// <summary>
    /// Static, so every instance shares it. It is rebuilt whenever a refresh contains
    /// shop_card_slot rows.
    /// </summary>
    private static Dictionary<int, CardSlotData> cardSlotDic = new Dictionary<int, CardSlotData>();

    //슬롯 열림, 잠김 체크
    public static bool CheckOpenSlot(int slotNo)
    {
        // A slot counts as open when its openTier is at or below the player's highest tier, and
        // unknown slots count as closed. Example: openTier 3 with HighestTier 5 returns true.
        int currTier = MainSystem.user.HighestTier;

        if (cardSlotDic.ContainsKey(slotNo))
        {
            //티어 팝업에서 마지막 티어 직접 오픈한 경우는 마지막 전까지 오픈한걸로 표시
            if (cardSlotDic[slotNo].openTier == currTier && (int)slotNo == MainSystem.user.Delayed.UnlockCardTabSlot)
            {
                // For the slot recorded in UnlockCardTabSlot, an openTier exactly equal to the
                // current tier still reads as locked.
                return false;
            }
            return (cardSlotDic[slotNo].openTier <= currTier);
        }

        return false;
    }

    //슬롯에 존재하는 grade 정보
    public static List<CardGradeEnum> GetCardGradeInSlot(int _slotNo)
    {
        // Returns the stored list itself, sorted ascending by grade value, so any change a caller
        // makes alters the cached slot. An unknown slot gives null.
        if (cardSlotDic.ContainsKey(_slotNo))
        {
            return cardSlotDic[_slotNo].existGradeListInSlot;
        }
        return null;
    }

    public static int GetOpenTierInSlot(int _slotNo)
    {
        // Returns -1 for an unknown slot, the same value a CardSlotData holds before any row is
        // added.
        if (cardSlotDic.ContainsKey(_slotNo))
        {
            return cardSlotDic[_slotNo].openTier;
        }

        return -1;
    }

    public static int GetUnlockSlot(int _tier)
    {
        // Returns the first slot, in the dictionary's enumeration order, whose openTier equals the
        // given tier. Returns -1 if there is none.
        foreach (var slotNo in cardSlotDic.Keys)
        {
            if (_tier == cardSlotDic[slotNo].openTier)
            {
                return (int)slotNo;
            }
        }

        return -1;
    }

    /// <summary>
    /// Merges all rows that share one slot number. openTier keeps the highest slot_visible_tier
    /// seen, and the grade list collects each distinct grade once.
    /// </summary>
    class CardSlotData
    {
        public int openTier = -1;
        public List<CardGradeEnum> existGradeListInSlot = new List<CardGradeEnum>();

        public void AddData(WWWResponse.Shop.Resource_CardSlot _data)
        {
            // Example: rows with tiers 2 and then 4 leave openTier at 4, and a later row with tier
            // 3 does not lower it.
            if (openTier < _data.slot_visible_tier)
            {
                openTier = _data.slot_visible_tier;
            }

            CardGradeEnum gradeEnum = (CardGradeEnum)_data.slot_grade;
            if (existGradeListInSlot.Contains(gradeEnum) == false)
            {
                existGradeListInSlot.Add(gradeEnum);
            }
        }

        public void Sort()
        {
            // Orders grades ascending by numeric value. It is called once every row for the slot
            // has been added.
            existGradeListInSlot.Sort((l, r) => (int)l - (int)r);
        }
    }

    /// <summary>
    /// Static and public, keyed by slotNo, and rebuilt on each refresh that contains
    /// shop_event_slot_info.
    /// </summary>
    public static Dictionary<int, CardEventSlotInfo> eventSlotInfo = new Dictionary<int, CardEventSlotInfo>();

    /// <summary>
    /// Flat copy of one event slot row, filled field by field from the response.
    /// </summary>
    public class CardEventSlotInfo
    {
        public long eventDateStart;
        public long eventDateEnd;
        public int goodsId;
        public int slotNo;
        public int eventTier;

        public int priceType;
        public int priceValue;

        public int itemType;
        public int itemValue;
        public int itemCount;

        public float discountRate;

        public int ribbon;
        
        public CardEventSlotInfo(WWWResponse.Shop.Event_Slot_Info _data)
        {
            eventDateStart = _data.eventDateStart; //long
            eventDateEnd = _data.eventDateEnd; //long
            goodsId = _data.goodsId;
            slotNo = _data.slotNo;
            eventTier = _data.eventTier;
            priceType = _data.priceType;
            priceValue = _data.priceValue;
            itemType = _data.itemType;
            itemValue = _data.itemValue;
            itemCount = _data.itemCount;
            discountRate = _data.discountRate;
            ribbon = _data.ribbon;
        }
    }


    /// <summary>
    /// Creates an entry when none exists and then overwrites its id and end time. Repeated calls
    /// for one product therefore keep a single entry holding the latest end time.
    /// </summary>
    public void SetPromotionHistory(int _product_id, long _end_time)
    {
        if (!dicPromotionHistory.ContainsKey(_product_id))
        {
            dicPromotionHistory.Add(_product_id, new WWWResponse.PromotionProduct.Promotion());
        }
        dicPromotionHistory[_product_id].product_id = _product_id;
        dicPromotionHistory[_product_id].end_time = _end_time;
    }

    /// <summary>
    /// Positional access over the history map. Any index outside 0 to count minus 1 returns null.
    /// </summary>
    public WWWResponse.PromotionProduct.Promotion GetPromotionHistory(int index)
    {
        if (0 <= index && index < PromotionHistoryCount)
        {
            return dicPromotionHistory.GetAt(index);
        }

        return null;
    }

    public void UpdatePromotionHistory(WWWResponse.PromotionProduct _promotionHistory)
    {
        // Cleared before the null check, so a null response leaves the history empty.
        dicPromotionHistory.Clear();

        if (_promotionHistory == null)
        {
            return;
        }

        for (int i = 0; i < _promotionHistory.arrProduct.Length; i++)
        {
            WWWResponse.PromotionProduct.Promotion data = _promotionHistory.arrProduct[i];

            // When a product_id repeats, the first row is kept and later rows are ignored.
            if (!dicPromotionHistory.ContainsKey(data.product_id))
            {
                dicPromotionHistory.Add(data.product_id, data);
            }
        }
    }

    /// <summary>
    /// Resets the hash, the level-up tables and the scratch tables only. The other tables keep
    /// their data until the next read replaces them.
    /// </summary>
    public void Clear()
    {
        hash = string.Empty;

        // Inner lists are cleared before the outer containers. Because the list and the table hold
        // the same list objects, the second loop finds them already empty.
        for (int i = 0; i < lvupPackageList.Count; i++)
        {
            lvupPackageList[i].Clear();
        }
        lvupPackageList.Clear();

        for (int i = 0; i < lvupPackageTable.Count; i++)
        {
            lvupPackageTable.GetAt(i).Clear();
        }
        lvupPackageTable.Clear();

        lvupPackageUserTable.Clear();

        scratchProductList.Clear();
        scratchResourceItemList.Clear();
        scratchResourceGroupList.Clear();
    }

    public void SetHash(string _hash)
    {
        // Compares the hash ordinally. The stored hash is only changed by ResetFromResponse and
        // Clear, not here.
        if (!string.Equals(hash, _hash, StringComparison.Ordinal) || isInvalidated == true)
        {
            // The refresh request is skipped when no main menu exists.
            if (MainSystem.ui.main.Menu != null)
            {
                MainSystem.ui.main.Menu.RefreshShop(PriorityEnum.HIGH);
            }
        }
    }

    /// <summary>
    /// Makes the next SetHash call request a refresh even with an identical hash, until
    /// ResetFromResponse clears the flag.
    /// </summary>
    public void Invalidate()
    {
        isInvalidated = true;
    }

    public void ResetFromResponse(WWWResponse.Shop.RefreshShop _response)
    {
        // Hash, sync time and the flag are set before any table is read.
        hash = _response.data_hash;
        syncTime = TimerManager.currServerTime;
        isInvalidated = false;

        // Resources are read before specific corrections.
        ReadResourceFromCompress(_response);
        ReadSpecificProbFromCompress(_response);
    }

    /// <summary>
    /// Collects each non-empty compressed block under its field name and decompresses them together
    /// under the "resource" key. The resulting JSON is parsed as a RefreshShop, and its resource
    /// group replaces the plain one. If nothing is compressed, or parsing yields null, the
    /// uncompressed _response.resource is used.
    /// </summary>
    private void ReadResourceFromCompress(WWWResponse.Shop.RefreshShop _response)
    {
        List<KeyValuePair<string, string>> arrAdditional = new List<KeyValuePair<string, string>>();
        if (!string.IsNullOrEmpty(_response.resource_compress.shop_goods))
        {
            arrAdditional.Add(new KeyValuePair<string, string>("shop_goods", _response.resource_compress.shop_goods));
        }

        if (!string.IsNullOrEmpty(_response.resource_compress.package_list))
        {
            arrAdditional.Add(new KeyValuePair<string, string>("package_list", _response.resource_compress.package_list));
        }

        if (!string.IsNullOrEmpty(_response.resource_compress.daily_package))
        {
            arrAdditional.Add(new KeyValuePair<string, string>("daily_package", _response.resource_compress.daily_package));
        }

        if (!string.IsNullOrEmpty(_response.resource_compress.levelup_package))
        {
            arrAdditional.Add(new KeyValuePair<string, string>("levelup_package", _response.resource_compress.levelup_package));
        }

        if (!string.IsNullOrEmpty(_response.resource_compress.special_package))
        {
            arrAdditional.Add(new KeyValuePair<string, string>("special_package", _response.resource_compress.special_package));
        }

        if (!string.IsNullOrEmpty(_response.resource_compress.coin_event_goods))
        {
            arrAdditional.Add(new KeyValuePair<string, string>("coin_event_goods", _response.resource_compress.coin_event_goods));
        }

        if (!string.IsNullOrEmpty(_response.resource_compress.shop_card_slot))
        {
            arrAdditional.Add(new KeyValuePair<string, string>("shop_card_slot", _response.resource_compress.shop_card_slot));
        }

        if (!string.IsNullOrEmpty(_response.resource_compress.extend_card))
        {
            arrAdditional.Add(new KeyValuePair<string, string>("extend_card", _response.resource_compress.extend_card));
        }

        if (!string.IsNullOrEmpty(_response.resource_compress.goods_preview))
        {
            arrAdditional.Add(new KeyValuePair<string, string>("goods_preview", _response.resource_compress.goods_preview));
        }

        WWWResponse.Shop.ResourceGroup resourceGroup = _response.resource;
        if (arrAdditional.Count > 0)
        {
            string resourceParse = WWWHelper.Decompress("resource", arrAdditional.ToArray());
            WWWResponse.Shop.RefreshShop newRes = UnityEngine.JsonUtility.FromJson<WWWResponse.Shop.RefreshShop>(resourceParse);

            if (newRes != null)
            {
                resourceGroup = newRes.resource;
            }
        }

        // Order matters: shop_goods comes first because the preview and product readers call
        // GetResource. Coin goods come before coin_shop_history, because history only updates
        // goods that are already loaded.
        ReadFromResponse(resourceGroup.shop_goods);
        ReadFromResponse(resourceGroup.package_list);
        ReadFromResponse(resourceGroup.goods_preview);
        // Player-state arrays come from _response itself, not from the resource group. Passing
        // true replaces productTable instead of appending to it.
        ReadFromResponse(_response.shop_list, true);
        ReadFromResponse(resourceGroup.daily_package);
        ReadFromResponse(resourceGroup.levelup_package);
        // Level-up package resources are read before player progress on them.
        ReadFromResponse(_response.packages.levelup_package_list, true);
        ReadFromResponse(resourceGroup.special_package.group);
        ReadFromResponse(resourceGroup.special_package.item);
        ReadFromResponse(_response.packages.special_package_list);
        ReadFromResponse(resourceGroup.coin_event_goods);
        ReadFromResponse(_response.coin_shop_history);
        ReadFromResponse(resourceGroup.shop_card_slot);
        ReadFromResponse(_response.shop_event_slot_info);

        // Extension card resources must precede the player data, because FindExtendCardGoodsId
        // looks the goods up in extendCardDataTable.
        ReadFromResponse(resourceGroup.extend_card);
        ReadFromResponse(_response.extend_card);

        // Runs after every table is filled, so the promotion history load and the alarm updates
        // see the new products.
        WWWHelper.LoadPromotionHistory();

        MainSystem.alarm.SetNewProductPromotion();
        MainSystem.alarm.SetSpecialEventDiscount();
    }

    /// <summary>
    /// When a compressed block exists, only the decompressed data is used. If parsing yields null,
    /// the correction table is left unchanged.
    /// </summary>
    private void ReadSpecificProbFromCompress(WWWResponse.Shop.RefreshShop res)
    {
        if (!string.IsNullOrEmpty(res.specific_correction_compress))
        {
            List<KeyValuePair<string, string>> arrAdditional = new List<KeyValuePair<string, string>>();
            arrAdditional.Add(new KeyValuePair<string, string>("specific_correction", res.specific_correction_compress));
            string specificProbParse = WWWHelper.Decompress("specific_decompress_group", arrAdditional.ToArray());
            WWWResponse.Shop.RefreshShop newRes = UnityEngine.JsonUtility.FromJson<WWWResponse.Shop.RefreshShop>(specificProbParse);

            if (newRes != null)
            {
                ReadFromResponse(newRes.specific_decompress_group.specific_correction);
            }
        }
        else
        {
            // Without a compressed block, the plain array is read. A null or empty array keeps the
            // old table.
            ReadFromResponse(res.specific_correction);
        }
    }

    private void ReadFromResponse(WWWResponse.Shop.Resource_ShopGoods[] _dataList)
    {
        // A null or empty array leaves the current table untouched. Most of the table readers
        // below follow the same rule.
        if (_dataList == null || _dataList.Length <= 0)
        {
            return;
        }

        shopGoodsTable.Clear();
        for (int i = 0; i < _dataList.Length; i++)
        {
            shopGoodsTable.Add(_dataList[i].goods_id, _dataList[i]);
        }
    }

    private void ReadFromResponse(WWWResponse.Shop.Resource_Package[] _dataList)
    {
        if (_dataList == null || _dataList.Length <= 0)
        {
            return;
        }

        // Existing package lists are emptied but not removed. A package id missing from the new
        // data stays as a key, and GetPackage returns an empty list for it rather than null.
        for (int i = 0; i < packageTable.Count; i++)
        {
            packageTable.GetAt(i).Clear();
        }

        for (int i = 0; i < _dataList.Length; i++)
        {
            if (!packageTable.ContainsKey(_dataList[i].package_id))
            {
                packageTable.Add(_dataList[i].package_id, new List<WWWResponse.Shop.Resource_Package>());
            }

            packageTable[_dataList[i].package_id].Add(_dataList[i]);
        }
    }

    private void ReadFromResponse(WWWResponse.Shop.Resource_GoodsPreview[] _dataList)
    {
        if (_dataList == null || _dataList.Length <= 0)
        {
            return;
        }

        // A preview whose goods_id has no goods row is skipped.
        previewTable.Clear();
        for (int i = 0; i < _dataList.Length; i++)
        {
            WWWResponse.Shop.Resource_GoodsPreview preview = _dataList[i];
            WWWResponse.Shop.Resource_ShopGoods shopGoods = GetResource(preview.goods_id);

            if (shopGoods != null)
            {
                // Assigned by key, so a repeated goods_id keeps the later row.
                previewTable[preview.goods_id] = new LocalProductData(preview, shopGoods);
            }
        }
    }

    private void ReadFromResponse(WWWResponse.Shop.Product[] _dataList, bool _isInit)
    {
        if( _dataList == null || _dataList.Length <= 0)
        {
            return;
        }
        // With _isInit false, new products are added to the existing table. ReplaceFromResponse
        // uses this after removing one category.
        if (_isInit == true)
        {
            productTable.Clear();
        }

        // All derived caches are dropped on every product read, whether or not the table was
        // cleared.
        cachedRecommandList = null;
        cachedCategoryTable.Clear();
        cachedTypeTable.Clear();

        for (int i = 0; i < _dataList.Length; i++)
        {
            WWWResponse.Shop.Product product = _dataList[i];
            WWWResponse.Shop.Resource_ShopGoods shopGoods = GetResource(product.goods_id);

            ProductData pdata = null;

            if (shopGoods != null)
            {
                // Both booster types become CardProductData, which carries the SlotNo used for
                // per-slot filtering in GetProductList. The extend variant also sets the card tab
                // bonus alarm.
                if (product.goods_type == (int)ProductEnum.CardBooster)
                {
                    pdata = new CardProductData(product, shopGoods);
                }
                else if (product.goods_type == (int)ProductEnum.CardBoosterExtend)
                {
                    pdata = new CardProductData(product, shopGoods);
                    MainSystem.alarm.SetCardTabBonusProduct(1);
                }
                else
                {
                    pdata = new ProductData(product, shopGoods);
                }

                // A product whose goods row is missing is skipped entirely.
                productTable.Add(pdata.ProductId, pdata);
            }
        }
    }

    private void ReadFromResponse(WWWResponse.Shop.SpecificCorrection[] _dataList)
    {
        if (_dataList == null || _dataList.Length <= 0)
        {
            return;
        }

        // Replaced wholesale, keyed by pack_id.
        specialProbDic.Clear();
        for (int i = 0; i < _dataList.Length; i++)
        {
            specialProbDic.Add(_dataList[i].pack_id, _dataList[i]);
        }
    }

    private void ReadFromResponse(WWWResponse.Shop.Resource_DailyPackage[] _dataList)
    {
        if (_dataList == null || _dataList.Length <= 0)
        {
            return;
        }
        dailyPackageDic.Clear();

        for (int i = 0; i < _dataList.Length; i++)
        {
            WWWResponse.Shop.Resource_DailyPackage data = _dataList[i];
            List<WWWResponse.Shop.Resource_DailyPackage> list = null;

            // Rows are grouped by daily_package_id, and the first row seen for an id creates its
            // list.
            if (!dailyPackageDic.TryGetValue(data.daily_package_id, out list))
            {
                list = dailyPackageDic[data.daily_package_id] = new List<WWWResponse.Shop.Resource_DailyPackage>();
            }

            list.Add(data);
        }
    }

    public List<WWWResponse.Shop.Resource_DailyPackage> GetDailyPackageList(int _packageId)
    {
        List<WWWResponse.Shop.Resource_DailyPackage> dailyPackageData = null;
        // Returns null for an unknown package id.
        dailyPackageDic.TryGetValue(_packageId, out dailyPackageData);
        return dailyPackageData;
    }

    private void ReadFromResponse(WWWResponse.Shop.Resource_LvupPackage[] _dataList)
    {
        if (_dataList == null || _dataList.Length <= 0)
        {
            return;
        }

        // Both containers are emptied. The next loop refills them with the same new list objects.
        lvupPackageList.Clear();
        lvupPackageTable.Clear();

        for (int i = 0; i < _dataList.Length; i++)
        {
            WWWResponse.Shop.Resource_LvupPackage data = _dataList[i];
            List<WWWResponse.Shop.Resource_LvupPackage> list = null;

            if (!lvupPackageTable.TryGetValue(data.package_id, out list))
            {
                list = new List<WWWResponse.Shop.Resource_LvupPackage>();
                lvupPackageList.Add(list);
                lvupPackageTable[data.package_id] = list;
            }

            list.Add(data);
        }

        // Each group is sorted by ascending level, so the first element is always the lowest
        // level. GetLvupPackageFactionId and GetCurrentLvupPackage rely on this. Example: rows at
        // levels 10, 5 and 20 become 5, 10, 20.
        for (int i = 0; i < lvupPackageList.Count; i++)
        {
            lvupPackageList[i].Sort((_a, _b) =>
            {
                return _a.level.CompareTo(_b.level);
            });
        }
    }

    public void ReadFromResponse(WWWResponse.Shop.Product_LvupPackage[] _dataList, bool _isInit)
    {
        // Only null is ignored here. An empty array with _isInit true still clears the table.
        // Without _isInit, entries are replaced one goods_id at a time.
        if (_dataList != null)
        {
            if (_isInit)
            {
                lvupPackageUserTable.Clear();
            }

            for (int i = 0; i < _dataList.Length; i++)
            {
                WWWResponse.Shop.Product_LvupPackage data = _dataList[i];
                lvupPackageUserTable[data.goods_id] = new LvupPackageUserData(data);
            }
        }
    }

    public List<WWWResponse.Shop.Resource_LvupPackage> GetLvupPackage(int _packageId)
    {
        List<WWWResponse.Shop.Resource_LvupPackage> result = null;
        lvupPackageTable.TryGetValue(_packageId, out result);
        return result;
    }

    public int GetLvupPackageFactionId(int _packageId)
    {
        // Returns the faction of the lowest-level row, or 0 when the package is unknown or empty.
        List<WWWResponse.Shop.Resource_LvupPackage> list = GetLvupPackage(_packageId);
        if (list == null || list.Count <= 0) return 0;
        return list[0].faction;
    }

    public LvupPackageUserData GetLvupPackageUser(int _productId)
    {
        LvupPackageUserData result = null;
        lvupPackageUserTable.TryGetValue(_productId, out result);
        return result;
    }

    /// <summary>
    /// A package counts as complete only when player data exists and every level in it is sold out.
    /// With no player data the result is false.
    /// </summary>
    public bool IsLvupPackageComplete(IProductData _pdata)
    {
        List<WWWResponse.Shop.Resource_LvupPackage> list = GetLvupPackage(_pdata.ProductValue);
        LvupPackageUserData userPackage = GetLvupPackageUser(_pdata.ProductId);
        if (userPackage == null) return false;

        for (int i = 0; i < list.Count; i++)
        {
            if (userPackage.IsSoldOut(list[i].level) == false)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// True when the term is active, player data exists, and some level the player's faction level
    /// has reached is not yet sold out. Example: levels 5 and 10, faction level 7 and level 5
    /// unsold gives true.
    /// </summary>
    public bool IsLvupPackageRewardAvailable(IProductData _pdata)
    {
        if (_pdata == null) return false;
        if (MainSystem.user.IsTermActivated(_pdata) == false) return false;

        List<WWWResponse.Shop.Resource_LvupPackage> list = GetLvupPackage(_pdata.ProductValue);
        LvupPackageUserData userPackage = GetLvupPackageUser(_pdata.ProductId);

        if (userPackage != null)
        {
            for (int i = 0; i < list.Count; i++)
            {
                WWWResponse.Shop.Resource_LvupPackage resource = list[i];
                if (MainSystem.user.GetLevel(resource.faction) >= resource.level &&
                    userPackage.IsSoldOut(resource.level) == false)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public ProductData GetCurrentLvupPackage(int _factionId)
    {
        // Chooses, among this faction's level-up products that are not complete, the one whose
        // lowest level is smallest. Returns null if none qualifies.
        List<ProductData> pdataList = GetProductList(ProductEnum.LevelUpPackage);

        int factionLevel = 0;
        ProductData result = null;

        for (int i = 0; i < pdataList.Count; i++)
        {
            ProductData pdata = pdataList[i];
            List<WWWResponse.Shop.Resource_LvupPackage> list = GetLvupPackage(pdata.ProductValue);

            if (list != null && list.Count > 0 && list[0].faction == _factionId)
            {
                if (IsLvupPackageComplete(pdata) == true)
                {
                    continue;
                }

                int level = list[0].level;

                // The null check makes the first candidate win regardless of the 0 start value. On
                // equal levels the earlier product is kept.
                if (result == null || level < factionLevel)
                {
                    factionLevel = level;
                    result = pdata;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Applies one special package after a purchase without clearing the other scratch products.
    /// </summary>
    public void ResetFromResponse(WWWResponse.BuySpecialPackageItem res)
    {
        ReadSpecialPackageProduct(res.special_package_list);
    }

    private void ReadFromResponse(WWWResponse.Shop.Resource_SpecialPackage.Resource_SpecialPackageGroup[] _dataList)
    {
        if (_dataList == null || _dataList.Length <= 0)
        {
            return;
        }

        // Groups are keyed by special_package_id and replaced wholesale.
        scratchResourceGroupList.Clear();
        for (int i = 0; i < _dataList.Length; i++)
        {
            scratchResourceGroupList.Add(_dataList[i].special_package_id, new ScratchResourceGroupData(_dataList[i]));
        }
    }

    private void ReadFromResponse(WWWResponse.Shop.Resource_SpecialPackage.Resource_SpecialPackageItem[] _dataList)
    {
        if (_dataList == null || _dataList.Length <= 0)
        {
            return;
        }

        // Items are keyed by product_id and replaced wholesale.
        scratchResourceItemList.Clear();
        for (int i = 0; i < _dataList.Length; i++)
        {
            scratchResourceItemList.Add(_dataList[i].product_id, new ScratchResourceItemData(_dataList[i]));
        }
    }

    private void ReadFromResponse(WWWResponse.Shop.Product_SpecialPackage[] _dataList)
    {
        // Only null is ignored, so an empty array clears every scratch product.
        if (_dataList == null)
        {
            return;
        }

        scratchProductList.Clear();
        for (int i = 0; i < _dataList.Length; i++)
        {
            ReadSpecialPackageProduct(_dataList[i]);
        }
    }

    private void ReadSpecialPackageProduct(WWWResponse.Shop.Product_SpecialPackage _data)
    {
        // Remove followed by Add replaces any earlier entry for the same goods_id.
        if (scratchProductList.ContainsKey(_data.goods_id))
        {
            scratchProductList.Remove(_data.goods_id);
        }

        scratchProductList.Add(_data.goods_id, new ScratchProductData(_data));
    }

    public ScratchResourceGroupData GetScratchResourceGroupData(int goodsId)
    {
        if (scratchResourceGroupList.ContainsKey(goodsId))
        {
            return scratchResourceGroupList[goodsId];
        }

        return null;
    }

    public ScratchResourceItemData GetScratchResourceItemData(int _productId)
    {
        if (scratchResourceItemList.ContainsKey(_productId))
        {
            return scratchResourceItemList[_productId];
        }

        return null;
    }

    /// <summary>
    /// Adds to the caller's list without clearing it. Every item whose GROUP_ID equals the argument
    /// is appended.
    /// </summary>
    public void GetScratchResourceItemList(int _productId, ref List<ScratchResourceItemData> _list)
    {
        for (int i = 0; i < scratchResourceItemList.Count; i++)
        {
            if (_productId == scratchResourceItemList.GetAt(i).GROUP_ID)
            {
                _list.Add(scratchResourceItemList.GetAt(i));
            }
        }
    }

    /// <summary>
    /// Collects the product ids of all items with the same ITEM_TYPE and ITEM_VALUE as the given
    /// item, including that item if it is stored.
    /// </summary>
    public void GetScratchResourceItemProductIdList(ScratchResourceItemData _itemData, ref List<int> _productIdList)
    {
        for (int i = 0; i < scratchResourceItemList.Count; i++)
        {
            if (_itemData.ITEM_TYPE == scratchResourceItemList.GetAt(i).ITEM_TYPE &&
                _itemData.ITEM_VALUE == scratchResourceItemList.GetAt(i).ITEM_VALUE)
            {
                _productIdList.Add(scratchResourceItemList.GetAt(i).PRODUCT_ID);
            }
        }
    }

    public ScratchProductData GetScratchProductData(int goodsId)
    {
        if (scratchProductList.ContainsKey(goodsId))
        {
            return scratchProductList[goodsId];
        }

        return null;
    }

    private void ReadFromResponse(WWWResponse.Shop.Resource_TokenEventGoods[] _dataList)
    {
        if (_dataList == null || _dataList.Length <= 0)
        {
            return;
        }

        // The per-coin cache is cleared together with the goods, so GetTokenEventProduct never
        // returns lists built from replaced goods.
        tokenEventProductTable.Clear();
        cachedEventGroupTable.Clear();   

        for (int i = 0; i < _dataList.Length; i++)
        {
            TokenEventProductData bonusData = new TokenEventProductData(_dataList[i]);
            tokenEventProductTable.Add(_dataList[i].goods_id, bonusData);
        }
    }

    private void ReadFromResponse(WWWResponse.Shop.TokenProductState _data)
    {
        // Only buy counts are updated. History for goods that are not loaded is ignored.
        if (_data.history == null)
            return;

        for (int i = 0; i < _data.history.Length; i++)
        {
            WWWResponse.Shop.TokenProductHistory history = _data.history[i];

            if (tokenEventProductTable.ContainsKey(history.goods_id) == true)
            {
                tokenEventProductTable[history.goods_id].BuyCount = history.buy_count;
            }
        }
    }

    private void ReadFromResponse(WWWResponse.Shop.Resource_CardSlot[] _dataList)
    {
        if (_dataList == null)
            return;

        // Clears the static slot data shared by all instances, then merges every row into its
        // slot.
        cardSlotDic.Clear();
        for (int i = 0, cnt=_dataList.Length; i < cnt; i++)
        {
            int slotNo = _dataList[i].slot_no;
            if (!cardSlotDic.ContainsKey(slotNo))
            {
                cardSlotDic[slotNo] = new CardSlotData();
            }
            cardSlotDic[slotNo].AddData(_dataList[i]);
        }

        // Sorting happens after all rows are merged, so each slot's grade order is final.
        foreach (var key in cardSlotDic.Keys)
        {
            cardSlotDic[key].Sort();
        }
    }

    private void ReadFromResponse(WWWResponse.Shop.Event_Slot_Info[] _dataList)
    {
        if (_dataList == null)
            return;

        // Dictionary.Add throws if a slotNo appears twice in one response.
        eventSlotInfo.Clear();
        for (int i = 0, cnt = _dataList.Length; i< cnt; i++)
        {
            eventSlotInfo.Add(_dataList[i].slotNo, new CardEventSlotInfo(_dataList[i]));
        }
    }
    
    public void ReadFromResponse(WWWResponse.Shop.Product_ExtendCard[] _dataList)
    {
        // Rebuilds the player list. Each entry's GoodsId is resolved from extendCardDataTable, so
        // resources must be loaded first.
        if (_dataList != null)
        {
            extendCardUserList.Clear();
            for (int i = 0; i < _dataList.Length; i++)
            {
                ExtendCardUserData userData = new ExtendCardUserData(_dataList[i]);
                userData.GoodsId = FindExtendCardGoodsId(userData.ChartId, userData.Step);
                extendCardUserList.Add(userData);
            }
        }
    }
    
    public void ReadFromResponse(WWWResponse.Shop.Resource_ExtendCard[] _dataList)
    {
        if (_dataList == null)
        {
            return;
        }

        // Rows are grouped by CHART_ID. Each group is then sorted with its element type's own
        // comparison.
        extendCardDataTable.Clear();
        for (int i = 0; i < _dataList.Length; i++)
        {
            ExtendCardProperty property = new ExtendCardProperty(_dataList[i]);
            List<ExtendCardProperty> list;
            if (extendCardDataTable.TryGetValue(property.CHART_ID, out list) == false)
            {
                list = new List<ExtendCardProperty>();
                extendCardDataTable.Add(property.CHART_ID, list);
            }
            list.Add(property);
        }

        for (int i = 0; i < extendCardDataTable.Count; i++)
        {
            extendCardDataTable.GetAt(i).Sort();
        }

        // Groups are ordered by the chart id of their first element, so positional scans such as
        // FindNextExtendCardGoodsId run in chart id order.
        extendCardDataTable.Sort((_l, _r) =>
        {
            ExtendCardProperty p = _l[0];
            int result = p.CHART_ID.CompareTo(_r[0].CHART_ID);
            return result;
        });
    }

    public int FindExtendCardGoodsId(int _chartId, int _step)
    {
        List<ExtendCardProperty> list = GetExtendCardDataList(_chartId);
        if (list == null)
        {
            return -1;
        }

        // Step 0 maps to the last entry of the sorted group. Other steps need an exact STEP match.
        // Example: steps 1, 2, 3 with step 2 give step 2's goods; step 0 gives the last entry. An
        // unknown chart or step returns -1.
        if (_step == 0)
        {
            return list[list.Count - 1].GOODS_ID;
        }
        else
        {
            for (int i = 0; i < list.Count; i++)
            {
                ExtendCardProperty property = list[i];
                if (property.STEP == _step)
                {
                    return property.GOODS_ID;
                }
            }
        }

        return -1;
    }

    public int FindNextExtendCardGoodsId(int _factionId, int _chartId)
    {
        // Looks at chart id plus one. If that chart exists, its first goods is returned only when
        // the faction matches, with no fallback. If it does not exist, the first goods of the
        // lowest chart id with that faction is returned.
        List<ExtendCardProperty> list = GetExtendCardDataList(_chartId + 1);
        if (list != null)
        {
            if (list[0].FACTION_TYPE == _factionId)
            {
                return list[0].GOODS_ID;
            }
        }
        else
        {
            for (int i = 0; i < extendCardDataTable.Count; i++)
            {
                List<ExtendCardProperty> l = extendCardDataTable.GetAt(i);
                if (l[0].FACTION_TYPE == _factionId)
                {
                    return l[0].GOODS_ID;
                }
            }
        }

        return -1;
    }

    public bool IsCurrentExtendCardGoodsId(int _goodsId)
    {
        // True when any player extension card entry carries this goods id.
        ExtendCardUserData userData = GetExtendCardUserByGoodsId(_goodsId);
        return userData != null;
    }

    public ExtendCardUserData GetExtendCardUserByGoodsId(int _goodsId)
    {
        // Linear scan that returns the first entry with a matching GoodsId, or null.
        for (int i = 0; i < extendCardUserList.Count; i++)
        {
            ExtendCardUserData userData = extendCardUserList[i];
            if (userData.GoodsId == _goodsId)
            {
                return userData;
            }
        }

        return null;
    }

    public ExtendCardUserData GetExtendCardUserByChartId(int _chartId)
    {
        // Linear scan that returns the first entry with a matching ChartId, or null.
        for (int i = 0; i < extendCardUserList.Count; i++)
        {
            ExtendCardUserData userData = extendCardUserList[i];
            if (userData.ChartId == _chartId)
            {
                return userData;
            }
        }

        return null;
    }

    public List<ExtendCardProperty> GetExtendCardDataList(int _chartId)
    {
        List<ExtendCardProperty> list;
        extendCardDataTable.TryGetValue(_chartId, out list);
        return list;
    }


    /// <summary>
    /// Looks up goods by goods id, returning null when absent.
    /// </summary>
    public WWWResponse.Shop.Resource_ShopGoods GetResource(int _productId)
    {
        WWWResponse.Shop.Resource_ShopGoods result = null;
        shopGoodsTable.TryGetValue(_productId, out result);
        return result;
    }

    public List<WWWResponse.Shop.Resource_Package>  GetPackage(int _packageId)
    {
        List<WWWResponse.Shop.Resource_Package> result = null;
        // Returns null only for ids never loaded. Ids emptied by a later package read give an
        // empty list.
        packageTable.TryGetValue(_packageId, out result);
        return result;
    }

    public ProductData GetProductData(int _productId)
    {
        ProductData result = null;
        productTable.TryGetValue(_productId, out result);
        return result;
    }

    public TokenEventProductData GetTokenEventProductData(int _productId)
    {
        TokenEventProductData result = null;
        tokenEventProductTable.TryGetValue(_productId, out result);
        return result;
    }

    public WWWResponse.Shop.SpecificCorrection GetSpecificCorrection(int packId)
    {
        if (specialProbDic.ContainsKey(packId) == false)
        {
            return null;
        }

        return specialProbDic[packId];
    }

    public ProductData GetProductData(string _itemId)
    {
        // Linear scan that returns the first product whose StoreId equals the given id, or null.
        for (int i = 0; i < productTable.Count; i++)
        {
            ProductData pdata = productTable.GetAt(i);
            if (pdata.StoreId == _itemId)
            {
                return pdata;
            }
        }

        return null;
    }

    public List<TokenEventProductData> GetTokenEventProduct(int coin_ID)
    {
        // Builds the list for a coin id on first request and caches it. Later calls get the same
        // instance until the goods are reloaded. A coin id with no goods caches an empty list.
        if (cachedEventGroupTable.ContainsKey(coin_ID) == false)
        {
            List<TokenEventProductData> list = new List<TokenEventProductData>();
            for (int i = 0; i < tokenEventProductTable.Count; i++)
            {
                TokenEventProductData bonusData = tokenEventProductTable.GetAt(i);

                if (coin_ID == bonusData.CoinId)
                {
                    list.Add(bonusData);
                }
            }

            cachedEventGroupTable.Add(coin_ID, list);
        }

        return cachedEventGroupTable[coin_ID];
    }

    /// <summary>
    /// Built on first request from products with Recommand above 0, followed by such previews.
    /// Product reads drop it. Preview changes are covered because ResetFromResponse reads previews
    /// before products.
    /// </summary>
    private List<LocalProductData> cachedRecommandList;
    public List<LocalProductData> GetRecommandProductList()
    {
        if (cachedRecommandList != null)
        {
            return cachedRecommandList;
        }

        cachedRecommandList = new List<LocalProductData>();
        for (int i = 0; i < productTable.Count; i++)
        {
            ProductData pdata = productTable.GetAt(i);
            if (pdata.Recommand > 0)
            {
                cachedRecommandList.Add((LocalProductData)pdata);
            }
        }

        for (int i = 0; i < previewTable.Count; i++)
        {
            LocalProductData pdata = previewTable.GetAt(i);
            if (pdata.Recommand > 0)
            {
                cachedRecommandList.Add(pdata);
            }
        }

        return cachedRecommandList;
    }

    public List<LocalProductData> GetProductList(ProductCategoryEnum _category)
    {
        List<LocalProductData> list;
        // A cached list is returned as the same instance, so changes made by a caller persist
        // until the next product read.
        if (cachedCategoryTable.TryGetValue(_category, out list) == true)
        {
            return list;
        }

        list = new List<LocalProductData>();
        for (int i = 0; i < productTable.Count; i++)
        {
            ProductData pdata = productTable.GetAt(i);

            if (pdata.CategoryId == _category)
            {
                // In the card category only one product per slot is kept, the one with the highest
                // ProductId. Example: ids 101 and 105 in slot 2 leave only 105, in either order.
                if (_category == ProductCategoryEnum.Card)
                {
                    CardProductData cpdata = pdata as CardProductData;
                    if (cpdata != null)
                    {
                        int slotNo = cpdata.SlotNo;
                        int productID = cpdata.ProductId;

                        LocalProductData localProductData = list.Find(item =>
                        {
                            CardProductData CPData = item as CardProductData;
                            return CPData != null && CPData.SlotNo == slotNo;
                        });

                        if (localProductData != null)
                        {
                            // An older, lower-id entry is replaced. Otherwise the current product
                            // is skipped.
                            if (localProductData.ProductId < productID)
                                list.Remove(localProductData);
                            else
                                continue;
                        }
                    }
                }
                list.Add(pdata);
            }
        }

        // Previews of the category are appended after the products, without per-slot filtering.
        for (int i = 0; i < previewTable.Count; i++)
        {
            LocalProductData pdata = previewTable.GetAt(i);

            if (pdata.CategoryId == _category)
            {

                list.Add(pdata);
            }
        }

        cachedCategoryTable[_category] = list;
        return list;
    }

    public List<ProductData> GetProductList(ProductEnum _type)
    {
        List<ProductData> list;
        // Cached per type. A type with no products caches an empty list.
        if (cachedTypeTable.TryGetValue(_type, out list) == false)
        {
            list = new List<ProductData>();
            for (int i = 0; i < productTable.Count; i++)
            {
                ProductData pdata = productTable.GetAt(i);
                if (pdata.ProductType == _type)
                {
                    list.Add(pdata);
                }
            }
            cachedTypeTable[_type] = list;
        }

        return list;
    }

    public ProductData GetProductDataOfTierUpSpot()
    {
        // Returns the first in-stock product with spot condition 1 or 2 whose stored display end
        // time has passed.
        for (int i = 0; i < productTable.Count; i++)
        {
            ProductData pdata = productTable.GetAt(i);
            if (pdata.SpotCondition == 1 || pdata.SpotCondition == 2)
            {
                if (pdata.IsOutOfStock == false)
                {
                    // The end time is read from local storage under a per-product key. A missing
                    // key gives 0, so any positive server time passes.
                    long lastTime = DraveLioDK.GetLong(string.Format("Shop.{0}.DisplayEndTime", pdata.ProductId), 0L);
                    if (TimerManager.currServerTime > lastTime)
                    {
                        return pdata;
                    }
                }
            }
        }

        return null;
    }

    public bool IsPremiumBoosterExists()
    {
        for (int i = 0; i < productTable.Count; i++)
        {
            ProductData pdata = productTable.GetAt(i);

            // True as soon as any product has one of the three premium booster types.
            if (pdata.ProductType == ProductEnum.PremiumBooster ||
                pdata.ProductType == ProductEnum.PremiumBoosterExtend ||
                pdata.ProductType == ProductEnum.PremiumBoosterDisplay)
            {
                return true;
            }
        }
        return false;
    }

    public bool IsNewProductPromotion()
    {
        // Returns true for the first promoted product with no history entry or with an entry whose
        // end_time has been reached.
        for (int i = 0; i < productTable.Count; i++)
        {
            ProductData pdata = productTable.GetAt(i);
            if (pdata.Promotion == true)
            {
                if (dicPromotionHistory.ContainsKey(pdata.ProductId) == false)
                {
                    return true;
                }

                WWWResponse.PromotionProduct.Promotion saleData = dicPromotionHistory[pdata.ProductId];
                if (TimerManager.currServerTime >= saleData.end_time)
                {
                    // The expired entry is removed from the history before returning.
                    dicPromotionHistory.Remove(pdata.ProductId);
                    return true;
                }
            }
        }

        return false;
    }

    public bool IsSpotExists()
    {
        for (int i = 0; i < productTable.Count; i++)
        {
            ProductData pdata = productTable.GetAt(i);

            // Any nonzero spot condition counts here, unlike the 1 or 2 filter in
            // GetProductDataOfTierUpSpot.
            if (pdata.SpotCondition != 0 && pdata.IsOutOfStock == false)
            {
                return true;
            }
        }

        return false;
    }

    public static int CompareTermActivatedState(IProductData _a, IProductData _b)
    {
        // Inactive terms map to 0 and active ones to 1, so inactive products sort first.
        int a = (MainSystem.user.IsTermActivated(_a) == true) ? 1 : 0;
        int b = (MainSystem.user.IsTermActivated(_b) == true) ? 1 : 0;
        return a.CompareTo(b);
    }

    public static int CompareOrder(IProductData _a, IProductData _b)
    {
        int a = _a.Sort;
        int b = _b.Sort;
        return a.CompareTo(b);
    }

    public static int CompareProductId(IProductData _a, IProductData _b)
    {
        int a = _a.ProductId;
        int b = _b.ProductId;
        return a.CompareTo(b);
    }

    /// <summary>
    /// Orders by term state, then by Sort value, then by ProductId ascending. Example: two active
    /// products, both with Sort 3 and ids 20 and 12, put 12 first.
    /// </summary>
    public static int CompareForShop(IProductData _a, IProductData _b)
    {
        int result = CompareTermActivatedState(_a, _b);

        if (result == 0)
        {
            result = CompareOrder(_a, _b);
        }

        if (result == 0)
        {
            result = CompareProductId(_a, _b);
        }

        return result;
    }

    public void ReadFromResponse(List<IAPSku> skuList)
    {
        // Created on the first SKU list, then cleared and refilled on each call. A repeated item
        // id keeps the last SKU.
        if (purchaseDic == null)
            purchaseDic = new ListMap<string, IAPSku>();

        purchaseDic.Clear();

        for (int i = 0; i < skuList.Count; i++)
        {
            if (!purchaseDic.ContainsKey(skuList[i].getItemId()))
            {
                purchaseDic.Add(skuList[i].getItemId(), skuList[i]);
            }
            else
            {
                purchaseDic[skuList[i].getItemId()] = skuList[i];
            }

        }

    }

    public IAPSku GetSKUData(string itemCode)
    {
        // Returns null for an empty code, before any SKU list is read, or for an unknown code.
        if (string.IsNullOrEmpty(itemCode) || purchaseDic == null)
            return null;

        if (!purchaseDic.ContainsKey(itemCode))
            return null;

        return purchaseDic[itemCode];
    }

    public void ReplaceFromResponse(ProductCategoryEnum _replace, WWWResponse.Shop.Product[] _dataList)
    {
        int i = 0;
        // Removes every product in the category. The index is not advanced after a removal, so the
        // element that moves into that position is checked next.
        while (i < productTable.Count)
        {
            ProductData pdata = productTable.GetAt(i);
            if (pdata.CategoryId == _replace)
            {
                productTable.RemoveAt(i);
                continue;
            }

            i++;
        }

        // Caches are dropped here as well. Products are then appended with _isInit false, so the
        // other categories stay.
        cachedRecommandList = null;
        cachedCategoryTable.Clear();
        cachedTypeTable.Clear();

        ReadFromResponse(_dataList, false);
    }

    public bool IsAllOutOfStock(List<ProductData> _list)
    {
        // A null or empty list counts as all out of stock.
        if (_list != null)
        {
            for (int i = 0; i < _list.Count; i++)
            {
                if (_list[i].IsOutOfStock == false)
                {
                    return false;
                }
            }
        }

        return true;
    }

    public void GetRefreshTime(ProductCategoryEnum _category, bool _isServer, ref long _result)
    {
        // The caller seeds _result. It is passed by reference through each product's
        // GetRefreshTime together with syncTime.
        List<LocalProductData> list = GetProductList(_category);
        if (list != null)
        {
            for (int i = 0; i < list.Count; i++)
            {
                list[i].GetRefreshTime(syncTime, _isServer, ref _result);
            }
        }
    }

    public long GetRefreshTime(bool _isServer)
    {
        // Starts at long.MaxValue and is passed through every preview and product. If none changes
        // it, long.MaxValue is returned.
        long result = long.MaxValue;

        for (int i = 0; i < previewTable.Count; i++)
        {
            previewTable.GetAt(i).GetRefreshTime(syncTime, _isServer, ref result);
        }

        for (int i = 0; i < productTable.Count; i++)
        {
            productTable.GetAt(i).GetRefreshTime(syncTime, _isServer, ref result);
        }

        return result;
    }

    public System.Collections.IEnumerator UpdateCurrentTotalStock(List<LocalProductData> _dataList)
    {
        // Collects ids of products with a total stock that are already on display and are either
        // unlimited or not yet bought up to their Stock.
        StringBuilder builder = new StringBuilder();

        for (int i = 0; i < _dataList.Count; i++)
        {
            LocalProductData ldata = _dataList[i];
            if (ldata.TotalStock > 0 && TimerManager.currServerTime >= ldata.DisplayStartTime)
            {
                if (ldata.StockType != ProductStockEnum.Limited || ldata.BuyCount < ldata.Stock)
                {
                    builder.Append(',').Append(ldata.ProductId);
                }
            }
        }

        // Nothing qualifies, so no request is sent and the coroutine ends at once.
        if (builder.Length <= 0)
        {
            yield break;
        }

        // Each id was written with a leading comma, so only the first one is removed. Example:
        // ",12,40" becomes "12,40".
        builder.Remove(0, 1);

        WWWRequest _request = WWWHelper.GetLimitedGoodsStock(builder.ToString(), (WWWResponse.GetLimitedGoodsStock _response) =>
        {
            if (WWWError.IsSuccess(_response) == true)
            {
                for (int i = 0; i < _response.stock_list.Length; i++)
                {
                    WWWResponse.GetLimitedGoodsStock.Item item = _response.stock_list[i];
                    // Only ids found in productTable are updated. Previews are not in that table
                    // and are ignored.
                    ProductData pdata = GetProductData(item.goods_id);
                    if (pdata != null)
                    {
                        pdata.TotalStockCurrent = item.stock;
                    }
                }

                return true;
            }
            return false;
        });

        // Yields one step at a time until the request reports done, so the caller's coroutine
        // resumes only after stock values have been written.
        while (_request.IsDone == false)
        {
            yield return null;
        }
    }
}
