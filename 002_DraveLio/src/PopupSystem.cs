using UnityEngine;


/// <summary>
/// Popup system.
/// </summary>
public class PopupSystem : MonoBehaviour
{
    /// <summary>
    /// The type of the popup.
    /// </summary>
    public enum ePopupType
    {
        /// <summary>
        /// UNDEFINE is placed last so it can serve as a count or sentinel after the real types.
        /// </summary>
        GameResult,
        UNDEFINE,
    }

    [SerializeField]
    protected GameObject m_ObjectRoot = null;

    /// <summary>
    /// Gets a value indicating whether this instance is visible.
    /// </summary>
    /// <value><c>true</c> if this instance is visible; otherwise, <c>false</c>.</value>
    public bool IsVisible { get { return m_ObjectRoot.activeSelf; } }

    // Use this for initialization
    void Start()
    {
        // The root starts inactive, so IsVisible is false until it is shown.
        m_ObjectRoot.SetActive(false);
    }

    /// <summary>
    /// Opens the popup.
    /// </summary>
    public virtual void OpenPopup()
    {        

    }
  
    /// <summary>
    /// Closes the popup.
    /// </summary>
    public virtual void ClosePopup()
    {

    }
}
