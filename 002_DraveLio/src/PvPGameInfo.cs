public class PvPGameInfo {
	public bool isReadyPvPGame{ get; set; } //true : 준비 완료 , false : 준비중

	public string _gameKey;
	/// <summary>
	/// Stays at normal speed until KeepStartPvPGame stores a value.
	/// </summary>
	public float _timeScale = 1f; //게임종료시 하기 위함

	public bool failConnectPvPServer;
	public bool failRetryConnectPvPServer;
	public void KeepStartPvPGame( float timeScale, string gameKey) {
		//서버 체크를 위해 아이템 정보를 저장해 놓음. 팝업 다시 띄움
		_timeScale = timeScale;
		_gameKey = gameKey;
	}
}
