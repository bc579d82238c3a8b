/// <summary>
/// Attaching this script to a UI element makes it follow the specified target.
/// </summary>
[UnityEngine.AddComponentMenu("NGUI/Ext/Follow Target")]
public class UIFollowTarget : UnityEngine.MonoBehaviour
{
    public UnityEngine.Transform   target;
    public UnityEngine.Camera      gameCamera;
    UnityEngine.Transform   cameraTransform;
    public UnityEngine.Camera      uiCamera;
    /// <summary>
    /// When greater than zero, OnUpdate shrinks the element with distance as min(1, scalingFactor /
    /// distance). For example, 10 at a distance of 20 gives 0.5, and at 5 it stays 1.
    /// </summary>
    public float      scalingFactor;
    UnityEngine.Transform   mTrans;

    public delegate void OnVisibleChanged(bool isVisible);

    public enum VisibleOption : int
    {
        AlwaysShow,    // 总是显示
        AlwaysHide,    // 总是隐藏
        CheckVisible,  // 跟随对象显示或在屏幕内时才显示
        CheckAndFakeHide,  // 在跟随对象隐藏或者不在屏幕内，则将头顶挪到不可见位置
    }

    public VisibleOption visibleOption = VisibleOption.CheckVisible;

    /// <summary>
    /// Whether the children are currently active. In CheckAndFakeHide mode this stays true while
    /// the element is parked off-screen.
    /// </summary>
    bool mIsVisible;
    /// <summary>
    /// The true visibility in CheckAndFakeHide mode, so that onVisibleChanged can report real
    /// changes even while mIsVisible stays true.
    /// </summary>
    bool mIsVisibleReal;

    public float   height;
    [UnityEngine.HideInInspector]
    public OnVisibleChanged onVisibleChanged;

    /// <summary>
    /// Kept in sync with height by Start and SetHeight, and read by CalcViewPoint each frame.
    /// </summary>
    UnityEngine.Vector3 offset = UnityEngine.Vector3.zero;

    void Awake () { mTrans = transform; }

    /// <summary>
    /// Start hidden whenever this object is enabled.
    /// </summary>
    void OnEnable ()
    {
        // OnEnable runs before Start, so every enable deactivates the children and invokes
        // onVisibleChanged(false) before any position is known.
        SetVisible(false);
    }

    /// <summary>
    /// Cache the transform and the camera.
    /// </summary>
    void Start ()
    {
        if (target != null)
        {
            if (gameCamera == null)
            {
                gameCamera = NGUITools.FindCameraForLayer(target.gameObject.layer);
            }
            if (uiCamera == null)
            {
                uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
            }
            // Cached for the camera-to-target distance used by OnUpdate.
            cameraTransform = gameCamera.transform;
            SetVisible(false);
        }
        else
        {
            // No target specified -- this script is now useless.
            enabled = false;
        }

        offset = new UnityEngine.Vector3(0f, height, 0f);
    }

    void SetVisible(bool val)
    {
        mIsVisible = val;

        // Toggle the object visibility
        for (int i = 0, imax = mTrans.childCount; i < imax; ++i)
        {
            // Children are toggled with a plain SetActive while a UnitPreviewGame UI exists, and
            // through NGUITools.SetActive otherwise.
            if (MainSystem.ui.Get<UnitPreviewGame>() != null)
            {
                mTrans.GetChild(i).gameObject.SetActive(val);
            }
            else
            {
                NGUITools.SetActive(mTrans.GetChild(i).gameObject, val);
            }
        }

        // Revealed children are placed at the target's current viewport point at once, rather than
        // waiting for the next LateUpdate.
        if (val)
        {
            // Calculate the screen position
            UnityEngine.Vector3 worldPos = target.position + new UnityEngine.Vector3(0f, height, 0f);
            UnityEngine.Vector3 pos = gameCamera.WorldToViewportPoint(worldPos);
            // Update the position
            UpdatePosition(pos);
        }

        // Fires on every call, so in CheckAndFakeHide mode it also reports true when the element
        // is only parked off-screen.
        if (onVisibleChanged != null)
        {
            onVisibleChanged(val);
        }
    }

