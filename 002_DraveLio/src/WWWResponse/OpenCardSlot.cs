/*
 * Serializable response that declares no fields beyond those of Empty.
 */
using System;

namespace WWWResponse
{
    [Serializable]
    public class OpenCardSlot : Empty
    {
        #region LOAD_PARAM
        #endregion LOAD_PARAM
    }
}
