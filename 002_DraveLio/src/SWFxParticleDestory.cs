/*
 * Times out a pooled effect object. On each enable with a positive lifetime it waits, stops the
 * child FX, waits until the FX is no longer alive, and then passes the object to
 * GameObjectPool.Delete. A positive destroyDelay is copied once, at Start, to every
 * RecycleGameObject below it, including inactive ones.
 */
using UnityEngine;
using System.Collections;
using TordeVia;

public class SWFxParticleDestory : MonoBehaviour
{
    public float lifetime;
    public float destroyDelay;


    private FX fx;

    private void Awake()
    {
        fx = GetComponentInChildren<FX>();
    }

    private void Start()
    {
        if(destroyDelay > 0)
        {
            var rgos = GetComponentsInChildren<RecycleGameObject>(true);
            for (int i = 0, cached = rgos.Length; i < cached; ++i)
            {
                var rgo = rgos[i];
                rgo.destroyDelay = destroyDelay;
            }
        }
    }

    /// <summary>
    /// Runs on every enable, so a reused object starts a fresh timer.
    /// </summary>
    private void OnEnable()
    {
        if (lifetime > 0.0f)
        {
            SWCoroutineManager.StartSWCoroutine(this, DestroyParticle(lifetime));
        }
    }

    private IEnumerator DestroyParticle(float time)
    {
        yield return SWCoroutineManager.WaitSWCoroutine(this, time);

        if (fx != null)
        {
            fx.Stop();
            // Polls once per frame until the stopped FX reports it is no longer alive.
            while(fx.Alive())
            {
                yield return null;
            }
        }

        GameObjectPool.Delete(this.gameObject);
    }
}
