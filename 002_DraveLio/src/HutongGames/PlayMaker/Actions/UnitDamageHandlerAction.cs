/*
 * On entering its state, sends cardID and damage to the game bridge's damage simulation mode
 * setting, then finishes.
 */
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Starwars Spawn Entity")]
	[Tooltip("Unit Damage Mode Action")]
	public class UnitDamageHandlerAction : FsmStateAction
    {
        public int cardID;
        public float damage;

        public override void Reset()
		{
			base.Reset();
		}
        public override void OnEnter()
		{
            // The first argument is always 0; only cardID and damage come from the action's
            // fields.
            GameBridge.InHouseTest_SetEntityDamageSimulationMode( 0, cardID, damage );
			Finish();
		}



        public override void OnExit()
		{
			base.OnExit();
		}
	}
}
