/*
 * Component that only holds a storage cache, a group and a dirty flag.
 */
using UnityEngine;

public class VPaintStorageCacheInstance : MonoBehaviour
{
    public bool isDirty;
    public VPaintStorageCache vpaintStorageCache;
    public VPaintGroup vpaintGroup;
}
