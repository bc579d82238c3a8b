/*
 * Loads an atlas by file name and assigns one of its sprites to a target UISprite. When bundles
 * are enabled, the atlas comes from a downloaded bundle; otherwise it is loaded directly. Each
 * component runs one load at a time: Download stops the previous coroutine, and the new coroutine
 * destroys any leftover indicator. While the bundle downloads, a "Downloading" sprite sits over
 * the target. If the atlas or sprite is missing, a "Failed" sprite is left there instead.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 아틀라스/스프라이트를 다운로드하고, 적용하는 역할을 한다.
/// 사용 예
/// GetComponent<AtlasDownloader>().Download(imgTest, "Packing/Common/Common_Pack_3", "img_cz_pack_610032");
/// </summary>
public class AtlasDownloader : MonoBehaviour
{
    UISprite indicator;
    /// <summary>
    /// Holds the running coroutine so that a new Download call can stop it.
    /// </summary>
    Coroutine downloadCoroutine;
    
    public void Download(UISprite _sprite, string _filename, string _spritename)
    {
        if (downloadCoroutine != null)
        {
            StopCoroutine(downloadCoroutine);
        }

        downloadCoroutine = StartCoroutine(DownloadAsync(_sprite, _filename, _spritename));
    }

    IEnumerator DownloadAsync(UISprite _sprite, string _filename, string _spritename)
    {
        UIAtlas atlas = null;

        //이미 다운로드 중이라면 중단.
        if (indicator != null)
        {
            Destroy(indicator.gameObject);
        }
        
        if (MainSystem.config.IsBundleEnabled)
        {
            //아틀라스 표식 스프라이트
            UISprite prefab = ResourceManager.Load<UISprite>("UI/Downloader/Downloading.prefab", false);

            //번들 다운로드
            var download = BundleManager.DownloadBundle(string.Format("assets/_bundle/gameresource/{0}.unity3d", _filename));

            // The indicator is attached after the download starts, then the loop polls IsDone once
            // per frame.
            indicator = AttachSprite(_sprite, prefab);

            //다운로드 완료까지 대기
            while (!download.IsDone)
            {
                yield return null;
            }

            //압축 해제
            BundleManager.ProceessUnzipBundle(download);

            if (indicator != null)
            {
                Destroy(indicator.gameObject);
            }

            //아틀라스 로딩
            if (download.Code == BundleProcessCode.SUCCESS)
            {
                atlas = LoadAtlas(_filename);
            }
        }
        else
        {
            atlas = LoadAtlas(_filename);
        }

        //스프라이트 적용
        if (atlas == null || atlas.GetSprite(_spritename) == null)
        {
            //실패 표식

            var prefab = ResourceManager.Load<UISprite>("UI/Downloader/Failed.prefab", false);
        
            // The failure sprite is kept in indicator, so the next download on this component
            // removes it.
            indicator = AttachSprite(_sprite, prefab);
        }
        else
        {
            _sprite.atlas = atlas;
            _sprite.spriteName = _spritename;
        }
    }

    UIAtlas LoadAtlas(string _filename)
    {
        // The atlas prefab is expected at "<filename>/default.prefab"; for example,
        // "Packing/Common/Common_Pack_3/default.prefab".
        var folder = ResourceManager.Load<GameObject>(string.Format("{0}/default.prefab", _filename), false);
        if (folder == null)
        {
            return null;
        }

        return folder.GetComponent<UIAtlas>();
    }

    UISprite AttachSprite(UIWidget _target, UISprite _prefab)
    {
        UISprite sprite = ResourceManager.Instantiate<UISprite>(_prefab);
        sprite.transform.parent = _target.transform;
        sprite.transform.localScale = Vector3.one;
        // Depth plus one draws the indicator above the target, and it is centred on the target's
        // world centre.
        sprite.depth = _target.depth + 1;
        sprite.transform.position = _target.worldCenter;

        return sprite;
    }
}
