/*
 * Exposes an inspector-assigned array of chat scroll items by index.
 */
using UnityEngine;


namespace ClanUI
{
    public class ChatItemContainer : MonoBehaviour
    {
        [SerializeField] UIChatScrollItem[] itemList;

        public UIChatScrollItem this[int _index]
        {
            get { return itemList[_index]; }
        }
    }
}
