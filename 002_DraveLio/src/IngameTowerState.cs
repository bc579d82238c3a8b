/*
 * Drives the in-game HUD: the elapsed time label and its tweens, the countdown effect, the sudden
 * death bottom text and red timer background, and the two score boards. Initialize must run first.
 * It anchors the widget to its parent, initializes both score boards, hides objects in rune AT
 * mode and caches the label's scale and alpha tweens, which later methods use without checking
 * them. Scores always put the player's own team on the left. SetGameOverState hides the listed
 * objects and freezes the time label at full scale and full alpha.
 */
using UnityEngine;

// 인게임에서 뜨는 알람창들을 여기서 관리한다. 그 외 공용 오브젝트들도!
public class IngameTowerState : MonoBehaviour
{
    [Header("Timer Area")]
    public GameObject ElapsedTimeEffect;
    public UILabel LabelElapsed;
    /// <summary>
    /// Both tweens are read from the LabelElapsed object in Initialize and are unset until then.
    /// </summary>
    private TweenScale LabelElapsedTweenScale;
    private TweenAlpha LabelElapsedTweenAlpha;
    public UITweener TimeTweener;
    public CountDownMode countDownMode;
    public CountDownMode countDownModeEnd;
    public ParticleSystem countDownModeEffect;
    public AudioClip countdownSFX;
    public TweenColor timerTweenColor;
    public GameObject timerBGRed;
    [SerializeField]
    private float bottomTextTransformOffset;
    [SerializeField]
    private Transform bottomTextTransform;
    [SerializeField]
    private UILabel bottomTextLabel;
    [SerializeField]
    private UILabel bottomTextMoveLabel;
    [SerializeField]
    private GameObject bottomTextEffect;

    [Header("Tower Alert")]
    public ScoreBoard leftScore;
    public ScoreBoard rightScore;
    public UILabel leftScoreLabel;
    public UILabel rightScoreLabel;

    [SerializeField]
    private GameObject[] gameOverDisableObjs;
    [SerializeField]
    private GameObject[] runeATModeDisableObjs;

    public void Initialize()
    {
        SetAnchor();
        SetScoreBoard();

        // The runeATModeDisableObjs are hidden only in Off_Rune_AT mode.
        if (MainSystem.level.mode == BattleEnum.Off_Rune_AT)
        {
            SetDisableATMode();
        }

        LabelElapsedTweenScale = LabelElapsed.GetComponent<TweenScale>();
        LabelElapsedTweenAlpha = LabelElapsed.GetComponent<TweenAlpha>();
        LabelElapsed.color = Color.white;

        // The bottom text starts hidden until sudden death turns it on.
        SetEnableBottomText(false);
    }

    /// <summary>
    /// A teamType equal to the player's team maps to the right board; any other value maps to the
    /// left board.
    /// </summary>
    public void DestroyShield(TeamType teamType)
    {
        if (UnitManager.MyTeam == teamType)
        {
            rightScore.DestroyShield();
        }
        else
        {
            leftScore.DestroyShield();
        }
    }
    /// <summary>
    /// The player's own team is always on the left. A Light player with DarkSide 2 and LightSide 3
    /// sees 3 on the left and 2 on the right. If MyTeam is neither Light nor Dark, nothing is
    /// updated.
    /// </summary>
    public void UpdateDestroyScore(int DarkSide, int LightSide, bool playAni = true)
    {
        if (UnitManager.MyTeam == TeamType.Light)
        {
			leftScore.SetScore(LightSide, playAni);
			rightScore.SetScore(DarkSide, playAni);
        }
        else if (UnitManager.MyTeam == TeamType.Dark)
        {
			leftScore.SetScore(DarkSide, playAni);
			rightScore.SetScore(LightSide, playAni);
        }
    }


    void SetAnchor()
    {
        GetComponent<UIWidget>().SetAnchor(transform.parent);
    }

    void SetScoreBoard()
    {
        leftScore.Initialize();
        rightScore.Initialize();
    }

    void SetDisableATMode()
    {
        for (int i = 0; i < runeATModeDisableObjs.Length; ++i)
        {
            // Null entries in the array are skipped.
            if (runeATModeDisableObjs[i] == null)
            {
                continue;
            }

            runeATModeDisableObjs[i].SetActive(false);
        }
    }

