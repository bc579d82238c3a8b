/*
 * Loads assets by path, trying an asset bundle first and falling back to Resources with the
 * extension stripped. Successful cached loads go into create_request_list by path, and
 * cached_asset_list maps each asset back to its path so Unload can forget it. Async loads are
 * wrapped in IAsyncRequest objects that coroutines poll each frame, and overlapping LoadAsync
 * calls for one path share one request. Level loading prefers a preloaded map prefab, instantiates
 * it into MainSystem.scene and static-batches it. RegisterPrefab separately builds per-scene lists
 * of bundle names.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// basic cached asset resource system
/// use ResoucreManager.Load instead of Resourse.Load to load the prefab resources
/// </summary>
public static class ResourceManager
{
	/// <summary>
	/// Names of Resources loads in flight; Start refuses a duplicate with an error log, and Finish
	/// ignores names it does not hold.
	/// </summary>
	private static List<string> async_resource = new List<string>();

	public static bool FindNotFinishedResource(string path)
	{
		return async_resource.Contains(path);
	}

	public static void StartAsyncResouce(string path)
	{
		if (async_resource.Contains(path))
		{
			Debug.LogError(Debug.Append("Error Start ResourceLoading:").Append(path), null);
			return;
		}

		Debug.LogWarning(Debug.Append("Start ResourceLoading:").Append(path), null, LogFilter.SYSTEM);
		async_resource.Add(path);
	}

	public static void FinishAsyncResouce(string path)
	{
		if (async_resource.Contains(path))
		{
			Debug.LogWarning(Debug.Append("Finish ResourceLoading:").Append(path), null, LogFilter.SYSTEM);
			async_resource.Remove(path);
		}
	}

	public class AsyncResource
	{
		public Object asset;
	}

	public interface IAsyncRequest
	{
		bool IsDone { get; }
		Object Asset { get; }
	}

	/// <summary>
	/// Wraps an already loaded asset so cached synchronous loads fit the same interface as async
	/// ones.
	/// </summary>
	public class ResourceSyncRequest : IAsyncRequest
	{
		public bool IsDone
		{
			get { return true; }
		}

		public Object Asset { get; private set; }

		public ResourceSyncRequest(Object obj)
		{
			Asset = obj;
		}
	}

	public class ResourceAsyncRequest : IAsyncRequest
	{
		private ResourceRequest request;
		/// <summary>
		/// Reading IsDone removes the asset name from the in-flight list, then reports done once
		/// Unity's request finishes.
		/// </summary>
		public bool IsDone { get { if (this.request != null) FinishAsyncResouce(request.asset.name); return this.request == null || this.request.isDone; } }
		public Object Asset { get { return this.request.asset; } }

		public ResourceAsyncRequest(ResourceRequest _request)
		{
			StartAsyncResouce(_request.asset.name);
			this.request = _request;
		}
	}

	public class AssetBundleAsyncRequest<T> : IAsyncRequest where T : Object
	{
		private BundleManager.CreateBundleRequest create;
		private BundleManager.LoadAssetRequest load;
		private string path;

		/// <summary>
		/// Waits for the bundle, then issues the asset load on the first poll if the constructor
		/// could not; a null load counts as done.
		/// </summary>
		public bool IsDone
		{
			get
			{
				if (create.IsCompleted())
				{
					if (load == null)
					{
						load = create.LoadAsset<T>(path, true);
					}

					return load == null || load.IsCompleted();
				}
				return false;
			}
		}

		public Object Asset
		{
			get
			{
				if (load != null)
				{
					if (load.IsCompleted()) // sync 로드 그리고 캐시된 결과
					{
						return load.Get<T>();
					}
					// async 로드 후 로드 결과
					load = create.LoadAsset<T>(path);
					return load.Get<T>();
				}
				// create가 fail해서 이쪽을 타게될 수 있음
				return null;
			}
		}

		public AssetBundleAsyncRequest(BundleManager.CreateBundleRequest _create, string _path)
		{
			this.create = _create;
			this.path = _path;
			if (create.IsCompleted())
			{
				// sync 로드
				load = create.LoadAsset<T>(path, true);
			}
		}
	}

	/// <summary>
	/// Path-to-request cache and asset-to-path reverse map; Clear empties both together.
	/// </summary>
	private static ListMap<string, IAsyncRequest> create_request_list = new ListMap<string, IAsyncRequest>();
	private static Dictionary<Object, string> cached_asset_list = new Dictionary<Object, string>();

	/// <summary>
	/// A bundle asset that loads as null also falls through to Resources. The fallback strips from
	/// the last dot, so 'ui/icon.prefab' becomes 'ui/icon'.
	/// </summary>
	private static T LoadImpl<T>(string _path) where T : Object
	{
		// asset bundle 로드시도
		BundleManager.CreateBundleRequest create = BundleManager.LoadAssetBundle(_path);
		if (create != null)
		{
			// 확장자를 유지해서 로드하도록 하는걸로
			var request = create.LoadAsset<T>(_path);
			if (request != null)
			{
				// asset bundle에 로드 성공하면, 로드한걸로 처리함
				T asset = request.Get<T>();
				if (asset != null)
					return asset;
			}
		}

		// asset bundle로드가 실패한경우는, 경로에서 확장자를 제거하고 로딩구문에 태움
		int index = _path.LastIndexOf('.');
		return Resources.Load<T>(index < 0 ? _path : _path.Substring(0, index));
	}

	/// <summary>
	/// Basic cached asset resource system
	/// </summary>
	/// <param name="path">Prefab path</param>
	/// <param name="instant">If true, do not using async and any other caching system</param>
	/// <typeparam name="T">Object, GameObject, ...</typeparam>
	public static T Load<T>(string path, bool instant = false) where T : Object
	{
		// Instant loads bypass the cache, so each call loads again.
		if (instant)
		{
			T _asset = LoadImpl<T>(path) as T;
			if (_asset == null)
			{
				Debug.LogWarning(Debug.Append("not found : ").Append(path), null, LogFilter.SYSTEM);
				return null;
			}

			return _asset;
		}

		// Only successes are cached; a missing asset returns null and is retried on the next call.
		if (!create_request_list.ContainsKey(path))
		{
			T asset = LoadImpl<T>(path);
			if (asset == null)
			{
				Debug.LogWarning(Debug.Append("not found : ").Append(path), null, LogFilter.SYSTEM);
				return null;
			}

			IAsyncRequest res = new ResourceSyncRequest(asset);
			create_request_list.Add(path, res);
			if (!cached_asset_list.ContainsKey(res.Asset))
				cached_asset_list.Add(res.Asset, path);
		}

		return create_request_list[path].Asset as T;
	}

	public static GameObject Load(string path, bool instant = false)
	{
		return Load<GameObject>(path, instant);
	}

	/// <summary>
	/// Returns null only when neither a bundle request nor a Resources request with an asset could
	/// be made.
	/// </summary>
	private static IAsyncRequest LoadAsyncImpl<T>(string path, bool asyncBundle) where T : Object
	{
		// asset bundle로 로딩
		BundleManager.CreateBundleRequest create = BundleManager.LoadAssetBundle(path, asyncBundle);
		if (create != null)
		{
			return new AssetBundleAsyncRequest<T>(create, path);
		}

		// asset bundle로드가 실패한경우는, 경로에서 확장자를 제거하고 로딩구문에 태움
		int index = path.LastIndexOf('.');
		ResourceRequest request = Resources.LoadAsync<T>(index < 0 ? path : path.Substring(0, index));
		if (request != null && request.asset != null)
		{
			return new ResourceAsyncRequest(request);
		}
		return null;
	}

	public static System.Collections.IEnumerator LoadAsync<T>(string path, AsyncResource output, bool instant = false, bool asyncBundle = true) where T : Object
	{
		IAsyncRequest request;
		// Instant mode needs an output holder, skips the cache and polls once per frame.
		if (instant)
		{
			if (output == null)
			{
				yield break;
			}

			request = LoadAsyncImpl<T>(path, asyncBundle);
			if (request == null)
			{
				Debug.LogWarning(Debug.Append("not found : ").Append(path), null, LogFilter.SYSTEM);
				output.asset = null;
				yield break;
			}

			while (!request.IsDone)
			{
				yield return null;
			}

			output.asset = request.Asset;
			yield break;
		}

		// A path already in the cache reuses its request, so overlapping callers wait on one load.
		if (!create_request_list.ContainsKey(path))
		{
			request = LoadAsyncImpl<T>(path, asyncBundle);
			if (request == null)
			{
				Debug.LogWarning(Debug.Append("not found : ").Append(path), null, LogFilter.SYSTEM);
				if (output != null)
					output.asset = null;
				yield break;
			}
			create_request_list.Add(path, request);
		}
		else
		{
			request = create_request_list[path];
		}

		while (!request.IsDone)
			yield return null;

		// The entry can disappear during the wait through Unload or Clear; that case is reported
		// as a failure.
		if (!create_request_list.ContainsKey(path))
		{
			Debug.LogWarning(Debug.Append("failed to load : ").Append(path), null, LogFilter.SYSTEM);

			if (output != null)
				output.asset = null;
		}
		else if (request.Asset != null)
		{
			if (!cached_asset_list.ContainsKey(request.Asset))
				cached_asset_list.Add(request.Asset, path);

			if (output != null)
				output.asset = request.Asset;
		}
		else
		{
			// A request that finished without an asset is dropped so that a later call retries.
			create_request_list.Remove(path);
			Debug.LogWarning(Debug.Append("not found : ").Append(path), null, LogFilter.SYSTEM);
		}
	}

	/// <summary>
	/// Logs the PvP field-loaded step. It then uses the preloaded prefab for the local team, or
	/// loads the path instantly. It instantiates the prefab into the current scene, static-batches
	/// it, frees the preload and logs the field-constructed step.
	/// </summary>
	public static void LoadLevel(string _path)
	{
		if(MainSystem.IsPvPMode())
			NMLogSender.MatchingPvPSequence((int)PvPMatchingSequence.LoadedField);

		if (MainSystem.level.preloadingRoutine != null)
			Debug.LogWarning("LoadLevel Async is active.[LoadLevel Sync]", null, LogFilter.SYSTEM);

		GameObject prefab = MainSystem.level.GetPreloadingPrefab(UnitManager.MyTeam);
		if (prefab == null)
			prefab = Load(_path, true);
		StaticBatchingUtility.Combine(Instantiate(prefab));
		MainSystem.level.UnloadPreloadingMapPrefab();

		if (MainSystem.IsPvPMode())
			NMLogSender.MatchingPvPSequence((int)PvPMatchingSequence.ConstructedField);
	}

	/// <summary>
	/// stillCurrent lets the caller abandon the load at each wait point: during preloading, after
	/// the prefab load, and before and after instantiating.
	/// </summary>
	public static System.Collections.IEnumerator LoadLevelAsync(string _path, System.Func<bool> stillCurrent = null)
	{
		if (MainSystem.IsPvPMode())
			NMLogSender.MatchingPvPSequence((int)PvPMatchingSequence.LoadedField);

		if (MainSystem.level.preloadingRoutine != null)
		{
			while (MainSystem.level.preloadingRoutine != null && !MainSystem.level.preloadingRoutine.IsDone)
			{
				if (stillCurrent != null && !stillCurrent())
				{
					yield break;
				}

				yield return null;
			}
		}

		GameObject prefab = MainSystem.level.GetPreloadingPrefab(UnitManager.MyTeam);
		if (prefab == null)
		{
			ResourceManager.AsyncResource asyncResource = new ResourceManager.AsyncResource();
			yield return MainSystem.RunSystemCoroutine(ResourceManager.LoadAsync<GameObject>(_path, asyncResource, true, true));

			if (asyncResource.asset != null)
			{
				prefab = asyncResource.asset as GameObject;
			}
		}

		if (stillCurrent != null && !stillCurrent())
		{
			yield break;
		}

		GameObject map = Instantiate(prefab);
		// 맵 인스턴스까지만 비동기로 뽑아두고, static batch는 한프레임 쉬고 뽑도록 한다.
		yield return null;

		if (stillCurrent != null && !stillCurrent())
		{
			yield break;
		}
		StaticBatchingUtility.Combine(map);
		MainSystem.level.UnloadPreloadingMapPrefab();

		if (MainSystem.IsPvPMode())
			NMLogSender.MatchingPvPSequence((int)PvPMatchingSequence.ConstructedField);
	}

	/// <summary>
	/// Only forgets the cache entries, so the next Load of that path goes back to LoadImpl; objects
	/// not in the cache are ignored.
	/// </summary>
	public static void Unload(Object obj)
	{
		if (obj == null)
			return;

		if (cached_asset_list.ContainsKey(obj))
		{
			string path = cached_asset_list[obj];
			create_request_list.Remove(cached_asset_list[obj]);
			cached_asset_list.Remove(obj);
		}
	}

	public static void Clear()
	{
		create_request_list.Clear();
		cached_asset_list.Clear();
	}

	public static GameObject Instantiate(GameObject original)
	{
		// GameObject original은 DontDestroyOnLoad에 정보가 남아있고 이게 남의 씬으로 끼어드는 문제가 있다.
		// 그래서 현재씬에 명시적으로 넣어준다. 기본적으로 모든걸 캐리해가지만 필요할때는 이런식으로 이동시키는게 나을거같다.
		GameObject obj = GameObject.Instantiate(original);
		if (MainSystem.scene.IsValid())
			SceneManager.MoveGameObjectToScene(obj, MainSystem.scene);
		return obj;
	}

	/// <summary>
	/// No scene move is made here; the copy is created under the given parent.
	/// </summary>
	public static GameObject Instantiate(GameObject original, Transform parent)
	{
		return GameObject.Instantiate(original, parent);
	}

	public static T Instantiate<T>(this T original, Transform parent) where T : MonoBehaviour
	{
		return GameObject.Instantiate(original, parent);
	}

	public static T Instantiate<T>(this T original) where T : MonoBehaviour
	{
		T obj = GameObject.Instantiate(original);
		// GameObject original은 DontDestroyOnLoad에 정보가 남아있고 이게 남의 씬으로 끼어드는 문제가 있다.
		// 그래서 현재씬에 명시적으로 넣어준다. 기본적으로 모든걸 캐리해가지만 필요할때는 이런식으로 이동시키는게 나을거같다.
		if (MainSystem.scene.IsValid())
			SceneManager.MoveGameObjectToScene(obj.gameObject, MainSystem.scene);
		return obj;
	}

	// 전처리 로딩 pb
	private static Dictionary<string, List<string>> _scene_loaded_prefabs = null;
	/// <summary>
	/// Returns null until RegisterPrefab or Reset first runs.
	/// </summary>
	public static Dictionary<string, List<string>> GetSecneLoadedPrefabs()
	{
		return _scene_loaded_prefabs;
	}

	public static void Reset()
	{
		if (_scene_loaded_prefabs != null)
			_scene_loaded_prefabs.Clear();
		else
			_scene_loaded_prefabs = new Dictionary<string, List<string>>();
	}

	private static void InitPreloadPrefabTable()
	{
		Reset();

		var list = new List<string>();
		list.Add("data");
		list.Add("string");
		list.Add("ui");
		_scene_loaded_prefabs.Add((string)SceneEnum.Title, list);
	}

    public static void RegisterPrefab(string path)
    {
		// Paths under data/, ui/ or string/, and animation paths, are not recorded.
		if (path.StartsWith("data/") ||
			path.StartsWith("ui/") ||
			path.StartsWith("string/") ||
			path.Contains(".anim") )
		{
			return;
		}

		// The table is created on first use, even when the scene-path check below then returns.
		if (_scene_loaded_prefabs == null)
			InitPreloadPrefabTable();

		string strScene = MainSystem.scene.path;
		if (strScene == null)
			return;

		// Names are stored lowercase with the bundle suffix, so 'Prefab/Hero' becomes
		// 'prefab/hero.unity3d', and each name appears once per scene.
		path = path.ToLower() + ".unity3d";
		if (_scene_loaded_prefabs.ContainsKey(strScene))
		{
			var list = _scene_loaded_prefabs[strScene];
			if (!list.Contains(path.ToLower()))
				list.Add(path);
		}
		else
		{
			var list = new List<string>();
			list.Add(path);
			_scene_loaded_prefabs.Add(strScene, list);
		}
	}
	/// <summary>
	/// Returns the list for the scene enum's string key, or null when none was recorded.
	/// </summary>
	public static List<string> GetPreloadPrefabs(SceneEnum _enum)
	{
		if (_scene_loaded_prefabs != null && _scene_loaded_prefabs.ContainsKey((string)_enum))
			return _scene_loaded_prefabs[(string)_enum];
		return null;
	}
}
