/*
 * Creates, places, toggles and destroys scene objects that are keyed by integer id in instances,
 * and drives some in-game UI: speech bubbles, stage titles and the emotion list. The load methods
 * add an entry only when the id is free, so repeated calls with the same id keep the first object.
 * SetActive, SetAssetPrefab and UnloadAssetPrefab ignore unknown ids. OnDestroy clears every
 * tracked object.
 */
using System;
using System.Collections.Generic;
using SwfaEngine;
using UnityEngine;

public class PlayMakerCallMethodImpl : MonoBehaviour
{
    public enum SpeechBubbleType
    {
        Normal,
        Large
    }

    /// <summary>
    /// Maps ids chosen by the caller to the objects created for them. Being readonly fixes the
    /// dictionary instance, but outside code can still change its contents.
    /// </summary>
    public readonly System.Collections.Generic.Dictionary<int, GameObject> instances = new System.Collections.Generic.Dictionary<int, GameObject>();

    public int ID
    {
        get { return this.PlayMakerID; }
    }

    [SerializeField]
    private int PlayMakerID;

    [SerializeField]
    private GameObject SpeechBubblePrefab_1;

    [SerializeField]
    private GameObject SpeechBubblePrefab_2;

    [SerializeField]
    private AudioSource AudioControl;

    /// <summary>
    /// The bubble most recently set up by ShowSpeechBubble; HideSpeechBubble hides only this one.
    /// </summary>
    private HUDSpeechBubble speechBubble;

    private void Awake()
    {
        // The sfx volume is applied once, at Awake.
        if(AudioControl != null)
        {
            AudioControl.volume = AudioManager.sfxVolume;
        }
    }

    private void OnDestroy()
    {
        this.ClearAssetPrefab();
    }

    /// <summary>
    /// 2016-09-01 카드 시스템 영역 설정
    /// </summary>
    public void SetCardSystemBoundary()
    {
        var single = MainSystem.ui.Get<SingleModeGame>();
        if(single == null)
        {
            return;
        }

        var camera = MainSystem.ui.camera;
        if(camera == null)
        {
            return;
        }

        // Sets the local player's card area bounds from the UI camera; this is skipped when there
        // is no single-mode UI or no camera.
        single.GetSelectCardSystem(UnitManager.playerEntityID).cardArea.SetBounds(camera.cachedCamera);
    }

    public void LoadAssetPrefab(int id, GameObject prefab, Vector3 pos, Vector3 euler)
    {
        // A null prefab or an id that is already present does nothing.
        if(instances.ContainsKey(id) == false)
        {
            if(prefab == null)
            {
                return;
            }

            var instance = ResourceManager.Instantiate(prefab, this.transform);

            var single = MainSystem.ui.Get<SingleModeGame>();
            if(single != null)
            {
                // Each axis is scaled by the matching PosReverse component: with PosReverse
                // (-1,1,1), pos (3,0,2) becomes (-3,0,2). The euler rotation is not adjusted.
                pos.x *= single.PosReverse.x;
                pos.y *= single.PosReverse.y;
                pos.z *= single.PosReverse.z;
            }

            instance.transform.position = pos;
            instance.transform.rotation = Quaternion.Euler(euler);

            instances.Add(id, instance);
        }
    }

    public void LoadAssetPrefabToTarget(int id, GameObject prefab, int targetCardId, Vector3 pos, Vector3 euler)
    {
        if(instances.ContainsKey(id) == true || prefab == null)
        {
            return;
        }

        GameObject group = null;
        for(int i = 0;  i < UnitManager.UnitList.Count; i++)
        {
            var unit = UnitManager.UnitList.GetAt(i);
            if(unit.property.CardId == targetCardId)
            {
                // The group is created on the first matching unit, so if no unit matches, no entry
                // is added and a later call with the same id can try again.
                if(group == null)
                {
                    group = new GameObject(prefab.name);
                    group.transform.SetParent(this.transform, false);
                    instances.Add(id, group);
                }
                var instance = ResourceManager.Instantiate(prefab, group.transform);
                // pos is added to each unit's world position, without the PosReverse scaling used
                // by LoadAssetPrefab.
                instance.transform.SetPositionAndRotation(unit.position + pos, Quaternion.Euler(euler));
            }
        }
    }

