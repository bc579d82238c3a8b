/*
 * Static pool of instances keyed by their source prefab: dict holds each prefab's records, and
 * cachedList maps each instance back to its record. New reuses an unused, inactive record of that
 * prefab or instantiates and registers a new one. Delete walks an object and its children, moves
 * every pooled one under a shared root, tells the requester through a CleanUpGameObjectPool
 * message, and then deactivates the object either at once or after its destroyDelay, after which
 * it is marked unused. Records whose objects were destroyed elsewhere are dropped through Pop.
 * Clear destroys instances and removes the root once no prefab remains.
 */
using System;

using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class GameObjectPool
{
    #region Pool Root
    //-------------------------------------
    // Pool Root
    //-------------------------------------
    private static void MakeRoot()
    {
        // The root is created lazily and moved into MainSystem.scene when that scene is valid;
        // both the object and its transform are cached for Delete.
        if (disableObjectRoot == null)
        {
            var go = new GameObject("GO POOL ROOT");
            if (MainSystem.scene.IsValid())
                SceneManager.MoveGameObjectToScene(go, MainSystem.scene);

            disableObjectRoot = go;
            disableObjectRootT = go.transform;
        }
    }

    private static void RemoveRoot()
    {
        disableObjectRootT = null;
        if (disableObjectRoot != null)
        {
            UnityEngine.Object.Destroy(disableObjectRoot);
            disableObjectRoot = null;
        }
    }
    #endregion

    //-------------------------------------
    // Pool Dictionary
    //-------------------------------------
    private static Dictionary<GameObject, List<RecycleGameObject>> dict = new Dictionary<GameObject, List<RecycleGameObject>>();

    //-------------------------------------
    // Pool Creation & extinction
    //-------------------------------------
    public static void PreAllocPool(GameObject prefab, int count)
    {
        // Tops the pool up to count instances. With 3 records already and count 5, the loop makes
        // 2. If the pool already holds count or more, the loop does not run.
        if (prefab == null || count <= 0)
            return;

        if (dict.ContainsKey(prefab))
            count -= dict[prefab].Count;

        for (int x = 0; x < count; ++x)
            Delete(New(prefab, null, true));
    }
    

    /// <summary>
    /// 프리펩을 원본으로하는 게임오브젝트를 하나 꺼낸다.
    /// 
    /// 팩토리에 사용 중이 아닌(UnUsed) 같은 프리펩으로부터 생성된 객체가 있다면
    /// 새로 인스턴스를 생성하는 것이 아니라 기존에 생성된(SetActive(true)되지 않은)
    /// 객체에 SetActive(true)를 해주어 반환시켜준다.
    /// </summary>
    /// <param name="prefab"></param>
    /// <param name="parent"></param>
    /// <returns></returns>
    public static GameObject New(GameObject prefab, GameObject parent = null, bool forced = false)
    {
        if (prefab == null)
            return null;

        // Returns null while the application is shutting down, so callers must handle null even
        // for a valid prefab.
        if (MainSystem.isDestroyingApplication)
            return null;

        // create a new list if not exist.
        if (!dict.ContainsKey(prefab))
        {
            dict.Add(prefab, new List<RecycleGameObject>());
        }

        MakeRoot();

        if (forced == false)
        {
            // i is advanced only when nothing is removed, because RemoveAt shifts the next record
            // into slot i.
            for (int i = 0; i < dict[prefab].Count;)
            {
                var item = dict[prefab][i];
                if (item == null || item.gameObject == null)
                {
                    dict[prefab].RemoveAt(i);
                    continue;
                }

                if (!item.used && item.gameObject.activeSelf == false)
                {
                    // The parent argument is kept only as a weak reference for Delete's cleanup
                    // message; it does not parent the instance.
                    item.parentObject = new WeakReference(parent);
                    item.used = true;

                    item.ClearTransform();

                    // An instance is activated only when the prefab itself is active, so an
                    // inactive prefab yields inactive instances.
                    if (prefab.activeSelf)
                    {
                        item.gameObject.SetActive(true);
                    }
                    return item.gameObject;
                }
                ++i;
            }
        }

        //not found. create new one.
        var obj = ResourceManager.Instantiate(prefab);

        RecycleGameObject item2 = new RecycleGameObject(obj);
        item2.prefab = prefab;
        item2.used = true;
        item2.parentObject = new WeakReference(parent);
        dict[prefab].Add(item2);
        cachedList.Add(obj, item2);

        {
            if (prefab.activeSelf)
            {
                obj.SetActive(true);
            }
        }

        return obj;
    }

    /// <summary>
    /// Waits destroyDelay seconds, then deactivates the object, or pops the record if the object
    /// was destroyed in the meantime. used stays true for one more frame after deactivation, so New
    /// cannot hand the object out until then.
    /// </summary>
    static IEnumerator DeleteDelay(RecycleGameObject item)
    {
        if (item == null)
            yield break;
        float delay = item.destroyDelay;


        yield return MainSystem.WaitSystemCoroutine(delay);

        if (item == null)
            yield break;

        if (item.gameObject == null)
        {
            Pop(item);
            yield break;
        }

        // 캐싱된 알드로이드 객체는 unload에 의존하여 destory=>pop됨. destory의 지연 반응성 고려.
        item.gameObject.SetActive(false);
        item.NGUIRemovePanel();

        yield return null;
        
        if (item != null)
            item.used = false;
    }

    /// <summary>
    /// 전달된 GameObject부터 GameObjectPool에 의해 관리되고있는 모든 객체들을 찾아서 output리스트에 담아줍니다.
    /// </summary>
    /// <param name="item"></param>
    /// <param name="output"></param>
    private static void SearchRecycleGameObject(GameObject item, BetterList<RecycleGameObject> output)
    {
        //check item is cached by GoPool
        if (cachedList.ContainsKey(item))
        {
            output.Add(cachedList[item]);
        }

        //check childs recursivly
        for (int i = 0; i < item.transform.childCount; ++i)
            SearchRecycleGameObject(item.transform.GetChild(i).gameObject, output);
    }

    /// <summary>
    /// Shared scratch list for Delete and SetDestroyDelayTime; it is empty between calls.
    /// </summary>
    static BetterList<RecycleGameObject> tempSearchList = new BetterList<RecycleGameObject> ();

    private static Dictionary<GameObject, RecycleGameObject> cachedList = new Dictionary<GameObject, RecycleGameObject>();

    public static bool IsRecycleGameObject(GameObject item)
    {
        return cachedList.ContainsKey(item);
    }
    
    /// <summary>
    /// item에지정된 게임오브젝트와 그 자식객체 중에 GoPool에 의해 관리되는 객체를 비활성화 합니다.
    /// GoPool에 의해 관리되지 않는 객체는 Destory됩니다.
    /// </summary>
    /// <param name="item"></param>
    public static void Delete(GameObject item)
    {
        if (item == null)
            return;

        // An object with no pooled record anywhere in its hierarchy is destroyed outright;
        // otherwise only the pooled parts are recycled, and the other parts move along with
        // whichever pooled ancestor they sit under.
        SearchRecycleGameObject(item, tempSearchList);
        if (tempSearchList .size == 0)
        {
            UnityEngine.Object.Destroy(item);
            return ;
        }

        for (int i = 0; i < tempSearchList.size; )
        {
            //clear destroid items.
            if (tempSearchList[i].gameObject == null)
            {
                Pop(tempSearchList[i]);
                tempSearchList.RemoveAt(i);
                continue;
            }

            //comment : 부모를 먼저 지웠다가 자식을 지우게 되면 에러가 발생하여 풀 루트의 하위에 놓자.
            var t = disableObjectRootT;
            tempSearchList[i].transform.parent = t;

            ++i;
        }

        // Each requester that is still alive is sent CleanUpGameObjectPool with the recycled
        // object; the weak reference is then dropped so it is not notified again.
        for (int i = 0; i < tempSearchList.size; ++i)
        {
            if (tempSearchList[i] == null || tempSearchList[i].gameObject == null)
                continue;


            //caller destroyed before gameobject delete.
            if (tempSearchList[i].parentObject != null)
            {
                GameObject parent = tempSearchList[i].parentObject.Target as GameObject;
                if (parent != null)
                {
                    parent.SendMessage("CleanUpGameObjectPool", tempSearchList[i].gameObject, SendMessageOptions.DontRequireReceiver);
                }
                tempSearchList[i].parentObject = null;
            }

            // A positive delay defers deactivation to DeleteDelay; a delay of zero or less
            // deactivates now.
            if (tempSearchList[i].destroyDelay > 0f)
            {
                MainSystem.RunSystemCoroutine(DeleteDelay(tempSearchList[i]));
            }
            else
            {
                tempSearchList[i].gameObject.SetActive(false);
                tempSearchList[i].NGUIRemovePanel();
            }
        }

        for (int i = 0; i < tempSearchList.size; ++i)
        {
            if (tempSearchList[i] != null)
            {
                if (tempSearchList[i].gameObject == null)
                {
                    Pop(tempSearchList[i]);
                    continue;
                }

                // Only objects deactivated right now become reusable here; delayed ones stay used
                // until DeleteDelay finishes.
                if (!tempSearchList[i].gameObject.activeSelf && tempSearchList[i].destroyDelay <= 0f)
                {
                    tempSearchList[i].used = false;
                }
            }
        }

        tempSearchList.Clear();
    }

    /// <summary>
    /// Destroys the instance and removes the record from the prefab's list. A record whose prefab
    /// is no longer in dict is left alone.
    /// </summary>
    public static void Pop(RecycleGameObject item)
    {
        GameObject key = item.prefab;

        if (dict.ContainsKey(key) == false)
            return;

        if (item.gameObject != null)
        {
            var capture = dict[item.prefab].Find(x => x.gameObject == item.gameObject);
            cachedList.Remove(item.gameObject);

            UnityEngine.Object.Destroy(item.gameObject);
        }

        dict[key].Remove(item);
    }

    public static void Clear(GameObject prefab)
    {
        if (dict.ContainsKey(prefab))
        {
            for (int i = 0; i < dict[prefab].Count; ++i)
            {
                cachedList.Remove(dict[prefab][i].gameObject);

                UnityEngine.Object.Destroy(dict[prefab][i].gameObject);
            }
            dict[prefab].Clear();
            dict.Remove(prefab);

            if (dict.Count == 0)
                RemoveRoot();
        }
    }

    public static void Clear()
    {
        // The keys are copied first, because Clear(prefab) removes entries from dict and a
        // Dictionary cannot be changed while it is being enumerated.
        List<GameObject> keys = new List<GameObject>(dict.Keys);

        for (int i = 0; i < keys.Count; ++i)
        {
            Clear(keys[i]);
        }

        keys.Clear();
        cachedList.Clear();
        RemoveRoot();
    }


    static GameObject disableObjectRoot = null;
    static Transform disableObjectRootT = null;

    /// <summary>
    /// Sets the same delay on the object's pooled record and on each pooled descendant. For
    /// example, a time of 1.5 makes their next Delete wait 1.5 seconds before deactivating.
    /// </summary>
    public static void SetDestroyDelayTime(GameObject item, float time)
    {
        SearchRecycleGameObject(item, tempSearchList);
        for (int i = 0; i < tempSearchList.size; ++i)
        {
            tempSearchList[i].destroyDelay = time;
        }

        tempSearchList.Clear();
    }
}
