// Stand-in for PlayMaker (HutongGames.PlayMaker): a finite state machine of states holding actions, moved on by named events.
// Entering a state resets and enters its actions; each frame the unfinished ones update; once all have finished the state
// sends itself FINISHED. Global transitions apply in every state.
using System;
using System.Linq;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    public class FsmTransition
    {
        public string EventName;
        public string ToState;
    }

    public class FsmState
    {
        public string Name;
        public FsmStateAction[] Actions = new FsmStateAction[0];
        public FsmTransition[] Transitions = new FsmTransition[0];
    }

    public class Fsm
    {
        public const string FinishedEvent = "FINISHED";

        public string Name;
        public string StartState;
        public FsmState[] States = new FsmState[0];
        public FsmTransition[] GlobalTransitions = new FsmTransition[0];
        public FsmVariables Variables = new FsmVariables();

        public MonoBehaviour Owner { get; internal set; }
        public GameObject GameObject => Owner != null ? Owner.gameObject : null;
        public FsmState ActiveState { get; private set; }
        public FsmState PreviousActiveState { get; private set; }
        public bool Started { get; private set; }
        public bool Finished { get; private set; }

        /// <summary>Enters the start state; an FSM with no such state has nothing to run and is finished at once.</summary>
        public void Start()
        {
            Started = true;
            Finished = false;
            FsmState start = GetState(StartState);
            if (start == null) Finished = true;
            else SwitchState(start);
        }

        public void Update()
        {
            if (!Started) Start();
            FsmState state = ActiveState;
            if (state == null) return;
            bool allFinished = true;
            foreach (FsmStateAction action in state.Actions)
            {
                if (action.Finished) continue;
                action.OnUpdate();
                if (ActiveState != state) return;
                allFinished &= action.Finished;
            }
            if (allFinished) Event(FinishedEvent);
        }

        /// <summary>Takes the active state's transition for the event, else a global one; an FSM not yet started starts first.</summary>
        public void Event(string eventName)
        {
            if (!Started) Start();
            if (Finished) return;
            FsmTransition transition = ActiveState?.Transitions.FirstOrDefault(t => t.EventName == eventName)
                ?? GlobalTransitions.FirstOrDefault(t => t.EventName == eventName);
            if (transition != null) SwitchState(GetState(transition.ToState));
        }

        public void BroadcastEvent(string eventName, bool excludeSelf)
        {
            foreach (PlayMakerFSM fsm in PlayMakerFSM.FsmList.ToArray())
            {
                if (!excludeSelf || fsm.Fsm != this) fsm.Fsm.Event(eventName);
            }
        }

        public void GotoPreviousState()
        {
            if (PreviousActiveState != null) SwitchState(PreviousActiveState);
        }

        public void Stop()
        {
            SwitchState(null);
            Finished = true;
        }

        public GameObject GetOwnerDefaultTarget(FsmOwnerDefault ownerDefault)
        {
            if (ownerDefault == null) return null;
            return ownerDefault.OwnerOption == OwnerDefaultOption.UseOwner ? GameObject : ownerDefault.GameObject?.Value;
        }

        public FsmState GetState(string name) => States.FirstOrDefault(s => s.Name == name);

        private void SwitchState(FsmState next)
        {
            FsmState previous = ActiveState;
            if (previous != null)
            {
                foreach (FsmStateAction action in previous.Actions) action.OnExit();
                PreviousActiveState = previous;
            }
            ActiveState = next;
            if (next == null) return;
            foreach (FsmStateAction action in next.Actions) action.Init(this);
            foreach (FsmStateAction action in next.Actions)
            {
                action.OnEnter();
                if (ActiveState != next) return;
            }
        }
    }
}
