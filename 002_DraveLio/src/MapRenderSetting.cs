/*
 * Copies the fog, ambient light, lightmaps and light probes stored on this component into Unity's
 * global render settings, then layers the setup for the chosen team on top through the teamType
 * property. OnEnable runs SetSceneSettings first and then assigns teamType, whose setter calls
 * ApplyTeamDatas, so a team's light probes replace the general ones. ApplyTeamDatas also sets the
 * shader-global main light vector, switches and moves child transforms, and swaps renderer
 * materials. ExecuteInEditMode makes this run in the editor too, and OnDestroy clears the global
 * lightmaps and probes.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MapRenderSetting : MonoBehaviour {

    public bool fog = true;
    public Color fogColor = Color.white;
    public FogMode fogMode = FogMode.Linear;
    public float fogDensity = 1;
    public float fogStartDistance = 50;
    public float fogEndDistance = 100;
    /// <summary>
    /// Marks the colour as HDR with no alpha, so the inspector allows intensities up to 64.
    /// </summary>
    [UnityEngine.ColorUsage(false, true, 0, 64, 0, 64)]
    public Color ambientLight = Color.gray;
    [SerializeField]
    public LightmapData[] lightMaps;

    /// <summary>
    /// Defaults to Light. The setter re-applies the team data on every assignment, even when the
    /// value does not change.
    /// </summary>
    TeamType _teamType = TeamType.Light;
    public TeamType teamType
    {
        get
        {
            return _teamType;
        }
        set
        {
            _teamType = value;
            ApplyTeamDatas(_teamType);
        }
    }
    
    public LightmapsMode lightmapsMode;
    public LightmapParam[] lightmapParams;
    public LightProbes lightProbes;

    public SetGlobalRenderENV renderENV;    // 전역 광원 표시방향


    public TeamData[] teamDatas;

    void OnEnable()
    {
        SetSceneSettings();
        // 팀에 맞게 광원방향 정보 적용
        teamType = UnitManager.MyTeam;
    }

    /// <summary>
    /// Clears the global lightmaps and probes so they do not stay active after this map is removed.
    /// </summary>
    private void OnDestroy()
    {
        //  라이트맵 삭제
        LightmapSettings.lightmaps = null;
        LightmapSettings.lightProbes = null;
    }

    public void SetSceneSettings()
    {
        RenderSettings.fog = fog;
        RenderSettings.fogColor = fogColor;
        RenderSettings.fogMode = fogMode;
        RenderSettings.fogDensity = fogDensity;
        RenderSettings.fogStartDistance = fogStartDistance;
        RenderSettings.fogEndDistance = fogEndDistance;
        RenderSettings.ambientLight = ambientLight;

        if (LightmapSettings.lightProbes != lightProbes)
        {
            LightmapSettings.lightProbes = lightProbes;
        }

        // A null or empty list leaves the lightmaps already in LightmapSettings unchanged.
        if (lightMaps != null && lightMaps.Length > 0)
        {
            UnityEngine.LightmapData[] nlist = new UnityEngine.LightmapData[lightMaps.Length];

            for (int i = 0; i < lightMaps.Length; i++)
            {
                nlist[i] = new UnityEngine.LightmapData();
                // Copies each serialized pair into Unity's own LightmapData; the lightmapLight
                // texture becomes the colour map.
                nlist[i].lightmapDir = lightMaps[i].lightmapDir;
                nlist[i].lightmapColor = lightMaps[i].lightmapLight;
            }

            LightmapSettings.lightmaps = nlist;
        }
        // 라이트맵 재설정
        LightmapSettings.lightmapsMode = lightmapsMode;

        if (lightmapParams != null && lightmapParams.Length > 0)
        {
            // 하위의 랜더러파라미터 변경
            MeshRenderer[] unitRenderers = gameObject.GetComponentsInChildren<MeshRenderer>();

            // Renderers and params are paired by their order in GetComponentsInChildren, which
            // skips inactive objects. With five renderers and three params, only the first three
            // change, and the loop breaks at i = 3.
            for (int i = 0; i < unitRenderers.Length; i++)
            {
                if (i >= lightmapParams.Length)
                    break;
                unitRenderers[i].lightmapIndex = lightmapParams[i].lightmapIndex;
                unitRenderers[i].lightmapScaleOffset = lightmapParams[i].lightmapScaleOffset;
            }
        }
    }

    [System.Serializable]
    public class LightmapParam
    {
        public int lightmapIndex;
        public Vector4 lightmapScaleOffset;
    }
    [System.Serializable]
    public class LightmapData
    {
        public Texture2D lightmapDir;
        public Texture2D lightmapLight;
    }
    [System.Serializable]
    public class TransformData
    {
        public bool active;
        public Vector3 position;
        public Quaternion rotation;
        public Vector3 scale;
    }
    [System.Serializable]
    public class MaterialData
    {
        public Renderer renderer;
        public Material material;
    }
    [System.Serializable]
    public class TeamData
    {
        public TeamType teamType;
        public LightProbes lightProbes;
        public Vector3 globalMainLightVector;
        public TransformData[] transformDatas;
        public MaterialData[] materialDatas;
    }


    /// <summary>
    /// Returns the first entry whose teamType matches, or null when the array is null or nothing
    /// matches.
    /// </summary>
    public MapRenderSetting.TeamData FindTeamData(TeamType myTeam)
    {
        if (teamDatas == null)
            return null;

        for (int i = 0; i < teamDatas.Length; i++)
        {
            if (teamDatas[i].teamType == myTeam)
                return teamDatas[i];
        }

        return null;
    }

    public void ApplyTeamDatas(TeamType myTeam)
    {
        TeamData td = FindTeamData(myTeam);
        // With no match, no team overrides apply, so the scene keeps the settings from
        // SetSceneSettings.
        if (td == null)
            return;

        LightProbes s_LightProbe = td.lightProbes;

        if (LightmapSettings.lightProbes != s_LightProbe)
        {
            LightmapSettings.lightProbes = s_LightProbe;
        }

        // 전역 광원방향 설정 <=== 쉐이더 코드의 _GlobalMainLightVector 변수와 연결된 전역변수임
        if (renderENV != null)
        {
            // 현재 씬 scope의 전역변수 할당 → 이 값은 전역변수에 할당할 원본변수임
            renderENV._GlobalMainLightVector = td.globalMainLightVector;
            // 전역변수에 값 할당
            Shader.SetGlobalVector("_GlobalMainLightVector", renderENV._GlobalMainLightVector);
        }

        // The list includes inactive objects and this object's own transform at index 0, so
        // transformDatas[0] applies to the root itself. Entries pair with transforms by this
        // order, up to the shorter of the two lengths.
        Transform[] children = GetComponentsInChildren<Transform>(true);

        if (td.transformDatas != null)
        {
            for (int i = 0; i < children.Length; i++)
            {
                if (i >= td.transformDatas.Length)
                    break;

                children[i].gameObject.SetActive(td.transformDatas[i].active);
                // An inactive entry only switches its object off. Position and rotation are
                // world-space values, and scale is local.
                if (td.transformDatas[i].active)
                {
                    children[i].position = td.transformDatas[i].position;
                    children[i].rotation = td.transformDatas[i].rotation;
                    children[i].localScale = td.transformDatas[i].scale;
                }
            }
        }

        if (td.materialDatas != null)
        {
            for (int i = 0; i < td.materialDatas.Length; i++)
            {
                // Entries missing either reference are skipped. Assigning sharedMaterial avoids
                // creating a per-renderer material copy.
                if (td.materialDatas[i].renderer == null || td.materialDatas[i].material == null)
                    continue;

                td.materialDatas[i].renderer.sharedMaterial = td.materialDatas[i].material;
            }
        }
    }
}
