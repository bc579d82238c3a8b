/*
 * Public no-argument methods that set GlobalFontManager's language to a fixed code, load the scene
 * at build index 0 or 1, or quit the application.
 */
namespace Fenreto.GlobalFont
{
	public class GlobalFontTester : UnityEngine.MonoBehaviour
	{
		public void SetEn()
		{
			// Goes through the CurrentLanguage setter, so the font is reselected and, if enabled,
			// all fonts refreshed.
			GlobalFontManager.Instance.CurrentLanguage = "en";
		}

		public void SetKo()
		{
			GlobalFontManager.Instance.CurrentLanguage = "ko";
		}

		public void SetJp()
		{
			// A code with no matching globalFontInfo entry selects the fallback font.
			GlobalFontManager.Instance.CurrentLanguage = "jp";
		}

		public void SetCn()
		{
			GlobalFontManager.Instance.CurrentLanguage = "cn";
		}

		public void SetTw()
		{
			GlobalFontManager.Instance.CurrentLanguage = "tw";
		}

		public void GoToUnityUI()
		{
			UnityEngine.SceneManagement.SceneManager.LoadScene(0);
		}

		public void GoToNGUI()
		{
			UnityEngine.SceneManagement.SceneManager.LoadScene(1);
		}

		public void Exit()
		{
			UnityEngine.Application.Quit();
		}

		public string text;
	}
}
