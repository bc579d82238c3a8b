/*
 * Supplies per-frame keyboard, mouse and scroll state through IPcInput, either straight from Unity
 * or from code that scripts the input. PcScriptedInput queues presses, releases and scroll, and
 * turns them into held, down and up sets only when BeginFrame runs, so BeginFrame must run once
 * per frame before any query. Pointer position is shared through the static PcPointer, which the
 * scripted input writes and callers read through Current.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SWFA.Port.PcControls
{
    public static class PcPointer
    {
        public static bool Overridden;
        public static Vector3 Position;

        /// <summary>
        /// Returns the stored Position only while Overridden is set, and the live Unity mouse
        /// position otherwise.
        /// </summary>
        public static Vector3 Current => Overridden ? Position : Input.mousePosition;
    }

    /// <summary>
    /// Passthrough to the real devices. Keys and scroll come from Unity, mouse buttons from the display plugin.
    /// </summary>
    public sealed class PcUnityInput : IPcInput
    {
        /// <summary>
        /// Nothing to prepare, since Unity refreshes its own key and scroll state each frame.
        /// </summary>
        public void BeginFrame()
        {
        }

        public bool GetKey(KeyCode key)
        {
            return Input.GetKey(key);
        }

        public bool GetKeyDown(KeyCode key)
        {
            return Input.GetKeyDown(key);
        }

        public bool GetKeyUp(KeyCode key)
        {
            return Input.GetKeyUp(key);
        }

        public bool GetMouseButton(int button)
        {
            return GalacticDisplay.GalacticDisplayPlugin.GameMouseButton(button);
        }

        public bool GetMouseButtonDown(int button)
        {
            return GalacticDisplay.GalacticDisplayPlugin.GameMouseDown(button);
        }

        public bool GetMouseButtonUp(int button)
        {
            return GalacticDisplay.GalacticDisplayPlugin.GameMouseUp(button);
        }

        public float Scroll => Input.mouseScrollDelta.y;

        public bool Focused => Application.isFocused;
    }

    /// <summary>
    /// Input fed by code. Queued changes are applied at the next BeginFrame, at most one change per key
    /// per frame; further changes to the same key wait for later frames.
    /// </summary>
    public sealed class PcScriptedInput : IPcInput
    {
        /// <summary>
        /// held lasts across frames, while down and up hold only the edges produced by the latest
        /// BeginFrame.
        /// </summary>
        private readonly HashSet<int> held = new HashSet<int>();
        private readonly HashSet<int> down = new HashSet<int>();
        private readonly HashSet<int> up = new HashSet<int>();
        private readonly List<KeyValuePair<int, bool>> queue = new List<KeyValuePair<int, bool>>();
        private float queuedScroll;
        private float scroll;

        /// <summary>
        /// Mouse buttons share the sets with keys under this offset, so button 1 is stored as
        /// 100001, far above any KeyCode value.
        /// </summary>
        private const int MouseBase = 100000;
        /// <summary>
        /// When set, BeginFrame copies its result into PcPointer.Position each frame.
        /// </summary>
        public System.Func<Vector3> Track;

        public void Press(KeyCode key)
        {
            queue.Add(new KeyValuePair<int, bool>((int)key, true));
        }

        public void Release(KeyCode key)
        {
            queue.Add(new KeyValuePair<int, bool>((int)key, false));
        }

        public void PressMouse(int button)
        {
            queue.Add(new KeyValuePair<int, bool>(MouseBase + button, true));
        }

        public void ReleaseMouse(int button)
        {
            queue.Add(new KeyValuePair<int, bool>(MouseBase + button, false));
        }

        /// <summary>
        /// Writes the shared position at once instead of queuing it, and PcPointer.Current reports
        /// it only while Overridden is set.
        /// </summary>
        public void MoveMouse(Vector3 screen)
        {
            PcPointer.Position = screen;
        }

        public void ScrollWheel(float delta)
        {
            // Deltas add up until the next BeginFrame, so 1.5 and -0.5 give a Scroll of 1 for that
            // frame.
            queuedScroll += delta;
        }

        public void BeginFrame()
        {
            if (Track != null)
            {
                PcPointer.Position = Track();
            }
            down.Clear();
            up.Clear();
            List<KeyValuePair<int, bool>> deferred = new List<KeyValuePair<int, bool>>();
            HashSet<int> changedThisTick = new HashSet<int>();
            foreach (KeyValuePair<int, bool> change in queue)
            {
                if (changedThisTick.Contains(change.Key))
                {
                    // A second change to the same key in one frame is kept for the next frame.
                    deferred.Add(change);
                    continue;
                }
                changedThisTick.Add(change.Key);
                if (change.Value)
                {
                    // Pressing a key that is already held adds no down edge. For example, Press(A)
                    // then Release(A) within one frame give held A and down A, the release waits,
                    // and the next frame gives up A.
                    if (held.Add(change.Key))
                    {
                        down.Add(change.Key);
                    }
                }
                else
                {
                    if (held.Remove(change.Key))
                    {
                        up.Add(change.Key);
                    }
                }
            }
            // Deferred changes keep their order and make up the whole queue for the next frame.
            queue.Clear();
            queue.AddRange(deferred);
            scroll = queuedScroll;
            queuedScroll = 0f;
        }

        public bool GetKey(KeyCode key)
        {
            return held.Contains((int)key);
        }

        public bool GetKeyDown(KeyCode key)
        {
            return down.Contains((int)key);
        }

        public bool GetKeyUp(KeyCode key)
        {
            return up.Contains((int)key);
        }

        public bool GetMouseButton(int button)
        {
            return held.Contains(MouseBase + button);
        }

        public bool GetMouseButtonDown(int button)
        {
            return down.Contains(MouseBase + button);
        }

        public bool GetMouseButtonUp(int button)
        {
            return up.Contains(MouseBase + button);
        }

        public float Scroll => scroll;

        /// <summary>
        /// Scripted input always reports focus.
        /// </summary>
        public bool Focused => true;

        public void ReleaseAll()
        {
            // Releases are only queued, so keys stay held until the next BeginFrame. A key with a
            // press already queued ahead of its release is released one frame later.
            foreach (int key in held)
            {
                queue.Add(new KeyValuePair<int, bool>(key, false));
            }
        }
    }
}
