/*
 * Shows a named object found under a UI root on a given layer and fades its UISprite alpha in or
 * out. The fade runs as a scene coroutine that keeps going after the action has already finished.
 */
using UnityEngine;
using System;
using System.Collections;
using HutongGames.PlayMaker;


namespace HutongGames.PlayMaker.Actions
{
    [Tooltip("Fade Effect Action Setting")]
    [ActionCategory("Starwars Spawn Entity")]
    public class FadeEffectAction : FsmStateAction
    {
        [Tooltip("Fade in time in seconds.")]
        [RequiredField]
        [HasFloatSlider(0f, 10f)]
        public FsmFloat time = 0.5f;
        public bool isFadeIn = true;

        [RequiredField]
        public string fadeObjectName = null;
        [RequiredField]
        public string LayerMaskName = null;

        public override void OnEnter()
        {
            // If either name is empty, nothing happens, but the state still finishes.
            if (string.IsNullOrEmpty(fadeObjectName) == false &&
                string.IsNullOrEmpty(LayerMaskName) == false)
            {
                GameObject go = Find(fadeObjectName, LayerMaskName);
                if (go != null)
                {
                    go.SetActive(true);

                    var UIspriteElement = go.GetComponent<UISprite>();

                    if (isFadeIn == true)
                    {
                        MainSystem.RunSceneCoroutine(UpdateIn(UIspriteElement, time.Value), null);
                    }
                    else
                    {
                        MainSystem.RunSceneCoroutine(UpdateOut(UIspriteElement, time.Value), null);
                    }
                }
            }
            
            this.Finish();
        }
		
		/// <summary>
		/// Searches only the direct children of each UI root whose layer matches, and returns the
		/// first name match or null.
		/// </summary>
		GameObject Find(string name, string layerMaskName)
		{
			for (int i = 0; i < UIRoot.list.Count; ++i)
			{
				if (UIRoot.list[i].gameObject.layer == LayerMask.NameToLayer(layerMaskName))
				{
					Transform transform = UIRoot.list[i].transform;

					for (int j = 0; j < transform.childCount; ++j)
					{
						Transform child = transform.GetChild(j);

						if (child.name == name)
							return child.gameObject;
					}
				}
			}

			return null;
		}

        /// <summary>
        /// Alpha rises by speed times the frame time each frame, with the frame time capped at 1/30
        /// s. Example: time 0.5 gives speed 2, about 0.033 per frame at 60 fps, so about 30 frames
        /// or 0.5 s. At 10 fps the cap gives 0.067 per frame, so 15 frames or 1.5 s.
        /// </summary>
        static IEnumerator UpdateIn(UISprite fadeObject, float time)
        {
            fadeObject.alpha = 0f;
            float speed = 1f / time;

            while (fadeObject.alpha < 1f)
            {
                yield return null;
                // The cap keeps a long frame from jumping the alpha, so a slow frame rate
                // stretches the fade.
                float num = (float)Mathf.Min((float)TimerManager.deltaTime, 1f / 30f) * speed;
                fadeObject.alpha += num; 
                if (fadeObject.alpha > 1f)
                {
                    fadeObject.alpha = 1f;
                }
            }
            yield break;
        }

        /// <summary>
        /// Mirrors UpdateIn: it starts fully opaque and steps down to exactly 0.
        /// </summary>
        static IEnumerator UpdateOut(UISprite fadeObject, float time)
        {
            fadeObject.alpha = 1f;
            float speed = 1f / time;


            while (fadeObject.alpha > 0f)
            {
                yield return null;
                float num = (float)Mathf.Min((float)TimerManager.deltaTime, 1f / 30f) * speed;
                fadeObject.alpha -= num; 
                if (fadeObject.alpha < 0f)
                {
                    fadeObject.alpha = 0f;
                }
            }
            yield break;
        }
    }
}
