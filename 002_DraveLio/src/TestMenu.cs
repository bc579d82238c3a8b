/*
 * Map selection screen. Awake blanks the labels and the list, and Start loads resources and game
 * data. If the popup list is still empty afterwards, the map load counts as failed and a retry
 * button appears that reloads the "map_1" scene.
 */
using UnityEngine;

public class TestMenu : MonoBehaviour
{
	public UIPopupList popupList;
	public UILabel levelText;
	public UILabel statusMsg;
	public UnityEngine.GameObject retryBtn;
	public Configuration config;

	private void Awake()
	{
		this.popupList.Clear();
		this.levelText.text = string.Empty;
		this.statusMsg.text = string.Empty;
		this.retryBtn.SetActive(false);

	}

	private void Start()
	{
		try
		{
			// Any exception from either call is swallowed, so a failure shows only through the
			// popup list check below.
			BundleManager.CheckResourceManually();
			GameBridge.LoadData(config);
		}
		catch(System.Exception)
		{
		}

		if(popupList.items.Count > 0)
		{
			this.levelText.text = popupList.items[0];
		}
		else
		{
			this.statusMsg.text = "맵 데이터 로드 실패";
			this.retryBtn.SetActive(true);
		}
	}

    public void RetryDownloadBundle()
    {
        this.retryBtn.SetActive(false);
		UnityEngine.SceneManagement.SceneManager.LoadScene("map_1");
    }

    public void SelectMap()
    {
        if(UIPopupList.current != null)
            this.levelText.text = UIPopupList.current.value;
    }
}
