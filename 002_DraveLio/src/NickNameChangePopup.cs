/*
 * Lets the player enter a nickname, checks it locally and through FilteringManager, asks for
 * confirmation, then sends it to the server. OnSubmitClick stores the text in nickname, which
 * OnConfirmed later sends, and the popup closes only after the server reports success.
 */
using System;
using System.Globalization;
using UnityEngine;

public class NicknameChangePopup : BasePopup
{
    public event Action<string> OnConfirmedEvent;
    [SerializeField]
    int lengthMin = 2;
    [SerializeField]
    int lengthMax = 14;

    [SerializeField]
    GameObject createToggle;
    [SerializeField]
    UIWidget anchorWidget;
    [SerializeField]
    CustomInput input;
    string nickname;

    public void Awake()
    {
        createToggle.SetActive(true);

        // Stretches the anchor widget over the whole current scene object, corners 0,0 to 1,1.
        anchorWidget.SetAnchor(MainSystem.ui.current.gameObject, 0f, 0f, 1f, 1f);

        input.defaultText = StringTable.Get("NICKNAME_MSG_CREATE");
    }

    char OnInputValidate(string _text, int _index, char _ch)
    {
        // Letters, digits and non-spacing combining marks pass, and any other character maps to
        // '\0'.
        if (char.IsLetterOrDigit(_ch)) return _ch;

        if (char.GetUnicodeCategory(_ch) == UnicodeCategory.NonSpacingMark) return _ch;

        return '\0';
    }
    public void OnWelcomeClick()
    {
        createToggle.SetActive(true);
    }
    public void OnInputSubmit()
    {
        UIInput.current.isSelected = false;
    }
    public void OnSubmitClick()
    {
        nickname = input.value;
        // The minimum counts characters but the maximum counts bytes from GetByteCount, so how
        // many characters fit depends on the script used.
        if (nickname.Length < lengthMin || input.GetByteCount(nickname) > lengthMax)
        {
            MainSystem.ui.main.Popup.CreateToast("NICKNAME_MSG_FAIL1");
            return;
        }

        FilteringManager.CheckNick(this, nickname, _isMatched =>
        {
            // A match from the filter means the name is rejected.
            if (_isMatched)
            {
                MainSystem.ui.main.Popup.CreateToast("NICKNAME_MSG_FAIL2");
                return;
            }

            MainSystem.ui.main.Popup.CreatePopup(AlertEnum.YES_NO, string.Format(StringTable.Get("NICKNAME_MSG_CONFIRM"), nickname), true, OnConfirmed);
        });
    }
    public void OnConnectClick()
    {
        MainSystem.ui.main.Popup.CreatePopup<ConnectChannelPopup>();
    }
    void OnConfirmed()
    {
        WWWHelper.ChangeNickname(nickname, _response =>
        {
            // The handler returns true for success and for the duplicate-name case, and false for
            // any other response.
            if (WWWError.IsSuccess(_response))
            {
                if (OnConfirmedEvent != null)
                {
                    OnConfirmedEvent(nickname);
                }
                Close();
                return true;
            }
            else if (WWWError.IsError(_response, eWWWError.ALREADY_EXIST_NICK_NAME))
            {
                MainSystem.ui.main.Popup.CreateToast("NICKNAME_MSG_OVERLAP");
                return true;
            }
            return false;
        });
    }
}
