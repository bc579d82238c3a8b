/*
 * Drives one mode button in the arcade lobby: its image and title, a lock overlay, a selection
 * marker and a countdown. SetData stores the mode type, whether a run is in progress and the
 * mode's unique ID, and looks up the mode data. InitUI then sets the fixed parts, and UpdateUI,
 * which also runs every frame, refreshes the lock and timer from server time. onClick shows a
 * toast when the button is locked; otherwise it passes the lobby either the in-progress state or
 * the mode's IDs.
 */
using UnityEngine;

public class Arcade_Battle_Item : MonoBehaviour
{
    [SerializeField] private GameObject lockGroup = default;
    [SerializeField] private GameObject selectGroup = default;
    [SerializeField] private UISprite modeImg = default;
    [SerializeField] private UILabel modeName = default;
    [SerializeField] private GameObject leftTimeGroup = default;
    [SerializeField] private UISprite leftTimeSprite = default;
    [SerializeField] private UILabel leftTimeLabel = default;
    [SerializeField] private GameObject leftTimeOut = default;

    private Arcade.ModeType modeType = Arcade.ModeType.None;
    private bool procMode = false;
    /// <summary>
    /// A negative ID skips the lookup in SetData, so modeData stays null and the button stays
    /// locked.
    /// </summary>
    private int modeUniqueId = -1;
    private ArcadeData.ModeData modeData = null;

    void Start()
    {
    }
    
    void Update()
    {
        UpdateUI();
    }

    void OnDestroy()
    {
    }

    public void SetData(Arcade.ModeType _modeType, bool _procMode, int _modeUniqueId = -1)
    {
        modeType = _modeType;
        procMode = _procMode;
        modeUniqueId = _modeUniqueId;
        if (modeUniqueId >= 0)
        {
            modeData = MainSystem.user.arcade.GetModeData(modeUniqueId);
        }
        InitUI();
        UpdateUI();
    }

    private void InitUI()
    {
        // The mode type's integer value picks the art; for example, value 3 gives "Main_BTN_3".
        modeImg.spriteName = string.Format("Main_BTN_{0}", (int)modeType);
        modeName.text = StringTable.Get(string.Format("MODE_TITLE_{0}", (int)modeType));

        // UpdateUI does nothing when modeData is null, so this locked, timed-out state lasts until
        // SetData is called again.
        if (modeData == null)
        {
            lockGroup.SetActive(true);
            selectGroup.SetActive(false);

            leftTimeOut.SetActive(true);
            leftTimeGroup.SetActive(false);
        }
        else
        {
            selectGroup.SetActive(procMode);
        }
    }

    private void UpdateUI()
    {
        if (modeData != null)
        {
            // Before the start time, the button is locked and counts down to startTime in white.
            if (TimerManager.currServerTime < modeData.startTime)
            {
                lockGroup.SetActive(true);

                leftTimeOut.SetActive(false);
                leftTimeGroup.SetActive(true);
                long remainTime = modeData.startTime - TimerManager.currServerTime;
                leftTimeLabel.text = TimeUtil.GetTimeText(remainTime);
                leftTimeSprite.enabled = true;
                leftTimeSprite.color = leftTimeLabel.color = new Color(1.0f, 1.0f, 1.0f);
            }      
            else if (TimerManager.currServerTime > modeData.endTime)
            {
                // After the end time, the lock applies only when no run is in progress, so a
                // started run can still be resumed.
                lockGroup.SetActive(!procMode);
                
                leftTimeOut.SetActive(true);
                leftTimeGroup.SetActive(false);
            }
            else
            {
                // Inside the window, the button is unlocked and counts down to endTime in orange;
                // for example, endTime 5000 at server time 3000 shows 2000.
                lockGroup.SetActive(false);

                leftTimeOut.SetActive(false);
                leftTimeGroup.SetActive(true);
                long remainTime = modeData.endTime - TimerManager.currServerTime;
                leftTimeLabel.text = TimeUtil.GetTimeText(remainTime);
                leftTimeSprite.enabled = true;
                leftTimeSprite.color = leftTimeLabel.color = new Color(1.0f, 0.476f, 0.0f);
            }

            // This check runs after the time branches, so its lock overrides them whenever neither
            // team can play TotalWar.
            if(modeType == Arcade.ModeType.TotalWar)
            {
                if(ArcadeModeLobby.IsAbleTotalWarMode(TeamType.Dark) == false &&
                    ArcadeModeLobby.IsAbleTotalWarMode(TeamType.Light) == false)
                {
                    lockGroup.SetActive(true);
                }

            }
        }
    }

    public void onClick()
    {
        // The lock overlay's active state acts as the lock flag, so it reflects the most recent
        // UpdateUI.
        if (lockGroup.activeSelf)
        {
            if (modeType == Arcade.ModeType.TotalWar)
            {
                if (ArcadeModeLobby.IsAbleTotalWarMode(TeamType.Dark) == false &&
                    ArcadeModeLobby.IsAbleTotalWarMode(TeamType.Light) == false)
                {
                    // Returning here keeps the generic "not open" toast from also appearing.
                    MainSystem.ui.main.Popup.CreateToast(StringTable.Get("MODE_207_UNLOCK"));

                    return;
                }
            }

            MainSystem.ui.main.Popup.CreateToast(StringTable.Get("ERROR_ARCADE_MODE_NOT_OPEN"));
        }
        else
        {
            ArcadeModeLobby lobby = MainSystem.ui.Get<ArcadeModeLobby>();
            if (procMode)
            {
                // An in-progress run is resumed from the user's state data for this mode type.
                ArcadeData.StateData data = MainSystem.user.arcade.GetStateData(modeType);
                lobby.InitData(data);
            }
            else
            {
                // UpdateUI clears the lock only when modeData is non-null, so modeData is set
                // whenever this line is reached.
                lobby.InitData(modeData.uniqueId, modeData.modeId);
            }
        }
    }
}
