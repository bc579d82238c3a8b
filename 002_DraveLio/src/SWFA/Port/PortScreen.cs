/*
 * Keeps the UI layout from getting narrower than 4:3. The helpers compute the aspect, the active
 * height and the canvas size with that floor. After the first scene load, a persistent watcher
 * reads MainSystem's default screen size. On screens narrower than 4:3, it writes the widened
 * canvas size into MainSystem.SCREEN_PIXEL_SIZE.
 */
using UnityEngine;

namespace SWFA.Port
{
    // 4:3 floor for the fit-height layout of screens narrower than 4:3.
    public static class PortScreen
    {
        public const float MinLayoutAspect = 4f / 3f;

        public static float LayoutAspect(float width, float height)
        {
            // Zero, negative or NaN sizes give the 4:3 floor. For example, 1000x1000 gives 4/3,
            // while 1920x1080 keeps 1.78.
            if (!(width > 0f) || !(height > 0f))
            {
                return MinLayoutAspect;
            }
            return Mathf.Max(width / height, MinLayoutAspect);
        }

        // True for screens no wider than 4:3.
        public static bool AtMost4By3(float width, float height)
        {
            // The 0.001 margin lets exact 4:3, such as 1024x768, pass despite float rounding; zero
            // sizes give false.
            return width > 0f && height > 0f && width / height <= MinLayoutAspect + 0.001f;
        }

        // Returns manualHeight unchanged at 4:3 and wider.
        public static int FitHeightActiveHeight(int manualHeight, Vector2 screenSize)
        {
            if (!(screenSize.x > 0f) || !(screenSize.y > 0f))
            {
                return manualHeight;
            }
            float aspect = screenSize.x / screenSize.y;
            if (!(aspect < MinLayoutAspect))
            {
                return manualHeight;
            }
            // Scales the height up so a 4:3 width fits. For example, 900 on a square screen gives
            // round(900*1.333/1) = 1200.
            return Mathf.RoundToInt(manualHeight * MinLayoutAspect / aspect);
        }

        // Canvas size for a fit-height panel.
        public static Vector2 FitHeightCanvas(float width, float height, float manualHeight)
        {
            // Expects positive sizes. Below 4:3 the width always comes out as manualHeight*4/3.
            // For example, 1200x1000 with 900 gives h = 1000 and a 1200x1000 canvas.
            float aspect = width / height;
            float h = aspect < MinLayoutAspect ? manualHeight * MinLayoutAspect / aspect : manualHeight;
            return new Vector2(h * aspect, h);
        }

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        private static void Init()
        {
            GameObject o = new GameObject("SWFA screen");
            Object.DontDestroyOnLoad(o);
            o.AddComponent<Watcher>();
        }

        // Re-checks the screen size twice a second.
        private sealed class Watcher : MonoBehaviour
        {
            private float nextCheck;

            private void Update()
            {
                // Unscaled time keeps the checks going while timeScale is 0.
                if (Time.unscaledTime < nextCheck)
                {
                    return;
                }
                nextCheck = Time.unscaledTime + 0.5f;
                if (MainSystem.defaultScreenWidth <= 0 || MainSystem.defaultScreenHeight <= 0)
                {
                    return;
                }
                int width = MainSystem.defaultScreenWidth;
                int height = MainSystem.defaultScreenHeight;
                // Only narrower screens are handled; at 4:3 and wider, SCREEN_PIXEL_SIZE is left
                // as it is. The 900 below is the manual height used for the canvas.
                if ((float)width / height < MinLayoutAspect)
                {
                    Vector2 target = FitHeightCanvas(width, height, 900f);
                    // Written only when the size differs from the current value.
                    if (MainSystem.SCREEN_PIXEL_SIZE != target)
                    {
                        MainSystem.SCREEN_PIXEL_SIZE = target;
                    }
                }
            }
        }
    }
}
