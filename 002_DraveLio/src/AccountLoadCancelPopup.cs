using DG.Tweening;
using UnityEngine;

public class AccountLoadCancelPopup : BasePopup
{	
	private ConnectChannelPopup popup;

	void Awake()
	{
		DraveLioDK.OnConnectingChannelSucceedEvent += OnChannelConnected;
		// A chosen connect option also counts as connected; its type is ignored.
		DraveLioDK.OnSelectingChannelConnectOptionSucceedEvent += OnChannelConnectOptionSelected;
    }

	void OnDestroy()
	{
		DraveLioDK.OnConnectingChannelSucceedEvent -= OnChannelConnected;
		DraveLioDK.OnSelectingChannelConnectOptionSucceedEvent -= OnChannelConnectOptionSelected;
	}

	private void OnChannelConnectOptionSelected<T>(T _type)
	{
		OnChannelConnected();
	}

	// 계정연결이 성공했을 때 호출됨.
	private void OnChannelConnected()
	{
		// Closes the child connect popup first so it does not stay open after this one closes.
		if (popup != null)
			popup.Close();

		// 중복 팝업 처리를 위해 닫아야 함
		this.Close();
    }

	// 연결하기 버튼 클릭 이벤트
	public void OnConnectClick()
    {
		// 로그인도 제대로 처리하지 않은 상태에서 계정을 연결하려 한다면 막는다.
		if (MainSystem.user == null || string.IsNullOrEmpty(MainSystem.user.Sid))
        {
			// Without a session id, guidance is shown and no connect popup opens.
			MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK,
				"Play on for now: once the game has started, open Options > Link Google account. If that Google account already " +
				"has a commander, the game loads it there.");

			return;
        }

		// 팝업 생성
		popup = MainSystem.ui.main.Popup.CreatePopup<ConnectChannelPopup>();
	}
}
