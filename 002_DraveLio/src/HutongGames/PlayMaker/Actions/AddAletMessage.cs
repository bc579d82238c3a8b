/*
 * Shows an alert message on the PvE game screen and either finishes at once or finishes only when
 * the screen invokes the supplied callback.
 */
namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Starwars Spawn Entity")]
	[Tooltip("Add Alet Message")]
	public class AddAletMessage : FsmStateAction
	{
		/// <summary>
		/// Returns null when the action has no owner; otherwise it returns the owner's PlayMakerFSM
		/// component.
		/// </summary>
		protected PlayMakerFSM PLAY_MAKER_FSM
		{
			get
			{
				if (Owner == null)
				{
					return null;
				}
				return Owner.GetComponent<PlayMakerFSM>();
			}
		}

		[ObjectType(typeof(NoticePosition))]
		public FsmEnum noticeType;

		public FsmColor color;

		public FsmString stringKey;

		public FsmString strParam;

		public FsmBool isWaitFinish = false;

		private bool isFinished;

		public override void Reset()
		{
			base.Reset();
		}

		public override void OnEnter()
		{
			if (PLAY_MAKER_FSM == null)
			{
				Finish();
				return;
			}
			// Any other current UI type, or none, makes the action finish without showing
			// anything.
			Game_PVEMode game_PVEMode = MainSystem.ui.current as Game_PVEMode;
			if (game_PVEMode == null)
			{
				Finish();
				return;
			}
			if (isWaitFinish.Value)
			{
				// Passes base.Finish as the callback, so completing this state is left to the
				// screen.
				game_PVEMode.AddAletMessage((NoticePosition)noticeType.Value, color.Value, stringKey.Value, strParam.Value, base.Finish);
			}
			else
			{
				game_PVEMode.AddAletMessage((NoticePosition)noticeType.Value, color.Value, stringKey.Value, strParam.Value);
				Finish();
			}
		}

		public override void OnExit()
		{
		}
	}
}
