/*
 * Sets the HP of one or all matching entities of a team and major type to a fraction of their max
 * HP. It refreshes their HUD and sends the new value to GameBridge as a property-notify packet.
 * One static stream and writer, shared by all instances, serialize each float payload.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [Tooltip("Setting Entity Hp")]
    [ActionCategory("Starwars PVE Mode")]
    public class EntityHpSettingAction : FsmStateAction
    {
        /// <summary>
        /// This stream is shared across instances, so it is cleared with SetLength(0) after each
        /// send; otherwise the next payload would carry the earlier bytes too.
        /// </summary>
        private static MemoryStream memStream = new MemoryStream();
        private static BinaryWriter bw = new BinaryWriter(memStream);

        public TeamType teamType = TeamType.Light;
        public GameEntityMajorType majorType = GameEntityMajorType.Entity_Tower;
        /// <summary>
        /// The rate is capped at 1, so values above full HP are cut to MaxHp.
        /// </summary>
        public float hpRate = 0.0f;

        public bool isAllChange = false;
        private List<Unit> findUnits = new List<Unit>();


        public override void OnEnter()
        {
            findUnits.Clear();
            // The list is cleared first because FindUnits fills it by ref.
            UnitManager.FindUnits(teamType, majorType, ref findUnits);
            if (0 < findUnits.Count)
            {
                if (isAllChange)
                {
                    for (int i = 0; i < findUnits.Count; i++)
                    {
                        Unit unit = findUnits[i];
                        // Example: MaxHp 200 with hpRate 0.25 gives 50; with hpRate 1.5 the cap
                        // gives 200.
                        float fVal = unit.property.MaxHp * Mathf.Min(1f, hpRate);

                        unit.property.Hp = fVal;
                        unit.HUD.UpdateVisiblity(unit, HUDItem.enumUpdateVisiblity.UV_Damage, false);
                        unit.UpdateHpHUD();

                        // send hp of entity change message
                        bw.Write(fVal);
                        // The payload is just the float, 4 bytes, and it is flushed so ToArray
                        // sees it.
                        bw.Flush();

                        GameBridge.UpdateEntity(0, unit.EntityID, (int)PacketType.PT_Entity_PropertyNotify, memStream.ToArray());
                        memStream.SetLength(0);
                    }
                }
                else
                {
                    // Without isAllChange, only the first unit found is changed.
                    Unit unit = findUnits[0];
                    float fVal = unit.property.MaxHp * Mathf.Min(1f, hpRate);

                    unit.property.Hp = fVal;
                    unit.UpdateVisibleHUD();
                    unit.HUD.UpdateVisiblity(unit, HUDItem.enumUpdateVisiblity.UV_Damage, false);

                    // send hp of entity change message
                    bw.Write(fVal);
                    bw.Flush();

                    GameBridge.UpdateEntity(0, unit.EntityID, (int)PacketType.PT_Entity_PropertyNotify, memStream.ToArray());
                    memStream.SetLength(0);
                }
            }
            else
            {
                Debug.LogError("Not Found Unit");
            }

            this.Finish();
        }
    }
}
