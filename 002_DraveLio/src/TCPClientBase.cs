/*
 * An abstract client base that pairs outgoing game requests, left abstract for derived classes to
 * implement, with events for incoming notifications. Each public On* method raises its matching
 * event. It puts this client first, followed by its own arguments in the same order. When no
 * handler is attached, the On* method does nothing. Listeners subscribe with +=, and Clear
 * detaches every listener at once. The only state kept here is the set of event delegate fields.
 */
using Nettention.Proud;
using System;
using System.Collections.Generic;

/// <summary>
/// TCP Client가 가져야할 공통 속성과 이벤트를 정의합니다.
/// 이를 사용하는 객체는 ITCPClientBase 인터페이스를 직접 사용하기보다는 TCPClientBase에서 파생한 클래스를 객체화 하고,
/// 콜백이 필요한 곳에서 이벤트를 등록해서 사용합니다.
/// </summary>
public abstract class TCPClientBase : TCPClient_
{
    /// <summary>
    /// Handlers get the raising client as the ITCPClient argument, so one handler can serve several
    /// client instances and still tell which one raised the event.
    /// </summary>
    public event Action<ITCPClient> onConnect;
    public event Action<ITCPClient,Nettention.Proud.ErrorInfo> onLeaveServer;
    public event Action<ITCPClient,eErrorCode> onLoginResult;
    public event Action<ITCPClient,float,string> onStartGame;
    public event Action<ITCPClient,int,int> onLoadLevel;
    public event Action<ITCPClient> onInvalidGameRoom;
    public event Action<ITCPClient,eErrorCode,long> onReceiveGoodPoint;
    public event Action<ITCPClient, long, long> onReceiveGoodPointNotify;
    
    /// <summary>
    /// Signature for onGameOver. OnGameOver passes detail, records, AI level info, rematch count
    /// and uuid through unchanged.
    /// </summary>
    public delegate void OnGameOverDetailImpl(ITCPClient _client, string detail, List<PktLeaderBattleRecord> leaderBattleRecord, PktAiLevelInfo aiLevelInfo, int reMatchCnt, string uuid);
    /// <summary>
    /// Signature for onGameOverObserver, which carries an int winfaction instead of the detail
    /// string, AI level info and rematch count.
    /// </summary>
    public delegate void OnGameOverObserverUser(ITCPClient _client, int winfaction, List<PktLeaderBattleRecord> leaderBattleRecord, string uuid);
    public event OnGameOverDetailImpl onGameOver;
    public event OnGameOverObserverUser onGameOverObserver;

    public event Action<ITCPClient, PlayerData, bool> onGamePlayerJoin;
    public event Action<ITCPClient, long> onGameRoomExit;
    public event Action<ITCPClient> onIntroStartFromServer;
    public event Action<ITCPClient, int> onGameRoomStatus;
    public event Action<ITCPClient, long, double> onMyPing;

    // 서버에서 감정표현이 왔을때 실행되는 Delegate
    public event Action<ITCPClient, long, int> onEmotion;

    // 재대결 요청.
    public event Action<ITCPClient, long> onReMatchRequest;
    // 재대결 가능 여부 서버에서 전송.
    public event Action<ITCPClient, bool, long> onReMatchResponse;
    public event Action<ITCPClient, PktReMatchInfo> onReMatchServerInfo;


    /// <summary>
    /// The Send* methods are abstract, so each derived client decides how a request goes out and
    /// what its bool result means.
    /// </summary>
    public abstract bool SendGameRoomStatus();
    public abstract bool SendRequestGameOver();
    public abstract bool SendResourceLoadingComplete();
    public abstract bool SendIntroComplete();
    /// <summary>
    /// When skillId is omitted it arrives in the implementation as -1. The implementation, not this
    /// class, decides what -1 means.
    /// </summary>
    public abstract bool SendRequestPathfindEntity(int entityId, float x, float y, float z, int SmartArea, int skillId = -1);
    public abstract bool SendRequestDeltaMove(int entityId, float x, float y, float z);
    public abstract bool SendRequestSquadFormation(int entityId, int doFormation);
    public abstract bool SendRequestAttackToTarget(int attackerId, int defnederId, int skillId = -1);
    public abstract bool SendRequestWakeupEntity(int entityId);
    public abstract bool SendRequestFinishSkillEntity(int entityId, int skillId);
    /// <summary>
    /// This overload casts at a target entity id. The overload below casts at an x, y, z position
    /// with an int isAutoPosition flag.
    /// </summary>
    public abstract bool SendRequestCastSkill(int skillId, int casterId, int targetId);
    public abstract bool SendRequestCastSkill(int skillId, int casterId, float x, float y, float z, int isAutoPosition);
    public abstract bool SendRequestActivateAiCard(ulong usn, bool onoff);
    public abstract bool SendRequestActivatePlayerAiControl(ulong usn, bool onoff);
    public abstract bool SendRequestActivatePlayerAiCard(ulong usn, bool onoff);
    public abstract bool SendRequestSkillCastMode(int casterId, int mode);
    public abstract bool SendRequestCreateEntity(int parentId, int entity_flag, float x, float y, float z, float dirX, float dirY, float dirZ, ulong usn);


    /// <summary>
    /// Outside code can only add or remove handlers on an event, not read it. This method lets such
    /// code check whether onStartGame has any subscriber.
    /// </summary>
    public bool IsNull_onStartGame()
    {
        if (null == onStartGame)
            return true;
        return false;
    }
    
