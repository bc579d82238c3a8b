/*
 * Pairs a logical chat index with a pooled GameObject and its UIChatScrollItem. Setting Index
 * rebinds the node and the scroll item to each other.
 */
using UnityEngine;

namespace ClanUI
{
    public class ChatNode
    {
        private int nIndex;
        public int Index
        {
            get { return nIndex; }
            set
            {
                // Binding happens only when the index actually changes and Target is already set,
                // so Target has to be assigned before Index.
                if (value != nIndex)
                {
                    nIndex = value;
                    if (null != Target)
                    {
                        var tmp = Target.GetComponent<UIChatScrollItem>();
                        // Links both ways: the scroll item points to this node, and this node
                        // caches the scroll item.
                        tmp.item = this;
                        item = tmp;
                    }
                }
            }
        }

        private GameObject target;
        public GameObject Target
        {
            get { return target; }
            set { target = value; }
        }

        public UIChatScrollItem item;

        public ChatNode()
        {
            // -1 marks an unassigned node, so a first assignment of 0 still counts as a change and
            // triggers binding.
            nIndex = -1;
            target = null;
        }
    }
}
