/*
 * Base for chat list entries holding node, prefab type and size; UpdateUI does nothing here.
 */
using UnityEngine;

namespace ClanUI
{
    public class UIChatScrollItem : MonoBehaviour
    {
        public ChatNode item = null;
        public ChatPrefabType type;

        public float height = 0;
        public float width = 0;


        public virtual void UpdateUI(ChatDisplayInfo info) { }
    }
}
