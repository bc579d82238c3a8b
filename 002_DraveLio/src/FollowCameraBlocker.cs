/*
 * Fades a black renderer between opaque and transparent through one coroutine handle. StartFadeIn
 * snaps alpha to 1, lowers it to 0 and then deactivates the object. StartFadeOut snaps alpha to 0
 * and raises it to 1. Either call stops the running fade first, so each request restarts from its
 * own fixed alpha instead of mixing with a half-finished fade.
 */
using UnityEngine;

public class FollowCameraBlocker : MonoBehaviour
{
    public float fadeDuration = 3f;
    private Renderer render;
    /// <summary>
    /// Handle of the running fade; it is cleared when a fade ends, so the next call knows there is
    /// nothing to stop.
    /// </summary>
    private TordeVia.SWCoroutine fadeRoutine;
    private void Awake()
    {
        render = GetComponent<Renderer>();
    }
    public void StartFadeIn()
    {
        //fade 도중 fadeout을 하여 fade가 끝나지 않은 상태.
        //데미지가 들어와서 다시 fade를 해야하는 경우.
        //fadein -> fadeout -> fadein.
        render.material.color = new Color(0, 0, 0, 1);

        if (fadeRoutine != null)
        {
            TordeVia.SWCoroutineManager.StopSWCoroutine(this, fadeRoutine);
        }

        fadeRoutine = TordeVia.SWCoroutineManager.StartSWCoroutine(this, FadeInOut(-1, () =>
          {
              fadeRoutine = null;
              gameObject.SetActive(false);
          }));
    }
    public void StartFadeOut()
    {
        render.material.color = new Color(0, 0, 0, 0);
        if (fadeRoutine != null)
        {
            TordeVia.SWCoroutineManager.StopSWCoroutine(this, fadeRoutine);
        }

        fadeRoutine = TordeVia.SWCoroutineManager.StartSWCoroutine(this, FadeInOut(1, () =>
          {
              fadeRoutine = null;
          }));
    }


    /// <summary>
    /// Moves alpha each frame by TimerManager.deltaTime / fadeDuration, clamped to 0..1. With
    /// fadeDuration 3 and a 0.02 step, a full fade takes 150 frames, about 3 seconds. Any direction
    /// other than -1 fades up.
    /// </summary>
    System.Collections.IEnumerator FadeInOut(float direction, System.Action dispose = null)
    {
        if (direction == -1)
        {
            while (render.material.color.a > 0)
            {
                float alpha = Mathf.Max(render.material.color.a - (TimerManager.deltaTime / fadeDuration), 0);
                render.material.color = new Color(0, 0, 0, alpha);
                yield return null;
            }
        }
        else
        {
            while (render.material.color.a < 1)
            {
                float alpha = Mathf.Min(render.material.color.a + (TimerManager.deltaTime / fadeDuration), 1);
                render.material.color = new Color(0, 0, 0, alpha);
                yield return null;
            }
        }

        if (dispose != null)
        {
            dispose.Invoke();
        }

        fadeRoutine = null;
    }
}
