/*
 * Keeps local Unity asset bundles in step with a CDN and opens them for asset loading. CheckUpdate
 * resolves the CDN host. CheckResource fetches the remote checksum table and manifest, deletes
 * outdated local files and lists the bundles still needed. DownloadQueueRequest drains that list
 * through DownloadBundle, which streams each bundle into a .zip under the bundle folder before a
 * decompression job runs, and LoadAssetBundle later opens downloaded bundles and their manifest
 * dependencies through CreateBundleRequest and LoadAssetRequest. All of this shares static state
 * (Url, checksum, manifest, the per-name downloadTable, the opened-bundle createTable and the
 * downloading counter), and the checksum must be loaded by CheckResource or CheckResourceManually
 * first, since queueing and loading return early or find nothing without it.
 */
using BestHTTP;
using LitJson;
using TordeVia;
using SWFA.Port;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public static class BundleManager
{
    #region Request Classes
    /// <summary>
    /// Result holder that the caller polls. CheckUpdateAsync sets IsDone only at its very end,
    /// after Code and either DataAsText or Message are filled. Code stays 0 when the request
    /// succeeded.
    /// </summary>
    public class CheckUpdateRequest
    {
        public bool IsDone;
        public string DataAsText;
        public string DataPath;
        public int Code;
        public string Message;

        public void Clear()
        {
            IsDone = false;
            DataAsText = string.Empty;
            DataPath = string.Empty;
            Code = 0;
            Message = string.Empty;
        }
    }

    /// <summary>
    /// Filled by CheckResourceAsync, whose CheckNecessaryResource step puts the names to download
    /// into BundleList. Clear allocates a new list rather than emptying the old one, so take the
    /// list reference only after calling CheckResource.
    /// </summary>
    public class CheckResourceRequest
    {
        public bool IsDone;
        public List<string> BundleList;
        public int Code;
        public string Message;

        public void Clear()
        {
            IsDone = false;
            BundleList = new List<string>();
            Code = 0;
            Message = string.Empty;
        }
    }

    /// <summary>
    /// Shared by DownloadBundleAsync, DownloadBundleBody and the HTTP fragment callback for one
    /// download. Counted records that this download took a slot in the static downloading counter,
    /// so FinishDownloadBundle gives the slot back once. Stream is the open .zip file, and Error
    /// keeps the first exception caught anywhere in the download.
    /// </summary>
    private class DownloadBundleState
    {
        public bool Counted;
        public FileStream Stream;
        public Exception Error;
    }

    /// <summary>
    /// One instance per lowercased bundle name lives in downloadTable and is reused for each retry.
    /// Clear resets progress and result but keeps Bundle. IsDone becomes true only in
    /// FinishDownloadBundle or at the early exits of DownloadBundleBody.
    /// </summary>
    public class DownloadBundleRequest
    {
        public string Bundle;
        public bool IsDone;
        /// <summary>
        /// DownloadedLength grows as AppendBinary writes bytes to disk. Length is set to the
        /// checksum's len for the bundle.
        /// </summary>
        public long DownloadedLength;
        public long Length;
        public HTTPRequest Http;
        public int Code;
        public string Message;

        public DownloadBundleRequest(string _bundle)
        {
            this.Bundle = _bundle;
        }

        public void Clear()
        {
            IsDone = false;
            DownloadedLength = 0L;
            Length = 0L;
            Http = null;
            Code = 0;
            Message = string.Empty;
        }
    }

    /// <summary>
    /// Wraps either a bundle opened synchronously or a pending AssetBundleCreateRequest. The bundle
    /// field stays null until IsCompleted sees the asynchronous load finish.
    /// </summary>
    public class CreateBundleRequest
    {
        private AssetBundleCreateRequest create;

        private AssetBundle bundle;

        public static CreateBundleRequest Sync(string _path)
        {
            CreateBundleRequest request = new CreateBundleRequest();
            var bundle = AssetBundle.LoadFromFile(_path);
            request.bundle = bundle;
            return request;
        }

        public static CreateBundleRequest Async(string _path)
        {
            CreateBundleRequest request = new CreateBundleRequest();
            request.create = AssetBundle.LoadFromFileAsync(_path);
            return request;
        }

        /// <summary>
        /// For a sync load create is null, so this returns true at once. For an async load the
        /// finished bundle is moved into the bundle field and create is dropped, so later calls
        /// also return true. Poll this before LoadAsset, which returns null while bundle is unset.
        /// </summary>
        public bool IsCompleted()
        {
            if (create == null)
            {
                return true;
            }

            if (create.isDone)
            {
                bundle = create.assetBundle;
                create = null;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Only the part after the last slash is used as the asset name, so "fx/hit/spark" looks up
        /// "spark" inside the bundle.
        /// </summary>
        public LoadAssetRequest LoadAsset<T>(string _path, bool _isAsync = false) where T : UnityEngine.Object
        {
            if (bundle == null)
            {
                return null;
            }

            string assetName = BundleManager.GetAssetName(_path);
            if (_isAsync)
            {
                return LoadAssetRequest.Async<T>(bundle, assetName);
            }
            else
            {
                return LoadAssetRequest.Sync<T>(bundle, assetName);
            }
        }

        public void Unload(bool _isAll)
        {
            if (bundle != null)
            {
                bundle.Unload(_isAll);
            }
        }

        public AssetBundle GetBundle()
        {
            return bundle;
        }
    }

    /// <summary>
    /// Asset-level counterpart of CreateBundleRequest. The asynchronous path registers the asset
    /// name with ResourceManager when it starts and clears it on completion.
    /// </summary>
    public class LoadAssetRequest
    {
        private AssetBundleRequest request_load_bundle;

        private UnityEngine.Object asset;

        private string path;

        public static LoadAssetRequest Sync<T>(AssetBundle _bundle, string _asset) where T : UnityEngine.Object
        {
            LoadAssetRequest request = new LoadAssetRequest();
            request.path = _asset;

            // A still-running async load of the same asset name is only logged; the synchronous
            // load goes ahead anyway.
            if (ResourceManager.FindNotFinishedResource(_asset))
            {
                Debug.LogError(Debug.Append("Already Request AssetBundle at Request. Processing Queue:").Append(_asset));
            }

            request.asset = _bundle.LoadAsset<T>(_asset);
            return request;
        }

        public static LoadAssetRequest Async<T>(AssetBundle _bundle, string _asset) where T : UnityEngine.Object
        {
            LoadAssetRequest request = new LoadAssetRequest();
            request.path = _asset;

            ResourceManager.StartAsyncResouce(_asset);
            request.request_load_bundle = _bundle.LoadAssetAsync<T>(_asset);
            return request;
        }

        public bool IsCompleted()
        {
            if (request_load_bundle == null)
            {
                return true;
            }

            // Clearing request_load_bundle here means FinishAsyncResouce runs only once, however
            // often the caller polls.
            if (request_load_bundle.isDone)
            {
                asset = request_load_bundle.asset;
                request_load_bundle = null;

                ResourceManager.FinishAsyncResouce(path);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns null both before completion and when the loaded asset is not a T, since "as"
        /// yields null on a type mismatch.
        /// </summary>
        public T Get<T>() where T : UnityEngine.Object
        {
            if (asset == null)
            {
                return null;
            }

            return asset as T;
        }
    }

    /// <summary>
    /// bundleList works as a stack. DownloadAsync takes names from its end, so Init stores them
    /// reversed to download them in the given order, and BringToFront moves a requested name to the
    /// end to make it the next one taken. downloadList holds the active requests and is filled up
    /// to MaxDownloadCount entries. pendingSet holds explicitly requested names that have not
    /// finished yet, and the Pending properties report progress for those alone.
    /// </summary>
    public class DownloadQueueRequest
    {
        private List<string> bundleList = new List<string>();

        private List<DownloadBundleRequest> downloadList = new List<DownloadBundleRequest>();

        private Dictionary<string, PreparedScene> preparedTable;

        private HashSet<string> pendingSet = new HashSet<string>();


        public int CompleteCount { get; private set; }

        public int TotalCount { get; private set; }

        private long completeLength;

        /// <summary>
        /// Bytes of finished bundles plus bytes received so far by in-flight ones, which
        /// DownloadAsync re-sums on every pass.
        /// </summary>
        public float CompleteLength
        {
            get { return this.completeLength + this.currentLength; }
        }

        public long TotalLength { get; private set; }

        public long TotalInstallLength { get; private set; }

        /// <summary>
        /// For example, five names requested with two still in pendingSet gives 3.
        /// </summary>
        public int PendingCompleteCount
        {
            get { return this.PendingTotalCount - this.pendingSet.Count; }
        }

        public int PendingTotalCount { get; private set; }

        private long pendingCompleteLength;

        private float currentLength;

        private float pendingCurrentLength;

        public float PendingCurrentLength
        {
            get { return this.pendingCompleteLength + this.pendingCurrentLength; }
        }

        public long PendingTotalLength { get; private set; }

        private int error;

        public bool IsPending
        {
            get { return this.pendingSet.Count > 0; }
        }


        public event System.Action OnDelayEvent;

        public event System.Action OnUpdateEvent;


        /// <summary>
        /// Also drops every event subscriber. Init calls this, so handlers must be attached after
        /// Init.
        /// </summary>
        public void Clear()
        {
            this.bundleList.Clear();
            this.pendingSet.Clear();
            this.TotalLength = 0L;
            this.TotalInstallLength = 0L;
            this.OnDelayEvent = null;
            this.OnUpdateEvent = null;
        }

        /// <summary>
        /// Does nothing when no checksum is loaded. Names unknown to the checksum are skipped, and
        /// the checksum's own spelling is stored. Walking backward reverses the order: [a, b, c]
        /// becomes [c, b, a], so "a" is taken first. TotalLength sums zipped_len, the download
        /// size, while TotalInstallLength sums len.
        /// </summary>
        public void Init(IList<string> _list)
        {
            if (checksum == null)
            {
                return;
            }

            this.Clear();
            for (int i = _list.Count - 1; i >= 0; i--)
            {
                string bundle = _list[i];
                BundleData data = checksum.Get(bundle);
                if (data != null)
                {
                    this.bundleList.Add(data.name);
                    this.TotalLength += data.zipped_len;
                    this.TotalInstallLength += data.len;
                }
            }
        }

        /// <summary>
        /// The JSON is keyed by the enum's integer value as text, for example "1001" for LOBBY.
        /// Returns null when the asset cannot be loaded.
        /// </summary>
        public static Dictionary<string, PreparedScene> InitPreparedTable()
        {
            TextAsset asset = ResourceManager.Load<TextAsset>("data/SceneLoadedPrefabs.json", true);
            if (asset != null)
            {
                return JsonMapper.ToObject<Dictionary<string, PreparedScene>>(asset.text);
            }
            return null;
        }

        /// <summary>
        /// True when the bundle is already among the active downloads, or was found in bundleList
        /// and moved to its end. False when it is in neither, for example already finished or never
        /// queued, and Request then ignores it.
        /// </summary>
        private bool BringToFront(string _bundle)
        {
            if (this.IsAlreadyDownloading(_bundle))
            {
                return true;
            }

            int index = this.bundleList.IndexOf(_bundle);
            if (index < 0)
            {
                return false;
            }

            this.bundleList.RemoveAt(index);
            this.bundleList.Add(_bundle);
            return true;
        }

        private bool IsAlreadyDownloading(string _bundle)
        {
            for (int i = 0; i < downloadList.Count; i++)
            {
                if (String.Equals(downloadList[i].Bundle, _bundle))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Duplicates are ignored. When pendingSet goes from empty to one entry the pending totals
        /// restart, so the Pending figures describe only the current batch of requests.
        /// </summary>
        private void Request(string _bundle)
        {
            if (pendingSet.Contains(_bundle))
            {
                return;
            }
            if (!this.BringToFront(_bundle))
            {
                return;
            }

            pendingSet.Add(_bundle);
            if (pendingSet.Count == 1)
            {
                this.PendingTotalCount = 0;
                this.PendingTotalLength = 0L;
                this.pendingCompleteLength = 0L;
            }
            this.PendingTotalCount++;
            this.PendingTotalLength += checksum.Get(_bundle).zipped_len;
        }

        /// <summary>
        /// Each dependency from the manifest goes through Request, so dependencies that are neither
        /// queued nor downloading are skipped the same way.
        /// </summary>
        private void RequestWithDependency(string _bundle)
        {
            Request(_bundle);
            if (manifest != null)
            {
                var list = manifest.GetAllDependencies(_bundle);
                for (int i = 0; i < list.Length; i++)
                {
                    Request(list[i]);
                }
            }
        }

        public void RequestZipFiles(string _path)
        {
            Request(_path);
        }

        /// <summary>
        /// Lowercases the path and drops the quality variant not in use: with HighQualityAssets a
        /// path containing "/monsters_low/" is skipped, otherwise one containing "/monsters/". The
        /// rest maps to a bundle name, so "ui/icon" becomes
        /// "assets/_bundle/gameresource/ui/icon.unity3d", and a path already ending in .unity3d
        /// only gets the prefix.
        /// </summary>
        public void RequestFile(string _path)
        {
            if (string.IsNullOrEmpty(_path))
            {
                return;
            }
            _path = _path.ToLower();
            if (PortConfig.HighQualityAssets)
            {
                if (_path.Contains("/monsters_low/"))
                {
                    return;
                }
            }
            else
            {
                if (_path.Contains("/monsters/"))
                {
                    return;
                }
            }

            if (_path.EndsWith(".unity3d", StringComparison.OrdinalIgnoreCase))
            {
                this.RequestWithDependency(string.Format("assets/_bundle/gameresource/{0}", _path));
            }
            else
            {
                this.RequestWithDependency(string.Format("assets/_bundle/gameresource/{0}.unity3d", _path));
            }
        }

        /// <summary>
        /// Matches every checksum entry whose name starts with the prefix, ignoring case. The
        /// prefix "string" therefore also matches any name that merely begins with those letters,
        /// such as a folder named "stringdata".
        /// </summary>
        public void RequestStartsWith(string _path)
        {
            if (checksum == null)
            {
                return;
            }

            _path = string.Format("assets/_bundle/gameresource/{0}", _path);
            for (int i = checksum.GetCount() - 1; i >= 0; i--)
            {
                BundleData data = checksum.GetAt(i);
                if (data.name.StartsWith(_path, StringComparison.OrdinalIgnoreCase))
                {
                    this.RequestWithDependency(data.name);
                }
            }
        }

        /// <summary>
        /// With an empty suffix the prefix is the gameresource root, so every bundle below it is
        /// requested.
        /// </summary>
        public void RequestAll()
        {
            RequestStartsWith(string.Empty);
        }

        /// <summary>
        /// Acts only when the stage has a theme. Requests the bundle for the folder holding the map
        /// prefab (its path up to the last slash) and the theme's BGM. "sound/BGM/x.mp3" passes
        /// through RequestFile as ".../sound/bgm/x.mp3.unity3d".
        /// </summary>
        public void RequestMap(int _id)
        {
            MapInfoProperty theme = GameBridge.GetStageTheme(_id);
            if (theme != null)
            {
                string mapPrefabName = MapInfo.GetMapPrefabName(_id, TeamType.Dark);
                int slash = mapPrefabName.LastIndexOf('/');
                if (slash >= 0)
                {
                    this.RequestFile(mapPrefabName.Substring(0, slash));
                }
                this.RequestFile(string.Format("sound/BGM/{0}.mp3", theme.BGM_THEME));
            }
        }

        /// <summary>
        /// Only LOBBY has an explicit list; every other key does nothing here.
        /// </summary>
        public void RequestSceneExplicitly(PreparedKeyEnum _key)
        {
            if (_key == PreparedKeyEnum.LOBBY)
            {
                RequestStartsWith("monsters_lobby");
                RequestStartsWith("string");
            }
        }

        /// <summary>
        /// The table is loaded once. If loading fails, an empty dictionary is cached, so a missing
        /// file is not retried and every key finds nothing.
        /// </summary>
        public void RequestPreparedScene(PreparedKeyEnum _key)
        {
            if (this.preparedTable == null)
            {
                this.preparedTable = InitPreparedTable();
                if (this.preparedTable == null)
                {
                    this.preparedTable = new Dictionary<string, PreparedScene>();
                }
            }

            PreparedScene scene = null;
            this.preparedTable.TryGetValue(((int)_key).ToString(), out scene);
            if (scene == null)
            {
                return;
            }

            this.RequestMap(scene.map_id);

            this.RequestFile(scene.bgm);
            for (int j = 0; j < scene.file_list.Count; j++)
            {
                this.RequestFile(scene.file_list[j]);
            }
            // FX names containing "chracterfx" are requested as prefixes, which pulls in every
            // bundle under that path. Other names are requested as single files.
            for (int k = 0; k < scene.fx_file_list.Count; k++)
            {
                var fxName = scene.fx_file_list[k];
                if (fxName.Contains("chracterfx"))
                {
                    this.RequestStartsWith(fxName);
                }
                else
                {
                    this.RequestFile(fxName);
                }
            }
        }

        /// <summary>
        /// Removes the entry at index, so the caller must not advance its index afterwards.
        /// pendingSet.Remove returns true only for pending names, so their bytes join the pending
        /// total exactly once.
        /// </summary>
        public void SuccessProcessBundle( int index, DownloadBundleRequest downloadBundle )
        {
            this.CompleteCount++;
            this.completeLength += downloadBundle.DownloadedLength;
            this.downloadList.RemoveAt(index);

            if (this.pendingSet.Remove(downloadBundle.Bundle))
            {
                this.pendingCompleteLength += downloadBundle.DownloadedLength;
            }
        }

        /// <summary>
        /// Runs as a coroutine until both bundleList and downloadList are empty. Each pass fills
        /// free download slots, sums progress, hands finished downloads to a DecompressJob and
        /// waits for it, raises OnUpdateEvent, shows a retry popup on any error and restarts
        /// finished requests.
        /// </summary>
        public IEnumerator DownloadAsync()
        {
            float currentTime = 0f;
            // Delay estimate in seconds, derived from the queue size with a floor of 10. A
            // TotalLength of 20,625,000 gives 30, and anything under 6,875,000 bytes gives 10.
            // OnDelayEvent fires each time this much counted frame time passes.
            float estimatedTime = Mathf.Max(TotalLength / MIN_BPS, 10f);

            this.CompleteCount = 0;
            this.TotalCount = this.bundleList.Count;

            this.completeLength = 0;
            this.error = 0;

            this.downloadList.Clear();
            while (true)
            {
                if (currentTime > estimatedTime)
                {
                    if (this.OnDelayEvent != null)
                        this.OnDelayEvent();
                    currentTime = 0f;
                }

                // Takes names from the end of bundleList, where BringToFront places requested
                // bundles.
                while (this.bundleList.Count > 0 && this.downloadList.Count < BundleManager.MaxDownloadCount)
                {
                    int lastIndex = this.bundleList.Count - 1;
                    string bundle = this.bundleList[lastIndex];
                    this.bundleList.RemoveAt(lastIndex);

                    this.downloadList.Add(BundleManager.DownloadBundle(bundle));
                }

                // Progress of active downloads is recomputed from zero on every pass, so a
                // finished download stops counting here once SuccessProcessBundle adds it to
                // completeLength.
                this.currentLength = 0f;
                this.pendingCurrentLength = 0f;
                int i = 0;
                while (i < this.downloadList.Count)
                {
                    DownloadBundleRequest downloadBundle = this.downloadList[i];
                    // A successful download waits, frame by frame, for its decompression job. A
                    // job error leaves the entry in place with that code, so the restart loop
                    // below downloads it again. Success removes the entry through
                    // SuccessProcessBundle without advancing i. A failed download just records its
                    // code in error.
                    if (downloadBundle.IsDone) {
                        if (downloadBundle.Code == BundleProcessCode.SUCCESS) {
                            var job = new DecompressJob(checksum, downloadBundle);

                            JobHandler.AddJob(job);
                            while (!job.jobDone)
                            {
                                yield return null;
                            }

                            this.error = job.errorCode;
                            if (this.error != 0)
                            {
                                downloadBundle.Code = this.error;
                                i++;
                                continue;
                            }

                            SuccessProcessBundle(i, downloadBundle);
                            continue;
                        }
                        this.error = downloadBundle.Code;
                    } else {
                        this.currentLength += (float)downloadBundle.DownloadedLength;
                        if (this.pendingSet.Contains(downloadBundle.Bundle))
                        {
                            this.pendingCurrentLength += (float)downloadBundle.DownloadedLength;
                        }
                    }
                    i++;
                }

                if (this.OnUpdateEvent != null)
                {
                    this.OnUpdateEvent();
                }

                // On any error, transfers still below the Finished state are aborted and a retry
                // popup is shown. The loop waits until the popup object is gone before clearing
                // error. Code 9035, which is set for a full disk, gets its own message instead of
                // the generic one that shows the number.
                if (this.error != 0)
                {
                    for (int j = 0; j < this.downloadList.Count; j++)
                    {
                        HTTPRequest downloadRequest = this.downloadList[j].Http;
                        if (downloadRequest != null && downloadRequest.State < HTTPRequestStates.Finished)
                        {
                            downloadRequest.Abort();
                        }
                    }

                    string errorMessage = string.Format(StringTable.Get("ERROR_MSG_1"), this.error);
                    if(this.error == 9035){
                        errorMessage = StringTable.Get("ERROR_MSG_6");
                    }

                    AlertPopup _popup = MainSystem.ui.main.Popup.CreatePopup(AlertEnum.RETRY, errorMessage, false, delegate()
                    {
                        this.error = 0;
                    }, null, null, null);
                    NGUITools.SetLayer(_popup.gameObject, LayerEnum.UI_AlwaysPass.ToValue());
                    while (_popup != null)
                    {
                        yield return null;
                    }
                    this.error = 0;
                }

                // Every finished entry is passed back to DownloadBundle. It restarts the ones that
                // failed and returns successful ones unchanged, so those are processed on the next
                // pass.
                for (int k = 0; k < this.downloadList.Count; k++)
                {
                    DownloadBundleRequest downloadBundle = this.downloadList[k];
                    if (downloadBundle.IsDone)
                    {
                        this.downloadList[k] = BundleManager.DownloadBundle(downloadBundle.Bundle);
                    }
                }

                if (this.bundleList.Count <= 0 && this.downloadList.Count <= 0)
                {
                    break;
                }

                yield return null;
                // Only frames that reach this point add to the delay timer; the time spent waiting
                // for jobs and for the popup is not counted.
                currentTime += TimerManager.frameTime;
            }
        }
    }

    /// <summary>
    /// Values after LOBBY count up from 1001, so TUTORIAL_1 is 1002 and TRAINING_1 is 1007. The
    /// integer value is the key looked up in SceneLoadedPrefabs.json.
    /// </summary>
    public enum PreparedKeyEnum
    {
        NONE = 0,
        LOBBY = 1001,
        TUTORIAL_1,
        TUTORIAL_2,
        TUTORIAL_3,
        TUTORIAL_LEADER_SELECT,
        UNIT_PREVIEW,
        TRAINING_1
    }

    /// <summary>
    /// Field names match the JSON keys that JsonMapper fills. The card id lists are not read by
    /// this class.
    /// </summary>
    public class PreparedScene
    {
        public string key;

        public int map_id;

        public string bgm;

        public List<int> card_id_list_lobby = new List<int>();

        public List<int> card_id_list = new List<int>();

        public List<string> file_list = new List<string>();

        public List<string> fx_file_list = new List<string>();
    }

    public interface IPreparedScene
    {
        PreparedScene Prepare();
    }
    #endregion


    /// <summary>
    /// MIN_BPS divides byte counts in DownloadAsync's delay estimate. The two counts are the
    /// download slot limits that Priority picks between.
    /// </summary>
    private const float MIN_BPS = 687500f;
    private const int MAX_DOWNLOAD_COUNT_LOW = 2;
    private const int MAX_DOWNLOAD_COUNT_HIGH = 4;

    /// <summary>
    /// Fixed platform segment of every CDN URL built here.
    /// </summary>
    public static string Platform
    {
        get { return "windows"; }
    }

    /// <summary>
    /// Host is resolved by CheckUpdateAsync. Url is the versioned base that every later request is
    /// built on, and both check coroutines rebuild it.
    /// </summary>
    public static string Host { get; private set; }

    public static string Url { get; private set; }


    private static AssetBundle manifestbundle;

    private static AssetBundleManifest manifest;

    private static BundleTableData checksum;

    /// <summary>
    /// Holds one request per lowercased bundle name. Nothing here removes entries, so a finished
    /// state stays visible to IsLocalFileAvailable and DownloadBundle for the rest of the session.
    /// </summary>
    private static Dictionary<string, DownloadBundleRequest> downloadTable;

    public static int Version
    {
        get
        {
            if (checksum != null)
            {
                return checksum.GetVersion();
            }
            return 0;
        }
    }


    /// <summary>
    /// Number of bundle transfers running. DownloadBundleBody waits while it is at
    /// MaxDownloadCount, and FinishDownloadBundle decrements it. This limit applies on top of the
    /// queue's own downloadList cap.
    /// </summary>
    private static int downloading;

    /// <summary>
    /// Opened bundles keyed by full bundle name. LoadBundleAtPath fills it and UnloadBundle empties
    /// it.
    /// </summary>
    private static ListMap<string, CreateBundleRequest> createTable;

    static BundleManager()
    {
        BundleManager.downloadTable = new Dictionary<string, DownloadBundleRequest>();
        BundleManager.downloading = 0;
        BundleManager.createTable = new ListMap<string, CreateBundleRequest>();
        BundleManager.queue = new DownloadQueueRequest();

        BundleManager.Priority = 0;
    }


    public static int Priority { get; set; }

    /// <summary>
    /// Priority 0 allows 2 concurrent downloads and any other value allows 4. The value is read on
    /// every check, so a change takes effect during a running download.
    /// </summary>
    public static int MaxDownloadCount
    {
        get { return (Priority == 0) ? MAX_DOWNLOAD_COUNT_LOW : MAX_DOWNLOAD_COUNT_HIGH; }
    }


    private static DownloadQueueRequest queue;

    public static DownloadQueueRequest Queue
    {
        get { return queue; }
    }

    /// <summary>
    /// Plain concatenation: "assets/x.unity3d" becomes "&lt;data path&gt;/bundle/assets/x.unity3d",
    /// with ".zip" added when asked. Names are not normalized here; IsInsideBundleFolder resolves
    /// the result to see whether it stays under the bundle folder.
    /// </summary>
    public static string GetBundlePath(string _bundleFileName, bool zipExtension = false)
    {
        StringBuilder builder = new StringBuilder();
        builder.Append(MainSystem.GetDataPath()).Append("/bundle/").Append(_bundleFileName);
        if (zipExtension)
        {
            builder.Append(".zip");
        }
        return builder.ToString();
    }

    private static bool IsInsideBundleFolder(string _bundleFileName)
    {
        try
        {
            // The root gets exactly one trailing separator, so a sibling such as ".../bundle2/x"
            // fails the prefix test. Any exception from path resolution counts as outside.
            string root = Path.GetFullPath(Path.Combine(MainSystem.GetDataPath(), "bundle"))
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(GetBundlePath(_bundleFileName));
            return full.StartsWith(root, StringComparison.Ordinal);
        }
        catch (Exception)
        {
            return false;
        }
    }

    #region 고화질 및 저화질 판별 함수
    /// <summary>
    /// Case-sensitive prefix tests on full bundle names. IsLowQuality covers the "_low"
    /// counterparts of the same three folders.
    /// </summary>
    private static bool IsHighQuality(string _path)
    {
        return _path.StartsWith("assets/_bundle/gameresource/monsters/")
            || _path.StartsWith("assets/_bundle/gameresource/levels/")
            || _path.StartsWith("assets/_bundle/gameresource/bg/");
    }

    private static bool IsLowQuality(string _path)
    {
        return _path.StartsWith("assets/_bundle/gameresource/monsters_low/")
            || _path.StartsWith("assets/_bundle/gameresource/levels_low/")
            || _path.StartsWith("assets/_bundle/gameresource/bg_low/");
    }
    #endregion

    /// <summary>
    /// Returns the text after the last slash, so "a/b/c" gives "c". With no slash, LastIndexOf
    /// gives -1, index becomes 0 and the whole string comes back.
    /// </summary>
    public static string GetAssetName(string _path)
    {
        int index = _path.LastIndexOf('/');
        if (++index < 0)
        {
            return _path;
        }
        return _path.Substring(index, _path.Length - index);
    }

    /// <summary>
    /// Clears the request before starting the coroutine, so IsDone stays false until the check
    /// finishes.
    /// </summary>
    public static void CheckUpdate(CheckUpdateRequest _request)
    {
        _request.Clear();
        MainSystem.RunSystemCoroutine(CheckUpdateAsync(_request));
    }

    /// <summary>
    /// Host comes from the first source that yields one: the "server" file in the bundle folder,
    /// then ServerData.Load, then a built-in default. A local file that fails to parse counts as
    /// absent.
    /// </summary>
    private static IEnumerator CheckUpdateAsync(CheckUpdateRequest _request)
    {
        Host = string.Empty;
        _request.DataPath = GetBundlePath("server");
        
        if (File.Exists(_request.DataPath))
        {
            ServerData localData;
            try
            {
                localData = JsonUtility.FromJson<ServerData>(File.ReadAllText(_request.DataPath));
            }
            catch
            {
                localData = null;
            }
            if (localData != null)
            {
                Host = localData.cdn_server;
            }
        }
        
        if(String.IsNullOrEmpty(Host))
        {
            ServerData localData = ServerData.Load();
            if (localData != null)
            {
                Host = localData.cdn_server;
            }
        }
        if(String.IsNullOrEmpty(Host))
        {
            Host = "http://bundle-cdn.example/starwars";
        }
        // After PlainIfNeeded, a configured override or build server replaces the host entirely.
        Host = PortConfig.PlainIfNeeded(Host);
        if(PortConfig.ServerOverride != null || PortConfig.BuildServer != null)
        {
            Host = PortConfig.Server + "/starwars";
        }

        // The base URL is host/target/platform/app version, so each app version reads its own
        // bundle set.
        Url = string.Format("{0}/{1}/{2}/{3}", Host, GameBridge.GetBundleTarget(), Platform, Application.version);
        using (HTTPRequest _http = new HTTPRequest(WWWHelper.CreateUri("{0}/ServerData.json", Url)))
        {
            _http.UseStreaming = false;
            _http.Send();
            while (_http.MoveNext())
            {
                yield return null;
            }

            // A response with an error status gives 90000 plus the status, so 404 becomes 90404. A
            // transfer that never finished gives 9020 plus the integer value of the request state.
            // IsDone is set in every case.
            if (_http.State == HTTPRequestStates.Finished)
            {
                using (HTTPResponse _response = _http.Response)
                {
                    if (_response.IsSuccess)
                    {
                        _request.DataAsText = _response.DataAsText;
                    }
                    else
                    {
                        _request.Code = 90000 + _response.StatusCode;
                        _request.Message = string.Format("{0}\n{1}", _http.Uri, _response.Message);
                    }
                }
            }
            else
            {
                _request.Code = 9020 + (int)_http.State;
                _request.Message = string.Format("{0}\n{1}", _http.Uri, "error");
                if (_http.State == HTTPRequestStates.Error && _http.Exception != null)
                {
                    Debug.LogError(_http.Exception.ToString());
                    NMCrash.LogHandledException(_http.Exception);
                }
            }
        }

        _request.IsDone = true;
    }

    /// <summary>
    /// Works without the network, using the manifest and checksum saved by an earlier
    /// CheckResource. It acts only when bundles are enabled and both files exist; otherwise nothing
    /// changes.
    /// </summary>
    public static void CheckResourceManually()
    {
        if (MainSystem.config.IsBundleEnabled && File.Exists(GetBundlePath("bundle")) && File.Exists(GetBundlePath("checksum")))
        {
            LoadManifest(GetBundlePath("bundle"));
            LoadChecksum(File.ReadAllText(GetBundlePath("checksum")));
        }
    }

    public static void CheckResource(CheckResourceRequest _request)
    {
        _request.Clear();
        MainSystem.RunSystemCoroutine(CheckResourceAsync(_request));
    }

    /// <summary>
    /// Builds Url from MainSystem.server.cdn_server rather than from Host. The checksum comes
    /// first, and its hash names the manifest file; this works because CheckNecessaryResource has
    /// already made the remote table current. The first failure sets Code and ends the check, so in
    /// that case the manifest is not fetched.
    /// </summary>
    private static IEnumerator CheckResourceAsync(CheckResourceRequest _request)
    {
        Url = string.Format("{0}/{1}/{2}/{3}", MainSystem.server.cdn_server, GameBridge.GetBundleTarget(), Platform, Application.version);
        using (HTTPRequest _http = new HTTPRequest(WWWHelper.CreateUri("{0}/bundle/checksum", Url)))
        {
            _http.UseStreaming = false;
            _http.Send();
            while (_http.MoveNext())
            {
                yield return null;
            }

            if (_http.State == HTTPRequestStates.Finished)
            {
                using (HTTPResponse _response = _http.Response)
                {
                    if (_response.IsSuccess)
                    {
                        if (!CheckNecessaryResource(_response.DataAsText, _request))
                        {
                            // Code 9031 also covers a failed save of the checksum file, since
                            // CheckNecessaryResource returns false in that case too.
                            _request.Code = 9031;
                            _request.Message = string.Format("{0}\n{1}", _http.Uri, "checksum invalid");
                        }
                    }
                    else
                    {
                        _request.Code = 90000 + _response.StatusCode;
                        _request.Message = string.Format("{0}\n{1}", _http.Uri, _response.Message);
                    }
                }
            }
            else
            {
                _request.Code = 9020 + (int)_http.State;
                _request.Message = string.Format("{0}\n{1}", _http.Uri, "error");
                if (_http.State == HTTPRequestStates.Error && _http.Exception != null)
                {
                    Debug.LogError(_http.Exception.ToString());
                    NMCrash.LogHandledException(_http.Exception);
                }
            }
        }

        if (_request.Code != 0)
        {
            _request.IsDone = true;
            yield break;
        }

        using (HTTPRequest _http = new HTTPRequest(WWWHelper.CreateUri("{0}/bundle/{1}.bundle", Url, checksum.hash)))
        {
            _http.UseStreaming = false;
            _http.Send();
            while (_http.MoveNext())
            {
                yield return null;
            }

            if (_http.State == HTTPRequestStates.Finished)
            {
                using (HTTPResponse _response = _http.Response)
                {
                    if (_response.IsSuccess)
                    {
                        if (!CheckManifest(_response.Data))
                        {
                            _request.Code = 9030;
                            _request.Message = string.Format("{0}\n{1}", _http.Uri, "manifest invalid");
                        }
                    }
                    else
                    {
                        _request.Code = 90000 + _response.StatusCode;
                        _request.Message = string.Format("{0}\n{1}", _http.Uri, _response.Message);
                    }
                }
            }
            else
            {
                _request.Code = 9020 + (int)_http.State;
                _request.Message = string.Format("{0}\n{1}", _http.Uri, "error");
                if (_http.State == HTTPRequestStates.Error && _http.Exception != null)
                {
                    Debug.LogError(_http.Exception.ToString());
                    NMCrash.LogHandledException(_http.Exception);
                }
            }
        }

        _request.IsDone = true;
    }

    /// <summary>
    /// The bytes are written to the bundle folder first, where CheckResourceManually reads them
    /// later. A failed write returns false without loading. The result is whether a manifest asset
    /// was found.
    /// </summary>
    public static bool CheckManifest(byte[] _byteList)
    {
        string manifestPath = GetBundlePath("bundle");
        try
        {
            DirectoryUtility.CreateDirectory(manifestPath);
            File.WriteAllBytes(manifestPath, _byteList);
        }
        catch
        {
            return false;
        }
        LoadManifest(_byteList);
        return manifest != null;
    }

    /// <summary>
    /// True when no download of this name started this session, or when it finished successfully.
    /// False while one runs or after it failed, so such files are neither deleted nor trusted as
    /// cached.
    /// </summary>
    private static bool IsLocalFileAvailable(string _bundle)
    {
        DownloadBundleRequest downloadBundle = null;
        return !downloadTable.TryGetValue(_bundle, out downloadBundle) || (downloadBundle.IsDone && downloadBundle.Code == BundleProcessCode.SUCCESS);
    }

    /// <summary>
    /// Reads the saved checksum only to compare against; afterwards the shared checksum is the
    /// remote table. Returns false when the remote JSON gives no table or saving it fails.
    /// </summary>
    private static bool CheckNecessaryResource(string _json, CheckResourceRequest _request)
    {
        string checksumPath = GetBundlePath("checksum");
        if (File.Exists(checksumPath))
        {
            LoadChecksum(File.ReadAllText(checksumPath));
        }
        else
        {
            checksum = null;
        }

        BundleTableData localChecksum = checksum;
        LoadChecksum(_json);
        if (checksum == null)
        {
            return false;
        }

        if (localChecksum == null)
        {
            localChecksum = new BundleTableData(0);
        }
        // Deletes local files of bundles the remote table no longer lists, provided no download
        // holds them and they resolve inside the bundle folder.
        for (int i = 0; i < localChecksum.GetCount(); i++)
        {
            BundleData data = localChecksum.GetAt(i);
            if (checksum.Get(data.name) == null)
            {
                if (IsLocalFileAvailable(data.name) && IsInsideBundleFolder(data.name))
                {
                    FileInfo localFile = new FileInfo(GetBundlePath(data.name));
                    if (localFile.Exists)
                    {
                        localFile.Delete();
                    }
                }
            }
        }

        for (int i = 0; i < checksum.GetCount(); i++)
        {
            BundleData data = checksum.GetAt(i);
            if (!IsInsideBundleFolder(data.name))
            {
                continue;
            }
            // A file is kept as cached when its crc is unchanged and its size equals len. For a
            // .zip entry whose crc changed, an equal hash and size also count. Any other file
            // found for such an entry is deleted. Without a saved table, localChecksum is empty,
            // so nothing is cached and every eligible bundle is listed.
            BundleData localData = localChecksum.Get(data.name);
            long correctLength = data.len;

            if (localData != null && IsLocalFileAvailable(data.name))
            {
                FileInfo localFile = new FileInfo(GetBundlePath(data.name));
                if (localFile.Exists)
                {
                    if (localData.crc == data.crc)
                    {
                        if (localFile.Length == correctLength)
                        {
                            data.isCached = true;
                        }
                    }
                    else if (localFile.Extension == ".zip")
                    {
                        if (localData.hash == data.hash && localFile.Length == correctLength)
                        {
                            data.isCached = true;
                        }
                    }
                    if (!data.isCached)
                    {
                        localFile.Delete();
                    }
                }
            }
            // On-demand and compressed bundles are never listed here, nor is the quality variant
            // that is not in use.
            if (!data.isCached && !data.isOnDemand && !data.isCompressed)
            {
                if (PortConfig.HighQualityAssets)
                {
                    if (IsLowQuality(data.name))
                    {
                        continue;
                    }
                }
                else
                {
                    if (IsHighQuality(data.name))
                    {
                        continue;
                    }
                }

                _request.BundleList.Add(data.name);
            }
        }

        // The remote JSON is saved only after the comparison, so an interrupted check still
        // compares against the previous table next time.
        try
        {
            DirectoryUtility.CreateDirectory(checksumPath);
            File.WriteAllText(checksumPath, _json);
        }
        catch
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// True at the first bundle that is neither cached nor on-demand in the chosen quality.
    /// Low-quality variants are skipped when HighQualityAssets is set or _quality is below 2, and
    /// high-quality ones otherwise. Unlike CheckNecessaryResource, compressed bundles count here.
    /// Needs a loaded checksum.
    /// </summary>
    public static bool IsDownloadNecessary(int _quality)
    {
        for (int i = 0; i < checksum.GetCount(); i++)
        {
            BundleData data = checksum.GetAt(i);
            if (!data.isCached && !data.isOnDemand)
            {
                if (PortConfig.HighQualityAssets || _quality < 2)
                {
                    if (IsLowQuality(data.name))
                    {
                        continue;
                    }
                }
                else
                {
                    if (IsHighQuality(data.name))
                    {
                        continue;
                    }
                }
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Callers share one request per lowercased name. A new name starts a download, a finished
    /// failed one is cleared and restarted, and one still running or already successful is returned
    /// untouched.
    /// </summary>
    public static DownloadBundleRequest DownloadBundle(string _bundle)
    {
        DownloadBundleRequest downloadBundle = null;
        bool requestDownload = false;

        _bundle = _bundle.ToLower();
        if (downloadTable.TryGetValue(_bundle, out downloadBundle))
        {
            if (downloadBundle.IsDone && downloadBundle.Code != BundleProcessCode.SUCCESS)
            {
                requestDownload = true;
            }
        }
        else
        {
            downloadBundle = downloadTable[_bundle] = new DownloadBundleRequest(_bundle);
            requestDownload = true;
        }

        if (requestDownload)
        {
            downloadBundle.Clear();
            MainSystem.RunSystemCoroutine(DownloadBundleAsync(downloadBundle));
        }
        return downloadBundle;
    }

    /// <summary>
    /// Writes each fragment in order, adds its length to DownloadedLength and folds it into the
    /// running CRC32. The returned value is passed back in on the next call to continue the
    /// checksum.
    /// </summary>
    private static uint AppendBinary(DownloadBundleRequest _request, FileStream _stream, List<byte[]> _fragmentList, uint _crc32)
    {
        for (int i = 0; i < _fragmentList.Count; i++)
        {
            byte[] data = _fragmentList[i];
            int length = data.Length;
            _stream.Write(data, 0, length);
            _request.DownloadedLength += length;
            _crc32 = CRC32.Calculate(_crc32, data, 0, length);
        }
        return _crc32;
    }

    // 가장 마지막으로 받은 번들 파일을 처리한다.
    public static int ProceessUnzipBundle( DownloadBundleRequest downloadedBundle  )
    {
        // Returns 0 on success, and also when the request is not done yet. A disk-full exception
        // while unzipping deletes the target file and returns 9035. Any other exception leaves
        // errorCode at 1 and processing continues.
        int error = 0;
        int errorCode = 1;

        if ( downloadedBundle.IsDone )
        {
            if ( downloadedBundle.Code == BundleProcessCode.SUCCESS )
            {
                try
                {
                    errorCode = UnzipBundle( downloadedBundle );
                } 
                catch(Exception e)
                {
                    if(e.IsDiskFull())
                    {
                        FileInfo targetFile = new FileInfo( GetBundlePath(downloadedBundle.Bundle, false) );
                        targetFile.Delete();
                        return error = 9035;
                    }
                }
                    
                // For names without ".zip", the extracted file's CRC32 is compared with the
                // checksum crc. A match marks the bundle cached and deletes the downloaded .zip; a
                // mismatch deletes the extracted file and gives 9033. An unzip error code then
                // takes precedence over either result.
                if( !downloadedBundle.Bundle.Contains( ".zip" ) )
                {
                    uint _crc32 = 0;

                    using (MemoryStream stream = new MemoryStream())
                    {
                        byte[] bytes = System.IO.File.ReadAllBytes(GetBundlePath(downloadedBundle.Bundle, false));
                        stream.Write(bytes, 0, bytes.Length);
                        _crc32 = CRC32.Calculate(_crc32, stream.ToArray(), 0, Convert.ToInt32(stream.Length));
                    }

                    BundleData data = checksum.Get(downloadedBundle.Bundle);
                    if ( _crc32 == data.crc )
                    {
                        // 정상적인 download였으므로 caching해둔다.
                        data.isCached = true;
                        
                        // 후처리
                        bool deleteZipFile = true;
                        FileInfo zipFile = new FileInfo( GetBundlePath( downloadedBundle.Bundle, deleteZipFile ) );
                        zipFile.Delete();
                    }
                    else
                    {
                        // 비정상적인 상황이므로 후처리.
                        FileInfo targetFile = new FileInfo( GetBundlePath(downloadedBundle.Bundle, false) );
                        targetFile.Delete();
                        error = 9033;
                    }   
                }

                if (errorCode != 1)
                {
                    error = errorCode;
                }
            }
            else
            {
                error = downloadedBundle.Code;
            }
        }
        return error;
    }

    // 패킹된 파일 압축을 푼다.
    public static int UnzipBundle( DownloadBundleRequest downloadedBundle )
    {
        // The archive is the bundle path plus ".zip" unless the name already ends in it, and it
        // extracts into the bundle folder itself. A return of 1 from decompress_File passes
        // through as success; any other value v becomes 400000 + v, so 5 gives 400005.
        int[] Index = new int[1];
        int[] compareindex = new int[1];
        StringBuilder fileName = new StringBuilder();

        fileName.Append(GetBundlePath(downloadedBundle.Bundle, false));
        if (!Path.GetExtension(downloadedBundle.Bundle).Equals(".zip", StringComparison.OrdinalIgnoreCase))
        {
            fileName.Append(".zip");
        }

        int ErrorCode = lzip.decompress_File(fileName.ToString(), GetBundlePath(".", false), Index, null, compareindex);
        if (ErrorCode != 1)
        {
            ErrorCode = (400000 + ErrorCode);
        }

        return ErrorCode;
    }

    /// <summary>
    /// Steps the body by hand, so an exception from MoveNext is stored in the state instead of
    /// escaping the coroutine. The finally runs both on a normal end and when the coroutine is
    /// stopped early; in the second case, with no stored error, Code becomes 9025. It then disposes
    /// the body, which runs its using blocks, and always ends in FinishDownloadBundle.
    /// </summary>
    private static IEnumerator DownloadBundleAsync(DownloadBundleRequest _request)
    {
        DownloadBundleState _state = new DownloadBundleState();
        IEnumerator _body = DownloadBundleBody(_request, _state);
        bool _completed = false;
        try
        {
            while (true)
            {
                bool _moved;
                try
                {
                    _moved = _body.MoveNext();
                }
                catch (Exception _ex)
                {
                    if (_state.Error == null)
                    {
                        _state.Error = _ex;
                    }
                    _moved = false;
                }

                if (!_moved)
                {
                    _completed = true;
                    yield break;
                }

                yield return _body.Current;
            }
        }
        finally
        {
            if (!_completed && _state.Error == null)
            {
                _request.Code = 9025;
                _request.Message = string.Format("{0}\nDownload cancelled.", _request.Bundle);
            }

            try
            {
                IDisposable _disposable = _body as IDisposable;
                if (_disposable != null)
                {
                    _disposable.Dispose();
                }
            }
            catch (Exception _ex)
            {
                if (_state.Error == null)
                {
                    _state.Error = _ex;
                }
            }
            finally
            {
                FinishDownloadBundle(_request, _state);
            }
        }
    }

    /// <summary>
    /// Common exit for every download. Closes the stream if the body did not, clears Http and
    /// returns the slot once through Counted. Turns a stored exception into 9035 for a full disk or
    /// 9024 otherwise, and sets IsDone last so pollers see the final Code and Message.
    /// </summary>
    private static void FinishDownloadBundle(DownloadBundleRequest _request, DownloadBundleState _state)
    {
        FileStream _stream = _state.Stream;
        _state.Stream = null;
        if (_stream != null)
        {
            try
            {
                _stream.Close();
            }
            catch (Exception _ex)
            {
                if (_state.Error == null)
                {
                    _state.Error = _ex;
                }
            }
        }

        _request.Http = null;

        if (_state.Counted)
        {
            _state.Counted = false;
            downloading--;
        }

        if (_state.Error != null)
        {
            _request.Code = _state.Error.IsDiskFull() ? 9035 : 9024;
            _request.Message = string.Format("{0}\n{1}", _request.Bundle, _state.Error.Message);
        }

        _request.IsDone = true;
    }

    private static IEnumerator DownloadBundleBody(DownloadBundleRequest _request, DownloadBundleState _state)
    {
        // Names missing from the checksum, or resolving outside the bundle folder, fail with 9032
        // before any slot or file is touched.
        if (checksum == null || !checksum.Contains(_request.Bundle) || !IsInsideBundleFolder(_request.Bundle))
        {
            _request.Code = 9032;
            _request.Message = string.Format("{0}\n{1}", _request.Bundle, "invalid request.");
            _request.IsDone = true;
            yield break;
        }

        BundleData _data = checksum.Get(_request.Bundle);
        _request.Length = _data.len;
        // Cached bundles finish at once, with Code still as Clear left it.
        if (_data.isCached)
        {
            _request.IsDone = true;
            yield break;
        }

        // Waits for a free global slot. The slot is claimed before the .zip is opened, so a later
        // failure still releases it through Counted.
        while (downloading >= MaxDownloadCount)
        {
            yield return null;
        }

        string path = GetBundlePath(_request.Bundle);

        uint _crc32 = 0;
        DirectoryUtility.CreateDirectory(path);

        downloading++;
        _state.Counted = true;

        StringBuilder builder = new StringBuilder();
        builder.Append(path);
        if (!Path.GetExtension(path).Equals(".zip", StringComparison.OrdinalIgnoreCase))
        {
            builder.Append(".zip");
        }
        path = builder.ToString();

        // Any old .zip is deleted first, so opening in Append mode starts from an empty file.
        FileInfo zip = new FileInfo(path);
        if (zip.Exists)
        {
            zip.Delete();
        }

        _state.Stream = new FileStream(path, FileMode.Append);

        // Streamed fragments are appended as they arrive. The callback stops writing once an error
        // is stored or the stream has been handed off for closing.
        OnRequestFinishedDelegate _delegate = delegate(HTTPRequest req, HTTPResponse resp)
        {
            if (resp == null || _state.Error != null || _state.Stream == null)
            {
                return;
            }

            List<byte[]> fragmentList = resp.GetStreamedFragments();
            if (fragmentList == null)
            {
                return;
            }

            try
            {
                _crc32 = AppendBinary(_request, _state.Stream, fragmentList, _crc32);
            }
            catch (Exception _ex)
            {
                _state.Error = _ex;
            }
        };

        builder.Clear();
        builder.Append(Path.GetFileName( _request.Bundle)); 
        if (!Path.GetExtension(_request.Bundle).Equals(".zip", StringComparison.OrdinalIgnoreCase))
        {
            builder.Append(".zip");
        }
            
        using (HTTPRequest _http = new HTTPRequest(WWWHelper.CreateUri("{0}/bundle/{1}.{2}", Url, _data.hash, builder.ToString()), _delegate))
        {
            _request.Http = _http;

            // Identity encoding asks the server for the stored bytes without transfer compression.
            _http.AddHeader("Accept-Encoding", "identity");
            _http.IsKeepAlive = false;

            // Bundles with len up to 256 KiB arrive in one response. Larger ones stream in
            // fragments of len/2 capped at 256 KiB, so 300 KiB gives 150 KiB fragments and 4 MiB
            // gives 256 KiB.
            if (_data.len <= 256 * 1024)
            {
                _http.UseStreaming = false;
            }
            else
            {
                _http.UseStreaming = true;
                _http.StreamFragmentSize = Mathf.Min((int)_data.len / 2, 256 * 1024);
                _http.EnableTimoutForStreaming = true;
            }
            // The timeout scales with size: it is the larger of the base timeout and base times
            // size in MiB. A 30 s base with 5 MiB gives 150 s, while 0.5 MiB stays at 30 s.
            _http.Timeout = TimeSpan.FromSeconds(Mathf.Max(MainSystem.server.http_dltimeout, (_data.len / (float)(1024 * 1024)) * MainSystem.server.http_dltimeout));

            _http.Send();
            // An error stored by the callback ends the wait and aborts the request.
            while (_state.Error == null && _http.MoveNext())
            {
                yield return null;
            }
            if (_state.Error != null)
            {
                _http.Abort();
            }

            if (_http.State == HTTPRequestStates.Finished)
            {
                using (HTTPResponse _response = _http.Response)
                {
                    if (_response.IsSuccess)
                    {
                        // Without streaming, the whole body is written now. With streaming, the
                        // callback does the writing and this waits for the last fragment.
                        if (!_http.UseStreaming)
                        {
                            _crc32 = AppendBinary(_request, _state.Stream, new List<byte[]>() { _response.Data }, _crc32);
                        }
                        else
                        {
                            while (!_response.IsStreamingFinished && _state.Error == null)
                            {
                                yield return null;
                            }
                        }

                        // Closing here completes the file before IsDone is set. Nulling Stream
                        // keeps the callback and FinishDownloadBundle from using it again.
                        if ( _state.Stream != null )
                        {
                            FileStream _stream = _state.Stream;
                            _state.Stream = null;
                            _stream.Close();
                        }
                    }
                    else
                    {
                        _request.Code = 90000 + _response.StatusCode;
                        _request.Message = string.Format("{0}\n{1}", _http.Uri, _response.Message);
                    }
                }
            }
            else
            {
                _request.Code = 9020 + (int)_http.State;
                _request.Message = string.Format("{0}\n{1}", _http.Uri, "error");
                if (_http.State == HTTPRequestStates.Error && _http.Exception != null)
                {
                    Debug.LogError(_http.Exception.ToString());
                    NMCrash.LogHandledException(_http.Exception);
                }
            }

            _request.Http = null;
        }
    }

    /// <summary>
    /// Unloads the previous manifest bundle, with everything loaded from it, before opening the new
    /// one. Any failure leaves manifest null; RequestWithDependency then skips dependencies and
    /// LoadAssetBundle returns null. "AssetBundleManifest" is the name Unity gives the manifest
    /// object inside its manifest bundle.
    /// </summary>
    public static void LoadManifest(string _path)
    {
        if (manifestbundle != null)
        {
            manifestbundle.Unload(true);
        }

        try
        {
            manifestbundle = AssetBundle.LoadFromFile(_path);
        }
        catch
        {
            manifestbundle = null;
        }

        if (manifestbundle != null)
        {   
            manifest = manifestbundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest");
        }
        else
        {
            manifest = null;
        }
    }

    /// <summary>
    /// Same as the file overload, but reads the bytes CheckManifest received.
    /// </summary>
    private static void LoadManifest(byte[] _byteList)
    {
        if (manifestbundle != null)
        {
            manifestbundle.Unload(true);
        }

        try
        {
            manifestbundle = AssetBundle.LoadFromMemory(_byteList);
        }
        catch
        {
            manifestbundle = null;
        }

        if (manifestbundle != null)
        {
            manifest = manifestbundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest");
        }
        else
        {
            manifest = null;
        }
    }

    public static Hash128 GetHashFromManifest(string assetName)
    {
        if (manifest == null)
        {
            return new Hash128(0, 0, 0, 0);
        }
        return manifest.GetAssetBundleHash(assetName);
    }

    #region checksumjson 로딩
    /// <summary>
    /// Replaces the shared table outright. isCached flags live on the table entries, so any flags
    /// set on the previous table are not carried over.
    /// </summary>
    private static void LoadChecksum(string _json)
    {
        checksum = BundleTableData.FromJson(_json);
    }

    public static void DebugChecksum()
    {
        string str = checksum.ToJson();
    }
    #endregion

    /// <summary>
    /// Finds only bundles already opened through LoadBundleAtPath; nothing is loaded here.
    /// </summary>
    public static CreateBundleRequest GetBundle(string _bundle)
    {
        CreateBundleRequest bundle = null;
        createTable.TryGetValue(_bundle, out bundle);
        return bundle;
    }

    /// <summary>
    /// Null when no checksum is loaded, the name is not in it, or its file is missing. The first
    /// call for a name decides sync or async; later calls return the cached request whatever mode
    /// they ask for.
    /// </summary>
    public static CreateBundleRequest LoadBundleAtPath(string _bundle, bool _isAsync)
    {
        if (checksum == null)
        {
            return null;
        }

        if (checksum.Contains(_bundle))
        {
            string path = GetBundlePath(_bundle);
            CreateBundleRequest bundle = null;

            if (File.Exists(path))
            {
                if (_isAsync)
                {
                    if (!createTable.TryGetValue(_bundle, out bundle))
                    {
                        bundle = createTable[_bundle] = CreateBundleRequest.Async(path);
                    }
                }
                else
                {
                    if (!createTable.TryGetValue(_bundle, out bundle))
                    {
                        bundle = createTable[_bundle] = CreateBundleRequest.Sync(path);
                    }
                }
            }
            return bundle;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Walks up the path until a bundle exists: "ui/shop/icon" tries ".../ui/shop/icon.unity3d",
    /// then ".../ui/shop.unity3d", then ".../ui.unity3d". A freshly opened bundle has its manifest
    /// dependencies opened synchronously, while a cached one is returned as is. Needs a loaded
    /// manifest, which LoadAssetBundle checks.
    /// </summary>
    public static CreateBundleRequest LoadBundleInHierarchy(string _path, bool _isAsync)
    {
        _path = _path.ToLower();
        while (true)
        {
            string target = string.Format("assets/_bundle/gameresource/{0}.unity3d", _path);
            CreateBundleRequest bundle = GetBundle(target);
            if (bundle != null)
            {
                return bundle;
            }

            bundle = LoadBundleAtPath(target, _isAsync);
            if (bundle != null)
            {
                var array = manifest.GetAllDependencies(target);
                for (int i = 0; i < array.Length; i++)
                {
                    LoadBundleAtPath(array[i], false);
                }
                return bundle;
            }

            int length = _path.LastIndexOf('/');
            if (length < 0)
            {
                break;
            }
            _path = _path.Substring(0, length);
        }
        return null;
    }

    /// <summary>
    /// With true, objects already loaded from the bundles are destroyed too. The cache is emptied
    /// either way, so the next load opens the files again.
    /// </summary>
    public static void UnloadBundle(bool _isLoaded = false)
    {
        for (int i = 0; i < createTable.Count; i++)
        {
            createTable.GetAt(i).Unload(_isLoaded);
        }
        createTable.Clear();
    }


    /// <summary>
    /// Null when no manifest is loaded or no bundle is found along the path.
    /// </summary>
    public static CreateBundleRequest LoadAssetBundle(string _path, bool _isAsync = false)
    {
        if (manifest != null)
        {
            CreateBundleRequest bundle = LoadBundleInHierarchy(_path, _isAsync);
            if (bundle != null)
            {
                return bundle;
            }
        }
        return null;
    }
}
