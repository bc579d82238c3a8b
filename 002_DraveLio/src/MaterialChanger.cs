/*
 * Switches a set of renderers between the NORMAL and AR material environments. SetMaterialENV
 * first publishes the global center position and distance size to all shaders. It then gives each
 * listed renderer the materials of its matching set, and finally enables or disables the AR-off
 * renderers for the chosen environment.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class MaterialChanger : MonoBehaviour
{
    /// <summary>
    /// Environment keys that each MaterialSet is tagged with; NORMAL is the zero value, so a newly
    /// serialized set defaults to it.
    /// </summary>
    public enum MaterialENV
    {
        NORMAL = 0,
        AR
    }

    [System.Serializable]
    public class MaterialSet
    {
        [SerializeField]
        public MaterialENV materialENV;
        [SerializeField]
        public Material[] materials;
    }
    [System.Serializable]
    public class MaterialAssigner
    {
        [SerializeField]
        public Renderer renderer;
        [SerializeField]
        public MaterialSet[] materialSets;
        [SerializeField]
        public bool lockMaterialValue;

        /// <summary>
        /// Assigns the materials of the matching set; if several sets carry the same environment,
        /// the last one in the array wins because the loop doesn't stop at a match.
        /// </summary>
        public void Set(MaterialENV mENV)
        {
            if (renderer == null || materialSets == null)
                return;

            for (int i = 0; i < materialSets.Length; i++)
            {
                if (materialSets[i].materialENV == mENV)
                    renderer.sharedMaterials = materialSets[i].materials;
            }
        }
    }
    [SerializeField]
    public List<MaterialAssigner> materialAssigners = new List<MaterialAssigner>();

    /// <summary>
    /// Renderers shown only in NORMAL and hidden in AR; null entries are skipped.
    /// </summary>
    public List<Renderer> ARRendererOffs = new List<Renderer>();

    public Vector3 GlobalCenterPosition = Vector3.zero;
    public float GlobalDistanceSize = 1f;

    public Vector4 global_ditanceScale = new Vector4(2.0f, 4.0f, 4.0f, 1f);
    public float global_distanceSize = 100f;
    public float global_distanceSmooth = 0.05f;

    public Vector4 cropPosMin = new Vector4(-30, -30, -30, 0);
    public Vector4 cropPosMax = new Vector4(30, 30, 30, 0);

    public void SetMaterialENV(MaterialENV matENV)
    {
        Shader.SetGlobalVector("_GlobalCenterPosition", GlobalCenterPosition);
        Shader.SetGlobalFloat("_GlobalDistanceSize", GlobalDistanceSize);

        for (int i = 0; i < materialAssigners.Count; i++)
        {
            if (materialAssigners[i].materialSets != null)
            {
                for (int j = 0; j < materialAssigners[i].materialSets.Length; j++)
                {
                    // Sets with a null materials array are skipped, so the renderer keeps whatever
                    // it had.
                    if (materialAssigners[i].materialSets[j].materialENV == matENV && materialAssigners[i].materialSets[j].materials != null)
                    {
                        materialAssigners[i].renderer.sharedMaterials = materialAssigners[i].materialSets[j].materials;
                    }
                }
            }
        }
        SetRenderer(matENV);
    }

    private void SetRenderer(MaterialENV matENV)
    {
        if (ARRendererOffs.Count == 0)
            return;

        for (int i = 0; i < ARRendererOffs.Count; i++)
        {
            if (ARRendererOffs[i] != null)
                ARRendererOffs[i].enabled = (matENV == MaterialENV.NORMAL);
        }
    }
}
