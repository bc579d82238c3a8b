/*
 * Shows the result screen of a bet on a finished battle, reading the user's last betting reward.
 * UpdateUI fills portraits into two grids, with the picked faction on the left. It also fills
 * either the reward-card panel or the gold label, then starts ShowPlayerAsync. When the skip flag
 * is true, that coroutine first plays a versus report: portrait tweens, sounds, score counting, a
 * reveal effect and per-player results. It then plays success or failure BGM and a phased
 * sequence; the success path waits for OnCardClick between phase 3 and phase 4. isBackEnabled
 * turns true only when a sequence ends, and OnOkClick forwards to OnOkClickEvent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using WWWResponse;

namespace BettingUI
{
    public class BettingResultWidget : MonoBehaviour
    {
        [SerializeField]
        private GameObject reportToggle;
        [SerializeField]
        private GameResultPlayerPortrait_Type2 playerLeftPrefab;
        [SerializeField]
        private UIGrid playerLeftGrid;
        [SerializeField]
        private GameResultPlayerPortrait_Type2 playerRightPrefab;
        [SerializeField]
        private UIGrid playerRightGrid;
        [SerializeField]
        private AudioClip playerVsAudioClip;

        [SerializeField]
        private Transform revealEffectParent;
        [SerializeField]
        private GameObject revealEffectPrefab;
        [SerializeField]
        private AudioClip revealAudioClip;

        [SerializeField]
        private UITweener scoreTween;
        [SerializeField]
        private ScoreBoard scoreLeft;
        [SerializeField]
        private ScoreBoard scoreRight;

        [SerializeField]
        private GameObject resultToggle;
        [SerializeField]
        private GameObject resultSuccessToggle;
        [SerializeField]
        private GameObject resultFailToggle;

        [SerializeField]
        private UILabel rewardGradeLabel;
        [SerializeField]
        private UILabel rewardNameLabel;
        [SerializeField]
        private UILabel rewardLevelLabel;
        [SerializeField]
        private UISprite rewardCountSlider;
        [SerializeField]
        private UILabel rewardCountLabel;
        [SerializeField]
        private CardItem rewardCardPrefab;
        [SerializeField]
        private Transform rewardCardParent;
        [SerializeField]
        private UILabel rewardGoldLabel;

        /// <summary>
        /// Each phase array is played as one group by PlayTween, and the coroutine waits for the
        /// group's longest delay plus duration before starting the next phase.
        /// </summary>
        [SerializeField]
        private UITweener[] phase1Tween;
        [SerializeField]
        private UITweener[] phase2Tween;
        [SerializeField]
        private UITweener[] phase3Tween;
        [SerializeField]
        private UITweener[] phase4Tween;
        [SerializeField]
        private GameObject phase4Toggle;
        [SerializeField]
        private UITweener[] phase5Tween;
        /// <summary>
        /// Two widgets are cross-faded: Awake shows entry 0 at alpha 1 and entry 1 at alpha 0, and
        /// ShowSuccessAsync swaps them before phase 6, so at least two entries are needed.
        /// </summary>
        [SerializeField]
        private UIWidget[] phase6Toggle;
        [SerializeField]
        private UITweener[] phase6Tween;

        /// <summary>
        /// Portraits are added in battle_detail order, so index i here matches battle_detail[i]
        /// when results are applied in ShowPlayerAsync.
        /// </summary>
        private List<GameResultPlayerPortrait_Type2> playerItemList = new List<GameResultPlayerPortrait_Type2>();
        private BettingRewardWrapper data;
        private AudioClip successAudioClip;
        private AudioClip failureAudioClip;
        /// <summary>
        /// Set by OnCardClick and polled every frame by ShowSuccessAsync after phase 3; it is never
        /// reset, so a tap before phase 3 ends skips the wait.
        /// </summary>
        private bool isPhase4Click = false;
        /// <summary>
        /// Turned true at the end of either result sequence and exposed through IsBackEnabled.
        /// </summary>
        private bool isBackEnabled = false;

        public event Action OnOkClickEvent;

        /// <summary>
        /// Hides the phase 1, 2, 3 and 6 objects so PlayTween can reveal them; phase 4 and 5
        /// objects are not hidden here, and phase4Toggle starts active as the card-tap stage.
        /// </summary>
        private void Awake()
        {
            for (int i = 0; i < phase1Tween.Length; i++)
            {
                phase1Tween[i].gameObject.SetActive(false);
            }
            for (int i = 0; i < phase2Tween.Length; i++)
            {
                phase2Tween[i].gameObject.SetActive(false);
            }
            for (int i = 0; i < phase3Tween.Length; i++)
            {
                phase3Tween[i].gameObject.SetActive(false);
            }
            for (int i = 0; i < phase6Tween.Length; i++)
            {
                phase6Tween[i].gameObject.SetActive(false);
            }
            phase4Toggle.SetActive(true);

            phase6Toggle[0].alpha = 1.0f;
            phase6Toggle[0].gameObject.SetActive(true);
            phase6Toggle[1].alpha = 0.0f;
            phase6Toggle[1].gameObject.SetActive(true);

            resultToggle.SetActive(false);
            reportToggle.SetActive(false);
        }

        public void UpdateUI(bool _isSkip, AudioClip _successClip, AudioClip _failureClip)
        {
            data = MainSystem.user.LastBettingReward;
            successAudioClip = _successClip;
            failureAudioClip = _failureClip;

            // If PickFactionId matches neither Dark nor Light, both scores stay 0.
            int scoreLeft = 0;
            int scoreRight = 0;
            BattleLog.Player[] players = data.Log.battle_detail;
            if (data.PickFactionId == TeamType.Dark.ToInt())
            {
                scoreLeft = data.Log.DarkScore;
                scoreRight = data.Log.LightScore;
            }
            else if (data.PickFactionId == TeamType.Light.ToInt())
            {
                scoreLeft = data.Log.LightScore;
                scoreRight = data.Log.DarkScore;
            }

            this.scoreLeft.ClearTotalScore();
            this.scoreRight.ClearTotalScore();
            for (int i = 0; i < players.Length; i++)
            {
                BattleLog.Player playerInfo = players[i];
                // A player goes to the left grid only when their faction is the picked faction;
                // every other player goes right.
                bool isLeft = data.PickFactionId == playerInfo.faction;
                GameResultPlayerPortrait_Type2 prefab = null;
                UIGrid grid = null;

                if (isLeft)
                {
                    prefab = playerLeftPrefab;
                    grid = playerLeftGrid;
                }
                else
                {
                    prefab = playerRightPrefab;
                    grid = playerRightGrid;
                }

                // 图标生成
                GameResultPlayerPortrait_Type2 item = ResourceManager.Instantiate(prefab);
                item.transform.parent = grid.transform;
                item.transform.localPosition = Vector3.zero;
                item.transform.localScale = Vector3.one;
                // The index is the portrait's position within its own grid, read after parenting;
                // for example, the third left player sees childCount 3 and gets 2.
                item.initData(playerInfo, grid.transform.childCount - 1, playerInfo.tierCode, data.ResultFactionId);
                playerItemList.Add(item);
            }
            playerLeftGrid.Reposition();
            playerRightGrid.Reposition();

            if (data.IsSuccess)
            {
                int cardLevel = 1;
                int cardCount = 0;
                // Only the first reward card is shown, so a success result is expected to carry at
                // least one card.
                IRewardCard card = data.Response.RewardCardList[0];
                CardData cardData = MainSystem.user.GetCard(card.RewardCardId);
                // A card the user doesn't own keeps level 1 and count 0.
                if (cardData != null)
                {
                    cardLevel = cardData.GetLevel();
                    cardCount = cardData.GetCount();
                }

                CardProperty prop = GameBridge.GetCardProperty(card.RewardCardId);
                CardUpgradeProperty prop2 = GameBridge.GetCardUpgrade((int)prop.GRADE, cardLevel);

                // The needed count is the upgrade cost only below max level with an upgrade entry,
                // otherwise 0; the slider then shows full, while for example 6 owned of 10 needed
                // fills 0.6.
                int cardNeedCount = cardLevel < prop.MaxLevel && prop2 != null ? (int)prop2.COST_CARD : 0;

                rewardGradeLabel.text = StringTable.Get(string.Format("CARD_GRADE_2_{0}", prop.GRADE));
                rewardNameLabel.text = StringTable.GetCardName(card.RewardCardId);
                rewardLevelLabel.text = StringTable.GetLevel(cardLevel);
                rewardCountSlider.fillAmount = cardNeedCount != 0 ? (float)cardCount / (float)cardNeedCount : 1.0f;
                rewardCountLabel.text = string.Format("{0} / {1}", cardCount, StringTable.GetCardNeedCount(cardNeedCount));

                CardItem cardItem = ResourceManager.Instantiate(rewardCardPrefab);
                cardItem.transform.parent = rewardCardParent;
                cardItem.transform.localScale = Vector3.one;
                cardItem.transform.localPosition = Vector3.zero;
                cardItem.UpdateUI(card.RewardCardId, cardData, CardInfoEnum.SHOP_CARDINFO);
                cardItem.UpdateLevelUI(cardLevel);
            }
            else
            {
                rewardGoldLabel.text = StringTable.GetNumber("N0", data.Response.RewardGold);
            }

            StartCoroutine(ShowPlayerAsync(_isSkip, scoreLeft, scoreRight));
        }

        /// <summary>
        /// Activates and plays every tween forward, and returns the longest delay plus duration so
        /// the caller can wait for the whole group; for example, tweens of 0.2+0.5 and 0+0.6 return
        /// 0.7.
        /// </summary>
        private float PlayTween(UITweener[] _tweenList)
        {
            float maxDuration = 0.0f;
            foreach (UITweener tween in _tweenList)
            {
                maxDuration = Mathf.Max(maxDuration, tween.delay + tween.duration);
                tween.gameObject.SetActive(true);
                tween.PlayForward();
            }
            return maxDuration;
        }

        public bool IsBackEnabled()
        {
            return isBackEnabled;
        }

        /// <summary>
        /// The report only runs when _isSkip is true. It waits 0.5 s for portraits, plays the
        /// versus sound and waits 2 s, plays the score tween, and then counts both scores.
        /// </summary>
        private IEnumerator ShowPlayerAsync(bool _isSkip, int _scoreLeft, int _scoreRight)
        {
            AudioManager.StopBGM();
            if (_isSkip)
            {
                reportToggle.SetActive(true);
                resultToggle.SetActive(false);

                for (int i = 0; i < playerItemList.Count; i++)
                {
                    playerItemList[i].PlayTween(true);
                }

                yield return new WaitForSeconds(0.5f);

                AudioManager.PlaySFX2D(playerVsAudioClip, AudioLoopType.NonLoop);

                yield return new WaitForSeconds(2.0f);

                scoreTween.Play(true);
                yield return new WaitForSeconds(scoreTween.duration);

                // Ties go to the left side: the left board is flagged on greater-or-equal, the
                // right only on strictly greater.
                var scoreLeftCoroutine = StartCoroutine(scoreLeft.SetTotalScoreAsync(_scoreLeft, _scoreLeft >= _scoreRight));
                var scoreRightCoroutine = StartCoroutine(scoreRight.SetTotalScoreAsync(_scoreRight, _scoreLeft < _scoreRight));
                var scoreCoroutines = new Coroutine[]
                {
                    scoreLeftCoroutine,
                    scoreRightCoroutine
                };

                // Both counting coroutines are already running, so waiting on each in turn ends
                // when the slower one finishes.
                for (int i = 0; i < scoreCoroutines.Length; i++)
                {
                    yield return scoreCoroutines[i];
                }

                yield return new WaitForSeconds(1.0f);

                GameObject effect = ResourceManager.Instantiate(revealEffectPrefab);
                effect.transform.parent = revealEffectParent;
                effect.transform.localPosition = Vector3.zero;
                effect.transform.localScale = Vector3.one;

                AudioManager.PlaySFX2D(revealAudioClip, AudioLoopType.NonLoop);

                yield return new WaitForSeconds(0.15f);

                // 결과 표시
                for (int i = 0; i < playerItemList.Count; ++i)
                {
                    // Relies on playerItemList matching battle_detail order; portraits from an
                    // earlier UpdateUI call would shift this pairing.
                    playerItemList[i].UpdateGameResult(
                        (TeamType)data.ResultFactionId, (TeamType)data.Log.battle_detail[i].faction);
                }
            }

            if (data.IsSuccess)
            {
                AudioManager.PlayBGM(successAudioClip, false);
            }
            else
            {
                AudioManager.PlayBGM(failureAudioClip, false);
            }

            // The extra one-second pause after the report happens only when the report was shown.
            if (_isSkip)
            {
                yield return new WaitForSeconds(1.0f);
            }

            reportToggle.SetActive(false);
            resultToggle.SetActive(true);
            resultSuccessToggle.SetActive(data.IsSuccess);
            resultFailToggle.SetActive(!data.IsSuccess);

            if (data.IsSuccess)
            {
                StartCoroutine(ShowSuccessAsync());
            }
            else
            {
                StartCoroutine(ShowFailureAsync());
            }
        }

        private IEnumerator ShowSuccessAsync()
        {
            //1-1 카드
            yield return new WaitForSeconds(PlayTween(phase1Tween));
            //1-2 카드
            yield return new WaitForSeconds(PlayTween(phase2Tween));
            //1-3 카드
            yield return new WaitForSeconds(PlayTween(phase3Tween));
            //카드 탭 대기
            while (isPhase4Click == false)
            {
                // Polls once per frame until OnCardClick sets the flag.
                yield return null;
            }

            //55 보상 카드 그룹 연출 준비
            yield return new WaitForSeconds(PlayTween(phase4Tween));
            //57 보상 카드 그룹 효과 연출
            yield return new WaitForSeconds(PlayTween(phase5Tween));

            // Swaps the cross-fade pair so the second widget is visible for phase 6.
            phase6Toggle[0].alpha = 0f;
            phase6Toggle[1].alpha = 1f;

            yield return new WaitForSeconds(PlayTween(phase6Tween));

            isBackEnabled = true;
        }

        private IEnumerator ShowFailureAsync()
        {
            // Failure has no phased sequence; back is allowed after a fixed two seconds.
            yield return new WaitForSeconds(2.0f);
            isBackEnabled = true;
        }

        public void OnCardClick()
        {
            // Releases the wait in ShowSuccessAsync and hides the card-tap stage.
            isPhase4Click = true;
            phase4Toggle.SetActive(false);
        }

        public void OnOkClick()
        {
            OnOkClickEvent?.Invoke();
        }
    }
}
