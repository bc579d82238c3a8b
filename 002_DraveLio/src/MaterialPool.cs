/*
 * Keeps reusable copies of materials keyed by material name. ReservePool creates copies, and
 * GetPoolMaterial hands out the first unused copy, growing the list when all are taken.
 * ReturnMaterial marks a copy unused again by instance ID, and Clear destroys every copy.
 */
using System.Collections.Generic;
using UnityEngine;

public class MaterialPool
{
    Dictionary<string, List<MaterialInfo>> dic_pool = new Dictionary<string, List<MaterialInfo>>();
    List<string> key_list = new List<string>();
    class MaterialInfo
    {
        public Material material;
        public bool use;
    }

    /// <summary>
    /// Registers a name only once; a second material with the same name is refused with a warning.
    /// </summary>
    public void AddPool(Material mat,int ReserveCount) {
        if (dic_pool.ContainsKey(mat.name) == true) {
            Debug.LogWarning(string.Format("{0} : is already added!!!", mat.name));
            return;
        }
        ReservePool(mat, ReserveCount);
    }

    /// <summary>
    /// Fills the list up to ReserveCount copies in total rather than adding that many: a list of 3
    /// with ReserveCount 6 gains 3.
    /// </summary>
    public void ReservePool(Material mat,int ReserveCount) {
        List<MaterialInfo> list = null;
        if (dic_pool.ContainsKey(mat.name) == false) {
            list = new List<MaterialInfo>();
            key_list.Add(mat.name);
            dic_pool.Add(mat.name, list);
        } else {
            list = dic_pool[mat.name];
        }
        for (int i = list.Count; i < ReserveCount; i++) {
            MaterialInfo mat_info = new MaterialInfo();
            mat_info.material = new Material(mat);
            mat_info.use = false;
            list.Add(mat_info);
        }
    }

    /// <summary>
    /// Destroys every copy immediately, including copies still assigned to renderers.
    /// </summary>
    public void Clear() {
        for (int i = 0; i < key_list.Count; i++) {
            List<MaterialInfo> infos = dic_pool[key_list[i]];
            for (int n = 0; n < infos.Count; n++) {
                MonoBehaviour.DestroyImmediate(infos[n].material);
            }
            infos.Clear();
        }
        dic_pool.Clear();
        key_list.Clear();
    }

    public Material GetPoolMaterial(Material mat) {
        string key = mat.name;
        if (dic_pool.ContainsKey(key)==false) {
            Debug.LogWarning(string.Format("{0} : is not Add!!!", key));
            return null;
        }
        List<MaterialInfo> list = dic_pool[key];
        for (int i = 0; i < list.Count; i++) {
            if (list[i].use==false) {
                list[i].use = true;
                return list[i].material;
            }
        }

        // All copies are in use, so the list grows to max(1, 2 × count), e.g. 4 copies become 8,
        // and the retry finds a new unused copy.
        ReservePool(mat, Mathf.Max(1, list.Count * 2));
        return GetPoolMaterial(mat);
    }

    public void ReturnMaterial(Material mat) {
        string key = mat.name;
        List<MaterialInfo> list = dic_pool[key];
        for (int i = 0; i < list.Count; i++) {
            if(list[i].material.GetInstanceID() == mat.GetInstanceID()) {
                list[i].use = false;
                return;
            }
        }
    }
}
