/*
 * Places the target transform on the rune dungeon lobby entry at the configured index; a null
 * entry leaves the target where it is.
 */
using UnityEngine;

namespace MenuGuideUI
{
    public class LocateAtRuneDungeonItem : BaseAction
    {
        [SerializeField] Transform target;
        [SerializeField] int index;

        public override Coroutine DoAction()
        {
            RuneDungeonLobby lobby = MainSystem.ui.Get<RuneDungeonLobby>();
            RuneDungeonListItem dungeonItem = lobby.GetRuneDungeonItem(index);

            if(null != dungeonItem)
            {
                target.position = dungeonItem.transform.position;
            }

            return null;
        }
    }
}
