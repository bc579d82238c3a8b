/*
 * Serializable response holding one PickWinnerList.Event as pick_event.
 */
using System;

namespace WWWResponse
{
    [Serializable]
    public class PickWinnerChoose : Empty
    {
        #region LOAD_PARAM
        public PickWinnerList.Event pick_event;
        #endregion LOAD_PARAM
    }
}
