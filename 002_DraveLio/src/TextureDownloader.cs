/*
 * Loads a texture into a UITexture by name. It uses a downloaded bundle when bundles are enabled
 * and loads directly otherwise, showing a downloading sprite meanwhile and a failed sprite if
 * nothing loads. Only the newest request on each component keeps running.
 */
using System.Collections;
using UnityEngine;

public class TextureDownloader : MonoBehaviour
{
    private UISprite indicator;
    private Coroutine downloadCoroutine;

    public void Download(UITexture _texture, string _filename)
	{
        _texture.mainTexture = null;

        // A new request stops the old coroutine, and the old indicator is removed when the new one
        // starts.
        if (downloadCoroutine != null)
			StopCoroutine(downloadCoroutine);

		downloadCoroutine = StartCoroutine(DownloadAsync(_texture, _filename));
	}

	private IEnumerator DownloadAsync(UITexture _texture, string _filename)
	{
        Texture2D _image = null;

		if (indicator != null)
			Destroy(indicator.gameObject);

        if (MainSystem.config.IsBundleEnabled)
        {
            var _downloadingIndicatorPrefab = ResourceManager.Load<UISprite>("UI/Downloader/Downloading.prefab");
			var _download = BundleManager.DownloadBundle(string.Format("assets/_bundle/gameresource/{0}.unity3d", _filename));

            indicator = AttachSprite(_texture, _downloadingIndicatorPrefab);

            while (!_download.IsDone)
				yield return null;

			BundleManager.ProceessUnzipBundle(_download);

			if (indicator != null)
				Destroy(indicator.gameObject);

			// A non-zero code skips loading, so the failed indicator is shown instead.
			if (_download.Code == 0)
				_image = LoadTexture(_filename);
        }
        else
        {
            _image = LoadTexture(_filename);
        }

		if (_image != null)
		{
			_texture.mainTexture = _image;
			yield break;
		}

		var _failedIndicatorPrefab = ResourceManager.Load<UISprite>("UI/Downloader/Failed.prefab");
		indicator = AttachSprite(_texture, _failedIndicatorPrefab);
	}

	private Texture2D LoadTexture(string _filename)
	{
		return ResourceManager.Load<Texture2D>(_filename);
	}

    private UISprite AttachSprite(UIWidget _target, UISprite _prefab)
	{
		var sprite = ResourceManager.Instantiate<UISprite>(_prefab);
		sprite.transform.parent = _target.transform;
		sprite.transform.localScale = Vector3.one;
		// The indicator sits one depth above the texture so it draws over it, centred on the
		// widget.
		sprite.depth = _target.depth + 1;
		sprite.transform.position = _target.worldCenter;

		return sprite;
    }
}
