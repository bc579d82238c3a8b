/*
 * Collects the small steps a menu-guide Page runs while moving between pages. Each subclass
 * overrides DoAction and returns either null, meaning done, or a started coroutine that the Page
 * waits on before its next action. Many read guide progress from MainSystem.user.MenuGuide and act
 * on the open DeckEdit or Lobby scene. Several open popups and wait for them to be destroyed.
 * Those holding a MenuGuidePopup call MoveToNext when they finish, advancing the guide themselves
 * instead of waiting for a click.
 */
using System.Collections;

using UnityEngine;
using Mission;

namespace MenuGuideUI
{
    /// <summary>
    /// Advances to the current page's Next. If the popup is already mid-transition, the call only
    /// plays the sound and is otherwise dropped.
    /// </summary>
    public class MoveToNextAction : BaseAction
    {
        [SerializeField]
        private MenuGuidePopup popup;

        public override Coroutine DoAction()
        {
            popup.MoveToNext();
            return null;
        }
    }

    public class SelectDeckAction : BaseAction
    {
        /// <summary>
        /// These values are local to this action and separate from the other CheckEnum types used
        /// in this namespace.
        /// </summary>
        public enum CheckEnum
        {
            NONE = 0,
            CARD_UPGRADE = 201,
            CARD_CHANGE = 301,

            UNLOCK_SLOT7 = 400,
            UNLOCK_SLOT8 = 500,
        }

        [SerializeField]
        private CheckEnum type;

        public override Coroutine DoAction()
        {
            var deck = MainSystem.ui.Get<DeckEdit>();
            if (deck != null)
            {
                int id = 0;
                if (type == CheckEnum.CARD_UPGRADE)
                {
                    id = MainSystem.user.MenuGuide.GetCardUpgradeDeckId();
                }
                else if(type == CheckEnum.CARD_CHANGE)
                {
                    id = MainSystem.user.MenuGuide.GetCardChangeDeckId();
                }
                else if (type == CheckEnum.UNLOCK_SLOT7 || type == CheckEnum.UNLOCK_SLOT8)
                {
                    id = MainSystem.user.MenuGuide.GetUnlockableDeckId();
                }

                // A deck id of 0 or less, which includes the NONE case, leaves the current deck
                // selection unchanged.
                if (id > 0)
                {
                    deck.ChangeDeck(id);
                }
            }

            return null;
        }
    }

    public class ShowHandToBattleModeAction : BaseAction
    {
        [SerializeField]
        BattleEnum mode = BattleEnum.On_1vs1;

        public override Coroutine DoAction()
        {
            // A stored FirstPvp of 0 or 1 is set to 1; a larger value is left as is. Any other
            // mode never touches it.
            if (mode == BattleEnum.On_1vs1 && DraveLioDK.GetInt("MenuGuide.FirstPvp", 0) <= 1)
            {
                DraveLioDK.SetInt("MenuGuide.FirstPvp", 1);
            }

            // Refreshes the lobby's entry for this mode after the flag is written.
            var item = MainSystem.ui.Get<Lobby>().GetBattleModeItem(mode);
            if (item != null)
            {
                item.UpdateUI();
            }
            return null;
        }
    }

    public class SetStepAction : BaseAction
    {
        [SerializeField]
        private Page next;

        /// <summary>
        /// Records next.MainId as the current guide step without sending any request; a missing
        /// next page leaves the step unchanged.
        /// </summary>
        public override Coroutine DoAction()
        {
            if (next != null)
            {
                MainSystem.user.MenuGuide.SetStep(next.MainId);
            }

            return null;
        }
    }

    /// <summary>
    /// Runs the starter pack choice: first the pack popup, then the tutorial step request, then
    /// advancing the guide.
    /// </summary>
    public class OpenCharacterSelectAction : BaseAction
    {
        [SerializeField]
        private MenuGuidePopup popup;

        [SerializeField]
        private Page next;

        public override Coroutine DoAction()
        {
            return StartCoroutine(ShowAsync());
        }

        /// <summary>
        /// The local popup shadows the serialized MenuGuidePopup field, which is reached through
        /// this.popup at the end.
        /// </summary>
        private IEnumerator ShowAsync()
        {
            MainSystem.user.MenuGuide.SetCheck(CheckEnum.CHARACTER_SELECT);
            MainSystem.user.MenuGuide.SetNextId(next.MainId);
            var popup = MainSystem.ui.main.Popup.CreatePopup<TutorialRewardCardPackPopup>();
            int cardId = 0;
            // cardId stays 0 if the popup closes without raising OnPackSelectEvent; if the event
            // fires more than once, the last selection wins.
            popup.OnPackSelectEvent += (_arg0) => cardId = _arg0;
            popup.UpdateUI();
            // Waits until the popup compares equal to null, which for a Unity object happens once
            // it has been destroyed.
            while (popup != null)
            {
                yield return null;
            }

            yield return StartCoroutine(RequestTutorialStepAsync(cardId));
            // These lines also run when the request step stopped early with no response, so the
            // guide still advances.
            MainSystem.user.MenuGuide.SetCheck(CheckEnum.SAVEPOINT);
            this.popup.MoveToNext();
        }

