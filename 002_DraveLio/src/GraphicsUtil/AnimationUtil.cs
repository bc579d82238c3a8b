/*
 * Plays a named clip on a GameObject's legacy Animation component at a given speed.
 */
using UnityEngine;

namespace GraphicsUtil
{
    /// <summary>
    /// @desc: 애니메이션 처리 관련 유틸
    /// </summary>
    public static class AnimationUtil
    {
        public static void Play(GameObject go, string clipName, float speed)
        {
            var animation = go.GetComponent<Animation>();
            // Does nothing when the component or the clip is missing, so unknown clip names raise
            // no error.
            if (animation != null && animation.GetClip(clipName) != null)
            {
                animation[clipName].speed = speed;
                animation.Play(clipName);
            }
        }
    }
}
