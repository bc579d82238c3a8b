/*
 * A menu-guide step that waits for time seconds using SWCoroutineManager.WaitForSeconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MenuGuideUI
{
    public class WaitAction : BaseAction
    {
        [SerializeField]
        private float time;

        /// <summary>
        /// Returning the started coroutine lets the guide sequence yield on it until the wait has
        /// elapsed.
        /// </summary>
        public override Coroutine DoAction()
        {
            return StartCoroutine(WaitAsync());
        }

        IEnumerator WaitAsync()
        {
            yield return StartCoroutine(TordeVia.SWCoroutineManager.WaitForSeconds(time));
        }
    }
}