    /// <summary>
    /// Sets all nineteen events to null, which drops every subscriber, including handlers added by
    /// other objects. Direct null assignment is possible only inside this class. Any new event must
    /// be added here, or its handlers will outlive Clear.
    /// </summary>
    public void Clear() 
    {
        onConnect=null;
        onLeaveServer=null;
        onLoginResult=null;
        onStartGame=null;
        onLoadLevel=null;
        onInvalidGameRoom=null;
        onReceiveGoodPoint=null;
        onReceiveGoodPointNotify=null;
        onGameOver=null;
        onGameOverObserver=null;
        onGamePlayerJoin=null;
        onGameRoomExit=null;
        onIntroStartFromServer=null;
        onGameRoomStatus=null;
        onMyPing=null;
        onEmotion = null;
        onReMatchRequest=null;
        onReMatchResponse=null;
        onReMatchServerInfo = null;
    }

    /// <summary>
    /// Raises onConnect with this client. The null check turns the call into a no-op when nothing
    /// is subscribed.
    /// </summary>
    public void OnConnect()
    {
        if (onConnect != null)
            onConnect(this);
    }

    public void OnLeaveServer(Nettention.Proud.ErrorInfo _errorInfo)
    {
        if (onLeaveServer != null)
            onLeaveServer(this, _errorInfo);
    }

    public void OnLoginResult(eErrorCode _errorCode)
    {
        if (onLoginResult != null)
            onLoginResult(this, _errorCode);
    }

    public void OnStartGame(float _timeScale, string _gameKey)
    {
        if (onStartGame != null)
            onStartGame(this, _timeScale, _gameKey);
    }
    
    /// <summary>
    /// For example, OnLoadLevel(3, 101) calls each onLoadLevel handler with (this, 3, 101).
    /// </summary>
    public void OnLoadLevel(int _level, int _stageId)
    {
        if (onLoadLevel != null)
            onLoadLevel(this, _level, _stageId);
    }
    

    public void OnInvalidGameRoom()
    {
        if (onInvalidGameRoom != null)
            onInvalidGameRoom(this);
    }

    /// <summary>
    /// Forwards the error code and the uid to the subscribers of onReceiveGoodPoint.
    /// OnReceiveGoodPointNotify below carries a from and a to uid instead.
    /// </summary>
    public void OnReceiveGoodPoint(eErrorCode _errorCode, long _uidTo)
    {
        if (onReceiveGoodPoint != null)
            onReceiveGoodPoint(this, _errorCode, _uidTo);
    }

    public void OnReceiveGoodPointNotify(long _uidFrom, long _uidTo)
    {
        if (onReceiveGoodPointNotify != null)
            onReceiveGoodPointNotify(this, _uidFrom, _uidTo);
    }

    /// <summary>
    /// For example, OnGameOver("d", records, info, 2, "u") calls each onGameOver handler with
    /// (this, "d", records, info, 2, "u"). The list is passed as the same reference, so handlers
    /// share it.
    /// </summary>
    public void OnGameOver(string _detail, List<PktLeaderBattleRecord> _leaderBattleRecord, PktAiLevelInfo _aiLevelInfo, int reMatchCnt, string uuid)
    {
        if (onGameOver != null)
            onGameOver(this,_detail, _leaderBattleRecord, _aiLevelInfo, reMatchCnt, uuid);
    }
    public void OnGameOverObserver(int winfaction, List<PktLeaderBattleRecord> leaderBattleRecord, string uuid)
    {
        if (onGameOverObserver != null)
            onGameOverObserver(this, winfaction, leaderBattleRecord, uuid);
    }

    /// <summary>
    /// The bool tells handlers whether this join is a rejoin.
    /// </summary>
    public void OnGamePlayerJoin(PlayerData _playerData, bool _reJoin)
    {
        if (onGamePlayerJoin != null)
            onGamePlayerJoin(this, _playerData, _reJoin);
    }

    public void OnGameRoomExit(long _exitUid)
    {
        if (onGameRoomExit != null)
            onGameRoomExit(this, _exitUid);
    }

    public void OnIntroStartFromServer()
    {
        if (onIntroStartFromServer != null)
            onIntroStartFromServer(this);
    }
    
    public void OnGameRoomStatus(int _result)
    {
        if (onGameRoomStatus != null)
            onGameRoomStatus(this, _result);
    }

    /// <summary>
    /// Passes the uid together with a ping time in seconds as a double.
    /// </summary>
    public void OnMyPing(long _uid, double _seconds)
    {
        if (onMyPing != null)
            onMyPing(this, _uid, _seconds);
    }

    // 서버에서 감정표현이 왔을때 실행되는 Delegate
    public void OnEmotion(long _uid, int _type)
    {
        if (onEmotion != null)
            onEmotion(this, _uid, _type);
    }

    /// <summary>
    /// The rematch events pass the usn as a long, while the Send* methods for AI control take it as
    /// a ulong.
    /// </summary>
    public void OnReMatchRequest(long usn)
    {
        if (onReMatchRequest != null)
            onReMatchRequest(this, usn);
    }
    public void OnReMatchResponse(bool isApply, long usn)
    {
        if (onReMatchResponse != null)
            onReMatchResponse(this, isApply, usn);
    }
    /// <summary>
    /// Hands the whole PktReMatchInfo object to the handlers of onReMatchServerInfo.
    /// </summary>
    public void OnReMatchServerInfo(PktReMatchInfo pkt)
    {
        if (onReMatchServerInfo != null)
            onReMatchServerInfo(this, pkt);
    }
}
