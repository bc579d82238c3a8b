/*
 * Shows the token-event shop screen: when an event is running it fills the banner, token balance,
 * title and description, and lists that event's products sorted for the shop; otherwise it shows
 * the ended state. Awake builds both the event header and the product list once. UpdateEventData
 * owns a single countdown coroutine that redraws the remaining time each frame and switches to the
 * ended state when the timer completes. Back, home and the back button all lead to the lobby. The
 * shop button leads to the shop scene's Recommend page. Both transitions run as system coroutines
 * behind a fade.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ShopUI
{
    public class EventTokenShop : SceneUIRoot
    {
        [SerializeField] private ProductPage productPage;

        [SerializeField] private GameObject timeToggle;
        [SerializeField] private GameObject timeEndToggle;
        [SerializeField] private UILabel remainTimer;
        [SerializeField] private UISprite tokenIcon;
        [SerializeField] private UILabel tokenCount;
        [SerializeField] private UILabel eventExplaine;
        [SerializeField] private UILabel eventTitle;
        [SerializeField] private UISprite eventBanner;

        [SerializeField] private AtlasDownloader atlasDownloader;


        /// <summary>
        /// Handle of the running countdown; UpdateEventData stops it before starting another, so
        /// only one loop writes the timer label.
        /// </summary>
        private Coroutine updateTimeCoroutine;
        private UIPanel rootPanel = null;

        private List<TokenEventProductData> dataList;
        private int EventCode = 0;

        /// <summary>
        /// Hides by setting the panel alpha to 0 when tf is true and restores it to 1 when false;
        /// the UIPanel is looked up lazily on first use.
        /// </summary>
        public void Hide(bool tf)
        {
            if (null == rootPanel)
            {
                rootPanel = GetComponent<UIPanel>();
            }

            if (null != rootPanel)
            {
                rootPanel.alpha = tf ? 0f : 1f;
            }
        }

        /// <summary>
        /// Moves the root off screen to local Y 99999 instead of deactivating it, and back to 0 to
        /// show it.
        /// </summary>
        public void ShowRoot(bool isShow)
        {
            if (gameObject != null)
            {
                gameObject.transform.SetLocalPositionY(isShow ? 0 : 99999);
            }
        }

        protected override void Awake()
        {
            base.Awake();
            // Header data is filled before the list; both read the current token event directly.
            UpdateEventData();
            UpdateListUI();
        }

        /// <summary>
        /// Going back from this screen always returns to the lobby.
        /// </summary>
        public override IEnumerator PrevLoadLevel(bool isClickBtn = false)
        {
            OnClickBackBtn();
            yield return null;
        }

        public override IEnumerator HomeLoadLevel()
        {
            OnClickBackBtn();
            yield return null;
        }

        public override void Fadein()
        {
            base.Fadein();
            MainSystem.ui.main.Model.MoveToFrame(PresetEnum.FADEOUT);
        }


        protected override void Update()
        {
            base.Update();
        }

        public void UpdateEventData()
        {
            // Exactly one of the running or ended toggles is active, chosen by IsOngoing.
            timeToggle.gameObject.SetActive(MainSystem.user.GameEvent.Token.IsOngoing());
            timeEndToggle.gameObject.SetActive(!MainSystem.user.GameEvent.Token.IsOngoing());

            if (MainSystem.user.GameEvent.Token.IsOngoing())
            {
                GameEventData.TokenEvent tokenEvent = MainSystem.user.GameEvent.Token.CurrentEvent;
                atlasDownloader.Download(eventBanner, tokenEvent.AtlasURL, tokenEvent.BannerSpriteName);
                tokenCount.text = tokenEvent.BalanceCoin.ToString();
                Util.SetSpriteName(tokenIcon, tokenEvent.GetEventTokenSprite_A);
                eventTitle.text = tokenEvent.Title;
                if (null != updateTimeCoroutine)
                {
                    StopCoroutine(updateTimeCoroutine);
                }
                // Restarting the countdown on every refresh keeps it bound to the current event's
                // end timer.
                updateTimeCoroutine = StartCoroutine(UpdateTimeAsync(tokenEvent.EndTime));

                // The description is set only when the event has resource data; otherwise the
                // label keeps its earlier text.
                if (null != tokenEvent.RESOURCE)
                    eventExplaine.text = string.Format(StringTable.Get("COIN_EVENT_INFO_3"), tokenEvent.RESOURCE.COIN_PER_CREDIT);
            }
        }

        public void UpdateListUI()
        {
            // Unity's overloaded == is true for a destroyed component, so a call that arrives
            // after the shop is destroyed does nothing.
            if (this == null)
                return;

            if (MainSystem.user.GameEvent.Token.IsOngoing())
            {
                dataList = MainSystem.shop.GetTokenEventProduct(MainSystem.user.GameEvent.Token.CurrentEvent.CoinId);
                // A null or empty product list leaves the page as it was.
                if (dataList != null && dataList.Count > 0)
                {
                    dataList.Sort(ShopData.CompareForShop);
                    productPage.UpdateUI(dataList, IsProductInvisible);
                }
            }
        }

        /// <summary>
        /// Passed to the product page as the visibility filter; returning false keeps every token
        /// product visible.
        /// </summary>
        private bool IsProductInvisible(TokenEventProductData _data)
        {
            return false;
        }

        public void OnClickBackBtn()
        {
            MainSystem.RunSystemCoroutine(NextLoadLobby());
        }

        public void OnClickShopBtn()
        {
            MainSystem.RunSystemCoroutine(NextLoadShop());
        }
        public IEnumerator NextLoadLobby()
        {
            using (DisableCameraEventScope.Lock())
            {
                // The camera-event lock from the using block is held across the fade and the level
                // change, and is released when the coroutine leaves the block.
                yield return Loading.FadeInTransition(0f, 0.5f, true);
                MainSystem.ShowBackground(true, false);
                MainSystem.ui.main.Popup.ClearPopup();
                yield return MainSystem.RunSystemCoroutine(MainSystem.ChangeLevel(SceneEnum.Lobby));
            }
        }

        public IEnumerator NextLoadShop()
        {
            using (DisableCameraEventScope.Lock())
            {
                yield return Loading.FadeInTransition(0f, 0.5f, true);
                MainSystem.ShowBackground(true, false);
                MainSystem.ui.main.Popup.ClearPopup();
                // The callback runs after the shop level loads: it opens the Recommend page, marks
                // the Shop menu, then fades back in.
                yield return MainSystem.RunSystemCoroutine(MainSystem.ChangeLevel(SceneEnum.Shop, null, () =>
                {
                    var shop = MainSystem.ui.current as Shop;
                    if (shop != null)
                    {
                        shop.SetProductPage(ShopPage.Recommend);
                    }
                    MainSystem.ui.main.Menu.UpdateMenuUI(GlobalMenuEnum.Shop);
                    Loading.FadeOutTransition(0f, 0.5f, true);
                }));
            }
        }

        /// <summary>
        /// The label is written at least once. IsComplete is read before the yield, so the final
        /// remaining-time text stays up for one frame before the end text replaces it.
        /// </summary>
        private IEnumerator UpdateTimeAsync(LeftTimer _timer)
        {
            bool _isComplete;

            do
            {
                remainTimer.text = _timer.LeftTimeText;
                _isComplete = _timer.IsComplete;
                yield return null;

            } while (_isComplete == false);

            //이벤트 종료
            remainTimer.text = StringTable.Get("COIN_EVENT_END");
            timeToggle.gameObject.SetActive(false);
            timeEndToggle.gameObject.SetActive(true);
        }

        protected override bool OnBackButton()
        {
            // Back-button presses start the same lobby transition as the back button on screen.
            OnClickBackBtn();
            return true;
        }
    }
}
