/*
 * Switches a popup between a load view and a create view. Each view fills its labels from the
 * string table, with the warning colour formatted into the explanation text. Confirm and cancel
 * both pop the parent popup first. Confirm then raises OnProceedClickEvent, and cancel raises
 * OnCancelClickEvent through Close. Callers subscribe to these events to act on the choice.
 */
using UnityEngine;
using DG.Tweening;

// 계정 불러오기 팝업
public class AccountLoadPopup : BasePopup
{
	[SerializeField] private UnityEngine.Color warningColor = Color.white;

	[SerializeField] private GameObject loadAreaToggle = null;
	[SerializeField] private UILabel loadAreaPlayerLabel = null;
	[SerializeField] private UILabel loadAreaExplainLabel = null;	
	[SerializeField] private UILabel loadAreaConfirmLabel = null;

	[SerializeField] private GameObject createAreaToggle = null;
	[SerializeField] private UILabel createAreaExplainLabel = null;
	[SerializeField] private UILabel createAreaConfirmLabel = null;

	public event System.Action OnProceedClickEvent;
	public event System.Action OnCancelClickEvent;

	/// <summary>
	/// 불러오기용 UI 갱신
	/// </summary>
	public void UpdateLoadUI()
    {
		loadAreaToggle.SetActive(true);
		createAreaToggle.SetActive(false);

		loadAreaPlayerLabel.text = string.Empty;
		// With no nickname, the label shrinks to its minimum height.
		loadAreaPlayerLabel.height = loadAreaPlayerLabel.minHeight;

		loadAreaExplainLabel.text = 
			string.Format(StringTable.Get("OPTION_ACCOUNT_LINK_MSG_2"), NGUIText.EncodeColor32(warningColor));
		loadAreaConfirmLabel.text = StringTable.Get("OPTION_ACCOUNT_BTN_CALL");
	}

	/// <summary>
	/// 불러오기용 UI 갱신
	/// </summary>
	/// <param name="_nick">닉네임</param>
	public void UpdateLoadUI(string _nick)
    {
		loadAreaToggle.SetActive(true);
		createAreaToggle.SetActive(false);

		loadAreaPlayerLabel.text = _nick;

		loadAreaExplainLabel.text =
			string.Format(StringTable.Get("OPTION_ACCOUNT_LINK_MSG_2"), NGUIText.EncodeColor32(warningColor));
		loadAreaConfirmLabel.text = StringTable.Get("OPTION_ACCOUNT_BTN_CALL");
	}

	/// <summary>
	/// 생성하기용 UI 갱신
	/// </summary>
	public void UpdateCreateUI()
    {
		loadAreaToggle.SetActive(false);
		createAreaToggle.SetActive(true);

		createAreaExplainLabel.text =
			string.Format(StringTable.Get("OPTION_ACCOUNT_LINK_MSG_4"), NGUIText.EncodeColor32(warningColor));
		createAreaConfirmLabel.text = StringTable.Get("OPTION_ACCOUNT_BTN_CALL");
	}

	// 확인 버튼 클릭시
	public void OnLoadClick()
    {
		// The parent popup is popped before subscribers run, so their handlers see the popup stack
		// without it.
		MainSystem.ui.main.Popup.PopPopup(parent);
		if (this.OnProceedClickEvent != null)
			OnProceedClickEvent();
    }

	// 취소 버튼 클릭시
	public void OnCancelClick()
    {
		this.Close();
    }

	// 취소도 버튼 클릭.
	public override bool Close()
    {
		// Every path that closes this popup, including the cancel button, raises the cancel event.
		// The method always returns true.
		MainSystem.ui.main.Popup.PopPopup(parent);
		if (this.OnCancelClickEvent != null)
			OnCancelClickEvent();

		return true;
	}
}
