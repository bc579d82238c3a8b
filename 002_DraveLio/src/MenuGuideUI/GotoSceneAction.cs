/*
 * Sends the player to the scene named in a banner parameter entry, then reattaches the guide
 * popup. LinkedActionProc decides whether a load is needed and waits for it. LoadNextSceneAync
 * runs the fade and the level load with camera events disabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TordeVia;

namespace MenuGuideUI
{
    public class GotoSceneAction : BaseAction
    {
        [SerializeField]
        MenuGuidePopup popup;
        [SerializeField]
        int paramiterKey;
        
		public override Coroutine DoAction()
        {
            return StartCoroutine( LinkedActionProc() );           
        }

        IEnumerator LinkedActionProc()
        {
            BannerParametersData paramiterData = GameBridge.GetBannerParameterData( paramiterKey );

            // An empty scene name, or the scene already being open, skips both the load and the
            // reattach; the coroutine just ends after a frame.
            if ( paramiterData.SCENE != string.Empty && !MainSystem.GetCurScene().Equals( paramiterData.SCENE ) )
            {
                SWCoroutine coroutine = MainSystem.RunSystemCoroutine( LoadNextSceneAync( paramiterData.SCENE, paramiterData.SCENE_TAB ), null );

                while ( coroutine != null && !coroutine.IsDone )
                    yield return null;

                popup.AttachToScene();
            }

            yield return null;
        }

        IEnumerator LoadNextSceneAync(string scene, string tab)
        {
            // The scope keeps camera events off until both the fade and the level load have
            // finished.
            using (DisableCameraEventScope tempVar = DisableCameraEventScope.Lock())
            {
                yield return Loading.FadeInTransition(0.0f, 0.5f, true);
                yield return MainSystem.RunSystemCoroutine(MainSystem.FadeLevel(scene, tab), null);
            }
        }
    }
}
