/*
 * Shows the training steps for one card in a scrollable list, with a detail panel for the chosen
 * step and two ways to pay for it. UpdateUI rebuilds the list from GameBridge and picks a default
 * step. Item clicks route through UpdateUI_Info, which stores the shown step in trainingProperty;
 * the click handlers and server requests read that field, so a step must be shown before anything
 * is paid. A successful response goes through OnTraining, which updates the local completion set,
 * gold and items, then locks input for the reward effect until OnTrainingEnd rebuilds the view.
 * Static members hold a pending unlock so a toast can be shown later from elsewhere.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace LeaderTraining
{
    public class LeaderTrainingPopup : BasePopup
    {
        /// <summary>
        /// Raised with the decomposed card id after a decompose popup opened from this popup
        /// reports a decompose.
        /// </summary>
        public event Action<int> OnDecompose = null;
        /// <summary>
        /// Raised from OnTraining with the response's updated training index and foil training id,
        /// after local state has been updated.
        /// </summary>
        public event Action<int, int> OnLeaderTraining = null;

        [SerializeField]
        private UIPanel listPanel = null;
        [SerializeField]
        private UIGrid listGrid = null;
        [SerializeField]
        private LeaderTrainingItem listItem = null;

        [SerializeField]
        private UISprite sprLtCoreIcon = null;
        [SerializeField]
        private UILabel labelLtCore = null;
        /// <summary>
        /// Markers that UpdateUI_LtCoreAlarm switches on or off together.
        /// </summary>
        [SerializeField]
        private GameObject[] ltCoreAlarmList;
        [SerializeField]
        private GameObject myLtCoreOn = null;
        [SerializeField]
        private GameObject myPassCardOn = null;

        /// <summary>
        /// Set in the inspector; UpdateUI fills each entry's icon and owned count from its ITEM_ID
        /// and skips entries whose item property is not found.
        /// </summary>
        [SerializeField]
        private List<PASS_CARD> passCardList = new List<PASS_CARD>();

        [SerializeField]
        private List<UISprite> sprTrainingIcon = null;
        [SerializeField]
        private UILabel labelTrainingDesc = null;
        [SerializeField]
        private Color completeDescColor = Color.white;
        [SerializeField]
        private Color incompleteDescColor = Color.gray;
        [SerializeField]
        private GameObject foilInfo = null;
        [SerializeField]
        private UILabel labelFoilName = null;
        [SerializeField]
        private UILabel labelFoilDesc = null;
        [SerializeField]
        private Color completeTitleColor = new Color(1.0f, 170.0f / 255.0f, 39.0f / 255.0f);
        [SerializeField]
        private Color incompleteTitleColor = Color.gray;
        [SerializeField]
        private GameObject completeIcon = null;
        [SerializeField]
        private GameObject availableIcon = null;
        [SerializeField]
        private GameObject impossibleIcon = null;
        [SerializeField]
        private UILabel labelTrainingName = null;
        [SerializeField]
        private GameObject passCard = null;
        [SerializeField]
        private GameObject passCardOn = null;
        [SerializeField]
        private GameObject passCardOff = null;
        [SerializeField]
        private List<UISprite> sprPassCard = null;
        [SerializeField]
        private List<UILabel> labelPassCard = null;
        [SerializeField]
        private GameObject goldItem = null;
        [SerializeField]
        private GameObject goldItemOn = null;
        [SerializeField]
        private GameObject goldItemOff = null;
        [SerializeField]
        private List<UISprite> sprItem = null;
        [SerializeField]
        private List<UILabel> labelItem = null;
        [SerializeField]
        private List<UILabel> labelGold = null;

        [SerializeField]
        private GameObject trainingComplete = null;
        [SerializeField]
        private GameObject trainingUnavailable = null;
        [SerializeField]
        private UILabel labelTrainingUnavailable = null;

        [SerializeField]
        private UnityEngine.AudioClip trainingOpenSound = null;
        [SerializeField]
        private UnityEngine.AudioClip trainingEffectSound = null;

        /// <summary>
        /// Stays -1 until UpdateUI runs; the requests and OnTraining send and look up this id.
        /// </summary>
        private int cardID = -1;
        /// <summary>
        /// Gets 0 in UpdateUI when the user does not own the card or card book mode is on, so level
        /// checks then only pass for steps that require level 0 or lower.
        /// </summary>
        private int cardLevel = -1;
        private bool isCardBook = false;
        /// <summary>
        /// Set by UpdateUI_Info; OnClickPassCard, OnClickGoldItem and both requests read it, so one
        /// of those must follow a call to UpdateUI_Info.
        /// </summary>
        private LeaderTrainingProperty trainingProperty;
        private LeaderTrainingInfoProperty leaderTrainingInfoProperty;

        /// <summary>
        /// Holds the rows created by the last UpdateUI, in the same order as GameBridge's training
        /// list for the card, which UpdateUI_Select relies on when it matches indexes.
        /// </summary>
        private List<LeaderTrainingItem> trainingItemList = new List<LeaderTrainingItem>();

        /// <summary>
        /// One pass card display slot configured in the inspector: the item to show and the sprite
        /// and label that show its icon and owned count.
        /// </summary>
        [Serializable]
        public struct PASS_CARD
        {
            public int ITEM_ID;
            public UISprite SPR_ICON;
            public UILabel LABEL_COUNT;
        };

        /// <summary>
        /// Rebuilds the whole popup for a card: top counters, alarm markers, pass card slots, then
        /// the step list, then the default selection. It runs again after a decompose made through
        /// the gold path and at the end of the training effect.
        /// </summary>
        public void UpdateUI(int cardID, int cardLevel, bool isCardBook)
        {
            this.cardID = cardID;
            // Non-owned cards and card book mode both count as level 0, so UpdateUI_Select and
            // UpdateUI_Info treat higher-level steps as locked.
            this.cardLevel = (MainSystem.user.GetCard(cardID) != null && !isCardBook) ? cardLevel : 0;
            this.isCardBook = isCardBook;

            labelLtCore.text = StringTable.GetNumber("N0", InventorySystem.Common.GetItemCount(10101));
            sprLtCoreIcon.spriteName = GameBridge.GetCommonItemProperty(10101).RESOURCE;

            // In card book mode the owned-currency indicators are hidden.
            myLtCoreOn.SetActive(!isCardBook);
            myPassCardOn.SetActive(!isCardBook);

            UpdateUI_LtCoreAlarm();

            for (int i = 0, max = passCardList.Count; i < max; ++i)
            {
                CommonItemProperty commonItemProperty = GameBridge.GetCommonItemProperty(passCardList[i].ITEM_ID);
                if (commonItemProperty != null)
                {
                    passCardList[i].SPR_ICON.spriteName = commonItemProperty.RESOURCE;
                    passCardList[i].LABEL_COUNT.text = string.Format("x{0}", StringTable.GetNumber("N0", InventorySystem.Common.GetItemCount((int)(TORRALOR.NmValue<int, long>)commonItemProperty.ITEM_ID)));
                }
            }

            // One above the parent depth so the list panel draws over the popup's own panel.
            listPanel.depth = parent.Depth + 1;
            listGrid.RemoveAllChild();

            LeaderTrainingItem item;

            // Cleared together with the grid children so the list holds only the rows built below.
            trainingItemList.Clear();
            List<LeaderTrainingProperty> reqTraining = GameBridge.GetLeaderTrainingPropertyList(cardID);
            for (int i = 0, max = reqTraining.Count; i < max; ++i)
            {
                item = ResourceManager.Instantiate(listItem);
                item.transform.parent = listGrid.transform;
                item.transform.localScale = Vector3.one;

                item.UpdateUI(MainSystem.user.GetCard(cardID), reqTraining[i], isCardBook);
                // Ignored while the training effect holds the input lock. Otherwise the clicked
                // row is selected, every other row deselected, and the detail panel shows that
                // step.
                item.OnSelected += (int trainingID) =>
                {
                    if (isInputLock == true)
                        return;

                    for (int j = 0, jEnd = trainingItemList.Count; j < jEnd; ++j)
                    {
                        if ((int)(TORRALOR.NmValue<int, long>)trainingItemList[j].leaderTrainingProperty.TRAINING_ID == trainingID)
                            trainingItemList[j].Select();
                        else
                            trainingItemList[j].Deselect();
                    }
                    UpdateUI_Info(GameBridge.GetLeaderTrainingProperty(trainingID), GameBridge.GetLeaderTrainingInfoProperty(trainingID));
                };

                trainingItemList.Add(item);
            }

            // Runs after every row exists so its index matches a row in trainingItemList.
            UpdateUI_Select();

            listGrid.enabled = true;
            listGrid.Reposition();
        }

        public void UpdateUI_LtCoreAlarm()
        {
            bool isAlarm = MainSystem.user.isNeedLtCoreAlarm();

            for (int i = 0, end = ltCoreAlarmList.Length; i < end; ++i)
            {
                if (ltCoreAlarmList[i].activeSelf != isAlarm)
                {
                    ltCoreAlarmList[i].SetActive(isAlarm);
                }
            }

            // Keeps the main menu's alarm in step with the markers here.
            MainSystem.ui.main.Menu.UpdateLtCoreAlarm();
        }

        /// <summary>
        /// Picks the furthest step that can be trained and selects its row. Steps are walked in
        /// list order and the walk stops at the first one whose level is too high, whose
        /// predecessor is not complete, or at once in card book mode. Example: required levels 1,
        /// 10, 20, card level 15, step one complete: index 0 passes, index 1 passes, index 2 fails
        /// on level, so index 1 is selected. If nothing passes, index stays 0.
        /// </summary>
        public void UpdateUI_Select()
        {
            int index = 0;
            List<LeaderTrainingProperty> reqTraining = GameBridge.GetLeaderTrainingPropertyList(cardID);
            for (int i = 0, iEnd = reqTraining.Count; i < iEnd; ++i)
            {
                // The id of the previous step in the same hundred. Example: 1203 gives 1200 + 2 =
                // 1202, and 1201 gives 1200 + 0 = 1200, whose remainder of 0 marks a first step
                // with no predecessor.
                int prevTraining = ((int)(TORRALOR.NmValue<int, long>)reqTraining[i].TRAINING_ID / 100 * 100) + (((int)(TORRALOR.NmValue<int, long>)reqTraining[i].TRAINING_ID % 100) - 1);

                // && binds tighter than ||, so the predecessor is only checked when the remainder
                // is above 0.
                if (cardLevel < (int)(TORRALOR.NmValue<int, long>)reqTraining[i].REQ_CARD_LV || (prevTraining % 100) > 0 && MainSystem.user.LeaderTrainingCompleteData.Contains(prevTraining) == false || isCardBook == true)
                    break;
                
                index = i;
            }

            // Only the chosen row gets OnSelect, and every other row is deselected.
            for (int i = 0, iEnd = trainingItemList.Count; i < iEnd; ++i)
            {
                if (index != i)
                    trainingItemList[i].Deselect();
                else
                    trainingItemList[i].OnSelect();
            }
        }

        /// <summary>
        /// Fills the detail panel for one step and stores it as the step the pay buttons act on.
        /// Completion decides the icon suffix, colours and status icon; the pay sections and the
        /// unavailable banner depend on the unlock test.
        /// </summary>
        public void UpdateUI_Info(LeaderTrainingProperty trainingProperty, LeaderTrainingInfoProperty leaderTrainingInfoProperty)
        {
            this.trainingProperty = trainingProperty;
            this.leaderTrainingInfoProperty = leaderTrainingInfoProperty;

            int prevTraining = ((int)(TORRALOR.NmValue<int, long>)trainingProperty.TRAINING_ID / 100 * 100) + (((int)(TORRALOR.NmValue<int, long>)trainingProperty.TRAINING_ID % 100) - 1);

            bool isComplet = MainSystem.user.LeaderTrainingCompleteData.Contains((int)(TORRALOR.NmValue<int, long>)trainingProperty.TRAINING_ID);
            // Unlocked when the card level is high enough and the step is either the first in its
            // hundred or its predecessor is complete.
            bool isUnlock = cardLevel >= (int)(TORRALOR.NmValue<int, long>)trainingProperty.REQ_CARD_LV && ((prevTraining % 100) <= 0 || MainSystem.user.LeaderTrainingCompleteData.Contains(prevTraining) == true);

            // Keeps the real unlock result; the card book override below changes only the icons,
            // colours and descriptions, while the pay sections and the unavailable banner still
            // read this copy.
            bool _isUnlock = isUnlock;

            if (isCardBook == true)
            {
                isComplet = false;
                isUnlock = true;
            }

            for (int i = 0, iEnd = sprTrainingIcon.Count; i < iEnd; ++i)
            {
                // Example: an icon name ends in "_ON" once the step is complete and in "_OFF"
                // otherwise.
                sprTrainingIcon[i].spriteName = leaderTrainingInfoProperty.TRAINING_ICON + ((isComplet == false) ? "_OFF" : "_ON");
            }

            labelTrainingName.text = string.Format(StringTable.Get("TRAINING_TITLE"), leaderTrainingInfoProperty.TRAINING_NUM, StringTable.Get(leaderTrainingInfoProperty.TRAINING_TITLE));

            completeIcon.SetActive(isComplet);
            availableIcon.SetActive(!isComplet && isUnlock);
            impossibleIcon.SetActive(!isComplet && !isUnlock);

            labelTrainingDesc.color = (isComplet == false) ? incompleteDescColor : completeDescColor;
            labelTrainingDesc.text = Description.GetTrainingDesc(leaderTrainingInfoProperty.TRAINING_DESC, (int)(TORRALOR.NmValue<int, long>)leaderTrainingInfoProperty.TRAINING_ID, leaderTrainingInfoProperty.TRAINING_1, leaderTrainingInfoProperty.TRAINING_F, isComplet);

            {
                // A FOIL_ITEM_ID of 0 hides the foil block entirely.
                if ((int)(TORRALOR.NmValue<int, long>)trainingProperty.FOIL_ITEM_ID != 0)
                {
                    // The foil part counts as complete only if the main step is complete and the
                    // foil training id is also in the completion set.
                    bool isFoilComplet = isComplet && MainSystem.user.LeaderTrainingCompleteData.Contains((int)(TORRALOR.NmValue<int, long>)trainingProperty.FOIL_TRAINING_ID);

                    foilInfo.SetActive(true);

                    LeaderTrainingInfoProperty foilLeaderTrainingInfoProperty = GameBridge.GetLeaderTrainingInfoProperty((int)(TORRALOR.NmValue<int, long>)trainingProperty.FOIL_TRAINING_ID);
                    labelFoilName.color = (isFoilComplet == false) ? incompleteTitleColor : completeTitleColor;
                    labelFoilName.text = string.Format(StringTable.Get("TRAINING_TITLE_FOIL"), StringTable.Get(foilLeaderTrainingInfoProperty.TRAINING_TITLE));

                    labelFoilDesc.color = (isFoilComplet == false) ? incompleteDescColor : completeDescColor;
                    labelFoilDesc.text = Description.GetTrainingDesc(foilLeaderTrainingInfoProperty.TRAINING_DESC, (int)(TORRALOR.NmValue<int, long>)foilLeaderTrainingInfoProperty.TRAINING_ID, foilLeaderTrainingInfoProperty.TRAINING_1, foilLeaderTrainingInfoProperty.TRAINING_F, isFoilComplet);
                }
                else
                {
                    foilInfo.SetActive(false);
                }
            }

            CommonItemProperty item = null;
            {
                item = GameBridge.GetCommonItemProperty((int)(TORRALOR.NmValue<int, long>)trainingProperty.PASS_ITEM_ID);
                // Pay sections appear only for an unlocked, incomplete step whose item is found.
                if (isComplet == false && _isUnlock == true && item != null)
                {
                    passCard.SetActive(true);

                    for (int i = 0, iEnd = sprPassCard.Count; i < iEnd; ++i)
                        sprPassCard[i].spriteName = item.RESOURCE;

                    // The pass card cost is always shown as one card.
                    for (int i = 0, iEnd = labelPassCard.Count; i < iEnd; ++i)
                        labelPassCard[i].text = string.Format("x{0}", StringTable.GetNumber("N0", 1));

                    // Exactly one of the on and off states is active, by whether at least one pass
                    // card is owned.
                    passCardOn.SetActive(InventorySystem.Common.GetItemCount((int)(TORRALOR.NmValue<int, long>)item.ITEM_ID) >= 1);
                    passCardOff.SetActive(InventorySystem.Common.GetItemCount((int)(TORRALOR.NmValue<int, long>)item.ITEM_ID) < 1);
                }
                else
                {
                    passCard.SetActive(false);
                }
            }

            {
                item = GameBridge.GetCommonItemProperty((int)(TORRALOR.NmValue<int, long>)trainingProperty.REQ_ITEM_ID);
                if (isComplet == false && _isUnlock == true && item != null)
                {
                    goldItem.SetActive(true);

                    for (int i = 0, iEnd = sprItem.Count; i < iEnd; ++i)
                        sprItem[i].spriteName = item.RESOURCE;

                    for (int i = 0, iEnd = labelItem.Count; i < iEnd; ++i)
                        labelItem[i].text = string.Format("x{0}", StringTable.GetNumber("N0", (int)(TORRALOR.NmValue<int, long>)trainingProperty.REQ_ITEM_COUNT));

                    for (int i = 0, iEnd = labelGold.Count; i < iEnd; ++i)
                        labelGold[i].text = string.Format("x{0}", StringTable.GetNumber("N0", (int)(TORRALOR.NmValue<int, long>)trainingProperty.REQ_GOLD));

                    // On needs both enough items and enough gold; off is its exact opposite, so
                    // one shortfall is enough to show it.
                    goldItemOn.SetActive(InventorySystem.Common.GetItemCount((int)(TORRALOR.NmValue<int, long>)item.ITEM_ID) >= (int)(TORRALOR.NmValue<int, long>)trainingProperty.REQ_ITEM_COUNT && MainSystem.user.Gold >= (int)(TORRALOR.NmValue<int, long>)trainingProperty.REQ_GOLD);
                    goldItemOff.SetActive(InventorySystem.Common.GetItemCount((int)(TORRALOR.NmValue<int, long>)item.ITEM_ID) < (int)(TORRALOR.NmValue<int, long>)trainingProperty.REQ_ITEM_COUNT || MainSystem.user.Gold < (int)(TORRALOR.NmValue<int, long>)trainingProperty.REQ_GOLD);
                }
                else
                {
                    goldItem.SetActive(false);
                }
            }

            trainingComplete.SetActive(isComplet);

            // Shown only for incomplete, locked steps; the level message takes priority over the
            // predecessor message.
            if (isComplet == false && _isUnlock == false)
            {
                trainingUnavailable.SetActive(true);
                if (cardLevel < (int)(TORRALOR.NmValue<int, long>)trainingProperty.REQ_CARD_LV)
                {
                    labelTrainingUnavailable.text = string.Format(StringTable.Get("LEADER_TRAINING_CANNOT"), trainingProperty.REQ_CARD_LV);
                }
                else
                {
                    LeaderTrainingInfoProperty temp = null;
                    // Looks for the earliest incomplete step before this one in the same hundred.
                    // Example: for 1204 the loop checks 1201, 1202 and 1203.
                    for (int i = 1, iEnd = (prevTraining % 100); i <= iEnd; ++i)
                    {
                        if (MainSystem.user.LeaderTrainingCompleteData.Contains((((int)(TORRALOR.NmValue<int, long>)trainingProperty.TRAINING_ID / 100) * 100) + i) == false)
                        {
                            temp = GameBridge.GetLeaderTrainingInfoProperty((((int)(TORRALOR.NmValue<int, long>)trainingProperty.TRAINING_ID / 100) * 100) + i);
                            break;
                        }
                    }

                    // The found info is only used as a flag; if every earlier step is complete,
                    // the label keeps its previous text.
                    if (temp != null)
                        labelTrainingUnavailable.text = StringTable.Get("LEADER_TRAINING_CANNOT_1");
                }
            }
            else
            {
                trainingUnavailable.SetActive(false);
            }
        }

        /// <summary>
        /// Returns true without calling base.Close while the training effect holds the input lock
        /// or the menu's reward effect is still showing.
        /// </summary>
        public override bool Close()
        {
            if (isInputLock == true)
                return true;

            if (MainSystem.ui.main.Menu.isShowRewardEffect == true)
                return true;

            return base.Close();
        }

        public void OnClickLtCore()
        {
            if (isInputLock == true)
                return;

            // Cleared before the refresh so the markers and the menu alarm go off at once.
            MainSystem.user.needLtCoreAlarm = false;
            UpdateUI_LtCoreAlarm();

            CardDecomposePopup popup = MainSystem.ui.main.Popup.CreatePopup<CardDecomposePopup>();
            // After a decompose only the count labels and the selection are refreshed, not the
            // whole list.
            popup.OnDecompose += (int cardID) =>
            {
                labelLtCore.text = StringTable.GetNumber("N0", InventorySystem.Common.GetItemCount(10101));
                MainSystem.ui.main.Menu.SetLtCore(InventorySystem.Common.GetItemCount(10101));
                UpdateUI_Select();

                if (OnDecompose != null)
                    OnDecompose(cardID);
            };
            popup.UpdateUI();
        }

        public void OnClickPassCard()
        {
            if (isInputLock == true)
                return;

            // Acts on the step last passed to UpdateUI_Info.
            CommonItemProperty item = GameBridge.GetCommonItemProperty((int)(TORRALOR.NmValue<int, long>)trainingProperty.PASS_ITEM_ID);
            if (item == null)
                return;

            // With no pass card a toast names the missing item and no popup opens.
            if (InventorySystem.Common.GetItemCount((int)(TORRALOR.NmValue<int, long>)item.ITEM_ID) < 1)
            {
                MainSystem.ui.main.Popup.CreateToastFormat(string.Format(StringTable.Get("LEADER_TRAINING_MSG_3"), StringTable.Get(string.Format("ITEM_NAME_{0}", trainingProperty.PASS_ITEM_ID))));
                return;
            }

            PassCardAlertPopup popup = MainSystem.ui.main.Popup.CreatePopup<PassCardAlertPopup>();
            popup.UpdateUI(trainingProperty);
            // The server request is sent only after the player confirms.
            popup.OnYES += () =>
            {
                RequestTrainingByPassCard();
            };
        }

        public void OnClickGoldItem()
        {
            if (isInputLock == true)
                return;

            CommonItemProperty item = GameBridge.GetCommonItemProperty((int)(TORRALOR.NmValue<int, long>)trainingProperty.REQ_ITEM_ID);
            if (item == null)
                return;

            // The item count is checked before gold, so when both are short only the material
            // prompt appears.
            if (InventorySystem.Common.GetItemCount((int)(TORRALOR.NmValue<int, long>)item.ITEM_ID) < (int)(TORRALOR.NmValue<int, long>)trainingProperty.REQ_ITEM_COUNT)
            {
                MainSystem.ui.main.Popup.CreatePopup(AlertEnum.YES_NO, "LEADER_TRAINING_MATERIAL_ALERT", true, () =>
                {
                    CardDecomposePopup popup1 = MainSystem.ui.main.Popup.CreatePopup<CardDecomposePopup>();
                    popup1.OnDecompose += (int cardID) =>
                    {
                        // A full rebuild, so the counts and pay sections reflect the items gained.
                        UpdateUI(this.cardID, cardLevel, isCardBook);

                        if (OnDecompose != null)
                            OnDecompose(cardID);
                    };
                    popup1.UpdateUI();
                });
            }
            else if (MainSystem.user.Gold < (int)(TORRALOR.NmValue<int, long>)trainingProperty.REQ_GOLD)
            {
                // Gold shortfall opens the gold shop.
                ShopUI.GoodsProductPopup popup1 = MainSystem.ui.main.Popup.CreatePopup<ShopUI.GoodsProductPopup>();
                popup1.UpdateUI(ProductCategoryEnum.Gold);
                popup1.OnPurchaseCompleteEvent += () =>
                {
                    // If the purchase now covers the gold cost, the shop closes and training is
                    // requested at once without the confirm step; otherwise the popup is rebuilt
                    // to show the new balance.
                    if (MainSystem.user.Gold >= (int)(TORRALOR.NmValue<int, long>)trainingProperty.REQ_GOLD)
                    {
                        popup1.Close();
                        RequestTrainingByGoldItem();
                    }
                    else
                    {
                        UpdateUI(cardID, cardLevel, isCardBook);
                    }
                };
            }
            else
            {
                // The confirm text is filled with the item name, item count and gold cost of the
                // shown step.
                MainSystem.ui.main.Popup.CreatePopup(AlertEnum.YES_NO, "LEADER_TRAINING_CONFIRM_CREDIT_1", true, () =>
                {
                    RequestTrainingByGoldItem();
                }).UpdateDefaultLabel(string.Format(StringTable.Get("LEADER_TRAINING_CONFIRM_CREDIT_1"),
                    StringTable.Get(string.Format("ITEM_NAME_{0}", trainingProperty.REQ_ITEM_ID)),
                    trainingProperty.REQ_ITEM_COUNT,
                    trainingProperty.REQ_GOLD));
            }
        }

        /// <summary>
        /// Sends training for the shown step with mode argument 2; a failed response returns false
        /// and changes nothing here.
        /// </summary>
        public void RequestTrainingByPassCard()
        {
            WWWHelper.LeaderTraining(cardID, (int)(TORRALOR.NmValue<int, long>)trainingProperty.TRAINING_ID, 2, (WWWResponse.LeaderTraining response) =>
            {
                if (WWWError.IsSuccess(response) == false)
                {
                    return false;
                }

                OnTraining(response);

                return true;
            });
        }

        /// <summary>
        /// The same request as RequestTrainingByPassCard with mode argument 1.
        /// </summary>
        public void RequestTrainingByGoldItem()
        {
            WWWHelper.LeaderTraining(cardID, (int)(TORRALOR.NmValue<int, long>)trainingProperty.TRAINING_ID, 1, (WWWResponse.LeaderTraining response) =>
            {
                if (WWWError.IsSuccess(response) == false)
                {
                    return false;
                }

                OnTraining(response);

                return true;
            });
        }

        /// <summary>
        /// Applies a successful training response to local state, then plays the reward sequence
        /// and sends a log. The last step newly added to the completion set becomes p and info,
        /// which the payment update, toast, effect target and log all use.
        /// </summary>
        private void OnTraining(WWWResponse.LeaderTraining response)
        {
            LeaderTrainingProperty p = null;
            LeaderTrainingInfoProperty info = null;

            List<LeaderTrainingProperty> reqTraining = GameBridge.GetLeaderTrainingPropertyList(cardID);
            // Marks the first updated_training_idx steps of the list complete, capped at the list
            // length. Example: index 3 with steps 0 and 1 already complete adds only step 2, so p
            // is list[2].
            int maxIdx = (int)MathExtension.Min(response.updated_training_idx, reqTraining.Count);
            for (int i = 0, iEnd = maxIdx; i < iEnd; ++i)
            {
                if (MainSystem.user.LeaderTrainingCompleteData.Contains((int)(TORRALOR.NmValue<int, long>)reqTraining[i].TRAINING_ID) == false)
                {
                    MainSystem.user.LeaderTrainingCompleteData.Add((int)(TORRALOR.NmValue<int, long>)reqTraining[i].TRAINING_ID);

                    p = reqTraining[i];
                    info = GameBridge.GetLeaderTrainingInfoProperty((int)(TORRALOR.NmValue<int, long>)reqTraining[i].TRAINING_ID);
                }
            }

            // The foil training id from the response is added once, without duplicates.
            if (MainSystem.user.LeaderTrainingCompleteData.Contains(response.updated_foil_training_id) == false)
                MainSystem.user.LeaderTrainingCompleteData.Add(response.updated_foil_training_id);

            // Local gold and item counts are set to the server's after values rather than reduced
            // here.
            switch (response.deduct_result.payment_mode)
            {
                case 1: // items
                    MainSystem.user.Gold = response.deduct_result.after_gold;
                    InventorySystem.Common.SetItem((int)(TORRALOR.NmValue<int, long>)p.REQ_ITEM_ID, response.deduct_result.after_item_qty);
                    break;
                case 2: // pass card
                    InventorySystem.Common.SetItem((int)(TORRALOR.NmValue<int, long>)p.PASS_ITEM_ID, response.deduct_result.after_item_qty);
                    break;
            }

            // Raised before the toast and effect start.
            if (OnLeaderTraining != null)
                OnLeaderTraining(response.updated_training_idx, response.updated_foil_training_id);

            ToastItemEx upper = MainSystem.ui.main.Popup.CreateToastEx(string.Format(StringTable.Get("LEADER_TRAINING_MSG_1"), StringTable.Get(info.TRAINING_TITLE)));
            // The toast builds the effect object that is copied and flown to the row's icon below.
            GameObject newEffectObj = upper.Update_Training((int)(TORRALOR.NmValue<int, long>)p.TRAINING_ID, cardLevel);

            TordeVia.SWCoroutineManager.StartSWCoroutine(upper, PlaySound(trainingOpenSound), null);
            for (int i = 0, iEnd = trainingItemList.Count; i < iEnd; ++i)
            {
                if (trainingItemList[i].leaderTrainingProperty.TRAINING_ID == p.TRAINING_ID)
                {
                    // Set only when a row matches p; it blocks selection, pay clicks and Close
                    // until OnTrainingEnd clears it.
                    isInputLock = true;

                    MainSystem.ui.main.Menu.ShowRewardEffect(Util.ToFloating(Util.ToCopy(newEffectObj)), trainingItemList[i].iconCollider, 0.75f);
                    TordeVia.SWCoroutineManager.StartSWCoroutine(MainSystem.ui.main.Menu, PlaySound(trainingEffectSound, 0.75f), null);

                    float waitTime = 0.55f;
                    // Total wait is 0.55 + 2.0 here plus 1.1 inside OnTrainingEnd, 3.65 seconds
                    // before input returns and the popup rebuilds.
                    MainSystem.RunSceneCoroutine(OnTrainingEnd(waitTime + 2.0f, cardID, cardLevel, isCardBook), null);
                    break;
                }
            }

            // Both logs send gold and item before, spent and after values, with spent computed as
            // before minus after; only the logged item id differs.
            switch (response.deduct_result.payment_mode)
            {
                case 1: // items
                    NMLogSender.LeaderTraining(MainSystem.user.GetCard(cardID), response.updated_training_idx - 1, response.updated_training_idx, response.deduct_result.before_gold, (response.deduct_result.before_gold - response.deduct_result.after_gold), response.deduct_result.after_gold, (int)(TORRALOR.NmValue<int, long>)p.REQ_ITEM_ID, response.deduct_result.before_item_qty, (response.deduct_result.before_item_qty - response.deduct_result.after_item_qty), response.deduct_result.after_item_qty);
                    break;
                case 2: // pass card
                    NMLogSender.LeaderTraining(MainSystem.user.GetCard(cardID), response.updated_training_idx - 1, response.updated_training_idx, response.deduct_result.before_gold, (response.deduct_result.before_gold - response.deduct_result.after_gold), response.deduct_result.after_gold, (int)(TORRALOR.NmValue<int, long>)p.PASS_ITEM_ID, response.deduct_result.before_item_qty, (response.deduct_result.before_item_qty - response.deduct_result.after_item_qty), response.deduct_result.after_item_qty);
                    break;
            }
        }

        /// <summary>
        /// Waits, clears the input lock, then rebuilds with the values captured when training
        /// finished.
        /// </summary>
        private IEnumerator OnTrainingEnd(float waitTime, int cardID, int cardLevel, bool isCardBook)
        {
            yield return new WaitForSeconds(waitTime + 1.1f);
            isInputLock = false;
            UpdateUI(cardID, cardLevel, isCardBook);
        }

        /// <summary>
        /// Set while the training reward effect plays; row selection, the three click handlers and
        /// Close all check it.
        /// </summary>
        private bool isInputLock = false;

        /// <summary>
        /// Only records a pending unlock; ShowUnLockToast consumes it.
        /// </summary>
        public static void CheckUnLockTraining(int cardID, int cardLevel)
        {
            unLockCardID = cardID;
            unLockCardLevel = cardLevel;
        }

        /// <summary>
        /// Shows the unlock toast and effect for the first step of the pending card whose required
        /// level equals the pending level exactly, then clears the pending values whether or not a
        /// step matched, so each recorded unlock shows at most once.
        /// </summary>
        public static void ShowUnLockToast(UnityEngine.AudioClip unlockOpenSound, UnityEngine.AudioClip unlockEffectSound)
        {
            if (unLockCardID == -1 || unLockCardLevel == -1)
                return;

            List<LeaderTrainingProperty> list = GameBridge.GetLeaderTrainingPropertyList(unLockCardID);
            for (int i = 0, end = list.Count; i < end; ++i)
            {
                LeaderTrainingProperty p = list[i];
                // An exact level match, so a level passed over without being recorded gets no
                // toast.
                if ((int)(TORRALOR.NmValue<int, long>)p.REQ_CARD_LV == unLockCardLevel)
                {
                    CardCommandPopup.OnShowTop();

                    LeaderTrainingInfoProperty info = GameBridge.GetLeaderTrainingInfoProperty((int)(TORRALOR.NmValue<int, long>)p.TRAINING_ID);
                    ToastItemEx upper = MainSystem.ui.main.Popup.CreateToastEx(string.Format(StringTable.Get("LEADER_TRAINING_MSG_4"), StringTable.Get(info.TRAINING_TITLE)));

                    GameObject newEffectObj = upper.Update_Training((int)(TORRALOR.NmValue<int, long>)p.TRAINING_ID, unLockCardLevel);
                    TordeVia.SWCoroutineManager.StartSWCoroutine(upper, PlaySound(unlockOpenSound), null);
                    MainSystem.ui.main.Menu.ShowRewardEffect(Util.ToFloating(Util.ToCopy(newEffectObj)), CardCommandPopup.GetTabButton(CardCommandPopup.TAB_TYPE.LEADER_TRAINING).GetComponent<BoxCollider2D>(), 0.75f);
                    TordeVia.SWCoroutineManager.StartSWCoroutine(MainSystem.ui.main.Menu, PlaySound(unlockEffectSound, 0.75f), null);

                    break;
                }
            }

            unLockCardID = -1;
            unLockCardLevel = -1;
        }

        /// <summary>
        /// Waits the delay through the coroutine manager, then plays the clip once as a 2D effect;
        /// a zero delay still yields once.
        /// </summary>
        private static IEnumerator PlaySound(AudioClip audio, float delay = 0.0f)
        {
            yield return TordeVia.SWCoroutineManager.WaitForSeconds(delay);
            AudioManager.PlaySFX2D(audio, AudioLoopType.NonLoop);
        }

        /// <summary>
        /// -1 in either field means no unlock is pending.
        /// </summary>
        private static int unLockCardID = -1;
        private static int unLockCardLevel = -1;
    }
}
