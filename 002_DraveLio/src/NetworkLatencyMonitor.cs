/*
 * Turns ping round trips into a smoothed latency figure and a graded connection state, all held in
 * static fields. SendPing records an ordered pending item, and SetLatestPong pushes a sample into
 * a three-slot ring, recomputes LatencyPing as the mean of the stored samples and drops pending
 * items. Update, called each frame, turns an overdue ping into a PingTimeout sample. At most once
 * per LatancyCheckInterval it maps LatencyPing onto Good, Low1 to Low4 or Bad through the config
 * thresholds. SetLatencyState applies that state to the current scene's latency UI, the disconnect
 * flag and the PacketBuffer mode, and Init resets everything and enables monitoring.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;

public class NetworkLatencyMonitor
{
    /// <summary>
    /// Seconds of scaled Time.time between state classifications in Update, so a changed timeScale
    /// stretches or shrinks the real interval.
    /// </summary>
    public static float LatancyCheckInterval = 1f;

    public static double LatencyPing { get; private set; }

    public static NetworkLatencyState LatencyState { get; private set; }

    public static bool Enable { get; set; }

    public static bool EventDisconnect { get; set; }

    /// <summary>
    /// Ring buffer of the latest samples; its length must match MaxQueueSize, since UpdateLatency
    /// and ClearLatencyQueue index by that constant.
    /// </summary>
    private static float[] LatencySampleQueue = new float[3];

    private static int LatencySampleQueueCount = 0;

    private static int LatencySampleQueueNextIndex = 0;

    /// <summary>
    /// Realtime at which the current bad streak began; float.MaxValue marks that no bad streak is
    /// running.
    /// </summary>
    private static float StartBadLatency;

    private static float BadLatencyDuration;

    private static float lastLatancyUpdateTime = 0f;

    /// <summary>
    /// Pings sent but not yet answered or timed out, checked each frame by Update.
    /// </summary>
    public static List<LatencyCheckItem> pingpongTimeoutList = new List<LatencyCheckItem>();

    /// <summary>
    /// Incremented before use by SendPing, so the first ping after Init gets order 1 and PingOrder
    /// always equals the newest order issued.
    /// </summary>
    private static int PingOrder = 0;

    public const float PingInterval = 1f; //1초

    public const float PingTimeout = 2f;

    public struct LatencyCheckItem
    {
        public float lastPingTime;
        public int lastFrameCount;
        public int order;
        public LatencyCheckItem(int _index)
        {
            lastPingTime = Time.realtimeSinceStartup;
            lastFrameCount = Time.frameCount;
            order = _index;
        }

        public bool IsTimeout()
        {
            // Both limits must pass: more than 60 frames and more than PingTimeout (2) real
            // seconds since the ping. A single 3-second hitch frame fails the frame test, and 60
            // frames at 300 fps fail the time test.
            return ((Time.frameCount - lastFrameCount > 60) && (Time.realtimeSinceStartup - lastPingTime > NetworkLatencyMonitor.PingTimeout));
        }

    }
    //PingPong 평균 윈도우 사이즈는 일단 3으로 고정


    private const int MaxQueueSize = 3;

    private static void ClearLatencyQueue()
    {
        Array.Clear(LatencySampleQueue, 0, MaxQueueSize);
        LatencySampleQueueCount = 0;
        LatencySampleQueueNextIndex = 0;
    }

    public static void Init()
    {
        EventDisconnect = false;

        LatencyState = NetworkLatencyState.LatencyGood;

        ClearLatencyQueue();
        LatencyPing = 0;

        StartBadLatency = float.MaxValue;
        BadLatencyDuration = 0;

        Enable = true;
        pingpongTimeoutList.Clear();
        PingOrder = 0;

        // Zero lets the first classification run as soon as Time.time passes LatancyCheckInterval.
        lastLatancyUpdateTime = 0f;
    }



    public static void Stop()
    {
        Enable = false;

        // Samples and pending pings are cleared, but LatencyPing and LatencyState are kept, so
        // Init is needed to start again from a Good state.
        ClearLatencyQueue();
        pingpongTimeoutList.Clear();
    }

    public static void Pause()
    {
        // Samples and pending pings are kept, so a ping sent before Pause can time out in the
        // first Update after Resume.
        Enable = false;
    }

    public static void Resume()
    {
        Enable = true;
    }

    private static float GetAverageLatency()
    {
        float sum = 0;
        // An empty window yields 0; otherwise the mean of the filled slots, e.g. samples 0.1, 0.2
        // and 0.3 give 0.2. The single-sample branch returns the same value the loop would.
        if (LatencySampleQueueCount > 0)
        {
            if (LatencySampleQueueCount == 1)
            {
                sum = LatencySampleQueue[0];
            }
            else
            {
                for (int i = 0; i < LatencySampleQueueCount; i++)
                    sum += LatencySampleQueue[i];

                sum /= (float)(LatencySampleQueueCount);
            }
        }

        return sum;
    }

    private static void UpdateLatency(float sec)
    {
        // While filling, samples go to slots 0, 1 and 2 and the next index tracks the count. Once
        // full, the oldest is overwritten: with a, b, c stored and the index at 3, sample d wraps
        // the index to 0, replaces a and leaves the index at 1.
        if (LatencySampleQueueCount < MaxQueueSize)
        {
            LatencySampleQueue[LatencySampleQueueCount] = sec;
            LatencySampleQueueNextIndex = LatencySampleQueueCount = LatencySampleQueueCount + 1;
            return;
        }

        if (LatencySampleQueueNextIndex >= MaxQueueSize)
            LatencySampleQueueNextIndex = 0;

        LatencySampleQueue[LatencySampleQueueNextIndex] = sec;
        ++LatencySampleQueueNextIndex;
    }

    public static void SetLatestPong(float sec)
    {
        // Samples arriving while disabled are dropped, along with the pending-list cleanup.
        if (!Enable) return;

        UpdateLatency(sec);
        LatencyPing = GetAverageLatency();

        // Removes each pending item whose order is at or below PingOrder. PingOrder is the newest
        // order issued, so every pending ping counts as answered and the list ends empty; a pong
        // is not matched to one ping.
        int willRemove = 0;
        while (willRemove < pingpongTimeoutList.Count)
        {
            if (pingpongTimeoutList[willRemove].order <= PingOrder)
            {
                pingpongTimeoutList.RemoveAt(willRemove);
            }
            else
            {
                willRemove++;
            }
        }
    }
    public static void SendPing()
    {
        // Items are added even while Enable is false.
        pingpongTimeoutList.Add(new LatencyCheckItem(++PingOrder));
    }

    private static void SetLatencyState(NetworkLatencyState state)
    {
        // Without a scene implementing INetworkLatencySceneImpl, the method returns before
        // LatencyState is assigned, so the state and the bad-streak timing stay frozen until such
        // a scene is current.
        INetworkLatencySceneImpl _current = MainSystem.ui.current as INetworkLatencySceneImpl;

        if (_current == null)
        {
            return;
        }

        switch (state)
        {
            case NetworkLatencyState.LatencyBad:
                {
                    // UI code for Bad: 0 on entering Bad, 1 once the streak passes the alarm or
                    // disconnect time, 2 while it is still under the alarm time.
                    int _resultData = 2;
                    if (LatencyState != NetworkLatencyState.LatencyBad)
                    {
                        StartBadLatency = Time.realtimeSinceStartup;
                        BadLatencyDuration = (0);
                        _resultData = 0;
                    }
                    else //이미 나쁜상태라면
                    {
                        // Measured in real time from the first Bad classification, e.g. entering
                        // at 100 s and checking at 107 s gives 7 s, tested first against the
                        // disconnect limit, then the alarm limit.
                        BadLatencyDuration = (Time.realtimeSinceStartup - StartBadLatency);

                        if (MainSystem.config.LantencySetting.BadLatencyDisconnectTime < BadLatencyDuration) //연결 끊기는 상태라면 
                        {
                            _resultData = 1;
                            Debug.LogWarning("SetLatencyState at Bad. Time  Over ");
                            // EventDisconnect stays true until Init, and this branch is reached on
                            // each later Bad check while the streak lasts.
                            EventDisconnect = true;
                            _current.LostConnection();
                        }
                        //단순 딜레이 상태라면
                        else if (MainSystem.config.LantencySetting.BadLatencyAlarmStartTime < BadLatencyDuration)
                        {
                            _resultData = 1;
                            //게임이라면
                            if (_current is Game)
                            {
                                //잘못된 상태일수 있으니, 모두 강제로 공격로직을 제거한다
                                UnitManager.SetIdleAllUnit();
                                // During the alarm period a closed packet buffer is reopened
                                // unless MainSystem.reConnectGame is set.
                                if ((PacketBuffer.Mode == PacketBuffer.PackBufferMode.PacketBufferClose) && !MainSystem.reConnectGame)
                                {
                                    PacketBuffer.Mode = PacketBuffer.PackBufferMode.PacketBufferOpen;
                                }
                            }
                        }
                    }
                    _current.UpdateLatencyUI(_resultData, 4);
                    break;
                }

            case NetworkLatencyState.LatencyLow1:
            case NetworkLatencyState.LatencyLow2:
            case NetworkLatencyState.LatencyLow3:
            case NetworkLatencyState.LatencyLow4:
                {
                    StartBadLatency = float.MaxValue;
                    BadLatencyDuration = (0);

                    // Only leaving Bad in a game scene with a closed buffer and no reconnect under
                    // way switches the buffer to processing; the Good case repeats this check.
                    if (LatencyState == NetworkLatencyState.LatencyBad && _current is Game && PacketBuffer.Mode == PacketBuffer.PackBufferMode.PacketBufferClose && !MainSystem.reConnectGame)
                    {
                        PacketBuffer.Mode = PacketBuffer.PackBufferMode.PacketBufferProcessing;
                    }

                    // Low1 to Low4 become UI levels 1 to 4 by offset from LatencyLow1, which
                    // relies on those members being consecutive; Bad also shows level 4 and Good
                    // level 0.
                    _current.UpdateLatencyUI(0, (int)state - (int)NetworkLatencyState.LatencyLow1 + 1);
                }
                break;

            case NetworkLatencyState.LatencyGood:
                {
                    StartBadLatency = float.MaxValue;
                    BadLatencyDuration = (0);

                    if (LatencyState == NetworkLatencyState.LatencyBad && _current is Game && PacketBuffer.Mode == PacketBuffer.PackBufferMode.PacketBufferClose && !MainSystem.reConnectGame)
                    {
                        PacketBuffer.Mode = PacketBuffer.PackBufferMode.PacketBufferProcessing;
                    }

                    _current.UpdateLatencyUI(0, 0);
                }
                break;
        }

        // Assigned last so the branches above compare against the previous state.
        LatencyState = state;
    }

    public static void Update()
    {
        if (!Enable) return;

        // At most one timed-out item is handled per frame, and its sample clears the rest of the
        // list through SetLatestPong.
        for (int i=0;i< pingpongTimeoutList.Count;i++)
        {
            if (pingpongTimeoutList[i].IsTimeout())
            {
                //핑퐁 타임아웃 
                Debug.LogWarning("NetworkLatencyMonitor Timeout!");
                pingpongTimeoutList.RemoveAt(i);
                // A lost ping counts as a PingTimeout sample, pulling the three-sample mean upward
                // instead of being ignored.
                SetLatestPong(NetworkLatencyMonitor.PingTimeout);
                break;
            }
        }
        
        //서버 반응이 느려지만 서버 한번에 보내는 데이터가 늘어날 수 있어
        //주기적인 하트비트 예외처리
        if (Time.time - lastLatancyUpdateTime > LatancyCheckInterval)
        {
            lastLatancyUpdateTime = Time.time;
            // Above BadSpeedLatency is Bad, at or below GoodSpeedLatency is Good, and anything
            // between is graded.
            if (MainSystem.config.LantencySetting.BadSpeedLatency < LatencyPing)
            {
                SetLatencyState(NetworkLatencyState.LatencyBad);
            }
            else if(MainSystem.config.LantencySetting.GoodSpeedLatency >= LatencyPing)
            {
                SetLatencyState(NetworkLatencyState.LatencyGood);
            }
            else
            {
                // Scans from index Length-2 down to 0 and takes the highest grade below
                // LatencyPing. With five grades, a ping above LatencyGrade[2] but not above
                // LatencyGrade[3] gives LatencyLow1 + 2, Low3. If no grade is below the ping, no
                // state is set this round.
                for (int i = MainSystem.config.LantencySetting.LatencyGrade.Length - 2; i >= 0;--i)
                {
                    if(MainSystem.config.LantencySetting.LatencyGrade[i] < LatencyPing)
                    {
                        SetLatencyState(NetworkLatencyState.LatencyLow1 + i);
                        break;
                    }
                }
            }
        }
    }
}
