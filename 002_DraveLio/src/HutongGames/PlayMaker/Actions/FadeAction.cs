/*
 * Starts a screen fade in or out over time.Value seconds and finishes at once, without waiting for
 * the fade to end.
 */
using UnityEngine;
using System;
using HutongGames.PlayMaker;


namespace HutongGames.PlayMaker.Actions
{
    [Tooltip("Fade Action Setting")]
    [ActionCategory("Starwars Spawn Entity")]
    public class FadeAction : FsmStateAction
    {
        [Tooltip("Fade in time in seconds.")]
        [RequiredField]
        [HasFloatSlider(0f, 10f)]
        public FsmFloat time = 0.5f;
        public bool isFadeIn = true;


        public override void OnEnter()
        {
            if (isFadeIn == true)
            {
                Loading.FadeInTransition(0, time.Value);
            }
            else
            {
                Loading.FadeOutTransition(0, time.Value);
            }

            this.Finish();
        }
    }
}