        /// <summary>
        /// Sends the character-select step with the chosen card. It then downloads any queued
        /// bundles, shows the pack-opening popup, loads the returned decks and refreshes the lobby.
        /// It finishes only when that popup is gone.
        /// </summary>
        private IEnumerator RequestTutorialStepAsync(int _cardId)
        {
            WWWResponse.TutorialStep response = null;
            var request = MainSystem.user.MenuGuide.RequestTutorialStep(CheckEnum.CHARACTER_SELECT, _cardId);
            if (request != null)
            {
                while (!request.IsDone)
                {
                    yield return null;
                }

                response = request.Data as WWWResponse.TutorialStep;
            }

            // A missing request, or a response of another type, ends the routine here before any
            // bundles, popups or deck data are touched.
            if (response == null)
            {
                yield break;
            }

            BundleManager.Queue.RequestAll();
            if (BundleManager.Queue.IsPending)
            {
                Loading.Downloading.SetTipVisible(true);
                Loading.Downloading.SetTotalVisible(false);

                // Keeps waiting while the tip is still on screen, even after downloads finish; the
                // total display is hidden during the wait and shown again afterwards.
                while (BundleManager.Queue.IsPending || Loading.Downloading.IsTipShowing)
                {
                    yield return null;
                }

                Loading.Downloading.SetTotalVisible(true);
                Loading.Downloading.SetTipVisible(false);
            }

            // The popup key is built from the card id; for example, card 7 gives CARDPACK_7.
            var popup = OpenPopup.Show(string.Format("CARDPACK_{0}", _cardId), response, null, null);
            // Deck data from the response is loaded into the user's deck list before the lobby
            // widgets are redrawn.
            MainSystem.user.InitDeckList(response.deck_list);

            var lobby = MainSystem.ui.Get<Lobby>();
            if (lobby != null)
            {
                lobby.UpdateWidgetUI();
                lobby.UpdateDeckUI();
                lobby.UpdateModeUI();
                lobby.UpdateBannerIcon();
                lobby.RefreshBanner();
            }

            while (popup != null)
            {
                yield return null;
            }
        }
    }

    public class ShowBattleWinAction : BaseAction
    {
        [SerializeField]
        private MenuGuidePopup popup;

        [SerializeField]
        private GameObject effect;

        [SerializeField]
        private float delay;

        [SerializeField]
        private float time;

        /// <summary>
        /// Hides the effect up front so it appears only after the action's delay.
        /// </summary>
        void Awake()
        {
            effect.SetActive(false);
        }

        public override Coroutine DoAction()
        {
            return StartCoroutine(ShowAsync());
        }

        /// <summary>
        /// Shows the effect after delay seconds, keeps it on for time seconds, then advances; the
        /// effect is not switched off again here.
        /// </summary>
        private IEnumerator ShowAsync()
        {
            yield return new WaitForSeconds(delay);
            effect.SetActive(true);
            yield return new WaitForSeconds(time);
            popup.MoveToNext();
        }
    }

    /// <summary>
    /// Opens the guide quest popup and finishes at once, without waiting for it.
    /// </summary>
    public class OpenGuideQuestPopupAction : BaseAction
    {
        public override Coroutine DoAction()
        {
            var popup = MainSystem.ui.main.Popup.CreatePopup<MenuGuideQuestPopup>();
            popup.UpdateUI();
            return null;
        }
    }

    public class PlayMenuGuideQuestAction : BaseAction
    {
        public override Coroutine DoAction()
        {
            // Only clicks when a guide quest popup already sits under the main popup root.
            var popup = MainSystem.ui.main.Popup.GetComponentInChildren<MenuGuideQuestPopup>();
            if (popup != null)
            {
                popup.OnClickMenuGuide();
            }

            return null;
        }
    }

    public class ScalingAtGuideAnchorAction : BaseAction
    {
        [SerializeField]
        private UISprite[] targets;

        [SerializeField]
        private int index;

