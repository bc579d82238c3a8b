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

    void OnEanble()
    {
        isDestroy = false;
    }

    /// <summary>
    /// The isDestroy flag keeps the object from being returned to the pool twice when LateUpdate
    /// already returned it.
    /// </summary>
    void OnDisble()
    {
        if (!isDestroy)
        {
            isDestroy = true;
            GameObjectPool.Delete(gameObject);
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