    public void PlayCountDownEffect(long second)
    {
        // Without a clip, the method returns before the tween and the particle effect as well.
        if (null == countdownSFX)
        {
            return;
        }

        // The sound plays only on even seconds: 10, 8 and 6 play, while 9 and 7 stay silent.
        if ((second % 2L) == 0)
        {
            AudioManager.PlaySFX2D(countdownSFX, AudioLoopType.NonLoop);
        }

        if (LabelElapsedTweenScale)
        {
            LabelElapsedTweenScale.ResetToBeginning();
            LabelElapsedTweenScale.PlayForward();
        }

        // 이펙트
        if (!countDownModeEffect.gameObject.activeSelf)
        {
            countDownModeEffect.gameObject.SetActive(true);
        }
        else
        {
            countDownModeEffect.Stop();
            countDownModeEffect.Play();
        }
    }

    public void SetElapsedTimeAlphaTween(bool isActive)
    {
        if (isActive)
        {
            // The tween is enabled and then rewound, so each activation plays from the start.
            LabelElapsedTweenAlpha.enabled = true;
            LabelElapsedTweenAlpha.ResetToBeginning();
            LabelElapsedTweenAlpha.PlayForward();
        }
        else
        {
            if (LabelElapsedTweenAlpha.enabled && LabelElapsedTweenAlpha != null)
            {
                // The onFinished delegates are run before the tween is disabled, so listeners are
                // notified even though the tween is cut short.
                EventDelegate.Execute(LabelElapsedTweenAlpha.onFinished);
            }

            LabelElapsedTweenAlpha.enabled = false;
        }
    }

    public void SetTimeTweener(bool isActive)
    {
        // Returns at once when the tweener is already in the requested state, so its finish
        // delegates don't run again on a repeated disable.
        if (isActive == TimeTweener.enabled)
            return;

        if (isActive)
        {
            TimeTweener.enabled = true;
            TimeTweener.Play(true);
        }
        else
        {
            if (TimeTweener.onFinished != null)
            {
                EventDelegate.Execute(TimeTweener.onFinished);
            }

            TimeTweener.enabled = false;
        }
    }

    public void SetSuddenDeath()
    {
        if (timerTweenColor != null)
        {
            timerTweenColor.PlayForward();
        }
        
        // Both label tweens are rewound and stopped, which leaves the label in its start state for
        // sudden death.
        LabelElapsedTweenScale.ResetToBeginning();
        LabelElapsedTweenScale.enabled = false;

        LabelElapsedTweenAlpha.ResetToBeginning();
        LabelElapsedTweenAlpha.enabled = false;

        // During a replay the bottom text is moved to the configured Y offset.
        if (MainSystem.ui.Get<Replay>())
        {
            bottomTextTransform.SetLocalPositionY(bottomTextTransformOffset);
        }
        
        // Only the label and the effect are shown here; bottomTextMoveLabel is not activated.
        bottomTextLabel.gameObject.SetActive(true);
        bottomTextEffect.SetActive(true);

        if (timerBGRed != null)
        {
            timerBGRed.SetActive(true);
            TweenAlpha tween = timerBGRed.GetComponent<TweenAlpha>();
            if (tween)
            {
                tween.ResetToBeginning();
                tween.PlayForward();
            }
        }
    }

    public void SetEnableBottomText(bool enable)
    {
        // The three bottom text objects are always toggled together.
        bottomTextLabel.gameObject.SetActive(enable);
        bottomTextMoveLabel.gameObject.SetActive(enable);
        bottomTextEffect.gameObject.SetActive(enable);
    }

    public void SetGameOverState()
    {
        for (int i = 0; i < gameOverDisableObjs.Length; ++i)
        {
            gameOverDisableObjs[i].SetActive(false);
        }
        LabelElapsedTweenScale.enabled = false;
        LabelElapsedTweenAlpha.enabled = false;
        // Scale and alpha are restored by hand because the tweens were just disabled and could
        // have stopped partway.
        LabelElapsed.transform.localScale = Vector3.one;
        LabelElapsed.alpha = 1.0f;
    }

    public void onFinshElapsedTweenScale()
    {
        // Rewinds the scale tween when it finishes, so the next PlayForward starts from the
        // beginning.
        LabelElapsedTweenScale.ResetToBeginning();
    }

    public void onFinshElapsedTweenAlpha()
    {
        LabelElapsedTweenAlpha.ResetToBeginning();
    }
}
