/*
 * Tracks the player's menu tutorial progress and answers which guide phase, deck and card the menu
 * should point at. A step table maps each group id to its current step id, and step / 100 gives
 * the group, so 108 belongs to Normal (1). ReadFromResponse rebuilds the table from the server,
 * and RequestTutorialStep reports progress back. The deck lookups scan decks starting from the
 * current one and cache the chosen deck and card ids, which the card getters then return. Guide
 * switches and counters persist through DraveLioDK integer keys.
 */
using System.Collections.Generic;
using WWWResponse;

namespace MenuGuideUI
{
    public class Guide
    {
        /// <summary>
        /// Divisor between a step id and its group: 601 / 100 = 6, the nickname change group.
        /// </summary>
        private const int C = 100;

        //Normal
        private const int NORMAL_BATTLE_WINCOUNT_1 = 102;
        /// <summary>
        /// From 102 a Normal step counts one tutorial win, and from 108 two; GetBattleWinCount and
        /// GetAiLevelOfDifficulty read these thresholds.
        /// </summary>
        private const int NORMAL_BATTLE_WINCOUNT_2 = 108;
        private const int NORMAL_TIER_1 = 109;
        private const int NORMAL_BATTLE_MODE_UNLOCK = 110;
        private const int NORMAL_PVE_SUGGEST = 111;

        //Other
        private const int UNLOCK_SLOT_7_START = 400;
        private const int UNLOCK_SLOT_7_END = 401;

        private const int UNLOCK_SLOT_8_START = 500;
        private const int UNLOCK_SLOT_8_END = 501;

        /// <summary>
        /// 600 is also the default NicknameChange step (6 * 100), so a new player starts at NONE.
        /// </summary>
        private const int NICKNAME_CHANGE_NONE = 600;
        private const int NICKNAME_CHANGE_START = 601;
        private const int NICKNAME_CHANGE_END = 602;

        /// <summary>
        /// Armed by SetCheck; RequestTutorialStep sends only when it is called with the same value.
        /// </summary>
        private CheckEnum check;
        /// <summary>
        /// Step id reported by the next RequestTutorialStep; its group is nextId / 100.
        /// </summary>
        private int nextId;
        /// <summary>
        /// These are results cached by the deck lookups below, returned by the card getters until a
        /// lookup changes them.
        /// </summary>
        private int cardUpgradeDeckId;
        private int cardUpgradeCardId;
        private int cardTrainingDeckId;
        private int cardTrainingCardId;
        private int cardChangeDeckId;
        private int cardChangeFromCardId;
        private int cardChangeToCardId;

        /// <summary>
        /// Kept in DraveLioDK under its own key, separate from stepTable.
        /// </summary>
        public int StepID
        {
            get
            {
                return DraveLioDK.GetInt("Tutorial.ClearState", 0);
            }
            set
            {
                DraveLioDK.SetInt("Tutorial.ClearState", value);
            }
        }
        public bool IsExceptionalTutorialStep;


