using System.Collections;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class AudioSourceDestroyer : MonoBehaviour
{
    private AudioSource audioSource;
    private bool isDestroy;

    void Awake()
    {
        audioSource = GetComponent<AudioSource>();
    }

    void OnEnable()
    {
        isDestroy = false;
    }

    /// <summary>
    /// The isDestroy flag keeps the object from being returned to the pool twice when LateUpdate
    /// already returned it. When the pool switches the object itself off it is already being
    /// returned and must not be re-entered, so only a parent or a scene change switching it off
    /// sends it back, a frame later, as the hierarchy cannot change while the parent switches off.
    /// </summary>
    void OnDisable()
    {
        if (!isDestroy && gameObject.activeSelf)
        {
            isDestroy = true;
            MainSystem.RunSystemCoroutine(ReturnToPool(gameObject));
        }
    }

    /// <summary>
    /// Skipped when the object was destroyed, switched on again or taken back by the pool meanwhile.
    /// </summary>
    static IEnumerator ReturnToPool(GameObject _object)
    {
        yield return null;
        if (_object != null && _object.activeSelf && !_object.activeInHierarchy)
        {
            GameObjectPool.Delete(_object);
        }
    }

    /// <summary>
    /// Returns the object to the pool on the first frame the source isn't playing.
    /// </summary>
    void LateUpdate()
    {
        if (!audioSource.isPlaying)
        {
            isDestroy = true;
            GameObjectPool.Delete(gameObject);
        }
    }
}
