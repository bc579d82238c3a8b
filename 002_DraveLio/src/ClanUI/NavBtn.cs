/*
 * Jump button over a chat scroll view for one kind of message, Battle or Donation, placed at the
 * upper or lower edge. UpdateButton finds the entry for its type, takes the count and target index
 * for its edge, and hides itself when the count is zero. A click scrolls the view to the stored
 * index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ClanUI
{
    public class NavBtn : MonoBehaviour
    {
        public enum Type
        {
            Battle,
            Donation,
            MAX,
        }

        private enum Anchor
        {
            Upper,
            Lower,
        }

        /// <summary>
        /// Counts and target indices for one message type, split between the upper and lower edge.
        /// </summary>
        public class Param
        {
            public Type type;
            public int upperIndex;
            public int lowerIndex;
            public int upperCount;
            public int lowerCount;
        }

        [SerializeField]
        private UIChatScrollView scrollView;
        [SerializeField]
        private Type type;
        [SerializeField]
        private Anchor anchor;
        [SerializeField]
        private UITable table;
        [SerializeField]
        private UILabel buttonLabel;

        /// <summary>
        /// Stays -1 until UpdateButton finds an entry of this type.
        /// </summary>
        private int index = -1;

        public void Disable()
        {
            NGUITools.SetActiveSelf(gameObject, false);
        }

        public void UpdateButton(List<Param> paramList)
        {
            if (null == paramList)
                return;

            for (int i = 0; i < paramList.Count; ++i)
            {
                // The loop does not stop on a match, so the last entry of this type wins.
                if (paramList[i].type == type)
                {
                    Param param = paramList[i];
                    int count = 0;
                    if (anchor == Anchor.Upper)
                    {
                        count = param.upperCount;
                        this.index = param.upperIndex;
                    }
                    else if (anchor == Anchor.Lower)
                    {
                        count = param.lowerCount;
                        this.index = param.lowerIndex;
                    }
                    NGUITools.SetActiveSelf(gameObject, (0 < count));
                    if (0 < count)
                    {
                        buttonLabel.text = count.ToString();
                        if (null != table)
                        {
                            table.Reposition();
                        }
                    }
                }
            }
        }

        public void OnClickBtn()
        {
            // The second argument is true only for the upper button.
            scrollView.GoToIndex(index, (anchor == Anchor.Upper));
        }
    }
}
