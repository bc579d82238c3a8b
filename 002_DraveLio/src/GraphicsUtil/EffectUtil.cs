/*
 * Spawns and controls particle effects through Unity's ParticleSystem API. Spawn hands its
 * arguments to SpawnCoroutine, which runs on MainSystem's coroutine runner. That coroutine waits
 * the delay, optionally clones the prefab, then places the effect, optionally stops and resizes
 * it, plays it and optionally schedules its destruction. The Stop, Play and Size helpers each act
 * on an array gathered with GetComponentsInChildren. GetMaxDuration supplies the lifetime used for
 * destruction in SpawnCoroutine and for deactivation in PlayByActive.
 */
using UnityEngine;
using System.Collections;

using TordeVia;

namespace GraphicsUtil
{
    /// <summary>
    /// @desc: 이펙트 Spawn 관련 유틸
    /// </summary>
    public static class EffectUtil
    {
        /// <summary>
        /// 해당 위치에 이펙트 스폰한다.
        /// </summary>
        /// <param name="effectGO">이펙트 GameObject</param>
        /// <param name="position">이펙트 포지션</param>
        /// <param name="localPos">position 이 로컬 좌표인지 여부</param>
        /// <param name="stop">이펙트 Stop 여부</param>
        /// <param name="startSizeX">이펙트 크기에 수치를 곱한다.</param>
        /// <param name="delay">딜레이</param>
        /// <param name="clone">이펙트 Clone 여부</param>
        /// <param name="destroy">이펙트 재생이 끝나면 Destroy 여부</param>
        /// <param name="parent">자식으로 붙일 게임오브젝트</param>
        public static void Spawn(GameObject effectGO, Vector3 position, bool localPos = false, bool stop = false, float startSizeX = 1, float delay = 0,
            bool clone = true, bool destroy = true, Transform parent = null)
        {
            // Returns at once, and all work, including the delay, happens later inside the
            // coroutine, so the caller never receives the spawned instance.
            MainSystem.RunSystemCoroutine(SpawnCoroutine(effectGO, position, localPos, stop, startSizeX, delay, clone, destroy, parent), null);
        }

        private static IEnumerator SpawnCoroutine(GameObject effectGO, Vector3 position, bool localPos = false, bool stop = false, float startSizeX = 1, float delay = 0,
            bool clone = true, bool destroy = true, Transform parent = null)
        {
            yield return MainSystem.WaitSystemCoroutine(delay);
            // Checked after the delay, so an effect destroyed while waiting is skipped instead of
            // being instantiated.
            if (effectGO == null) yield break;

            var go = effectGO;
            // With clone false the passed object itself is moved and played, and it is destroyed
            // when destroy is true.
            if (clone)
            {
                go = ResourceManager.Instantiate(effectGO);
            }

            var particleSystems = go.GetComponentsInChildren<ParticleSystem>();
            // Only objects with at least one active ParticleSystem in their hierarchy are
            // parented, positioned, played or scheduled for destruction, because
            // GetComponentsInChildren skips inactive children by default.
            if (particleSystems.Length > 0)
            {
                if (parent != null)
                {
                    // Parenting happens before positioning so that a local position is measured
                    // from the new parent.
                    go.transform.parent = parent;
                }

                if(localPos == true)
                {
                    go.transform.localPosition = position;
                }
                else
                {
                    go.transform.position = position;
                }

                if (stop)
                {
                    // Stopping first clears particles that are already running, so the following
                    // PlayRecursive restarts them from the beginning.
                    StopRecursive(particleSystems);
                }

                if (startSizeX != 1)
                {
                    // For example, a startSizeX of 2 turns a start size of 0.5 into 1.
                    SizeRecursive(particleSystems, startSizeX);
                }

				PlayRecursive(particleSystems);

                if (destroy)
                {
					// The lifetime is the longest system duration plus 0.1 seconds, so durations
					// of 1.5 and 2 give destruction 2.1 seconds after play.
					float max = GetMaxDuration(particleSystems) + 0.1f;
                    GameObject.Destroy(go, max);
                }
            }
        }

