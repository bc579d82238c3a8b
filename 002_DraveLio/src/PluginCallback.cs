/*
 * Keeps a callback object alive across scene loads. It handles a shortcut-item message outside the
 * out-game and title scenes, and turns video-recording state on or off with a toast for two replay
 * messages.
 */
using UnityEngine;

/// <summary>
/// 플랫폼이 처리한 결과
/// </summary>
public class PluginCallback : MonoBehaviour
{
	private void Start()
	{
		DontDestroyOnLoad(transform.gameObject);
	}

	private void OnPerformActionForShortcutItem(string param)
	{
		if (!MainSystem.GetCurScene().IsOutGameScene() && !MainSystem.GetCurScene().IsTitleScene())
		{
			GameBridge.GetShortcutItemType();
		}
	}

	private void OnReplayMessage(string param)
	{
		// Only these two exact strings have an effect; any other value is ignored.
		if (param == "OnReplayRecording")
		{
			AudioManager.SetVideoRecording(true);
			MainSystem.ui.main.Popup.CreateToast(StringTable.Get("OPTION_VIDEO_RECORDING_MSG_BGM_OFF"));
		}
		else if (param == "OnReplayClose")
		{
			AudioManager.SetVideoRecording(false);
			MainSystem.ui.main.Popup.CreateToast(StringTable.Get("OPTION_VIDEO_RECORDING_MSG_BGM_ON"));
		}
	}
}