        /// <summary>
        /// Copies the width and height of the sprite on the current scene's anchor at index onto
        /// every target. Nothing changes if the anchor or its UISprite is missing.
        /// </summary>
        public override Coroutine DoAction()
        {
            var point = MainSystem.ui.current.GetGuideAnchorPoint(index);
            if (point == null)
            {
                return null;
            }

            var sprite = point.GetComponent<UISprite>();
            if (sprite == null)
            {
                return null;
            }

            for (int i = 0; i < targets.Length; i += 1)
            {
                targets[i].width = sprite.width;
                targets[i].height = sprite.height;
            }

            return null;
        }
    }

    public class OpenPlayerInfoAction : BaseAction
    {
        public override Coroutine DoAction()
        {
            // Shows the player info popup for the local user and does not wait for it.
            AccountUI.PlayerInfoPopup.Show(MainSystem.user.Usn);
            return null;
        }
    }

    public class ShowCardInfoAction : BaseAction
    {
        /// <summary>
        /// A separate enum from the other CheckEnum types; with NONE the action does nothing.
        /// </summary>
        public enum CheckEnum
        {
            NONE = 0,
            CARD_UPGRADE = 202,
            TRAINING = 600,
        }

        [SerializeField]
        private CheckEnum type = CheckEnum.CARD_UPGRADE;

        public override Coroutine DoAction()
        {
            var deck = MainSystem.ui.Get<DeckEdit>();
            if (deck != null)
            {
                // Finds the card by id in the open DeckEdit and clicks it as if tapped. Nothing
                // happens when either the scene or the card is missing.
                if (type == CheckEnum.CARD_UPGRADE)
                {
                    var cardId = MainSystem.user.MenuGuide.GetCardUpgradeCardId();
                    var card = deck.FindCard(cardId);
                    if (card != null)
                    {
                        card.OnClick();
                    }
                }
                else if (type == CheckEnum.TRAINING)
                {
                    var cardId = MainSystem.user.MenuGuide.GetCardTrainingCardId();
                    var card = deck.FindCard(cardId);
                    if (card != null)
                    {
                        card.OnClick();
                    }
                }
            }

            return null;
        }
    }

    /// <summary>
    /// Holds the guide until the deck edit scene's editing state equals isEditing. Meanwhile it
    /// forwards taps, presses and drags on the guide's listener to the scene, so the player can
    /// toggle edit mode through the overlay.
    /// </summary>
    public class ToggleEditAction : BaseAction
    {
        [SerializeField]
        private MenuGuidePopup popup;

        [SerializeField]
        private UIEventListener listener;

        [SerializeField]
        private bool isEditing;

        private DeckEdit scene;

        public override Coroutine DoAction()
        {
            return StartCoroutine(WaitAsync());
        }

        private IEnumerator WaitAsync()
        {
            // scene is kept in a field because the three input handlers read it. Without a
            // DeckEdit the guide advances at once.
            scene = MainSystem.ui.Get<DeckEdit>();
            if (scene != null)
            {
                listener.onClick += OnClick;
                listener.onPress += OnPress;
                listener.onDrag += OnDrag;

                while (scene.IsEditing != isEditing)
                {
                    yield return null;
                }

                // The handlers are removed before advancing, so later pages no longer drive the
                // scene.
                listener.onClick -= OnClick;
                listener.onPress -= OnPress;
                listener.onDrag -= OnDrag;
            }

            popup.MoveToNext();
        }

        private void OnClick(GameObject _object)
        {
            if (scene != null)
            {
                scene.OnEditClick();
            }
        }

        private void OnPress(GameObject _object, bool _isPressed)
        {
            if (scene != null)
            {
                scene.OnFallbackPress(_isPressed);
            }
        }

        private void OnDrag(GameObject _object, Vector2 _delta)
        {
            if (scene != null)
            {
                scene.OnFallbackDrag(_object, _delta);
            }
        }
    }

    public class ShowTierUpAction : BaseAction
    {
        [SerializeField]
        private MenuGuidePopup popup;

        public override Coroutine DoAction()
        {
            return StartCoroutine(ShowAsync());
        }

        /// <summary>
        /// Marks a pending tier-up on the user's delayed data, shows the tier popup for the current
        /// tier, and advances once that popup has been destroyed.
        /// </summary>
        private IEnumerator ShowAsync()
        {
            MainSystem.user.Delayed.TierMove = DelayedData.TIER_MOVE.TIER_UP;
            var popup = LadderRankingUI.TierPopup.Show(MainSystem.user.CurrentTier, false);
            while (popup != null)
            {
                yield return null;
            }

            this.popup.MoveToNext();
        }
    }

    public class SaveStepAction : BaseAction
    {
        [SerializeField]
        private Page next;

        public override Coroutine DoAction()
        {
            return StartCoroutine(SaveAsync());
        }

