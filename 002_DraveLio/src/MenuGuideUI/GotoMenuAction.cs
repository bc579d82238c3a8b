/*
 * Switches the global menu to the configured entry and, once the switch finishes, reattaches the
 * guide popup to the scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TordeVia;

namespace MenuGuideUI
{
    public class GotoMenuAction : BaseAction
    {
        [SerializeField]
        MenuGuidePopup popup;
        [SerializeField]
		GlobalMenuEnum menu;
		
		public override Coroutine DoAction()
		{
            return StartCoroutine( MoveToMenuAsync() );
        }

        IEnumerator MoveToMenuAsync()
        {
            SWCoroutine coroutine = MainSystem.ui.main.Menu.MoveTo( menu );
            // A null coroutine means there is nothing to wait for, so the popup is reattached at
            // once.
            while ( null != coroutine && !coroutine.IsDone )
            {
                yield return null;
            }

            popup.AttachToScene();
        }
    }
}
