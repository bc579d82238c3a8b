/*
 * Extension overloads of AudioSource.Play and Stop. The Play overloads can hand the object to
 * AudioSourceDestroyer, adding that component only if it is missing. Stop(true) stops the source
 * and returns its object to GameObjectPool at once.
 */
using UnityEngine;

public static class AudioSourceExtension
{
    public static void Play(this AudioSource source, bool doWillDestroyObjectAfterStopped)
    {
        source.Play();

        if (doWillDestroyObjectAfterStopped && source.gameObject.GetComponent<AudioSourceDestroyer>() == null)
        {
            source.gameObject.AddComponent<AudioSourceDestroyer>();
        }
    }

    public static void Play(this AudioSource source, ulong delay, bool doWillDestroyObjectAfterStopped)
    {
        source.Play(delay);

        if (doWillDestroyObjectAfterStopped && source.gameObject.GetComponent<AudioSourceDestroyer>() == null)
        {
            source.gameObject.AddComponent<AudioSourceDestroyer>();
        }
    }

    public static void Stop(this AudioSource source, bool doWillDestroyObject)
    {
        source.Stop();

        if (doWillDestroyObject)
        {
            GameObjectPool.Delete(source.gameObject);
        }
    }
}
