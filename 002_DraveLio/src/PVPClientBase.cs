/*
 * Declares the callbacks a PVP client exposes, each receiving the client plus data from a server
 * message, such as connection, login result, game start, level load, game over, player join or
 * exit, room status, ping and emotions. Field-like events can be raised only from code inside this
 * class itself, so derived classes subscribe or go through members declared here.
 */
using System;
using System.Collections.Generic;
using Nettention.Proud;

public abstract class PVPClientBase
{
          /// <summary>
          /// Callback shape for onGameOver: the game-over detail packet arrives together with
          /// per-user ranking points, leader battle records and AI level info.
          /// </summary>
          public delegate void OnGameOverDetailImpl(ITCPClient _client, PktGameOverDetail detail, List<PktRoomUserRankingPoint> rankingPoints, List<PktLeaderBattleRecord> leaderBattleRecord, PktAiLevelInfo aiLevelInfo);

          public event Action<ITCPClient> onConnect;

          public event Action<ITCPClient, ErrorInfo> onLeaveServer;

          public event Action<ITCPClient, eErrorCode> onLoginResult;

          public event Action<ITCPClient, float, string> onStartGame;

          public event Action<ITCPClient, int, int> onLoadLevel;

          public event Action<ITCPClient> onInvalidGameRoom;

          public event Action<ITCPClient, eErrorCode, long> onReceiveGoodPoint;

          public event Action<ITCPClient, long, long> onReceiveGoodPointNotify;

          public event PVPClientBase.OnGameOverDetailImpl onGameOver;

          public event Action<ITCPClient, PlayerData, bool> onGamePlayerJoin;

          public event Action<ITCPClient, long> onGameRoomExit;

          public event Action<ITCPClient> onIntroStartFromServer;

          public event Action<ITCPClient, int> onGameRoomStatus;

          public event Action<ITCPClient, long, double> onMyPing;

          public event Action<ITCPClient, long, int> onEmotion;
}
