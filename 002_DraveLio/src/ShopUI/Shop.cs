/*
 * Shop screen root. Tab clicks go through ChangeView, which sets the tab toggles and calls
 * UpdateListUI only when the page changes. UpdateListUI picks the product list for the page's
 * category, updates the refresh button, special event badges and countdown timers, sorts the list
 * and passes it to ProductPage with IsProductInvisible as the filter. Awake opens the Recommend
 * page and checks unapplied in-app purchases, whose callback rebuilds the list with a stock
 * refresh; RefreshPopup also calls UpdateListUI after a successful refresh purchase. currentPage
 * and curCategory are shared state read by the filter, the refresh lookup and the timers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ShopUI
{
    public class Shop : SceneUIRoot
    {
        // 폴더, 검색 설정
        [SerializeField]
        private UIToggle[] tabAreaToggle = null;

        // 제품 패널
        [SerializeField]
        private ProductPage productPage = null;

        [SerializeField]
        private GameObject timeToggle = null;
        [SerializeField]
        private UILabel remainTimer = null;

        [SerializeField]
        private GameObject cardTabTimeToggle = null;
        [SerializeField]
        private UILabel cardTabRemainTimer = null;

		// 스페셜 이벤트 메뉴
		[SerializeField]
		private GameObject specialCardProbup = null;

		[SerializeField]
		private GameObject specialCardDiscount = null;

		/// <summary>
		/// Starts at None, so the first ChangeView from Awake always differs and builds the list.
		/// </summary>
		private ShopPage currentPage = ShopPage.None;
        private ProductCategoryEnum curCategory = ProductCategoryEnum.None;

        /// <summary>
        /// Sorted in place on each update and then handed to ProductPage, whose coroutine may read
        /// it after yielding.
        /// </summary>
        private List<LocalProductData> dataList = null;

        // 타이머 업데이트 코루틴
        private Coroutine updateTimeCoroutine;

        private UIPanel rootPanel;

        /// <summary>
        /// Passing true hides the screen by setting the panel alpha to 0; the panel is looked up
        /// once, lazily.
        /// </summary>
        public void Hide(bool tf)
        {
            if (null == rootPanel)
                rootPanel = GetComponent<UIPanel>();

            if (null != rootPanel)
                rootPanel.alpha = (tf) ? 0 : 1;
        }

        public void ShowRoot(bool isShow)
        {
            // Hiding moves the root far off along local Y instead of deactivating it.
            if (gameObject != null)
                gameObject.transform.SetLocalPositionY((isShow) ? 0 : 99999);
        }

        public override IEnumerator LoadingProcess(string parameter)
        {
            MainSystem.ui.main.Menu.UpdateMenuUI(GlobalMenuEnum.Shop);

            // An empty parameter keeps the current page and skips base.LoadingProcess. A non-empty
            // one must be a ShopPage name, or Enum.Parse throws.
            if (parameter != string.Empty)
            {
                var page = (ShopPage)Enum.Parse(typeof(ShopPage), parameter);
                ChangeView(page);

                yield return base.LoadingProcess(parameter);
            }
        }

        protected override void Awake()
        {
            base.Awake();

            // 상점진입 첫 클릭 체크(NMLogSender.FirstOpen에서 사용함)
            if (false == DraveLioDK.GetBool("NMLog.FirstShop", false))
            {
                NMLogSender.FirstOpen();
                DraveLioDK.SetBool("NMLog.FirstShop", true);
            }

            // 메인상점 최초 진입
            ChangeView(ShopPage.Recommend);

            // 미확인 구매 내역 확인
            WWWHelper.SavePromotionHistory();

            // 미처리 거래 확인
            CheckRemainTransactions();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (MainSystem.IAP.IsEnable)
            {
                // Called with no callback, so a destroyed shop is not asked to rebuild its list.
                MainSystem.IAP.GetNotApplyTransactions(null);
            }
        }

        public void CheckRemainTransactions()
        {
            if (false == MainSystem.IAP.IsEnable)
            {
                return;
            }

            // Callback given to the IAP module; when it runs, the list is rebuilt with
            // repositioning and a stock display refresh.
            IAPShop.GetRemainTransactionsDelegate callback = () =>
            {
                UpdateListUI(true, true);
            };

            MainSystem.IAP.GetNotApplyTransactions(callback);
        }

        public override IEnumerator PrevLoadLevel(bool isClickBtn = false)
        {
            MainSystem.ui.main.Menu.MoveTo(GlobalMenuEnum.Lobby);
            yield return null;
        }

        public override void Fadein()
        {
            base.Fadein();
            MainSystem.ui.main.Model.MoveToFrame(PresetEnum.FADEOUT);
        }

        // 추천탭
        public void OnRecinnendClick()
        {
            ChangeView(ShopPage.Recommend);
        }

        // 패키지탭
        public void OnPackageClick()
        {
            ChangeView(ShopPage.Package);
        }

        // 카드
        public void OnCardClick()
        {
            ChangeView(ShopPage.Card);
            MainSystem.alarm.ClearCardTabBonusProduct();
        }

        // 카드 팩
        public void OnPackClick()
        {
            ChangeView(ShopPage.Pack);
        }

        // 마일리지
        public void OnMileageClick()
        {
            ChangeView(ShopPage.Mileage);
        }

        // 마일리지 상품 리프레쉬
        [SerializeField]
        private GameObject refreshToggle = null;

        // 리프레쉬 상품 데이터
        private ProductData rdata = null;

        /// <summary>
        /// Same action as OnRefreshClick; nothing opens when the current category has no refresh
        /// product.
        /// </summary>
        public void OnClickRefreshProduct()
        {
            if (null != rdata)
            {
                MainSystem.ui.main.Popup.CreatePopup<RefreshPopup>().UpdateUI(rdata);
            }
        }

        public void SetProductPage(ShopPage selectPage)
        {
            ChangeView(selectPage);
        }
        private void ChangeView(ShopPage selectPage)
        {
            for (int i = 0; i < tabAreaToggle.Length; ++i)
            {
                // Toggle index i is matched to the ShopPage value, so the toggles must be ordered
                // as the enum.
                tabAreaToggle[i].Set(i == (int)selectPage, true);
            }

            // Clicking the active tab again only resets the toggles and does not rebuild the list.
            if (selectPage != currentPage)
            {
                currentPage = selectPage;
                UpdateListUI(true, true);
            }
        }

        // 상점 화면을 업데이트한다.
        // _isRefresh 가 true 이면 업데이트로 넘어가기 전에 stock_display_info 갱신 시킴
        public void UpdateListUI(bool _isReposition = false, bool _isRefresh = false)
        {
            // null 이면 리턴~
            if (null == this)
            {
                // Under Unity's overloaded operator a destroyed Shop compares equal to null, so a
                // call on a destroyed Shop stops here.
                return;
            }

            // 갱신할 리스트 찾음
            switch (currentPage)
            {
                // Each tab maps to one category. Recommend uses None and its own list. curCategory
                // is later used to find the refresh product and the timers.
                case ShopPage.Package:
                    curCategory = ProductCategoryEnum.Package;
                    dataList = MainSystem.shop.GetProductList(curCategory);
                    break;
                case ShopPage.Card:
                    curCategory = ProductCategoryEnum.Card;
                    dataList = MainSystem.shop.GetProductList(curCategory);
                    break;
                case ShopPage.Pack:
                    curCategory = ProductCategoryEnum.CardPack;
                    dataList = MainSystem.shop.GetProductList(curCategory);
                    break;
                case ShopPage.Mileage:
                    curCategory = ProductCategoryEnum.Mileage;
                    dataList = MainSystem.shop.GetProductList(curCategory);
                    break;
                case ShopPage.Recommend:
                    curCategory = ProductCategoryEnum.None;
                    dataList = MainSystem.shop.GetRecommandProductList();
                    break;
            }

            // 리프레쉬 UI 갱신
            UpdateRefreshUI();

            UpdateTimeUI();

            // 정렬
            if (ShopPage.Card == currentPage)
            {
                // Card tab order: non-card entries come first and are ordered among themselves by
                // CompareForShop, then card entries follow by ascending SlotNo. For example: a
                // plain item, then slot 1, then slot 3.
                dataList.Sort((LocalProductData l, LocalProductData r) =>
                {
                    CardProductData cardLeft = l as CardProductData;
                    CardProductData cardRight = r as CardProductData;

                    if (null == cardLeft && null == cardRight)
                    {
                        return ShopData.CompareForShop(l, r);
                    }
                    else if (null == cardLeft)
                    {
                        return -1;
                    }
                    else if (null == cardRight)
                    {
                        return 1;
                    }
                    else
                    {
                        return cardLeft.SlotNo.CompareTo(cardRight.SlotNo);
                    }
                });
            }
            else
            {
                dataList.Sort(ShopData.CompareForShop);
            }

            // 상품 업데이트
            productPage.UpdateUI(dataList, _isReposition, _isRefresh, IsProductInvisible);
        }

        // 상품이 화면에서 표시 되는지 안되는지
        private bool IsProductInvisible(LocalProductData _data)
        {
            // 판매 시간이 지나지 않았다면
            if (_data.PreviewTime > 0)
            {
                // 아직 진열도 안되었다면 표시안함
                if ((TimerManager.currServerTime < _data.PreviewTime)  // 진열 시기 => 프리뷰 시작 시기
                    || (TimerManager.currServerTime >= _data.DisplayStartTime))   // 프리뷰 시작 시기 => 판매 시기
                {
                    // With a preview time, an item passes this check only from PreviewTime up to
                    // DisplayStartTime. With PreviewTime 100 and DisplayStartTime 200, it passes
                    // at 150 and is hidden at 90 or 200.
                    return true;
                }
            }
            // 판매 시기가 채워지지 않았다면 표시 안함
            else if (TimerManager.currServerTime < _data.DisplayStartTime)
            {
                // Without a preview time, an item is hidden until DisplayStartTime.
                return true;
            }
            
            // On the Recommend page, Recommand 2 items are kept only for the Dark faction id and
            // Recommand 3 items only for Light; other values pass.
            if (ShopPage.Recommend == currentPage)
            {
                // 권장상품은 - 2: 블랙리버스 추천상품, 3: 화이트 로즈 추천상품 항목에 따라 기본단일팩처럼 팀에 맞게 출력되면 안됨
                if ((2 == _data.Recommand) && (TeamTypeExtension.ToInt(TeamType.Dark) != MainSystem.user.CurrentFactionId))
                {
                    return true;
                }
                else if ((3 == _data.Recommand) && (TeamTypeExtension.ToInt(TeamType.Light) != MainSystem.user.CurrentFactionId))
                {
                    return true;
                }
            }

            // 희망 슬롯 선택권일 경우, supply_id에 해당하는 상품 보여줌
            if (ProductEnum.ExtendCard == _data.ProductType)
            {
                // goods_id에 해당하는 상품이 아니면 표시 안함 (팀, 완료 카드 주면 다른거 넘어감)
                return (false == MainSystem.shop.IsCurrentExtendCardGoodsId(_data.ProductId));
            }

            // ExtendCard products return above, so only other types reach this stock check.
            // Out-of-stock items stay visible only when EmptyDisplayOption is nonzero.
            bool isOutOfStock = false;
            if (ProductEnum.LevelUpPackage == _data.ProductType)
            {
                // A level-up package counts as out of stock unless it is the current package for
                // its faction, so an older package of the same faction is treated as sold out.
                int factionId = MainSystem.shop.GetLvupPackageFactionId(_data.ProductValue);
                ProductData currentProduct = MainSystem.shop.GetCurrentLvupPackage(factionId);

                // 구매가 가능한 상품이 아니면 표시 안함
                if (null == currentProduct || _data.ProductId != currentProduct.ProductId)
                {
                    isOutOfStock = true;
                }
            }
            else
            {
                isOutOfStock = _data.IsOutOfStock;
            }

            // 재고가 없는데 빈 상태로 표시 안함
            return ((isOutOfStock)                              // 상품 재고 없고
                    && (0 == _data.EmptyDisplayOption));        // 품절 상품 보이기 여부가 0인 값일 때

        }

        // 리프레쉬 UI 표시 갱신
        private void UpdateRefreshUI()
        {
            // 모두 null로 바꾸고 시작
            rdata = null;

            // refresh 상품 가져옴
            List<ProductData> list = MainSystem.shop.GetProductList(ProductEnum.CategoryRefresh);
            // The first CategoryRefresh product whose ProductValue equals the current category is
            // used; on Recommend that is the None category value.
            if (null != list)
            {
                // 루프 돌면서 '현재' 메뉴와 맞는 프로덕트 밸류가 있다
                for (int i = 0; i < list.Count; ++i)
                {
                    ProductData item = list[i];
                    if (item.ProductValue == (int)curCategory)
                    {
                        rdata = item;
                        break;
                    }
                }
            }

            // 리프레쉬 토글 활성 끄자
            if (null != refreshToggle)
            {
                refreshToggle.SetActive(null != rdata);
            }

			// 스페셜 카드 메뉴 표시
			if (null != specialCardProbup)
			{
				// Discount takes precedence: the probability badge appears only while correction
				// is on and discount is off.
				specialCardProbup.SetActive(MainSystem.alarm.SpecialEventCorrection && !MainSystem.alarm.SpecialEventDiscount);
			}

			if(null != specialCardDiscount)
			{
				specialCardDiscount.SetActive(MainSystem.alarm.SpecialEventDiscount);
			}
		}

		// 리프레쉬 버튼
		public void OnRefreshClick()
        {
            if (null != rdata)
            {
                MainSystem.ui.main.Popup.CreatePopup<RefreshPopup>().UpdateUI(rdata);
            }
        }

        public void OnCardTabInfoClick()
        {
            MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "CARD_SHOP_NOTICE_TITLE", true);
        }

        // 타이머 표시 갱신
        private void UpdateTimeUI()
        {
            // 마일리지에만 붙음
            timeToggle.SetActive(ProductCategoryEnum.Mileage == curCategory);

            // 카드탭
            cardTabTimeToggle.SetActive(ProductCategoryEnum.Card == curCategory);

            // 업데이트 코루틴이 돌고 있엇다면 종료
            if (null != updateTimeCoroutine)
            {
                // A running countdown is stopped on every update, so switching tabs does not leave
                // two coroutines writing the labels.
                StopCoroutine(updateTimeCoroutine);
            }

            // 토글 활성 중이면 시간 구함
            if (timeToggle.activeSelf || cardTabTimeToggle.activeSelf)
            {
                // Starts at long.MaxValue and is passed by ref, so whatever value GetRefreshTime
                // leaves in it is cast to LeftTimer for the countdown.
                long refreshTime = long.MaxValue;

                // 시간 가져옴
                MainSystem.shop.GetRefreshTime(curCategory, false, ref refreshTime);

                updateTimeCoroutine = StartCoroutine(UpdateTimeAsync((LeftTimer)refreshTime));
            }
        }

        // 코루틴
        private IEnumerator UpdateTimeAsync(LeftTimer _timer)
        {
            // Both labels get the same text each frame. IsComplete is read after the text is
            // written, so the final text is shown before the loop ends.
            bool isComplete = false;
            do
            {
                remainTimer.text = _timer.LeftTimeText;
                cardTabRemainTimer.text = _timer.LeftTimeText;
                isComplete = _timer.IsComplete;

                // 한 프레임 대기
                yield return null;

            } while (false == isComplete);
        }
    }
}
