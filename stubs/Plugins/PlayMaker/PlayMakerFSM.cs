// Stand-in for PlayMaker's PlayMakerFSM: the component that runs one FSM on its GameObject on the player loop.
using System.Collections.Generic;
using HutongGames.PlayMaker;
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour
{
    internal static readonly List<PlayMakerFSM> FsmList = new List<PlayMakerFSM>();

    private readonly Fsm fsm = new Fsm();

    public Fsm Fsm
    {
        get
        {
            fsm.Owner = this;
            return fsm;
        }
    }

    public string FsmName => fsm.Name;
    public string ActiveStateName => fsm.ActiveState != null ? fsm.ActiveState.Name : "";
    public FsmVariables FsmVariables => fsm.Variables;

    /// <summary>Sends the event to every enabled FSM.</summary>
    public static void BroadcastEvent(string eventName)
    {
        foreach (PlayMakerFSM f in FsmList.ToArray()) f.SendEvent(eventName);
    }

    public void SendEvent(string eventName) => Fsm.Event(eventName);

    private void OnEnable() => FsmList.Add(this);
    private void OnDisable() => FsmList.Remove(this);
    private void Start()
    {
        if (!Fsm.Started) Fsm.Start();
    }

    private void Update() => Fsm.Update();
}
