/*
 * Queues kill notices (a tower or other structure destroyed, or a leader killed) as DeathMessage
 * values and shows them one at a time. OnBrokenTower and OnDeathPlayer build a message, Enqueue
 * adds foil IDs, and CheckMessage dequeues and displays a message only when the object is
 * inactive. A tower notice ends when the PortraitFloating coroutine finishes; any other notice
 * ends after a three-second wait or a tween-finish callback. Each path leads to OnFinishEvent,
 * which resets the visuals, may show a summon alarm, then hides the object and pulls the next
 * message. Kill streaks are counted per killer in killingTimes.
 */
using DG.Tweening;
using TordeVia;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DeathNotice : MonoBehaviour
{
   
    /// <summary>
    /// Index 0 is switched on for every message. Index 3 is used only by the summon alarm, and only
    /// if it exists.
    /// </summary>
    [SerializeField]
    List<GameObject> bulletEffects; 
    /// <summary>
    /// Index 0 is the killer and index 1 is the one who died; teamColor uses the same order for the
    /// frames.
    /// </summary>
    [SerializeField]
    List<FoilCardItem> Portraits; 
    [SerializeField]
    List<UISprite> teamColor;	
    [SerializeField]
    UILabel message;


    public enum messageType
    {
        None,
        TowerBroken,
        LeaderDead
    }

    public struct DeathMessage
    {
        public messageType type;
        public Unit killer;
        public Unit deader;

        public int kill;
        public int killerCardId;        
        public int killerFoilId;
        public string killerCardName;
        public int deaderCardId;
        public int deaderFoilId;
        public string deaderCardName;
        public string message;
        public float startTime;
        public TeamType deaderTeam;
    }

    /// <summary>
    /// Waiting messages. curMsg is the one on screen, and IsDeathInProgress checks both.
    /// </summary>
    Queue<DeathMessage> messages = new Queue<DeathMessage>();
    /// <summary>
    /// Keyed by killer EntityID.
    /// </summary>
    Dictionary<int, KillTime> killingTimes = new Dictionary<int, KillTime>();
    DeathMessage curMsg;


    public GameObject killFx_Red;
    public GameObject killFx_Blue;

    /// <summary>
    /// Kill streak window in seconds; it is scaled during replays.
    /// </summary>
    public float EnableKillstreakTime = 6;

    [Header("UI ANI")]
    [SerializeField]
    Transform portraitFloatingRoot;
    [SerializeField]
    GameObject portraitFloatingTrail;
    [SerializeField]
    AudioClip portraitSoundEffect;
    [SerializeField]
    AudioClip portraitTowerSoundEffect;    
    [SerializeField]
    float portraitMoveDelay = 2f;
    [SerializeField]
    float portraitMoveTime = .5f;
    [SerializeField]
    float portraitScaleTo = .5f;
    /// <summary>
    /// Captured in Start and restored by Reset, because PortraitFloating moves and shrinks the
    /// root.
    /// </summary>
    Vector3 portraitFloatingRootPos;
    Vector3 portraitFloatingRootScale;
    /// <summary>
    /// Only one coroutine handle is kept; starting a new one first stops the running one.
    /// </summary>
    SWCoroutine movePortraitEnumerator;

    /// <summary>
    /// 0 means no pending summon alarm.
    /// </summary>
    int newSummonUnitId = 0;
    void Start()
    {        
        portraitFloatingRootPos = portraitFloatingRoot.localPosition;
        portraitFloatingRootScale = portraitFloatingRoot.localScale;
    }

    /// <summary>
    /// Rewinds and re-enables every child tweener, hides the effects, and puts the portrait root
    /// back at its saved place, size and visibility before the next message.
    /// </summary>
    public void Reset()
    {
        UITweener[] tweeners = gameObject.GetComponentsInChildren<UITweener>();
        for (int i = 0; i < tweeners.Length; ++i)
        {
            tweeners[i].ResetToBeginning();
            tweeners[i].enabled = true;
        }

        for (int i = 0; i < bulletEffects.Count; ++i)
        {
            bulletEffects[i].SetActive(false);
        }

        killFx_Red.SetActive(false);
        killFx_Blue.SetActive(false);

        portraitFloatingRoot.localPosition = portraitFloatingRootPos;
        portraitFloatingRoot.localScale = portraitFloatingRootScale;
        portraitFloatingRoot.gameObject.SetActive(true);
        portraitFloatingTrail.SetActive(false);
    }

    /// <summary>
    /// Foil IDs are filled only when the match user lookup succeeds; otherwise they keep the struct
    /// default of 0.
    /// </summary>
    private void Enqueue(DeathMessage msg)
    {
        MatchUserData? killerMud;
        if (msg.killer != null && msg.killer.playerData != null && MainSystem.GetMatchUserData(msg.killer.playerData.usn, out killerMud) == true)
        {
            msg.killerFoilId = killerMud.Value.foilId;
        }

        MatchUserData? deaderMud;
        if (msg.deader != null && msg.deader.playerData != null && MainSystem.GetMatchUserData(msg.deader.playerData.usn, out deaderMud) == true)
        {
            msg.deaderFoilId = deaderMud.Value.foilId;
        }
        messages.Enqueue(msg);
    }



    /// <summary>
    /// Ignores calls without a killer and ignores the nexus; deader must not be null. The dead
    /// side's team is taken as the opposite of the killer's team.
    /// </summary>
    public void OnBrokenTower(Unit killer, Unit deader, int deaderIcon, string deaderName, GameEntityMajorType DeaderType)
    {
        if (killer == null) return;
        if (deader.UnitType == GameEntityMajorType.Entity_Nexus) return;
        DeathMessage msg = new DeathMessage();
        msg.killer = killer;
        msg.deader = deader;

        if (killer.team == TeamType.Dark)
        {
            msg.deaderTeam = TeamType.Light;
        }
        else
        {
            msg.deaderTeam = TeamType.Dark;
        }

        msg.type = messageType.TowerBroken;
        msg.killerCardId = killer.property.CardId;
        msg.killerCardName = StringTable.GetCardName(killer.property.CardId);
        msg.deaderCardId = deaderIcon;
        msg.deaderCardName = deaderName;
        msg.startTime = Time.realtimeSinceStartup;
        msg.kill = 1;

        // A tower gets one text key and any other structure gets the other.
        if( DeaderType == GameEntityMajorType.Entity_Tower )
            msg.message = StringTable.Get("INGAME_MSG_01");
        else
            msg.message = StringTable.Get("INGAME_MSG_04");

        Enqueue(msg);
        // If a notice is already showing, this message waits until OnFinishEvent calls
        // CheckMessage.
        if (!isShowing())
            CheckMessage();
    }

    public void OnDeathPlayer(Unit killer, int killerIcon, string killerName, Unit deader)
    {
        DeathMessage msg = new DeathMessage();
        msg.type = messageType.LeaderDead;
        msg.killer = killer;
        msg.deader = deader;
        if (deader.team == TeamType.Dark)
        {
            msg.deaderTeam = TeamType.Dark;
        }
        else
        {
            msg.deaderTeam = TeamType.Light;
        }
        msg.killerCardId = killerIcon;
        msg.killerCardName = killerName;
        msg.deaderCardId = deader.property.CardId;
        msg.deaderCardName = StringTable.GetCardName(deader.property.CardId);
        msg.startTime = Time.realtimeSinceStartup;
        msg.kill = 1;
        msg.message = string.Format(StringTable.Get("INGAME_MSG_02"), msg.deaderCardName);
        // Streaks are tracked only when the killer is a player unit.
        if (UnitManager.GetPlayerUnit(killer.EntityID) != null)
        {
            if (killingTimes.ContainsKey(killer.EntityID) == true)
            {
                float killTime = EnableKillstreakTime;
                if (MainSystem.ui.Get<Replay>() != null)
                {
                    // During a replay the window is divided by the time scale weight; for example,
                    // 6 seconds at weight 2 becomes 3.
                    killTime *= (1 / TimerManager.timeScaleWeight);
                }
               
                // Example with a 6-second window: kills at t=10 and t=14 make kill 2 and show
                // INGAME_MSG_17. A fifth or later kill keeps the INGAME_MSG_02 text.
                if (msg.startTime - killingTimes[killer.EntityID].time <= killTime)
                {
                    // Killing again the unit stored in the entry does not extend the streak. That
                    // stored unit is set only when a streak starts.
                    if(killingTimes[killer.EntityID].deader != deader.EntityID)
                    {
                        killingTimes[killer.EntityID].kill++;
                        killingTimes[killer.EntityID].time = msg.startTime;
                        msg.kill = killingTimes[killer.EntityID].kill;
                        switch (msg.kill)
                        {
                            case 2:
                                msg.message = StringTable.Get("INGAME_MSG_17");
                                break;
                            case 3:
                                msg.message = StringTable.Get("INGAME_MSG_18");
                                break;
                            case 4:
                                msg.message = StringTable.Get("INGAME_MSG_19");
                                break;
                        }
                    }
                }
                else
                {
                    // Outside the window the streak restarts at 1 with this kill as its first.
                    killingTimes[killer.EntityID].kill = msg.kill;
                    killingTimes[killer.EntityID].time = msg.startTime;
                    killingTimes[killer.EntityID].deader = msg.deader.EntityID;
                }
            }
            else
            {
                // KillTime is a class, so the entries above change in place in the dictionary.
                KillTime time = new KillTime();
                time.kill = msg.kill;
                time.time = msg.startTime;
                time.deader = msg.deader.EntityID;
                killingTimes.Add(killer.EntityID, time);
            }
        }
        Enqueue(msg);
        if (!isShowing())
            CheckMessage();
    }

    /// <summary>
    /// Does nothing when the queue is empty.
    /// </summary>
    public void CheckMessage()
    {
        if (messages.Count > 0)
        {
            curMsg = messages.Dequeue();			
            bulletEffects[0].SetActive(true);
						
            bool portraitFloatingDelay = false;
            // The enemy side died. The killer frame uses Deck_Frame_03 when the killer is the
            // local player.
            if (curMsg.deaderTeam != UnitManager.MyTeam)
            {
				
                teamColor[0].spriteName = (UnitManager.playerEntityID != curMsg.killer.EntityID) ? "Deck_Frame_01" : "Deck_Frame_03";
                teamColor[1].spriteName = "Deck_Frame_02";
                killFx_Red.SetActive(true);
                if (curMsg.type == messageType.TowerBroken)
                {
                    // The floating portrait is skipped in Off_Rune_AT mode, so the notice uses the
                    // three-second timer instead.
                    if(MainSystem.level.mode != BattleEnum.Off_Rune_AT)
                    {
                        if (movePortraitEnumerator != null)
                            SWCoroutineManager.StopSWCoroutine(this, movePortraitEnumerator);

                        movePortraitEnumerator = SWCoroutineManager.StartSWCoroutine(this, PortraitFloating(curMsg.deaderTeam));
                        portraitFloatingDelay = true;
                    }
                }
            }
            else
            {
				
                teamColor[0].spriteName = "Deck_Frame_02";
                // Our side died. The dead unit's frame uses Deck_Frame_03 when it is the local
                // player.
                teamColor[1].spriteName = (UnitManager.playerEntityID != curMsg.deader.EntityID) ? "Deck_Frame_01" : "Deck_Frame_03";
                killFx_Blue.SetActive(true);
                if (curMsg.type == messageType.TowerBroken)
                {
                    if (MainSystem.level.mode != BattleEnum.Off_Rune_AT)
                    {
                        if (movePortraitEnumerator != null)
                            SWCoroutineManager.StopSWCoroutine(this, movePortraitEnumerator);

                        movePortraitEnumerator = SWCoroutineManager.StartSWCoroutine(this, PortraitFloating(curMsg.deaderTeam));
                        portraitFloatingDelay = true;
                    }
                }
            }
			

            Portraits[0].SetPortraitC(curMsg.killerCardId, curMsg.killerFoilId);
            Portraits[0].SetFrameEffectVisible(false);
            Portraits[1].SetPortraitC(curMsg.deaderCardId, curMsg.deaderFoilId);
            Portraits[1].SetFrameEffectVisible(false);

            message.text = curMsg.message;            
            AudioManager.PlaySFX2D((curMsg.type != messageType.TowerBroken) ? portraitSoundEffect : portraitTowerSoundEffect, AudioLoopType.NonLoop);
            // Activating the object makes isShowing true until OnFinishEvent hides it.
            gameObject.SetActive(true);


            // Messages that are not towers, and towers in Off_Rune_AT mode, close after 3 seconds.
            if(!portraitFloatingDelay)
            {
                if (movePortraitEnumerator != null)
                    SWCoroutineManager.StopSWCoroutine(this, movePortraitEnumerator);

                movePortraitEnumerator = SWCoroutineManager.StartSWCoroutine(this, WaitNonPortraitFloating(3));
            }
        }
    }

    /// <summary>
    /// Waits portraitMoveDelay, then picks a target. If our tower fell, the target is the right
    /// side's next tower or its score label; otherwise it is the left side's. The portrait root
    /// flies there while shrinking, the display score goes up, and the notice finishes. If the root
    /// or the widget is null, the coroutine clears its handle and stops.
    /// </summary>
    IEnumerator PortraitFloating(TeamType deaderTeam)
    {
        if (portraitFloatingRoot == null)
        {
            movePortraitEnumerator = null; yield break;
        }

        yield return SWCoroutineManager.WaitSWCoroutine(this, portraitMoveDelay);

		SingleModeGame smg = MainSystem.ui.Get<SingleModeGame>();
        UIWidget widget = null;
        widget = (deaderTeam == UnitManager.MyTeam) ? 
			((smg.towerState.rightScore.GetNextTower(false) != null) ? smg.towerState.rightScore.GetNextTower(false) : smg.towerState.rightScoreLabel)
            : ((smg.towerState.leftScore.GetNextTower(false) != null) ? smg.towerState.leftScore.GetNextTower(false) : smg.towerState.leftScoreLabel);
		
		if(widget == null)
        {
            movePortraitEnumerator = null; yield break;
        }
        
        portraitFloatingTrail.SetActive(true);
        portraitFloatingRoot.DOMove(widget.worldCenter, portraitMoveTime).SetEase(Ease.InOutCubic);
        // The scale is relative to the current local scale; Reset restores the original.
        portraitFloatingRoot.DOScale(portraitFloatingRoot.localScale * portraitScaleTo, portraitMoveTime).SetEase(Ease.InOutCubic);
        yield return SWCoroutineManager.WaitSWCoroutine(this, portraitMoveTime);



		// The point goes to the side opposite the destroyed tower.
		if(deaderTeam == TeamType.Dark)
			smg.ingameInfo.desplayScore_LightSide++;
		else
			smg.ingameInfo.desplayScore_DarkSide++;

		smg.ingameInfo.SetTowerScore();

        portraitFloatingRoot.gameObject.SetActive(false);
        movePortraitEnumerator = null;

        OnFinishEvent();
    }

    IEnumerator WaitNonPortraitFloating(float waitTime)
    {
        yield return SWCoroutineManager.WaitSWCoroutine(this, waitTime);        
        OnFinishEvent();
    }

    public bool isShowing()
    {
        return gameObject.activeSelf;
    }
    
    /// <summary>
    /// Looks at the current message and then at every queued one.
    /// </summary>
    public bool IsDeathInProgress(Unit unit)
    {
        if (curMsg.deader != null && curMsg.deader.EntityID == unit.EntityID)
            return true;

        foreach (DeathMessage msg in messages)
        {
            if (msg.deader.EntityID == unit.EntityID)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Stored here and shown only after a tower notice finishes.
    /// </summary>
    public void SetSummonAlarmData(int unitId)
    {
        newSummonUnitId = unitId;
    }

    void UpdateSummonAlarmUI()
    {
        // Integer division drops the last two digits; for example, unit 123405 gives card 1234.
        int newCardId = (newSummonUnitId / 100);

        Portraits[0].SetPortraitC(newCardId, 0);
        Portraits[0].SetFrameEffectVisible(false);
        portraitFloatingRoot.gameObject.SetActive(false);

        if (3 < bulletEffects.Count)
            bulletEffects[3].SetActive(true);

        if(UnitManager.MyTeam == TeamType.Dark)
            message.text = string.Format(StringTable.Get("PVE_RUNE_INGAME_MSG_5_2"), StringTable.GetCardName(newCardId));
        else
            message.text = string.Format(StringTable.Get("PVE_RUNE_INGAME_MSG_6_2"), StringTable.GetCardName(newCardId));

        // Cleared so the alarm shows once. The next OnFinishEvent then hides the object and
        // continues the queue.
        newSummonUnitId = 0;
    }

    /// <summary>
    /// 재생 완료 이벤트 전달용
    /// </summary>
    public void OnTweenAlphaFinishEvent()
    {
        OnFinishEvent();
    }

    /// <summary>
    /// Reset runs first. After a tower notice with a pending summon, the object stays visible for
    /// the alarm instead of moving to the next message.
    /// </summary>
    void OnFinishEvent()
    {
        Reset();
        // 타워가 깨질 때 새로운 소환수가 있으면
        if (0 < newSummonUnitId && curMsg.type == messageType.TowerBroken)
        {
            UpdateSummonAlarmUI();
            return;
        }
        gameObject.SetActive(false);
        CheckMessage();
    }

    public class KillTime
    {
        public int kill;
        public float time;
        public int deader;
    }
}
