/*
 * Routes notice messages to a list of AlertSystem queues indexed by NoticePosition, forwards kill
 * and tower events to a DeathNotice, and throttles the tower-under-attack alert. Messages with a
 * term wait in termMessages. A coroutine started in Start checks them every half second and shows
 * each one whose server-time delay has passed. Start also reads the vibration setting that the
 * tower alert uses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AlertRoot : MonoBehaviour
{
	/// <summary>
	/// A message that waits until TimerManager.currServerTime reaches initTime + term.
	/// </summary>
	private struct TermMessage
	{
		public string msg;
		public float showDuration;
		public NoticePosition noticePos;
		public long term;
		public long initTime;
	}

	public List<AlertSystem> alerts;
    public DeathNotice death;
    public float towerAttackNotifyInterval = 3;
    public float towerLastAttackNotifyTime;

    bool useVibrate;

    private List<TermMessage> termMessages = new List<TermMessage>();
    private Coroutine updateTermMessage;

    void Start ()
    {
        useVibrate = false;
        // Vibration is on when the AlertVibrate key was never saved or is saved as 1; any other
        // saved value turns it off.
        if ( ( false == DraveLioDK.HasKey("AlertVibrate") ) || ( DraveLioDK.GetInt("AlertVibrate", 0) == 1 ) )
        {
            useVibrate = true;
        }
        updateTermMessage = StartCoroutine(UpdateTermMessage());
    }

    void Destroy()
    {
        termMessages.Clear();
        if (updateTermMessage != null)
        {
            StopCoroutine(updateTermMessage);
            updateTermMessage = null;
        }
    }

    public void AttackTowerNotify(int entityID)
    {
        // Throttle: with the default 3-second interval, a call 2.5 seconds after the last alert
        // returns early and one 3.1 seconds after proceeds. The time is stored only when an alert
        // is actually shown, so skipped calls don't extend the wait.
        if (Time.realtimeSinceStartup - towerLastAttackNotifyTime <= towerAttackNotifyInterval)
        {
            return;
        }
        Unit unit = UnitManager.GetUnit(entityID);
        // Only tower units for which IsSameTeam is true raise the alert, and never while observing
        // or while a Replay UI is present.
        if ( null == unit || false == unit.IsSameTeam() || unit.UnitType != GameEntityMajorType.Entity_Tower || MainSystem.IsObserver )
        {
            return;
        }
        if ((bool)MainSystem.ui.Get<Replay>())
        {
            return;
        }
        towerLastAttackNotifyTime = Time.realtimeSinceStartup;
        alerts[2].SetAlertMessage( StringTable.Get("INGAME_MSG_24") );

        if (useVibrate)
        {
            Handheld.Vibrate();
        }
    }

    /// <summary>
    /// Each overload uses the AlertSystem at index (int)noticePos, so the alerts list must hold an
    /// entry for every position used.
    /// </summary>
    public void AddMessage(string msg, NoticePosition noticePos = NoticePosition.Bottom)
    {
        alerts[(int)noticePos].SetAlertMessage(msg);
    }

    public void AddMessage(string msg, float _showDuration, NoticePosition noticePos)
    {
        alerts[(int)noticePos].SetAlertMessage(msg, _showDuration);
    }

    /// <summary>
    /// This overload defaults _activeObj to 0, so unless told otherwise it enables the first extra
    /// object, while AlertSystem's own default of -1 enables none.
    /// </summary>
    public void AddMessage(string msg, Color _color, int _activeObj = 0, NoticePosition noticePos = NoticePosition.Middle, Action onFinished = null)
    {
        alerts[(int)noticePos].SetAlertMessage(msg, _color, _activeObj, onFinished);
    }

    public void AddMessage(string msg, bool _isFirstMessage, bool _isClearListAndShow, float _showDuration = 1f, NoticePosition noticePos = NoticePosition.Bottom)
    {
        alerts[(int)noticePos].SetAlertMessage(msg, _isFirstMessage, _isClearListAndShow, _showDuration);
    }

	public void AddMessageTerm(string _msg, float _showDuration, NoticePosition _noticePos, long _term)
	{
		// initTime records the current server time, and the coroutine shows the message once term
		// has passed after it.
		TermMessage _term_msg = new TermMessage
		{
			msg = _msg,
			showDuration = _showDuration,
			noticePos = _noticePos,
			term = _term,
			initTime = TimerManager.currServerTime,
		};

        termMessages.Add(_term_msg);
    }

    public void OnBrokenTower(Unit killer, Unit deader, int deaderIcon, string deaderName, GameEntityMajorType DeaderType)
    {
        death.OnBrokenTower(killer, deader, deaderIcon, deaderName, DeaderType);
    }

    public void OnDeathPlayer(Unit killer, int killerIcon, string killerName, Unit deader)
    {  
        death.OnDeathPlayer(killer, killerIcon, killerName, deader);
    }

    public bool isShowing(NoticePosition noticePos)
    {
        return alerts[(int)noticePos].isShowing();
    }

    public void DisableAllEtcObj(NoticePosition noticePos)
    {
        alerts[(int)noticePos].DisableAllEtcObj();
    }

    IEnumerator UpdateTermMessage()
    {
        while (true)
        {
            int i = 0;
            // i advances only when nothing is removed, because RemoveAt shifts the next message
            // into slot i. Example: with initTime 1000 and term 30, a message waits until
            // currServerTime reaches 1030. It is then shown at its position with its duration,
            // within half a second of that time.
            while (i < termMessages.Count)
            {
                if (termMessages[i].initTime + termMessages[i].term <= TimerManager.currServerTime)
                {
                    Debug.LogWarning(string.Format("UpdateTermMessage : {0}, {1}, {2}", TimerManager.currServerTime, termMessages[i].initTime, termMessages[i].term), null, LogFilter.SYSTEM);
                    alerts[(int)termMessages[i].noticePos].SetAlertMessage(termMessages[i].msg, termMessages[i].showDuration);
                    termMessages.RemoveAt(i);
                }
                else
                {
                    ++i;
                }
            }
            yield return new WaitForSeconds(0.5f);
        }
    }
}
