/*
 * Drives one player slot's UI: face sprite, name, ping bars, ready label and loading percentage.
 * Start blanks the name and hides the face, ping, loading and status widgets. The other methods
 * switch pieces back on as match data arrives.
 */
using UnityEngine;

public class FaceSlot : MonoBehaviour
{
	public UISprite faceTexture;

	public UISprite pingPower;

	public UILabel nameText;

	public UILabel statusText;

	public UISprite loadingIcon;

	public UILabel loadingLabel;

	public UISprite boarder;

	public TeamType team;

	public int playerId;

	public ulong usn;

	private string pingSpritePrefix = "Multi_ping";

	private void Start()
	{
		nameText.text = string.Empty;
		SetVisible(false);
		SetLoadingInfo(-1);
		statusText.gameObject.SetActive(false);
	}

	public void SetMySlot()
	{
		boarder.spriteName = "slot_hero_select";
	}

	public void SetPingPower(int power)
	{
		// Power is clamped to 1–4 and zero-padded, e.g. 7 selects sprite Multi_ping04 and 0
		// selects Multi_ping01.
		pingPower.spriteName = pingSpritePrefix + Mathf.Clamp(power, 1, 4).ToString("00");
	}

	public void SetFace(int index, string name)
	{
		if (!faceTexture.gameObject.activeSelf)
		{
			faceTexture.gameObject.SetActive(true);
		}
		// Index 0 shows a random placeholder face from sprites 1 to 5, since Random.Range's int
		// upper bound is exclusive, tints it black and hides the name.
		if (index == 0)
		{
			faceTexture.spriteName = Random.Range(1, 6).ToString();
			faceTexture.color = Color.black;
			nameText.gameObject.SetActive(false);
		}
		else
		{
			nameText.gameObject.SetActive(true);
			faceTexture.spriteName = index.ToString();
			faceTexture.color = Color.white;
			nameText.text = name;
		}
	}

	public void SetVisible(bool visible)
	{
		faceTexture.gameObject.SetActive(visible);
		nameText.gameObject.SetActive(visible);
		pingPower.gameObject.SetActive(visible);
	}

	public void SetReady(bool ready)
	{
		statusText.gameObject.SetActive(ready);
	}

	public void SetLoadingInfo(int percent)
	{
		// Any negative percent hides both loading widgets; Start passes -1 for this.
		if (percent < 0)
		{
			loadingIcon.gameObject.SetActive(false);
			loadingLabel.gameObject.SetActive(false);
			return;
		}
		loadingIcon.gameObject.SetActive(true);
		loadingLabel.gameObject.SetActive(true);
		// The percent is right-aligned to width 3, e.g. 5 shows as "  5%" and 100 as "100%".
		loadingLabel.text = $"{percent,3}%";
	}
}
