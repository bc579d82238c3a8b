using UnityEngine;

namespace SWFA.Port.PcControls
{
    /// <summary>
    /// The keyboard and mouse as the control driver reads them: the real devices
    /// (PcUnityInput) or keys fed by code (PcScriptedInput). BeginFrame runs once per frame,
    /// before any query of that frame.
    /// </summary>
    public interface IPcInput
    {
        void BeginFrame();
        bool GetKey(KeyCode key);
        bool GetKeyDown(KeyCode key);
        bool GetKeyUp(KeyCode key);
        bool GetMouseButton(int button);
        bool GetMouseButtonDown(int button);
        bool GetMouseButtonUp(int button);
        /// <summary>This frame's wheel delta; positive scrolls up.</summary>
        float Scroll { get; }
        /// <summary>Whether the game window has the focus.</summary>
        bool Focused { get; }
    }
}