    /// <summary>
    /// 동적으로 파티클을 추가하고 비활성화 시켜주는 함수.
    /// </summary>
    public void LoadDynActivePrefab(int id, GameObject prefab, Transform parent)
    {
        if (!instances.ContainsKey(id))
        {
            var instance = ResourceManager.Instantiate(prefab, this.transform);
            // After reparenting, the local transform is reset so the copy sits exactly on parent.
            // It stays inactive until SetActive(id, true).
            instance.transform.parent = parent;
            instance.transform.localPosition = Vector3.zero;
            instance.transform.localRotation = Quaternion.Euler(Vector3.zero);
            instance.transform.localScale = Vector3.one;
            instance.SetActive(false);
            instances.Add(id, instance);
        }
    }

    public void SetActive(int id, bool isActive)
    {
        if (instances.ContainsKey(id))
        {
            instances[id].SetActive(isActive);
        }
    }

    public void UnloadAssetPrefab(int id)
    {
        if(instances.ContainsKey(id))
        {
            // The entry is removed before Destroy, so the id can be reused at once even though
            // Destroy completes later in the frame.
            var gameObject = instances[id];
            instances.Remove(id);

            UnityEngine.Object.Destroy(gameObject);
        }
    }

    public void ClearAssetPrefab()
    {
        foreach (KeyValuePair<int, GameObject> kv in instances)
        {
            UnityEngine.Object.Destroy(kv.Value);
        }
        // Cleared after the loop, because removing entries while the dictionary is being
        // enumerated would throw.
        instances.Clear();
    }

    public void SetAssetPrefab(int id, Vector3 pos)
    {
        if (instances.ContainsKey(id))
        {
            instances[id].transform.position = pos;
        }
    }


    /// <summary>
    /// Does nothing unless targetID names a live tracked object. The bubble is created under id
    /// only once; later calls reuse it with the new key and offset, so type matters only on
    /// creation.
    /// </summary>
    public void ShowSpeechBubble(int id, int targetID, string key, Vector3 offset, SpeechBubbleType type)
    {
        if(instances.ContainsKey(targetID) && instances[targetID] != null)
        {
            var target = instances[targetID].transform;
            speechBubble = null;

            if (instances.ContainsKey(id)  == false)
            {
                GameObject bubble = null;
                if (type != SpeechBubbleType.Large)
                {
                    bubble = ResourceManager.Instantiate(SpeechBubblePrefab_1);
                }
                else
                {
                    bubble = ResourceManager.Instantiate(SpeechBubblePrefab_2);
                }
                speechBubble = bubble.GetComponent<HUDSpeechBubble>();
                instances.Add(id, bubble);                
            }

            // Fetched from the dictionary again so that speechBubble is also set when an existing
            // bubble is reused.
            speechBubble = instances[id].GetComponent<HUDSpeechBubble>();
            speechBubble.gameObject.SetActive(true);

            float y = target.position.y;
            speechBubble.init(target, y, key, offset);
        }
    }

    public void HideSpeechBubble()
    {
        if(speechBubble != null)
        {
            speechBubble.gameObject.SetActive(false);
        }
    }

    public void ShowStageName(float duration)
    {
        var single = MainSystem.ui.Get<SingleModeGame>();
        if(single == null)
        {
            return;
        }

        // Builds a text key from the level id, so level 12 gives MAP_TITLE_12, and shows it as a
        // Thema alert for duration.
        string desc = string.Format("MAP_TITLE_{0}", MainSystem.level.id);
        single.ingameInfo.alert.AddMessage(desc, duration, NoticePosition.Thema);
    }

    public void OpenEmotionList()
    {
        var single = MainSystem.ui.Get<SingleModeGame>();
        // Skips when there is no single-mode UI, in a Replay, when the emotion root is missing or
        // inactive, when there is no controller, or for observers.
        if(single == null || single is Replay || single.EmotionRoot == null || single.EmotionRoot.activeSelf == false || single.emotionController == null || MainSystem.IsObserver == true)
        {
            return;
        }
        single.emotionController.OpenEmotionList();
    }
}
