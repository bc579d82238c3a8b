/*
 * Adds or removes a client-only status on the player's unit, looking the status up by its enum
 * name and storing its integer value in the unit's status list.
 */
using System;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Starwars Spawn Entity")]
    [Tooltip("Card Status Action")]
    public class CardStatusAction : FsmStateAction
    {
        public string statusName; 
        public bool enable = true; 
        
        public override void OnEnter()
        {
            var unit = UnitManager.GetPlayerUnit(UnitManager.playerEntityID, true);

            if (unit)
            {
                var enumArray = Enum.GetValues(typeof(enumGameEntityStatus_onlyClient));
                int statusValue = -1;
                
                foreach (var enumValue in enumArray)
                {
                    // Names must match exactly; a name with no match leaves statusValue at -1, and
                    // so does any member whose value is negative, and both end the action with no
                    // change.
                    if (statusName == enumValue.ToString())
                    {
                        statusValue = (int)enumValue;
                        break;
                    }
                }

                if (statusValue < 0)
                {
                    Finish();
                    return;
                }

                if (enable)
                {
                    unit.statusList.Add(statusValue);
                }
                else
                {
                    unit.statusList.Remove(statusValue);
                }
            }
            
            Finish();
        }
    }
}
