/*
 * Watches one team's units every frame and counts the ones that are alive, of the given major
 * type, and of the given card (cardID 0 matches any card). It broadcasts eventName when the count
 * reaches zero (AllDie) or is above zero (Exist). The action never finishes, so while the
 * condition holds the event is broadcast again on each update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [Tooltip("EntityMonitor")]
    [ActionCategory("Starwars Spawn Entity")]
    public class EntityMonitorAction : FsmStateAction
    {
        public TeamType _team;
        public GameEntityMajorType entityType = GameEntityMajorType.None;
        public int cardID = 0;
        public Condition checkCondition = Condition.AllDie;
        public String eventName;

        public enum Condition
        {
            AllDie = 0,         // 0에 도달 하면 이벤트
            Exist,              // 0보다 크면 이벤트
        }

        public override void Reset()
        {
            base.Reset();
        }

        public override void OnEnter()
        {

        }

        public override void OnUpdate()
        {
            // While the timer is paused, neither counting nor broadcasting happens.
            if (TimerManager.IsPause == true) return;

            List<Unit> teamUnitList = UnitManager.TeamUnitList(_team);
            if (teamUnitList == null)
                return;

            int count = 0;

            for (int i = 0, max = teamUnitList.Count; i < max; ++i)
            {
                Unit unit = teamUnitList[i];

                // A unit is counted only if it passes all three checks; for example, with cardID 0
                // and two live towers plus one dead one, the count is 2.
                if (cardID != 0 && unit.property.CardId != cardID)
                    continue;
                else if (unit.UnitType != entityType)
                    continue;
                else if (unit.IsDeath == true)
                    continue;

                ++count;
            }

            switch (checkCondition)
            {
                case Condition.AllDie:
                    {
                        if (count == 0)
                        {
                            Fsm.BroadcastEvent(eventName, false);
                        }
                    }
                    break;

                case Condition.Exist:
                    {
                        if (count != 0)
                        {
                            Fsm.BroadcastEvent(eventName, false);
                        }
                    }
                    break;
            }

            base.OnUpdate();
        }
    }

}
