/*
 * Base behaviour for popup content that lives under a PopupItem. SetParent must run before Start,
 * Update or any pass-through member, because they all read the parent. Start shifts child panel
 * depths by the parent's depth, Update keeps anchor targets aligned while the parent tweens, and
 * closing goes through the main UI popup stack.
 */
using System.Collections;
using UnityEngine;

public class BasePopup : MonoBehaviour
{
    #region Variables
    protected PopupItem parent;
    [SerializeField]
    protected Transform[] guideAnchorPoints;
    public bool IsClosed { get { return this.parent.IsClosed; } }

    [SerializeField]
    protected UIRect[] anchorTarget;

    [SerializeField]
    protected UIPanel[] childPanelList;
    #endregion

    public int SortOrder { get { return this.parent.SortOrder; } set { this.parent.SortOrder = value; } }
    public bool IsPlayTween() { return this.parent.IsPlayTween(); }

    bool isUpdateAnchor = true;

    public void SetParent(PopupItem _item)
    {
        this.parent = _item;
    }

    public void HidePopupRoot(bool isHide = true)
    {
        this.parent.HidePopupRoot(isHide);
    }

    public PopupItem GetParent()
    {
        return this.parent;
    }

    public virtual void OnCloseClick()
    {
        this.Close();
    }

    /// <summary>
    /// Closes the parent and plays its child UIPlaySound if one exists. When the parent reports
    /// that nothing closed, a quit popup opens instead, and the back press still counts as handled.
    /// </summary>
    public virtual bool OnBackButton()
    {
        bool result = this.parent.Close();
        var playSound = this.parent.GetComponentInChildren<UIPlaySound>();
        if(playSound)
        {
            playSound.Play();
        }
        if(result == false)
        {
            MainSystem.ui.main.Popup.CreateQuitPopup();
            result = true;
        }

        return result;
    }

    public virtual bool Close()
    {
        MainSystem.ui.main.Popup.PopPopup(this.parent);
        return true;
    }

    public virtual void SetAnchor(GameObject _parent)
    {
        for (int i = 0; i < this.anchorTarget.Length; ++i)
        {
            this.anchorTarget[i].SetAnchor(_parent);
        }
    }

    public void Update()
    {
        // Unity's bool conversion also treats a destroyed parent as absent.
        if (!(bool)this.parent)
        {
            return;
        }

        bool isPlayTween = this.parent.IsPlayTween();
        // Anchors refresh on the first frame, on every frame a tween plays, and on one frame after
        // it stops. While a tween plays the flag is stored true, so the first frame after it
        // updates once more and then stores false.
        if (isUpdateAnchor | isPlayTween)
        {
            for (int i = 0; i < this.anchorTarget.Length; ++i)
            {
                this.anchorTarget[i].UpdateAnchors();
            }

            isUpdateAnchor = isPlayTween;
        }
    }

    public virtual void Start()
    {
        for (int i = 0, length = this.childPanelList.Length; i < length; ++i)
        {
            // Adds to the serialized depth, so each child panel ends up offset by the parent's
            // depth.
            this.childPanelList[i].depth += this.parent.Depth;
        }
    }

    /// <summary>
    /// The default open waits 0.2 seconds on this object and then one more frame.
    /// </summary>
    public virtual IEnumerator OpenPopupAsync(string parameter)
    {
        yield return TordeVia.SWCoroutineManager.WaitSWCoroutine(this.gameObject, 0.2f);
        yield return null;
    }

    public Transform GetGuideAnchorPoint(int index)
    {
        if (index >= this.guideAnchorPoints.Length)
        {
            return null;
        }

        return this.guideAnchorPoints[index];
    }
}
