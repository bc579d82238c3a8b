/*
 * Lets the player attach a message to a battle replay and share it. UpdateUI must run first: it
 * stores the replay context that the share callbacks read and hooks input validation. OnShareClick
 * filters the message and then sends one of two share requests, chosen by play type. Success and
 * known refusals each end in a toast.
 */
using System.Globalization;
using UnityEngine;

namespace BattleLogUI
{
	public class SharePopup : BasePopup
	{
		[SerializeField] private UIInput messageInput;
		[SerializeField] private UILabel validateLabel;
		[SerializeField] private int messageMaxWidth = 1000;

		private Replay.PlayType type;
		private int tier;
		private int factionId;
		private WWWResponse.BattleLog log;

		public void UpdateUI(Replay.PlayType _type, int _tier, int _factionId, WWWResponse.BattleLog _log)
		{
			this.type = _type;
			this.tier = _tier;
			this.factionId = _factionId;
			this.log = _log;

			messageInput.defaultText = StringTable.Get("BATTLELOG_DESC_2");
			// Removing the handler before adding it keeps repeated UpdateUI calls from registering
			// the validator twice.
			messageInput.onValidate -= OnInputValidate;
			messageInput.onValidate += OnInputValidate;
		}

		private char OnInputValidate(string text, int charIndex, char addedChar)
		{
			// Returning '\0' rejects the character. Line breaks and surrogate halves are always
			// refused.
			if (addedChar == '\r' || addedChar == '\n' || char.GetUnicodeCategory(addedChar) == UnicodeCategory.Surrogate)
				return '\0';

			// A character is also refused once the text passed in prints wider than
			// messageMaxWidth.
			if (IsOverflow(text))
				return '\0';

			return addedChar;
		}

		public void OnInputSubmit()
		{

		}

		public void OnShareClick()
		{
			FilteringManager.CheckChat(this, messageInput.value, (_output) => {
				// If filtering leaves an empty message, the default text shown in the input is
				// sent instead.
				if (string.IsNullOrEmpty(_output))
					_output = StringTable.Get("BATTLELOG_DESC_2");

				var output = _output; // To avoid capture variable

				if (type == Replay.PlayType.Normal) {
					WWWHelper.ReplaySharing(log.replay_id, output, (_response) => {
						if (WWWError.IsSuccess(_response)) {
							NMLogSender.ReplayShare(log.replay_id, log.mode,
													(TeamType)factionId, log.DarkScore, log.LightScore);
							OnShareComplete();
							return true;
						}
						else {
							return HandleShareRefusal(_response.resultCode);
						}
					});
				}
				else if (type == Replay.PlayType.TvArena) {
					WWWHelper.TvArenaSharing(tier, log.replay_id, output, (_response) => {
						if (WWWError.IsSuccess(_response)) {
							NMLogSender.BestgameShare(log.replay_id, log.mode, tier);
							OnShareComplete();
							return true;
						}
						else {
							return HandleShareRefusal(_response.resultCode);
						}
					});
				}
				// The popup closes as soon as a request is sent, without waiting for the response.
				// A play type other than Normal or TvArena sends nothing.
				Close();
			});
		}

		/// <summary>
		/// Returns true for the three refusal codes it shows a toast for. For any other code it
		/// returns false, leaving that response unhandled here.
		/// </summary>
		private bool HandleShareRefusal(int code)
		{
			if (code == (int)WWW.ResultCode.REPLAYLOG_SHARING_INVALID_TIME) {
				// A time refusal stores the server time under the same key used on success. The
				// toast formats a sixty-second wait into the retry message.
				DraveLioDK.SetLong("BattleLog.LastShareTime", TimerManager.currServerTime);
				MainSystem.ui.main.Popup.CreateToastFormat(
					StringTable.Get("BATTLELOG_REPLAY_MSG_RETRY"), TimeUtil.GetTimeText(60L));
				return true;
			}
			else if (code == (int)WWW.ResultCode.REPLAYLOG_SHARING_INVALID_USER) {
				MainSystem.ui.main.Popup.CreateToast(
					type == Replay.PlayType.TvArena ? "BATTLELOG_MSG_ERROR_2" : "BATTLELOG_REPLAY_CANNOT_1");
				return true;
			}
			else if (code == (int)WWW.ResultCode.REPLAYLOG_SHARING_INVALID_BATTLELOG) {
				MainSystem.ui.main.Popup.CreateToast("BATTLELOG_REPLAY_CANNOT_2");
				return true;
			}
			return false;
		}

		private void OnShareComplete()
		{
			MainSystem.ui.main.Popup.CreateToast("BATTLELOG_SHARE_DONE");
			DraveLioDK.SetLong("BattleLog.LastShareTime", TimerManager.currServerTime);
		}

		private bool IsOverflow(string _text)
		{
			// The label is filled with the text so that its printed width can be measured.
			validateLabel.text = _text;
			return (validateLabel.printedSize.x > this.messageMaxWidth);
		}
	}
}
