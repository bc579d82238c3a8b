/*
 * A camera image effect that blends the rendered frame through the Hidden/BWDiffuse shader by
 * intensity. StartFadeIn jumps to full blend, holds it for fadeDuration, then eases to zero over
 * fadeDuration and disables itself. StartFadeOut holds at zero, then eases up to full blend and
 * stays on.
 */
using UnityEngine;
using System.Collections;
using TordeVia;

[ExecuteInEditMode]
public class BWEffect : MonoBehaviour
{
    public float fadeDuration = 3.0f;
    public float intensity = 0.0f;
    private Material material;
    private int matPropertyID;

    /// <summary>
    /// Starts disabled, so OnRenderImage does no work until a fade begins.
    /// </summary>
    void Awake()
    {
        intensity = 0.0f;
        material = new Material(Shader.Find("Hidden/BWDiffuse"));
        matPropertyID = Shader.PropertyToID("_bwBlend");
        enabled = false;
    }

    SWCoroutine fadeRoutine;

    public void StartFadeIn()
    {
        enabled = true;
        intensity = 1.0f;

        if (fadeRoutine != null)
        {
            SWCoroutineManager.StopSWCoroutine(this, fadeRoutine);
        }

        // Stops any running fade first, so two coroutines never adjust intensity at the same time.
        fadeRoutine = SWCoroutineManager.StartSWCoroutine(this, FadeInOut(-1.0f, () =>
        {
            enabled = false;
            fadeRoutine = null;
        }));
    }

    public void StartFadeOut()
    {
        enabled = true;
        intensity = 0.0f;

        if (fadeRoutine != null)
        {
            SWCoroutineManager.StopSWCoroutine(this, fadeRoutine);
        }

        fadeRoutine = SWCoroutineManager.StartSWCoroutine(this, FadeInOut(1.0f, () =>
        {
            fadeRoutine = null;
        }));
    }

    /// <summary>
    /// Example: with fadeDuration 3, the effect holds for 3 seconds, then changes intensity by
    /// deltaTime/3 each frame, taking about 3 seconds more. A direction of -1 counts down and any
    /// other value counts up, each clamped to 0..1.
    /// </summary>
    private IEnumerator FadeInOut(float direction, System.Action dispose = null)
    {
        yield return SWCoroutineManager.WaitSWCoroutine(this, fadeDuration);

        if (direction == -1.0f)
        {
            while (intensity > 0.0f)
            {
                intensity -= TimerManager.deltaTime / fadeDuration;
                intensity = Mathf.Max(intensity, 0.0f);
                yield return null;
            }
        }
        else
        {
            intensity += TimerManager.deltaTime / fadeDuration;
            intensity = Mathf.Min(intensity, 1.0f);

            while (intensity < 1.0f)
            {
                intensity += TimerManager.deltaTime / fadeDuration;
                intensity = Mathf.Min(intensity, 1.0f);
                yield return null;
            }
        }

        if (dispose != null) dispose();
        fadeRoutine = null;
    }

    /// <summary>
    /// At zero intensity the frame is copied unchanged. Above zero, intensity is clamped and passed
    /// to the shader's _bwBlend.
    /// </summary>
    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        if (intensity <= 0f)
        {
            Graphics.Blit(source, destination);
            return;
        }

        intensity = Mathf.Clamp01(intensity);

        material.SetFloat(matPropertyID, intensity);
        Graphics.Blit(source, destination, material);
    }
}
