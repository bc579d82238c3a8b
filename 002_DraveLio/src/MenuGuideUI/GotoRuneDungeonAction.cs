/*
 * Opens deck editing for the first rune dungeon in the rune dungeon lobby, and keeps the guide's
 * coroutine running until that transition reports done.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TordeVia;

namespace MenuGuideUI
{
    public class GotoRuneDungeonAction : BaseAction
    {
        [SerializeField] MenuGuidePopup popup;
        [SerializeField] Page currentPage;

        public override Coroutine DoAction()
        {
            return StartCoroutine(GotoRuneDungeonDeckEdit());
        }

        IEnumerator GotoRuneDungeonDeckEdit()
        {
            RuneDungeonLobby runeDungeonLobby = MainSystem.ui.Get<RuneDungeonLobby>();
            if (null != runeDungeonLobby)
            {
                // Always uses entry 0 of runeDungeonList. With no lobby or a null routine, the
                // coroutine ends after one frame.
                SWCoroutine routine = runeDungeonLobby.runeDungeonList[0].GotoRunDungeonDeckEdit();
                if(null != routine)
                {
                    while(!routine.IsDone)
                    {
                        yield return null;
                    }
                }
            }

            yield return null;
        }
    }
}
