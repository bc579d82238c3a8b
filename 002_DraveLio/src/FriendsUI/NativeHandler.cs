/*
 * Receives Facebook friends-list and game-request results as JSON strings and shows each one in an
 * OK popup with a facebook prefix. The text is passed as the popup key with no callbacks, and the
 * popup can be closed.
 */
namespace FriendsUI
{
	using UnityEngine;

	/// <summary>
	/// 친구(SNS) 관련 네이티브 함수 콜백 처리 핸들러 클래스
	/// </summary>
	public class NativeHandler : MonoBehaviour
	{
		private void OnFacebookFriendsListResponse(string _json)
		{
			MainSystem.ui.main.Popup.CreatePopup(
				_buttonType: AlertEnum.OK, 
				_key: string.Format("[facebook] {0}",_json), 
				_isCloseable: true, 
				_onOkEvent: null,
				_onCancelEvent: null,
				_onCloseEvent: null,
				_addString: null 
				);
		}

		private void OnFacebookGameRequestsResponse(string _json)
		{
			MainSystem.ui.main.Popup.CreatePopup(
				_buttonType: AlertEnum.OK,
				_key: string.Format("[facebook] {0}",_json),
				_isCloseable: true,
				_onOkEvent: null,
				_onCancelEvent: null,
				_onCloseEvent: null,
				_addString: null );
		}
	}
}