        /// <summary>
        /// The phase queries that check this return null, false, 0 or AI level 1 when it is false.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                if (!MainSystem.contents.GetContentsState(MANAGED_CONTENTS.OUT_GAME_TUTORIAL))
                {
                    return false;
                }
                return true;
            }
        }

        public void ReadFromResponse(WWWResponse.Login.TutorialInfo[] _infoList)
        {
            // The table is replaced wholesale, so a group missing from the response falls back to
            // its default step; a repeated type keeps its last step.
            this.stepTable.Clear();
            for (int i = 0; i < _infoList.Length; ++i)
            {
                this.stepTable[_infoList[i].type] = _infoList[i].step;
            }

            // With reward content off, Normal is pushed to at least 108, which GetBattleWinCount
            // reads as two wins and IsLastBattleComplete as true.
            if (!MainSystem.contents.GetContentsState(MANAGED_CONTENTS.REWARD) && GetStep(GroupEnum.Normal) < NORMAL_BATTLE_WINCOUNT_2)
            {
                SetStep(NORMAL_BATTLE_WINCOUNT_2);
            }
        }

        public int GetStep(GroupEnum _group)
        {
            // A missing entry or a stored 0 yields the group's default: Normal gives 1 * 100 =
            // 100.
            int result = 0;
            this.stepTable.TryGetValue(_group, out result);
            if (0 == result)
            {
                result = _group * C;
            }

            return result;
        }

        public void SetStep(int _id)
        {
            // The group comes from the id itself, so SetStep(601) stores 601 under key 6.
            stepTable[_id / C] = _id;
        }

        public void SetNextId(int _nextId)
        {
            this.nextId = _nextId;
        }

        public void SetCheck(CheckEnum _check)
        {
            this.check = _check;
        }

        public WWWRequest RequestTutorialStep(CheckEnum _check, int _cardId)
        {
            // Returns null, and sends nothing, unless the caller's check matches the armed one.
            if (this.check != _check)
            {
                return null;
            }

            // Sends the group (nextId / 100) and the step id: 109 goes as group 1, step 109.
            return WWWHelper.TutorialStep(this.nextId / C, this.nextId, _cardId,
                delegate (WWWResponse.TutorialStep _response)
                {
                    // On success the progress is logged and the returned tutorial info is read
                    // into the user's menu guide. The callback returns true only for a successful
                    // response.
                    if (WWWError.IsSuccess(_response))
                    {
                        NMLogSender.TutorialOutgamePlay(this.nextId, _cardId);

                        MainSystem.user.MenuGuide.ReadFromResponse(_response.tutorialinfo);
                        return true;
                    }

                    return false;
                });
        }

        public GroupEnum GetGroup1()
        {
            // Groups are checked in order, slot unlocks first and Normal last. Normal is returned
            // while its step is below 109, as with the default 100.
            if (this.IsEnabled)
            {
                int step = GetStep(GroupEnum.UnlockSlot7);
                if (UNLOCK_SLOT_7_START < step && step < UNLOCK_SLOT_7_END)
                {
                    return GroupEnum.UnlockSlot7;
                }

                step = GetStep(GroupEnum.UnlockSlot8);
                if (UNLOCK_SLOT_8_START < step && step < UNLOCK_SLOT_8_END)
                {
                    return GroupEnum.UnlockSlot8;
                }

                if (NICKNAME_CHANGE_START < step && step < NICKNAME_CHANGE_END)
                {
                    return GroupEnum.NicknameChange;
                }



                step = GetStep(GroupEnum.Normal);
                if (step < NORMAL_TIER_1)
                {
                    return GroupEnum.Normal;
                }
            }

            return null;
        }

        public GroupEnum GetGroup2()
        {
            if (this.IsEnabled)
            {
                // Normal is the second-phase group at step 109, or at step 110 once
                // EnablePveSuggest has stored 2 under MenuGuide.FirstPvp.
                int step = GetStep(GroupEnum.Normal);
                if (NORMAL_TIER_1 <= step && step < NORMAL_BATTLE_MODE_UNLOCK)
                {
                    return GroupEnum.Normal;
                }
                else if(NORMAL_BATTLE_MODE_UNLOCK <= step && step < NORMAL_PVE_SUGGEST && DraveLioDK.GetInt("MenuGuide.FirstPvp", 0) == 2)
                {
                    return GroupEnum.Normal;
                }
            }

            return null;
        }

        public bool IsTier0()
        {
            if (this.IsEnabled && GetStep(GroupEnum.Normal) < NORMAL_TIER_1)
            {
                return true;
            }

            return false;
        }

        public bool IsBattleModeLocked()
        {
            if (this.IsEnabled && GetStep(GroupEnum.Normal) < NORMAL_BATTLE_MODE_UNLOCK)
            {
                return true;
            }

            return false;
        }

        public int GetBattleWinCount()
        {
            if (this.IsEnabled)
            {
                // For example, step 105 is past 102 but below 108, which gives one win.
                int step = GetStep(GroupEnum.Normal);
                if (step >= NORMAL_BATTLE_WINCOUNT_2)
                {
                    return 2;
                }
                else if (step >= NORMAL_BATTLE_WINCOUNT_1)
                {
                    return 1;
                }
            }
            return 0;
        }

        public bool IsLastBattleComplete()
        {
            if (this.IsEnabled && GetStep(GroupEnum.Normal) >= NORMAL_BATTLE_WINCOUNT_2)
            {
                return true;
            }

            return false;
        }

        public int GetAiLevelOfDifficulty()
        {
            if(this.IsEnabled)
            {
                // Below 102 gives level 1 and 102 to 107 gives level 2; 108 onward, or a disabled
                // guide, falls back to 1.
                int step = GetStep(GroupEnum.Normal);
                if (step < NORMAL_BATTLE_WINCOUNT_1)
                {
                    return 1;
                }
                else if (step < NORMAL_BATTLE_WINCOUNT_2)
                {
                    return 2;
                }
            }
            return 1;
        }

        public int GetLeaderCardId(int _deckId)
        {
            DeckInfo deckInfo = MainSystem.user.GetDeckInfo(_deckId);
            return deckInfo.LeaderCardID;
        }

        #region CardUpgrade
        /// <summary>
        /// Walks the deck in slot order and returns the first owned card that is below max level
        /// and whose upgrade cost in cards and gold the player can pay now. Returns 0 when no card
        /// qualifies.
        /// </summary>
        private int FindCardUpgradeCardId(int _deckId)
        {
            DeckInfo deckInfo = MainSystem.user.GetDeckInfo(_deckId);
            for (int i = 0; i < deckInfo.Count; ++i)
            {
                CardData cardData = MainSystem.user.GetCard(deckInfo[i].CardId);
                if (cardData != null && false == cardData.IsLevelMax)
                {
                    // The upgrade cost is looked up by the card's grade and current level.
                    CardUpgradeProperty cardUpgradeProperty = GameBridge.GetCardUpgrade(GameBridge.GetCardProperty(cardData.GetCardId()).GRADE, cardData.GetLevel());
                    if (cardUpgradeProperty != null && cardData.GetCount() >= cardUpgradeProperty.COST_CARD && MainSystem.user.Gold >= cardUpgradeProperty.COST_GOLD)
                    {
                        return cardData.GetCardId();
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Zeroing the card id lets the leader fallback in GetCardUpgradeDeckId apply again when no
        /// deck has an upgradable card.
        /// </summary>
        public void ClearCardUpgradeDeckId()
        {
            this.cardUpgradeDeckId = 0;
            this.cardUpgradeCardId = 0;
        }

        public int GetCardUpgradeDeckId()
        {
            List<int> deckIdList = MainSystem.user.DeckIdList;
            int deckCount = deckIdList.Count;
            // Decks are scanned round-robin from the current one: for [11, 12, 13] with 12
            // current, the order is 12, 13, 11.
            int currentIndex = deckIdList.IndexOf(MainSystem.user.CurrentDeckId);

            for (int i = 0; i < deckCount; ++i)
            {
                int deckId = deckIdList[(currentIndex + i) % deckCount];
                int cardId = FindCardUpgradeCardId(deckId);
                if (cardId != 0)
                {
                    this.cardUpgradeDeckId = deckId;
                    this.cardUpgradeCardId = cardId;
                    break;
                }
            }

            // If no card is set at this point, the current deck and its leader are used, so a deck
            // id is still returned.
            if (this.cardUpgradeCardId == 0)
            {
                this.cardUpgradeDeckId = MainSystem.user.CurrentDeckId;
                DeckInfo deckInfo = MainSystem.user.GetDeckInfo(this.cardUpgradeDeckId);

                this.cardUpgradeCardId = deckInfo.LeaderCardID;
            }

            return this.cardUpgradeDeckId;
        }
        #endregion

        #region CardTraining
        public int GetCardTrainingDeckId()
        {
            List<int> deckIdList = MainSystem.user.DeckIdList;
            int deckCount = deckIdList.Count;
            int currentIndex = deckIdList.IndexOf(MainSystem.user.CurrentDeckId);

            // Picks the first deck in the same rotation that has a nonzero leader. If none has
            // one, the values cached by an earlier call (0 at first) are returned unchanged.
            for (int i = 0; i < deckCount; ++i)
            {
                int deckId = deckIdList[(currentIndex + i) % deckCount];
                int cardId = GetLeaderCardId(deckId);
                if (cardId != 0)
                {
                    this.cardTrainingDeckId = deckId;
                    this.cardTrainingCardId = cardId;
                    break;
                }
            }

            return this.cardTrainingDeckId;
        }
        #endregion

        public int GetCardUpgradeCardId()
        {
            return this.cardUpgradeCardId;
        }

        public int GetCardTrainingCardId()
        {
            return this.cardTrainingCardId;
        }
        #region CardChange
        /// <summary>
        /// For one deck, finds the owned card outside the deck to bring in (_fromCardId); _toCardId
        /// ends as the last non-null card after slot 0. Slot 0 is treated as the leader. An empty
        /// deck gives 0 for both.
        /// </summary>
        private void FindCardChangeCardId(int _deckId, out int _fromCardId, out int _toCardId)
        {
            _fromCardId = 0;
            _toCardId = 0;

            DeckInfo deckInfo = MainSystem.user.GetDeckInfo(_deckId);
            if (deckInfo.Count <= 0)
            {
                return;
            }

            HashSet<int> deckCardSet = new HashSet<int>();
            CardProperty leaderCard = GameBridge.GetCardProperty(deckInfo[0].CardId);

            deckCardSet.Add(deckInfo[0].CardId);

            if (deckInfo.Count > 1)
            {
                for (int i = 1; i < deckInfo.Count; ++i)
                {
                    if (deckInfo[i] != null)
                    {
                        _toCardId = deckInfo[i].CardId;
                        deckCardSet.Add(_toCardId);
                    }
                }
            }

            // With no leader property, _toCardId may be set while _fromCardId stays 0, so
            // GetCardChangeDeckId skips this deck.
            if (leaderCard == null)
            {
                return;
            }

            ListMap<int, CardData> cardList = MainSystem.user.CardList;
            CardProperty toCard = null;

            for (int i = 0; i < cardList.Count; ++i)
            {
                CardData cardData = cardList.GetAt(i);
                // HashSet.Add returns false for deck cards and repeats, so only cards outside the
                // deck are considered.
                if (deckCardSet.Add(cardData.GetCardId()))
                {
                    CardProperty card = GameBridge.GetCardProperty(cardData.GetCardId());
                    if (false == card.IsLeader &&
                        card.IsAvailable(leaderCard))
                    {
                        // Keeps the highest grade and breaks ties by the lowest CARD_ID: from
                        // grade 3 id 50, grade 3 id 20 and grade 2 id 5, it picks id 20.
                        if (toCard == null || card.GRADE >= toCard.GRADE && (card.GRADE != toCard.GRADE || card.CARD_ID < toCard.CARD_ID))
                        {
                            toCard = card;
                        }
                    }
                }
            }

            if (toCard != null)
            {
                _fromCardId = toCard.CARD_ID;
            }
        }

        public int GetCardChangeDeckId()
        {
            // Once a deck is found, it is returned on every later call without a rescan.
            if (this.cardChangeDeckId > 0)
            {
                return this.cardChangeDeckId;
            }

            List<int> deckIdList = MainSystem.user.DeckIdList;
            int deckCount = deckIdList.Count;
            int currentIndex = deckIdList.IndexOf(MainSystem.user.CurrentDeckId);

            for (int i = 0; i < deckCount; ++i)
            {
                int deckId = deckIdList[(currentIndex + i) % deckCount];
                int fromCardId = 0;
                int toCardId = 0;
                FindCardChangeCardId(deckId, out fromCardId, out toCardId);

                // Only a found _fromCardId selects the deck; its ids are cached for
                // GetCardChangeFromCardId and GetCardChangeToCardId.
                if (fromCardId != 0)
                {
                    this.cardChangeDeckId = deckId;
                    this.cardChangeFromCardId = fromCardId;
                    this.cardChangeToCardId = toCardId;
                    break;
                }
            }

            return this.cardChangeDeckId;
        }

        public int GetCardChangeFromCardId()
        {
            return this.cardChangeFromCardId;
        }

        public int GetCardChangeToCardId()
        {
            return this.cardChangeToCardId;
        }
        #endregion

        /// <summary>
        /// Returns the first deck in the rotation that has an empty slot, or -1 when none does;
        /// callers test for &gt; 0.
        /// </summary>
        public int GetUnlockableDeckId()
        {
            List<int> deckIdList = MainSystem.user.DeckIdList;
            int deckCount = deckIdList.Count;
            int currentIndex = deckIdList.IndexOf(MainSystem.user.CurrentDeckId);
            for (int i = 0; i < deckCount; ++i)
            {
                int deckId = deckIdList[(currentIndex + i) % deckCount];
                if (MainSystem.user.haveEmptySlotInDeck(deckId) > 0)
                {
                    return deckId;
                }
            }
            return -1;
        }

        /// <summary>
        /// Storing 2 under MenuGuide.FirstPvp enables the step-110 branch of GetGroup2. This only
        /// happens while Normal is at step 110.
        /// </summary>
        public void EnablePveSuggest()
        {
            if (IsEnabled)
            {
                int step = GetStep(GroupEnum.Normal);
                if(NORMAL_BATTLE_MODE_UNLOCK <= step && step < NORMAL_PVE_SUGGEST)
                {
                    DraveLioDK.SetInt("MenuGuide.FirstPvp", 2);
                }
            }
        }

        public void AddPlayCount_For_NicknameChange()
        {
            // Counts 1v1 plays while the player still has a guest nickname;
            // IsNicknameChangeOccurred reads this count.
            if(MainSystem.user.IsGuestNick && MainSystem.level.mode == BattleEnum.On_1vs1)
            {
                int playCount = DraveLioDK.GetInt("MenuGuide_PlayCountPvp", 0);
                DraveLioDK.SetInt("MenuGuide_PlayCountPvp", playCount + 1);
            }
        }

        public bool IsNicknameChangeOccurred()
        {
            if(MainSystem.user.IsGuestNick)
            {
                int step = GetStep(GroupEnum.NicknameChange);
                // From the default step 600, five or more counted plays advance the group to 601,
                // which then reports true until the step reaches 602.
                if (step == NICKNAME_CHANGE_NONE && 5 <= DraveLioDK.GetInt("MenuGuide_PlayCountPvp", 0))
                {
                    this.SetStep(NICKNAME_CHANGE_START);
                    step = NICKNAME_CHANGE_START;
                }

                if (NICKNAME_CHANGE_START <= step && step < NICKNAME_CHANGE_END)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Maps a group id to its current step id, such as 1 -&gt; 108; filled by ReadFromResponse
        /// and SetStep.
        /// </summary>
        private Dictionary<int, int> stepTable = new Dictionary<int, int>();
    }
}
