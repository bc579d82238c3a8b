// ------------------------------------------------------------------
// 
// Capture screeen
// 
// ------------------------------------------------------------------

using System.Collections;
using UnityEngine;
using System;

public class CaptureTexture : IDisposable
{
    public Texture2D texture;

    public CaptureTexture()
    {
        // Uses the smallest power of two that is at least the larger of Screen.width and
        // Screen.height, capped at 4096. A largest side of 1080 gives 2048.
        int size = 2;
        
        while (size < Mathf.Max(Screen.width, Screen.height))
        {
            size *= 2;
            
            if (size >= 4096)
                break;
        }
        
        texture = new Texture2D(size, size, TextureFormat.RGB24, false);
    }

    private void Dispose(bool isDisposing)
    {
        if (isDisposing)
        {
            // Frees the native texture. There is no finalizer, so it is freed only when Dispose is
            // called.
            UnityEngine.Object.DestroyImmediate(this.texture);
        }
    }

    public void Dispose()
    {
        this.Dispose(true);   
        GC.SuppressFinalize(this);
    }

    public void Capture()
    {
        // Returns at once, and the texture is filled later in the same frame.
        MainSystem.ui.current.StartCoroutine(this.DrawBackbuff());
    }

    private IEnumerator DrawBackbuff()
    {
        // ReadPixels has to wait until rendering is finished so that it reads the completed frame.
        yield return new WaitForEndOfFrame();
        this.texture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        this.texture.Apply();
    }
}
