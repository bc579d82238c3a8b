namespace BattleLogUI {
/// <summary>
/// Web result codes the replay requests answer with, compared with a response's resultCode.
/// </summary>
public static class WWW {
	public enum ResultCode {
		REPLAYLOG_SHARING_INVALID_TIME = 601,
		REPLAYLOG_SHARING_INVALID_USER = 602,
		REPLAYLOG_SHARING_INVALID_BATTLELOG = 603,
	}
}
}
