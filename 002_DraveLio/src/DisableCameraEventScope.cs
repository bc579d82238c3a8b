/*
 * Keeps a static count of nested locks on UI camera events. Lock raises the count and returns a
 * value whose Dispose calls Release, so using blocks nest. Apply passes whether the count is zero
 * to EnableEventMask. Release never drops below zero, and with no UI camera the count resets to
 * zero.
 */
using UnityEngine;
using System;

public struct DisableCameraEventScope : IDisposable
{
    static int count = 0;

    public static DisableCameraEventScope Lock()
    {
        ++count;
        Apply();

        return new DisableCameraEventScope();
    }
    
    public void Dispose()
    {
        Release();
    }


    public static void Release()
    {
        --count;
        count = Mathf.Max(count, 0);
        Apply();
    }

    public static void Clear()
    {
        count = 0;
        Apply();
    }

    public static void Apply()
    {
        if (MainSystem.ui.camera != null)
        {
            MainSystem.ui.camera.EnableEventMask(!(count > 0));
        }
        else
        {
            count = 0;
        }
    }
}
