/*
 * Reward payload with one extra int, win_faction.
 */
using System;

namespace WWWResponse
{
    [Serializable]
    public class PickWinnerReward : Reward
    {
        #region LOAD_PARAM
        public int win_faction;
        #endregion LOAD_PARAM
    }
}