        /// <summary>
        /// Records next.MainId as the next id, then sends a save-point step with the current leader
        /// card and waits for it to complete. The response is not inspected and the guide is not
        /// advanced here. With no next page nothing is sent.
        /// </summary>
        private IEnumerator SaveAsync()
        {
            if (next == null)
            {
                yield break;
            }

            MainSystem.user.MenuGuide.SetNextId(next.MainId);

            var request = MainSystem.user.MenuGuide.RequestTutorialStep(CheckEnum.SAVEPOINT, MainSystem.user.GetCurrentLeaderCardId());
            if (request != null)
            {
                while (!request.IsDone)
                {
                    yield return null;
                }
            }
        }
    }

    public class SetLabelTextAction : BaseAction
    {
        public enum CheckEnum
        {
            NONE = 0,
            NORMAL_WELCOME = 101,
            NORMAL_SELECT_LEADER = 102,

            CARD_UPGRADE_SELECT_DECK = 201,
            CARD_UPGRADE_SELECT_CARD = 202,

            CARD_CHANGE_SELECT_DECK = 301,
            CARD_CHANGE_SET_EFFECT = 302,
        }

        [SerializeField]
        private UILabel label;

        [SerializeField]
        private CheckEnum type;

        /// <summary>
        /// Builds the text for type from string table keys. When the result is empty, for NONE or
        /// when a deck or owned card is missing, the label keeps its existing text.
        /// </summary>
        public override Coroutine DoAction()
        {
            string text = string.Empty;
            if (type == CheckEnum.NORMAL_WELCOME)
            {
                text = string.Format(StringTable.Get("TUTO_VER2_OUT_NORMAL_18"), MainSystem.user.Nick);
            }
            else if (type == CheckEnum.NORMAL_SELECT_LEADER)
            {
                object faction = string.Empty;
                // Names the faction opposite the user's: Dark, unless the user is already Dark, in
                // which case Light.
                faction = (int)MainSystem.user.CurrentFactionId != TeamType.Dark.ToInt()
                ? StringTable.GetFaction(TeamType.Dark.ToInt())
                : StringTable.GetFaction(TeamType.Light.ToInt());
                text = string.Format(StringTable.Get("TUTO_VER2_OUT_TIERUP_02"), faction);
            }
            else if (type == CheckEnum.CARD_UPGRADE_SELECT_DECK)
            {
                var deckId = MainSystem.user.MenuGuide.GetCardUpgradeDeckId();
                if (deckId > 0)
                {
                    // Picks one of two lines by the deck leader's faction: UPGRADE_03 for a Dark
                    // leader and UPGRADE_02 for any other.
                    text = (int)GameBridge.GetCardProperty(MainSystem.user.GetLeaderCardId(deckId)).FACTION != TeamType.Dark.ToInt()
                        ? StringTable.Get("TUTO_VER2_OUT_UPGRADE_02")
                        : StringTable.Get("TUTO_VER2_OUT_UPGRADE_03");
                }
            }
            else if (type == CheckEnum.CARD_UPGRADE_SELECT_CARD)
            {
                var cardId = MainSystem.user.MenuGuide.GetCardUpgradeCardId();
                if (MainSystem.user.GetCard(cardId) != null)
                {
                    text = string.Format(StringTable.Get("TUTO_VER2_OUT_UPGRADE_04"), StringTable.GetCardName(cardId));
                }
            }
            else if (type == CheckEnum.CARD_CHANGE_SELECT_DECK)
            {
                var deckId = MainSystem.user.MenuGuide.GetCardChangeDeckId();
                if (deckId > 0)
                {
                    // Uses the same two upgrade lines as the upgrade deck step, chosen by the
                    // leader's faction.
                    text = (int)GameBridge.GetCardProperty(MainSystem.user.GetLeaderCardId(deckId)).FACTION != TeamType.Dark.ToInt()
                        ? StringTable.Get("TUTO_VER2_OUT_UPGRADE_02")
                        : StringTable.Get("TUTO_VER2_OUT_UPGRADE_03");
                }
            }
            else if (type == CheckEnum.CARD_CHANGE_SET_EFFECT)
            {
                // Uses the card being changed from; the text is set only if the user owns that
                // card.
                var cardId = MainSystem.user.MenuGuide.GetCardChangeFromCardId();
                if (MainSystem.user.GetCard(cardId) != null)
                {
                    text = string.Format(StringTable.Get("TUTO_VER2_OUT_NORMAL_30"), StringTable.GetCardName(cardId));
                }
            }

            if (!string.IsNullOrEmpty(text))
            {
                label.text = text;
            }
            return null;
        }
    }
}
