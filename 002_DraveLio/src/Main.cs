/*
 * Root scene object that warms shader variants, hides the character model, registers its camera
 * and itself with MainSystem.ui, then starts the move to the logo scene. On destruction it clears
 * unit, projectile, pool and resource caches and unregisters from MainSystem.ui, reversing what
 * Start set.
 */
using UnityEngine;

public class Main : MonoBehaviour
{
	#region EditorProperty
	public ShaderVariantCollection[] ShaderCache;
	public UITexture background;
	public PopupManager Popup;
	public Menu Menu;
	public Character Model;
	#endregion EditorProperty

	#region Property

	private RenderTexture _characterRenderTexture;
	public RenderTexture CharacterRenderTexture { get { return _characterRenderTexture; } }
	#endregion Property

	#region UnityFlowMethod
	void Awake()
	{
		Model.Hide();

		// warm up ShaderCache
		for (int i = 0; i < ShaderCache.Length; i++)
		{
			ShaderCache[i].WarmUp();
		}
	}

	void Start()
	{
		// These are set before the level change so scenes loaded afterwards can reach the UI
		// camera and this object through MainSystem.ui.
		MainSystem.ui.camera = GetComponentInChildren<UICamera>();
		MainSystem.ui.main = this;
		MainSystem.RunSystemCoroutine(MainSystem.ChangeLevel(SceneEnum.Logo));
	}

	void OnDestroy()
	{
		UnitManager.ClearAllEntity();
		UnitManager.ClearAllExhibit();
		Projectile.ClearCreateTable();
		Projectile.ClearBlockData();
		GameObjectPool.Clear();
		ResourceManager.Clear();
		// Runs after the managers' caches are cleared, so assets they held can be released.
		Resources.UnloadUnusedAssets();

		MainSystem.ui.main = null;
		MainSystem.ui.camera = null;
	}
	#endregion UnityFlowMethod

	/*
	 * 메인메뉴 언로드 
	 */
	public void UnloadMenu()
	{
		// Menu is nulled after the unload is requested, so later calls do not unload the lobby
		// scene again.
		if (this.Menu != null)
		{
			UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync((string)SceneEnum.LobbyMenu);
			this.Menu = null;
		}
	}

	public void ResetRenderSetting()
	{
		if (Model)
		{
			Model.ResetRenderSetting();
		}
	}
}