        /// <summary>
        /// 자식을 포함해서 파티클을 멈춘다.
        /// </summary>
        public static void StopRecursive(ParticleSystem[] particleSystems)
        {
            if(particleSystems == null || particleSystems.Length == 0)
            {
                return;
            }

            for (int i = 0; i < particleSystems.Length; i++)
            {
                // Systems that are not playing are left untouched, while playing ones are paused,
                // stopped and cleared so that no live particles stay visible.
                if (particleSystems[i].isPlaying)
                {
                    particleSystems[i].Pause();
                    particleSystems[i].Stop();
                    particleSystems[i].Clear();
                }
            }
        }

        /// <summary>
        /// 자식을 포함해서 파티클을 멈춘다.
        /// </summary>
        public static void StopRecursive(GameObject go)
        {
            if (go != null)
            {
                var particleSystems = go.GetComponentsInChildren<ParticleSystem>();
                StopRecursive(particleSystems);
            }
        }

        /// <summary>
        /// 자식을 포함해서 파티클을 재생한다.
        /// </summary>
        public static void PlayRecursive(ParticleSystem[] particleSystems)
        {
            if (particleSystems == null || particleSystems.Length == 0)
            {
                return;
            }

            for (int i = 0; i < particleSystems.Length; i++)
            {
                if (particleSystems[i].isPlaying == false)
                {
                    particleSystems[i].Play();
                }
            }
        }

        /// <summary>
        /// 자식을 포함해서 파티클을 재생한다.
        /// </summary>
        public static void PlayRecursive(GameObject go)
        {
            if (go != null)
            {
                var particleSystems = go.GetComponentsInChildren<ParticleSystem>();
                PlayRecursive(particleSystems);
            }
        }

        /// <summary>
        /// 파티클을 액티브(Disable > Enable) 시켜 재생한다.
        /// </summary>
        public static SWCoroutine PlayByActive(GameObject go)
        {
			if(go == null)
			{
				return null;
			}

			// Turning the object off and then on re-runs its enable-time behaviour, so systems set
			// to play on awake start again.
			go.SetActive(false);
			go.SetActive(true);

			var ps = go.GetComponentsInChildren<ParticleSystem>();
			// The hierarchy is deactivated again after its longest duration, and the returned
			// handle is that scheduled coroutine.
			return MainSystem.RunSystemCoroutine(DelayedSetActive(go, GetMaxDuration(ps), false), null);
        }

		public static IEnumerator DelayedSetActive(GameObject go, float delay, bool active)
		{
			if(go == null)
			{
				yield break;
			}

			yield return MainSystem.WaitSystemCoroutine(delay);

			go.SetActive(active);
		}

        /// <summary>
        /// 사이즈 수치를 곱한다.
        /// </summary>
        public static void SizeRecursive(ParticleSystem[] particleSystems, float sizeX)
        {
            // A factor of exactly 1 returns early because multiplying by it would change nothing.
            if(sizeX == 1 || particleSystems == null || particleSystems.Length == 0)
            {
                return;
            }

            for (int i = 0; i < particleSystems.Length; i++)
            {
                // The multiplication compounds, so two calls with 2 quadruple the original start
                // size.
                particleSystems[i].startSize *= sizeX;
            }
        }

        /// <summary>
        /// 이펙트의 최대 재생 시간을 리턴한다.
        /// </summary>
        public static float GetMaxDuration(ParticleSystem[] particleSystems)
        {
            if(particleSystems == null)
            {
                return 0;
            }

            if (particleSystems.Length == 0)
            {
                return 0;
            }

            var maxDuration = 0f;
            for (int i = 0; i < particleSystems.Length; i++)
            {
                maxDuration = Mathf.Max(maxDuration, particleSystems[i].duration);
            }

            return maxDuration;
        }
    }
}
