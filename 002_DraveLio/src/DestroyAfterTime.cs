/*
 * Destroys its own GameObject lifetime seconds after Start runs.
 */
using UnityEngine;

public class DestroyAfterTime : MonoBehaviour
{
    public float lifetime;

    void Start()
    {
        Invoke("DestroyMe", lifetime);
    }

    void DestroyMe()
    {
        Destroy(gameObject);
    }


}
