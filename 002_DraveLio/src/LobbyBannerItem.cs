/*
 * Holds one banner page's content and loads its image. SetData stores the title, description, time
 * window, URL and the link parameters looked up by key. For regular banners it then starts a
 * remote download that reports back through LoadingComplete or LoadingFail. The default banner
 * loads with the plain downloader and raises neither callback. The link getters return -1 or empty
 * strings when no parameters were found.
 */
using System;
using DG.Tweening;
using TordeVia;
using DraveLio;
using UnityEngine;

public class LobbyBannerItem : MonoBehaviour
{
    /// <summary>
    /// Set by LobbyBanner when the item is created; a null callback is skipped.
    /// </summary>
    public Action<LobbyBannerItem> LoadingComplete;
    public Action<LobbyBannerItem> LoadingFail;

    public Transform pivot;
    [SerializeField] UITexture bannerImg;
    [SerializeField] TextureDownloader downloader;
    [SerializeField] RawTextureDownloader rawDownloader;

    [SerializeField] UILabel titleLabel;
    [SerializeField] UILabel descLabel;

    /// <summary>
    /// Server-time bounds; LobbyBanner checks END_TIME before following a link.
    /// </summary>
    long start_time;
    long end_time;

    bool isDefault;
    public bool IsDefault { get { return isDefault; } }
    BannerParametersData parameters = null;
    string title = string.Empty;
    public string Title { get { return title; } }
    string desc = string.Empty;
    public string Desc { get { return desc; } }
    public long END_TIME { get { return end_time; } }

    public int LinkId
    {
        get {
            if (parameters == null) return -1;
            return parameters.LINK_ID;
        }
    }
    public string SceneName
    {
        get {
            if (parameters == null) return string.Empty;
            return parameters.SCENE;
        }
    }
    public string SceneTab
    {
        get {
            if (parameters == null) return string.Empty;
            return parameters.SCENE_TAB;
        }
    }
    public string Popup
    {
        get {
            if (parameters == null) return string.Empty;
            return parameters.POPUP;
        }
    }
    public string PopupTab
    {
        get {
            if (parameters == null) return string.Empty;
            return parameters.POPUP_TAB;
        }
    }
    public string URL { get; set; }
    
    /// <summary>
    /// The default banner has an empty URL and a link key from settings, and is marked default so
    /// it skips the callback-based download.
    /// </summary>
    public void SetDefaultData()
    {
        SetData(
            StringTable.Get("BANNER_DEFAULT_TITLE"),
            StringTable.Get("BANNER_DEFAULT_DESC")
            , "shop/BANNER_DEFAULT.png"
            , string.Empty
            , GameBridge.Setting.BANNER_DEFAULT_LINK
            , true
            );
    }

    /// <summary>
    /// Null data is ignored, and no download starts.
    /// </summary>
    public void SetData(BannerWrapper data)
    {
        if(data != null)
        {
            string title = data.title;
            string desc = data.desc;
            string image = data.image;
            string url = data.url;
            int key = data.key;
            long start = data.start_time;
            long end = data.end_time;

            SetData(title, desc, image, url, key, false, start, end);
        }
    }

    /// <summary>
    /// All fields are assigned before the download starts, so the completion callbacks see this
    /// banner's data.
    /// </summary>
    public void SetData(string _title, string _desc, string _image, string _url, int _key, bool _isDefault = false, long _start = 0, long _end = 0)
    {
        title = _title;
        desc = _desc;
        parameters = GameBridge.GetBannerParameterData(_key);
        URL = _url;
        start_time = _start;
        end_time = _end;
        isDefault = _isDefault;

        if (!isDefault)
        {
            rawDownloader.DownloadBanner(bannerImg, _image,
            () =>
            {
                if (LoadingComplete != null)
                {
                    LoadingComplete(this);
                }
            },
            () =>
            {
                if (LoadingFail != null)
                {
                    LoadingFail(this);
                }
            });
        }
        else
        {
            downloader.Download(bannerImg, _image);
        }
    }
}
