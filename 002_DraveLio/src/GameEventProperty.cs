using UnityEngine;

/// <summary>
/// 이벤트 property
/// </summary>
public class GameEventProperty : IProperty<int>
{
    public int EVENT_TYPE;                         // event type
    public string TITLE_KEY = null;                // title 키
    public string DESC_KEY = null;                 // desc 키
    /// <summary>
    /// Values per the field comment: 1 reward event, 2 package popup.
    /// </summary>
    public int EVENT_BUTTON;                       // event종류 1:보상이벤트 2:패키지팝업
    #region INTERFACE IMPLEMENT
    /// <summary>
    /// Rows are keyed by event type, so each type can have only one row.
    /// </summary>
    public int GetKey()
    {
        return EVENT_TYPE;
    }
    #endregion
}
