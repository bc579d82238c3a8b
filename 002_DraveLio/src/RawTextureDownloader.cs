/*
 * Loads a texture into a UITexture, with at most one load in flight per component, since a new
 * request stops the previous coroutine. When bundles are enabled it shows a busy sprite, loads
 * bytes through BinaryManager and decodes them. Otherwise it loads through ResourceManager. A null
 * result attaches a failure sprite. Only the banner variant reports success or failure through
 * callbacks.
 */
using System.Collections;
using UnityEngine;

public class RawTextureDownloader : MonoBehaviour
{
	private Coroutine downloadCoroutine;

	private UISprite indicator;

	public void DownloadBanner(UITexture _texture, string _filename, System.Action completeAction, System.Action failAction)
	{
		// The texture is cleared first so the old image doesn't remain while the new one loads or
		// after it fails.
		_texture.mainTexture = null;
		// Stopping the earlier coroutine skips its indicator cleanup, so its busy sprite is
		// destroyed here.
		if (downloadCoroutine != null)
		{
			StopCoroutine(downloadCoroutine);
			if (indicator != null)
			{
				Object.Destroy(indicator.gameObject);
			}
		}
		downloadCoroutine = StartCoroutine(DownloadBannerAsync(_texture, _filename, completeAction, failAction));
	}

	private IEnumerator DownloadBannerAsync(UITexture _texture, string _filename, System.Action completeAction, System.Action failAction)
	{
		Texture2D resultTexture = null;
		if (MainSystem.config.IsBundleEnabled)
		{
			UISprite indicatorSprite = ResourceManager.Load<UISprite>("UI/Downloader/Downloading.prefab", instant: false);
			// Kept in a field so a later request can remove it if this coroutine is stopped first.
			indicator = AttachSprite(_texture, indicatorSprite);
			BinaryManager.BinaryData _binary = new BinaryManager.BinaryData();
			yield return BinaryManager.LoadBannerAsync(_binary, _filename);
			if (indicator != null)
			{
				Object.Destroy(indicator.gameObject);
			}
			resultTexture = _binary.GetTexture2D();
		}
		else
		{
			resultTexture = LoadTexture(_filename);
		}
		if (resultTexture != null)
		{
			_texture.mainTexture = resultTexture;
			if (completeAction != null)
			{
				completeAction();
			}
			yield break;
		}
		UISprite failSprite = ResourceManager.Load<UISprite>("UI/Downloader/Failed.prefab", instant: false);
		AttachSprite(_texture, failSprite);
		if (failAction != null)
		{
			failAction();
		}
	}

	public void Download(UITexture _texture, string _filename)
	{
		_texture.mainTexture = null;
		if (downloadCoroutine != null)
		{
			StopCoroutine(downloadCoroutine);
			if (indicator != null)
			{
				Object.Destroy(indicator.gameObject);
			}
		}
		downloadCoroutine = StartCoroutine(DownloadAsync(_texture, _filename));
	}

	private IEnumerator DownloadAsync(UITexture _texture, string _filename)
	{
		Texture2D resultTexture = null;
		if (MainSystem.config.IsBundleEnabled)
		{
			UISprite indicatorSprite = ResourceManager.Load<UISprite>("UI/Downloader/Downloading.prefab", instant: false);
			indicator = AttachSprite(_texture, indicatorSprite);
			BinaryManager.BinaryData _binary = new BinaryManager.BinaryData();
			// A filename of "icon/a.png" becomes "assets/_bundle/gameresource/icon/a.png".
			string path = $"assets/_bundle/gameresource/{_filename}";
			yield return BinaryManager.LoadAsync(_binary, path);
			if (indicator != null)
			{
				Object.Destroy(indicator.gameObject);
			}
			resultTexture = _binary.GetTexture2D();
		}
		else
		{
			resultTexture = LoadTexture(_filename);
		}
		if (resultTexture != null)
		{
			_texture.mainTexture = resultTexture;
			yield break;
		}
		UISprite failSprite = ResourceManager.Load<UISprite>("UI/Downloader/Failed.prefab", instant: false);
		AttachSprite(_texture, failSprite);
	}

	private Texture2D LoadTexture(string _filename)
	{
		return ResourceManager.Load<Texture2D>(_filename, instant: false);
	}

	/// <summary>
	/// Places a copy of the prefab under the target at unit scale, one depth above it and centered
	/// on it.
	/// </summary>
	private UISprite AttachSprite(UIWidget _target, UISprite _prefab)
	{
		UISprite uISprite = ResourceManager.Instantiate(_prefab);
		uISprite.transform.parent = _target.transform;
		uISprite.transform.localScale = Vector3.one;
		uISprite.depth = _target.depth + 1;
		uISprite.transform.position = _target.worldCenter;
		return uISprite;
	}
}
