using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ShopUI
{
    /// <summary>
    /// Lays product tiles out left to right under a pivot and pools them by prefab index so
    /// repeated refreshes reuse tiles instead of instantiating new ones.
    /// </summary>
    public class ProductPage : MonoBehaviour
    {
        [SerializeField]
        private BaseProduct[] prefabList = null;

        [SerializeField]
        private Transform pivot = null;

        [SerializeField]
        private UIScrollView scroll = null;

        [SerializeField]
        private float padding = 0;

        // 비동기 업데이트 코루틴
        private Coroutine updateListCoroutine;

        public event Action OnPurchaseCompleteEvent;

        /// <summary>
        /// Remembers which pool each tile came from; every tile created by GetPrefab is registered
        /// here, so ReturnProduct can look it up without a missing-key exception.
        /// </summary>
        private Dictionary<BaseProduct , int> keyTable = new Dictionary<BaseProduct , int>();
        /// <summary>
        /// Pools of inactive tiles keyed by prefab index, created lazily on first lookup.
        /// </summary>
        private Dictionary<int , List<BaseProduct>> cacheTable = new Dictionary<int , List<BaseProduct>>();

        private List<BaseProduct> productList = new List<BaseProduct>();

        /**
         * @desc    화면 갱신
         * @param   dataList        상품 리스트
         * @param   _isInvisible    조건적으로 화면에 표시되지 않게 하고싶을 때
         * 
         */
        public void UpdateUI(List<TokenEventProductData> _dataList , Func<TokenEventProductData , bool> _isInvisible = null)
        {
            // Every tile shown last time goes back to its pool before the new list is built, so
            // tiles are never shown twice or leaked.
            for (int i = 0; i < productList.Count; ++i)
            {
                ReturnProduct(productList[i]);
            }
            productList.Clear();

            if (null == _dataList)
            {
                return ;
            }

            var nextPos = Vector3.zero;
            for (int i = 0; i < _dataList.Count; ++i)
            {
                var data = _dataList[i];
                if (null != _isInvisible && true == _isInvisible(data))
                {
                    continue;
                }
                // All token event products use the TYPE_100 prefab, which maps to pool index 0.
                var item = GetPrefab(Protocol.Config.ProductFormat.TYPE_100);

                // 원하는 부모 아래 위치한다.
                item.transform.parent = pivot;
                item.transform.localScale = Vector3.one;
                item.transform.localPosition = nextPos;
                // Each tile starts where the previous one ended plus padding, e.g. widths 200 and
                // 180 with padding 10 put the third tile at x = 400.
                nextPos.x += item.getWidth();
                nextPos.x += padding;

                // 데이터 설정
                item.UpdateUI(data);

                productList.Add(item);
            }

            scroll.ResetPosition();
        }

        /**
         * @desc    화면 갱신
         * @param   dataList        상품 리스트
         * @param   _isReposition   리포지션 하는지 말지
         * @param   _isRefresh      stockDisplayInfo 리프레쉬 할 건인지
         * @param   _isInvisible    조건적으로 화면에 표시되지 않게 하고싶을 때
         * 
         */
        public void UpdateUI(List<LocalProductData> _dataList, bool _isReposition, bool _isRefresh, Func<LocalProductData, bool> _isInvisible)
        {
            // Only one list build runs at a time; a newer request cancels a build still waiting on
            // stock refresh or frame yields.
            if (null != updateListCoroutine)
            {
                StopCoroutine(updateListCoroutine);
            }
            updateListCoroutine = StartCoroutine(UpdateListAsync(_dataList, _isReposition, _isRefresh, _isInvisible));
        }

        // 비동기 리스트 업데이트
        private IEnumerator UpdateListAsync(List<LocalProductData> _dataList, bool _isReposition, bool _isRefresh, Func<LocalProductData, bool> _isInvisible)
        {
            // isRefresh == true 이면 업데이트 비동기 처리 끝난 후에 리스트 추가시킨다
            if (_isRefresh)
            {
                // The stock update is stepped one item per frame here, so the old tiles stay
                // visible until it finishes.
                IEnumerator enumerator = MainSystem.shop.UpdateCurrentTotalStock(_dataList);
                while (enumerator.MoveNext())
                {
                    yield return null;
                }
            }

            // 이전 리스트 제거
            for (int i = 0; i < productList.Count; ++i)
            {
                ReturnProduct(productList[i]);
            }
            productList.Clear();

            // 상품 표시 위치
            var nextPos = Vector3.zero;
            // Unlike the token overload, a null list is not checked here and would throw.
            for (int i = 0; i < _dataList.Count; ++i)
            {
                // 대상 상품 데이터
                var data = _dataList[i];
                if (null != _isInvisible && true == _isInvisible(data))
                {
                    continue;
                }
                // 데이터에 적합한 상품 가져옴
                var item = GetPrefab(data);

                // 원하는 부모 아래 위치한다.
                item.transform.parent = pivot;
                item.transform.localScale = Vector3.one;
                item.transform.localPosition = nextPos;
                nextPos.x += item.getWidth();
                nextPos.x += padding;

                // 데이터 설정
                item.UpdateUI(data);

                productList.Add(item);

                // Repositioning adds tiles one per frame; the scroll is reset once, after the
                // first tile, so it starts at the left edge.
                if (_isReposition)
                {
                    // 다음 위치 대기 시간            
                    if (1 == productList.Count)
                    {
                        scroll.ResetPosition();
                    }
                    yield return null;
                }

            }

            // 원리셋
            if (false == _isReposition)
            {
                scroll.InvalidateBounds();
                scroll.RestrictWithinBounds(true);
            }

            // 포커스 스크롤을 처리 할 것인지 확인
            for (int i = 0; i < productList.Count; ++i)
            {
                ProductCard card = productList[i] as ProductCard;
                if (null != card && true == card.isFocusScroll)
                {
                    MathUtil.ScrollPositionToLeft(scroll, productList[i].transform.position, 25f);
                    break;
                }
            }
        }

        // 캐시에서 프리팹 가져옴
        private BaseProduct GetProductFromCache(int _key)
        {
            List<BaseProduct> productCache = null;
            
            // 아직 캐시가 없다면 만든다.
            if (false == cacheTable.TryGetValue(_key , out productCache))
            {
                // Assigns the new empty list to the table and the local in one step, so later
                // returns to this key find a pool.
                productCache = cacheTable[_key] = new List<BaseProduct>();
            }

            // 캐시에 여유가 없다면 없다고 리턴
            if (0 >= productCache.Count)
            {
                return null;
            }

            // 캐시에서 가져옴
            var product = productCache[0];
            // Taking from the front keeps reuse in the order tiles were returned.
            productCache.RemoveAt(0);

            // 리턴
            return product;
        }

        // 캐시에 넣음
        private void ReturnProduct(BaseProduct _item)
        {
            // 대상 캐시 가져옴
            int key = keyTable[_item];
            List<BaseProduct> cache = cacheTable[key];

            // 캐시에 되돌리고 끔
            _item.gameObject.SetActive(false);
            cache.Add(_item);
        }

        // 상품 타입에 맞는 프리팹 가져옴
        private BaseProduct GetPrefab(int scale)
        {
            // Formats are multiples of 100 mapped to array indexes, e.g. 100 to 0 and 200 to 1; 50
            // gives -1 and returns null.
            scale = (scale / 100) - 1;
            if (0 > scale || prefabList.Length <= scale)
            {
                return null;
            }

            // 우선 캐시에서 가져온다
            BaseProduct result = GetProductFromCache(scale);
            if (null == result)
            {
                // 만약 없다면 프리팹에서 생성한다
                result = ResourceManager.Instantiate<BaseProduct>(prefabList[scale]);
                // The click handler is added only when a tile is created, so reused tiles are
                // never subscribed twice.
                result.OnBuyClickEvent += OnProductClick;

                keyTable[result] = scale;
            }

            // 표시
            result.gameObject.SetActive(true);
            return result;
        }

        // 로컬 상품 데이터 스케일에 맞는 상품 타입에 맞는 프리팹 가져옴
        private BaseProduct GetPrefab(LocalProductData _data)
        {
            // Probability correction and personal card items always use the TYPE_200 layout,
            // whatever their own format.
            if (_data.IsProbCorrectionItem()        // ★ 확률보정권
                || _data.IsPersonalCardItem())      // ★ '나만의 카드' 추출권
            {
                return GetPrefab(Protocol.Config.ProductFormat.TYPE_200);
            }
            return GetPrefab(_data.PrefabFormat);
        }

        /**
         * @desc    페이지 보여줌 안보여줌
         * @param   isActive   보여주는지 숨기는지
         */
        public void ShowPage(bool isActive)
        {
            gameObject.SetActive(isActive);
        }

        public void OnProductClick(BaseProduct _product)
        {
            var popup = _product.ShowProductPopup();
            if (null != popup)
            {
                popup.OnPurchaseCompleteEvent += OnPurchaseComplete;

                // 슬롯 번호 선택 이벤트 상품일 경우, 구입 버튼 이벤트 실행
                ProductCard productCard = _product as ProductCard;
                // For season selector cards the popup's buy action starts at once, without waiting
                // for a button press.
                if (null != productCard && true == productCard.IsSeasonSelector)
                {
                    popup.OnBuyButtonClick();
                }
            }
        }

        private void OnPurchaseComplete()
        {
            if (null != OnPurchaseCompleteEvent)
            {
                OnPurchaseCompleteEvent();
            }
        }

        public void OnClickInformation()
        {
        }
    }
}
