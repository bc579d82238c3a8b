/*
 * Gathers distinct, non-empty effect paths. StartCaching then loads one path per frame after
 * stripping the bundle prefix, and finally empties the list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class FxCachingManager
{
    static List<string> resource_list = new List<string>();

    public static void Reset()
    {
        resource_list.Clear();
    }

    public static void RegisterCommonFx()
    {
    }

    public static void RegisterFxCaching(string path)
    {
        if (path != null && path != string.Empty)
        {
            if (!resource_list.Contains(path))
            {
                resource_list.Add(path);
            }
        }
    }

    public static IEnumerator StartCaching()
    {
        // Count is read on each pass, so paths registered while caching runs are also loaded
        // before the list clears. Example: Assets/_Bundle/GameResource/Fx/Hit loads as Fx/Hit.
        for(int i = 0; i < resource_list.Count; ++i)
        {
            string path = resource_list[i].Replace("Assets/_Bundle/GameResource/", string.Empty);
            ResourceManager.Load(path);
            Debug.LogWarning(Debug.Append("Start Fx Caching:").Append(i).Append(",").Append(path), null, LogFilter.SYSTEM);
            yield return null;
        }

        resource_list.Clear();

        yield break;
    }

}
