// Stands in for Unity's Animation, AnimationState, AnimationClip, Animator and ParticleSystem:
// no pose or particle is computed; states keep their time, speed and weight and advance on the
// player loop's clock, so "is playing" ends when a clip's length has passed.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
    public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

    public class AnimationClip : Object
    {
        public float length { get; set; }
        public float frameRate { get; set; } = 60f;
        public WrapMode wrapMode { get; set; }
        public bool legacy { get; set; } = true;
    }

    public class AnimationState
    {
        internal float startedAt;
        internal bool playing;
        public AnimationClip clip { get; internal set; }
        public string name { get; set; }
        public bool enabled { get => playing; set => playing = value; }
        public float speed { get; set; } = 1f;
        public float weight { get; set; } = 1f;
        public int layer { get; set; }
        public WrapMode wrapMode { get; set; }
        public float length => clip != null ? clip.length : 0f;
        public float time { get => playing ? (Time.time - startedAt) * speed : 0f; set => startedAt = Time.time - (speed == 0f ? 0f : value / speed); }
        internal bool Running => playing && (wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong || wrapMode == WrapMode.ClampForever || speed == 0f || Math.Abs(time) < length);
    }

    public class Animation : Behaviour
    {
        readonly List<AnimationState> states = new List<AnimationState>();
        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }
        public AnimationState this[string name] => states.FirstOrDefault(s => s.name == name);
        public bool isPlaying => states.Any(s => s.Running);
        public AnimationClip GetClip(string name) => this[name]?.clip;
        public void AddClip(AnimationClip clip, string newName)
        {
            RemoveClip(newName);
            states.Add(new AnimationState { clip = clip, name = newName, wrapMode = clip.wrapMode != WrapMode.Default ? clip.wrapMode : wrapMode });
        }
        public void RemoveClip(string clipName) => states.RemoveAll(s => s.name == clipName);
        public bool Play() => clip != null ? Play(clip.name) : states.Count > 0 && Play(states[0].name);
        public bool Play(string animation) => Play(animation, PlayMode.StopSameLayer);
        public bool Play(string animation, PlayMode mode)
        {
            AnimationState s = this[animation];
            if (s == null) return false;
            foreach (AnimationState o in states) if (o != s && (mode == PlayMode.StopAll || o.layer == s.layer)) o.playing = false;
            s.playing = true; s.startedAt = Time.time;
            return true;
        }
        /// <summary>
        /// Plays the clip at once and ignores the queue mode, whereas Unity's PlayQueued waits for
        /// the other animations to finish and returns a copy of the state.
        /// </summary>
        public AnimationState PlayQueued(string animation, QueueMode queue) { Play(animation); return this[animation]; }
        /// <summary>
        /// The fade length is ignored and the clip starts at full weight, whereas Unity blends it
        /// in over fadeLength seconds.
        /// </summary>
        public AnimationState CrossFadeQueued(string animation, float fadeLength = 0.3f, QueueMode queue = QueueMode.CompleteOthers) => PlayQueued(animation, queue);
        public void Stop() { foreach (AnimationState s in states) s.playing = false; }
        /// <summary>
        /// Empty here, while Unity's Sample applies the current state of every playing clip to the
        /// object.
        /// </summary>
        public void Sample() { }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
        public float speed { get; set; } = 1f;
        public bool isInitialized => gameObject != null && gameObject.activeInHierarchy;
        public static int StringToHash(string name) { unchecked { int h = (int)2166136261; foreach (char c in name) h = (h ^ c) * 16777619; return h; } }
        /// <summary>
        /// Triggers are only stored here and no state machine reads them, while in Unity a trigger
        /// drives the controller's transitions.
        /// </summary>
        public void SetTrigger(string name) => parameters[StringToHash(name)] = true;
    }

    public class ParticleSystem : Component
    {
        float startedAt = -1f;
        public struct MainModule
        {
            internal ParticleSystem ps;
            public float duration { get => ps.dur; set => ps.dur = value; }
            public bool loop { get => ps.loop; set => ps.loop = value; }
            public int maxParticles { get => ps.maxParticles; set => ps.maxParticles = value; }
            public float startDelayMultiplier { get => ps.startDelay; set => ps.startDelay = value; }
        }
        internal float dur = 5f, speed = 1f;
        public float duration => dur;
        public bool loop { get; set; } = true;
        public bool playOnAwake { get; set; } = true;
        internal float startDelay;
        public int maxParticles { get; set; } = 1000;
        public Color startColor { get; set; } = Color.white;
        public float startRotation { get; set; }
        public float startSize { get; set; } = 1f;
        public MainModule main => new MainModule { ps = this };
        public bool isPlaying => startedAt >= 0f && (loop || (Time.time - startedAt) * speed < duration);
        public bool isPaused { get; private set; }
        IEnumerable<ParticleSystem> Tree(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        public void Play() => Play(true);
        public void Play(bool withChildren) { foreach (ParticleSystem p in Tree(withChildren)) { p.startedAt = Time.time; p.isPaused = false; } }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren) { foreach (ParticleSystem p in Tree(withChildren)) p.startedAt = -1f; }
        public void Pause() => Pause(true);
        public void Pause(bool withChildren) { foreach (ParticleSystem p in Tree(withChildren)) p.isPaused = true; }
        public void Clear() => Clear(true);
        /// <summary>
        /// Does nothing here, whereas Unity's Clear removes every particle already emitted.
        /// </summary>
        public void Clear(bool withChildren) { }
        public bool IsAlive(bool withChildren) => Tree(withChildren).Any(p => p.isPlaying);
    }
}
