/*
 * Shows queued notice messages one at a time through a UITweener whose run length is the message's
 * duration. SetAlertMessage builds a messageUnit and queues it, and starts playback when the queue
 * was empty. The head of messageUnitList is the message on screen. EndTweener, also reached
 * through StopFlashFX, runs the head's callback, drops the head and shows the next message, so
 * playback advances only when EndTweener is called. While it is displayed, a message can also
 * switch on one object from etcObjs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AlertSystem : MonoBehaviour
{
    public UILabel m_AlertLabel;
    public UITweener m_AlertTweener;
    public AudioClip AlertAudio;

    public List<UITweener> m_ChildTweener = new List<UITweener>();

    [SerializeField]
    List<GameObject> etcObjs = new List<GameObject>();

    public GameObject flashFX;

    /// <summary>
    /// Callback of the message on screen, copied from its messageUnit in ShowMessageList.
    /// </summary>
    public Action onFinishedAction;

    void Start()
    {
        InitTweener();
    }

    public int GetMessageCount()
    {
        return messageUnitList.Count;
    }

    void InitTweener()
    {
        m_AlertTweener.gameObject.SetActive(false);
    }

    public void SetAlertMessage(string _string)
    {
        SetAlertMessage(_string, false, false, 3.0f);
    }

    public void SetAlertMessage(string _string, float _showDuration)
    {
        SetAlertMessage(_string, false, false, _showDuration);
    }

    public void SetAlertMessage(string _string, Color _color, int _activeObj = -1, Action onFinished = null)
    {
        SetAlertMessage(_string, false, false, 3.0f, _color, _activeObj, onFinished);
    }

    public void SetAlertMessage(string _string, bool _isFirstMessage, bool _isClearListAndShow, float _showDuration)
    {
        SetAlertMessage(_string, _isFirstMessage, _isClearListAndShow, _showDuration, Color.white);
    }

    /// <summary>
    /// Each message keeps its own callback, which runs when that message ends.
    /// </summary>
    public void SetAlertMessage(string _string, bool _isFirstMessage, bool _isClearListAndShow, float _showDuration, Color _color, int _activeObj = -1, Action onFinished = null)
    {
        messageUnit _messageUnit = new messageUnit();
        _messageUnit.message = _string;
        _messageUnit.color = _color;
        _messageUnit.activeObj = _activeObj;
        _messageUnit.onFinished = onFinished;

        // The duration shrinks as the queue grows and is measured before any clear. With 4 or 5
        // entries waiting a message gets 2 seconds, with 6 or more it gets 1 second, and otherwise
        // it gets _showDuration.
        if (messageUnitList.Count > 5)
        {
            _messageUnit.messageDuration = 1.0f;
        }
        else if (messageUnitList.Count > 3)
        {
            _messageUnit.messageDuration = 2.0f;
        }
        else
        {
            _messageUnit.messageDuration = _showDuration;
        }

        if (_isClearListAndShow)
        {
            messageUnitList.Clear();
        }

        // A priority message goes to index 1, right after the one on screen, so it interrupts
        // nothing; on an empty queue it is simply added.
        if (_isFirstMessage && messageUnitList.Count > 0)
        {
            messageUnitList.Insert(1, _messageUnit);
        }
        else
        {
            messageUnitList.Add(_messageUnit);
        }

        // A count of 1 means the queue was empty or just cleared, so this message is shown now;
        // otherwise it waits for EndTweener. After a clear, the previous message's callback is
        // replaced without running.
        if (messageUnitList.Count <= 1)
            ShowMessageList();

		// The sound plays on every call, even when the message only joins the queue.
		if (null != AlertAudio)
		{
			AudioManager.PlaySFX2D(AlertAudio, AudioLoopType.NonLoop);
		}
	}

    void ShowMessageList()
    {
        if (messageUnitList.Count <= 0 || m_AlertLabel == null)
            return;

        DisableAllEtcObj();

        // The stored text is treated as a StringTable key when it is displayed.
        m_AlertLabel.text = StringTable.Get(messageUnitList[0].message);
        m_AlertLabel.color = messageUnitList[0].color;
        onFinishedAction = messageUnitList[0].onFinished;

        if (messageUnitList[0].activeObj != -1)
        {
            SetEnableEtcObj(messageUnitList[0].activeObj, true);
        }

        StartTween(messageUnitList[0].messageDuration);
    }

    public void EndTweener()
    {
        if(onFinishedAction != null)
        {
            onFinishedAction();
        }
        onFinishedAction = null;

        // Expects a non-empty queue, because RemoveAt(0) throws on an empty list.
        messageUnitList.RemoveAt(0);
        m_AlertTweener.gameObject.SetActive(false);

        ShowMessageList();
    }

    void StartTween(float _DurationTime)
    {
        // Deactivating and then reactivating the tweener's object restarts it from the beginning
        // with the new duration, even in the middle of a run.
        m_AlertTweener.gameObject.SetActive(false);
        m_AlertTweener.duration = _DurationTime;

        m_AlertTweener.gameObject.SetActive(true);
        m_AlertTweener.ResetToBeginning();
        m_AlertTweener.PlayForward();

        for (int i = 0, maxChildTweener = m_ChildTweener.Count; i < maxChildTweener; i++)
        {
            m_ChildTweener[i].enabled = true;
            m_ChildTweener[i].ResetToBeginning();
            m_ChildTweener[i].PlayForward();
        }
    }

    public bool isShowing()
    {
        // False on an empty queue; otherwise true while the tweener's object is active.
        if (messageUnitList.Count <= 0)
            return false;

        return m_AlertTweener.gameObject.activeSelf;
    }

    public void PlayFlashFX()
    {
        if(flashFX != null)
        {
            flashFX.SetActive(true);
        }
    }

    public void StopFlashFX()
    {
        if(flashFX != null)
        {
            flashFX.SetActive(false);
        }
        // Ends the current message early, which runs its callback and moves on to the next
        // message.
        EndTweener();
    }

    #region etcElements
    class messageUnit
    {
        public string message;
        public float messageDuration;
        public Color color = Color.white;
        public int activeObj = -1;
        public Action onFinished;
    }

    List<messageUnit> messageUnitList = new List<messageUnit>();
    
    /// <summary>
    /// Flash Animation 을 위한 Index 별 Element List
    /// </summary>
    void SetEnableEtcObj(int index, bool enable)
    {
        // An index at or beyond the list length is ignored. Deactivating first makes enabling an
        // object that is already active activate it afresh.
        if (etcObjs.Count > index)
        {
            etcObjs[index].SetActive(false);

            if(enable)
                etcObjs[index].SetActive(true);
        }
    }

    public void DisableAllEtcObj()
    {
        for (int i = 0; i < etcObjs.Count; ++i)
        {
            etcObjs[i].SetActive(false);
        }
    }
    #endregion
}