    public void SetHeight(float height)
    {
        this.height = height;
        offset = new UnityEngine.Vector3(0f, height, 0f);
    }

    public bool IsVisible()
    {
        return mIsVisible;
    }

    private UnityEngine.Vector3 CalcViewPoint()
    {
        return gameCamera.WorldToViewportPoint(target.position + offset);
    }

    /// <summary>
    /// Update the position of the HUD object every LateUpdate().
    /// </summary>
    void LateUpdate ()
    {
        // Does nothing until both the target and the game camera are set.
        if (null == target || null == gameCamera)
            return;

        bool isVisible = true;
        UnityEngine.Vector3 pos = UnityEngine.Vector3.zero;
        switch (visibleOption)
        {
            case VisibleOption.AlwaysShow:
                pos = CalcViewPoint();
                isVisible = true;
                break;

            case VisibleOption.AlwaysHide:
                isVisible = false;
                break;

            case VisibleOption.CheckVisible:
            case VisibleOption.CheckAndFakeHide:
                // Uses activeSelf on this object and on the target, so inactive parents are not
                // taken into account.
                isVisible = gameObject.activeSelf;
                if (!target.gameObject.activeSelf)
                {
                    isVisible = false;
                }
                if (isVisible)
                {
                    pos = CalcViewPoint();
                    // A z of zero or less means the point is at or behind the camera, and x or y
                    // outside 0..1 means it is off-screen. For example, (1.2, 0.5, 10) counts as
                    // hidden.
                    if (pos.z <= 0 || pos.x < 0 || pos.x > 1 || pos.y < 0 || pos.y > 1)
                    {
                        isVisible = false;
                    }
                }
                break;
        }

        bool realVisible = isVisible;
        // Instead of deactivating, the children stay active and are moved to the viewport point
        // (1e7, 1e7, 1e7), far outside the visible area.
        if (visibleOption == VisibleOption.CheckAndFakeHide && !realVisible)
        {
            isVisible = true;
            pos = new UnityEngine.Vector3(1e7f, 1e7f, 1e7f);
        }

        // SetVisible runs only on a change, so the children are not re-toggled every frame.
        if (mIsVisible != isVisible)
        {
            SetVisible(isVisible);
        }

        if (isVisible)
        {
            UpdatePosition(pos);
        }
        OnUpdate(isVisible);

        // Reports only real changes, alongside any callback SetVisible already raised.
        if (visibleOption == VisibleOption.CheckAndFakeHide && mIsVisibleReal != realVisible)
        {
            if (onVisibleChanged != null)
            {
                onVisibleChanged(realVisible);
            }
            mIsVisibleReal = realVisible;
        }
    }

    protected virtual void OnUpdate(bool isVisible)
    {
        if (scalingFactor > 0 && isVisible)
        {
            float factor = (cameraTransform.position - target.position).magnitude;
            float scale = UnityEngine.Mathf.Min(1f, scalingFactor / factor);
            // The implicit Vector2-to-Vector3 conversion makes the local z scale 0.
            mTrans.localScale = new UnityEngine.Vector2(scale, scale);
        }
    }

    protected virtual void UpdatePosition(UnityEngine.Vector3 pos)
    {
        // Update the position
        transform.position = uiCamera.ViewportToWorldPoint(pos);
        pos = mTrans.localPosition;
        // Floors the local position to whole units and zeroes z. For example, (12.7, -3.2) becomes
        // (12, -4).
        pos.x = UnityEngine.Mathf.FloorToInt(pos.x);
        pos.y = UnityEngine.Mathf.FloorToInt(pos.y);
        pos.z = 0f;
        mTrans.localPosition = pos;
    }
}
