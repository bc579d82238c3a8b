/*
 * Pushes the inspector's lighting values to global shader properties for character shaders. When
 * SetLobby is set, it also pushes ambient and fog values to Unity's RenderSettings. Awake derives
 * the main light direction from this object's rotation unless the vector is already unit length.
 * Every OnEnable reapplies all settings plus a faction sign taken from the local team.
 */
using UnityEngine;

public class SetGlobalRenderENV : MonoBehaviour
{
	public bool SetCharShader = true;
	public Vector3 _GlobalMainLightVector = Vector3.one;
	public float _GlobalLightProbeIntensity = 2;
	public Color _GlobalShadowColor = Color.black;
	public Color _GlobalYFogColor = Color.cyan;
	public float _GlobalYFogStart = -10;
	public float _GlobalYFogEnd = 0;
	public Texture2D _GlobalRampDiffuseTex;
	public Cubemap _GlobalReflectionTex;
	
	public bool SetLobby;
	[ColorUsage(false, true, 0f, 64f, 0f, 64f)] //ColorUsage(bool showAlpha, bool hdr, float minBrightness, float maxBright, float minExposure, float maxExposure)
	public Color _GlobalAmbientColor = Color.white;
	[ColorUsage(false, true, 0f, 64f, 0f, 64f)] //ColorUsage(bool showAlpha, bool hdr, float minBrightness, float maxBright, float minExposure, float maxExposure)
	public Color LobbyAmbientColor = Color.gray;
	public bool fog = true;
	public Color fogColor = Color.white;
	public FogMode fogMode = FogMode.Linear;
	public float fogStartDistance = 50;
	public float fogEndDistance = 100;

	private bool init = false;
	
	void Awake()
	{
		// The default Vector3.one has squared length 3, so the direction comes from the rotation
		// unless a unit vector is set in the inspector. Awake runs before OnEnable, so the vector
		// is ready when InitRenderSetting sends it.
		if (!MathExtension.Approximately(_GlobalMainLightVector.sqrMagnitude, 1))
			Set_GlobalMainLightVector_FromLight();
	}

	void OnEnable()
	{
		InitRenderSetting();
	}

	public void InitRenderSetting()
	{	
		if (SetCharShader)
			SetCharShaderGlobals();
		if (SetLobby)
			SetLobbyRenderENV();

		// Shaders receive -1 for the Dark team and 1 for any other team.
		float faction = (UnitManager.GetMyTeamFaction() != TeamType.Dark) ? 1 : -1;
		Shader.SetGlobalFloat("_GlobalFaction", faction);
	}
	
	public void SetCharShaderGlobals()
	{
		// Negative intensities are clamped to 0, and the clamped value is kept in the field.
		_GlobalLightProbeIntensity = Mathf.Max(0, _GlobalLightProbeIntensity);
		
		Shader.SetGlobalVector("_GlobalMainLightVector", _GlobalMainLightVector);
		Shader.SetGlobalColor("_GlobalAmbientColor", _GlobalAmbientColor);
		Shader.SetGlobalFloat("_GlobalLightProbeIntensity", _GlobalLightProbeIntensity);
		
		Shader.SetGlobalColor("_GlobalShadowColor", _GlobalShadowColor);
		
		Shader.SetGlobalColor("_GlobalYFogColor", _GlobalYFogColor);
		Shader.SetGlobalFloat("_GlobalYFogEnd", _GlobalYFogEnd);
		Shader.SetGlobalFloat("_GlobalYFogStart", _GlobalYFogStart);
		
		Shader.SetGlobalTexture("_GlobalRampDiffuseTex", _GlobalRampDiffuseTex);
		Shader.SetGlobalTexture("_GlobalReflectionTex", _GlobalReflectionTex);
	}

	public void SetLobbyRenderENV()
	{
		RenderSettings.ambientMode = UnityEngine.Rendering.AmbientMode.Flat;
		RenderSettings.ambientLight = LobbyAmbientColor;
		RenderSettings.fog = fog;
		RenderSettings.fogColor = fogColor;
		RenderSettings.fogMode = fogMode;
		RenderSettings.fogStartDistance = fogStartDistance;
		RenderSettings.fogEndDistance = fogEndDistance;
	}
	
	public void Set_GlobalMainLightVector_FromLight()
	{
		// Takes the direction of this transform's negative Z axis and sends it at once, so it
		// applies even when SetCharShader is false.
		_GlobalMainLightVector = (transform.rotation * Vector3.back).normalized;
		Shader.SetGlobalVector("_GlobalMainLightVector", _GlobalMainLightVector);
	}
	
}
