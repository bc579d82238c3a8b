/*
 * Sets the static BackButtonScope.Use flag to isUse when entered, then finishes.
 */
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Starwars Back Button")]
	[Tooltip("UseBackButton")]
	public class UseBackButton : FsmStateAction
	{
		/// <summary>
		/// True by default, so an action left unchanged turns the back button on.
		/// </summary>
		public bool isUse = true;
		public override void OnEnter()
		{
                BackButtonScope.Use = isUse;

			Finish();	
		}

	}
}
