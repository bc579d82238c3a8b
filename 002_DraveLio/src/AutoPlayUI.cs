/*
 * Drives a button that cycles through four auto-play modes. Each mode is a pair of flags, auto
 * control and auto card. The chosen index is saved under "AutoPlay.Index" with DraveLioDK, and
 * ApplyAutoPlay sends the flags to UnitManager. ApplyAutoPlay also updates the number sprite and
 * effect.
 */
using System.Collections.Generic;
using UnityEngine;


public class AutoPlayUI : MonoBehaviour
{
    /// <summary>
    /// These mirror the last mode that was sent to UnitManager. Init resets both to false, and they
    /// stay false when auto play is disabled or the player is an observer.
    /// </summary>
    static public bool isEnableAutoControl { get; private set; }
    static public bool isEnableAutoCard { get; private set; }


    /** Define of Auto-Mode **/
    [System.Serializable]
    private struct MODE_DEFINE
    {
        public bool AUTO_CONTROL { get; private set; }
        public bool AUTO_CARD { get; private set; }

        public MODE_DEFINE(bool autoControl, bool autoCard)
        {
            AUTO_CONTROL = autoControl;
            AUTO_CARD = autoCard;
        }
    }
    /// <summary>
    /// The list order must match the numbered sprites. A saved index is expected to fall within
    /// 0..3.
    /// </summary>
    private List<MODE_DEFINE> modeDefine = new List<MODE_DEFINE>(4);    // 게임 내 등록된 AUTO_MODE 정의
    /** Define of Auto-Mode **/

    public UISprite numberSPr;
    public GameObject effectObj;

    private int currentModeIndex;
    private bool isInit;


    void Start()
    {
        Init();
    }


    /// <summary>
    /// The isInit guard keeps repeated calls from Start and ApplyAutoPlay from adding the four
    /// modes again.
    /// </summary>
    public void Init()
    {
        if (!isInit)
        {
            isInit = true;

            // ---------------------------------------------------
            // 순서는 UI 순서를 따라 배치하면 됨
            // AUTO_CONTROL, AUTO_CARD
            modeDefine.Add(new MODE_DEFINE(false, false));          // 기본 모드
            modeDefine.Add(new MODE_DEFINE(true, false));           // 전술 온리
            modeDefine.Add(new MODE_DEFINE(false, true));           // 유닛 온리
            modeDefine.Add(new MODE_DEFINE(true, true));            // 완전 자동
            // ---------------------------------------------------

            currentModeIndex = DraveLioDK.GetInt("AutoPlay.Index", 0);
            isEnableAutoControl = false;
            isEnableAutoCard = false;
        }
    }

    public void ApplyAutoPlay()
    {
        Init();

        if (MainSystem.config.useAutoPlay && !MainSystem.IsObserver)
        {
            // Observer는 제외처리
            UnitManager.ActivateAutoControl(0, MainSystem.usn, modeDefine[currentModeIndex].AUTO_CONTROL);
            UnitManager.ActivateAutoCard(0, MainSystem.usn, modeDefine[currentModeIndex].AUTO_CARD);
            isEnableAutoControl = modeDefine[currentModeIndex].AUTO_CONTROL;
            isEnableAutoCard = modeDefine[currentModeIndex].AUTO_CARD;
        }

        // Example: index 2 shows "number_2" and turns the effect on. Only index 0 hides the
        // effect.
        numberSPr.spriteName = "number_" + currentModeIndex.ToString();
        effectObj.gameObject.SetActive(currentModeIndex > 0);
    }

    public void OnClick()
    {
        // Steps through the modes and wraps from 3 back to 0. The new index is saved before it is
        // applied.
        ++currentModeIndex;
        if (currentModeIndex >= modeDefine.Count)
        {
            currentModeIndex = 0;
        }

        DraveLioDK.SetInt("AutoPlay.Index", currentModeIndex);
        ApplyAutoPlay();
    }
}
