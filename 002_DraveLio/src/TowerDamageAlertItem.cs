/*
 * Shows an alert for a damaged unit and points an arrow toward it when it is off screen. Init
 * binds the item to a unit and its owning TowerDamageAlert, UpdateData pushes HP values, and
 * OnAttack opens a timed alert window by setting alertStartTime. In each LateUpdate while that
 * window lasts, the unit's position goes through the game camera and GetInScreenPos into pixel
 * coordinates centered on the origin. UpdatePosition then clamps that point to the screen margin,
 * UpdateTransparent fades it and UpdateDirectionArrow turns the arrow. OnAttack has no effect
 * until Start has recorded the original widget depths.
 */
using UnityEngine;
using System.Collections.Generic;
using SwfaEngine;
using System;

public class TowerDamageAlertItem : MonoBehaviour
{
    [SerializeField]
    private UISprite HPBar;

    [SerializeField]
    private GameObject BrokenImage;

    [SerializeField]
    private UISprite CircleImage;

    [SerializeField]
    private GameObject DirectionArrow;

    private Transform DirectionArrowTransform;

    [SerializeField]
    private UISprite TargetImage;

    [SerializeField]
    private GameObject root;

    private UIPanel rootPanel;

    [SerializeField]
    private UITweenerStarter tweenStater;

    [SerializeField]
    private List<UIWidget> widgets;

    [SerializeField]
    private GameObject MyTeamEffect;

    [SerializeField]
    private GameObject EnemyTeamEffect;

    [SerializeField]
    Vector3 offsetPos = new Vector3(0f, 0f, 0f);

    [SerializeField]
    Vector2 marginToScreen = new Vector2(0f, 0f);

    /// <summary>
    /// Depths the widgets had at Start, kept so OnAttack offsets from these values instead of
    /// stacking offsets on each call.
    /// </summary>
    List<int> widgetOrgDepth = new List<int>();

    /// <summary>
    /// Scales the horizontal part of GetInScreenPos; Start picks it from the screen's aspect ratio.
    /// </summary>
    float screenToRatio = 0.3f;

    int entityID = -1;
    public int EntityID { get { return entityID; } }
    GameEntityMajorType entityType = GameEntityMajorType.Entity_Unknown;
    public GameEntityMajorType EntityType { get { return entityType; } }

    TeamType entityTeamType;
    public TeamType EntityTeamType { get { return entityTeamType; } }

    const float ALERT_INFORM_TERM_TIME = 1.5f;
    const float ALERT_DURATION_TIME = 2.5f;
    /// <summary>
    /// Starts far enough in the past that IsInDurationTime is false at launch: at Time.time 0 the
    /// gap is 6, which exceeds the 2.5 second duration.
    /// </summary>
    float alertStartTime = -6f;

    public bool IsActive { get { return root.activeSelf; } }

    Transform followTarget;
    Vector3 followTargetPos;
    bool isInScreen = false;

    Camera gameCamera = null;
    Camera uiCamera = null;
    Transform gameCameraTransform = null;

    Transform selfTransform;
    TowerDamageAlert parentSystem;

    Rect screenMarginRect;

    bool isMyTeam;
    /// <summary>
    /// Multiplied by 10 in OnAttack and added to every widget's original depth.
    /// </summary>
    int DepthCorrectionValue;

    void Start()
    {
        selfTransform = transform;
        DirectionArrowTransform = DirectionArrow.transform;

        // The alert stays hidden until LateUpdate finds it both within its duration and off
        // screen.
        root.SetActive(false);
       rootPanel = root.GetComponent<UIPanel>();
        if (MainSystem.level.mode == BattleEnum.Off_Rune_AT)
        {
            rootPanel.depth = 50;
        }
        BrokenImage.SetActive(false);

        gameCamera = Camera.main;
        uiCamera = MainSystem.ui.camera.cachedCamera;
        gameCameraTransform = gameCamera.transform;

        Vector2 screenPixelSize = MainSystem.SCREEN_PIXEL_SIZE;
        float halfScreenX = screenPixelSize.x * 0.5f;
        float halfScreenY = screenPixelSize.y * 0.5f;
        // The margin rect is centered on the origin. For a 1920x1080 screen with a margin of
        // (50,40), it spans x from -910 with width 1820 and y from -500 with height 1000.
        screenMarginRect = new Rect((-halfScreenX) + marginToScreen.x, (-halfScreenY) + marginToScreen.y,
                                    screenPixelSize.x - marginToScreen.x * 2f, screenPixelSize.y - marginToScreen.y * 2f);

        // For 1920x1080 the ratio is 960/540, about 1.78, so screenToRatio becomes 0.3. For
        // 1024x768 it is about 1.33, which gives 0.35.
        float ratio = halfScreenX / halfScreenY;
        if (ratio > 1.55)
            screenToRatio = 0.3f;
        else if (ratio > 1.125)
            screenToRatio = 0.35f;
        else
            screenToRatio = 0.4f;

        for (int i = 0; i < widgets.Count; i++)
        {
            widgetOrgDepth.Add(widgets[i].depth);
        }
    }

    void Update()
    {

    }

    void LateUpdate()
    {
        // Once the duration has passed, the alert is hidden and no positioning work is done that
        // frame.
        if (false == IsInDurationTime())
        {
            root.SetActive(false);
            return;
        }

        if (followTarget == null || gameCamera == null)
            return;

        Vector3 curViewPoint = gameCamera.WorldToViewportPoint(followTarget.position);

        // When the check reports the wrong side, the viewport point is mirrored through its origin
        // so that the later steps point the other way.
        if (false == IsCheckViewByWorldPoint(curViewPoint))
        {
            curViewPoint.x = (-curViewPoint.x);
            curViewPoint.y = (-curViewPoint.y);
        }

        UpdatePosition(curViewPoint);
        UpdateTransparent();
        UpdateDirectionArrow(followTargetPos, selfTransform.localPosition);
    }

    /// <summary>
    /// Returns false only when the target is off the parent's screen rect, has positive viewport x
    /// and y, and lies on one side of the follow camera's target: lower x and z for the Light team,
    /// higher x and z for the Dark team. The isInScreen value it sets is recomputed in
    /// UpdatePosition.
    /// </summary>
    bool IsCheckViewByWorldPoint(Vector3 curViewPoint)
    {
        Vector3 inScreenPos = GetInScreenPos(curViewPoint);
        isInScreen = parentSystem.ScreenRect.Contains(inScreenPos);

        if (isInScreen)
            return true;

        Vector3 targetPos = FollowCamera.Active.GetTargetPosition();
        Vector3 nowPos = followTarget.position;

        if (UnitManager.MyTeam == TeamType.Light)
        {
            if (nowPos.x < targetPos.x && nowPos.z < targetPos.z
                && curViewPoint.x > 0f && curViewPoint.y > 0f)
            {
                return false;
            }
        }
        else if (UnitManager.MyTeam == TeamType.Dark)
        {
            if (nowPos.x > targetPos.x && nowPos.z > targetPos.z
                && curViewPoint.x > 0f && curViewPoint.y > 0f)
            {
                return false;
            }
        }

        return true;
    }

    void OnEnable()
    {
        MyTeamEffect.SetActive(false);
        EnemyTeamEffect.SetActive(false);
    }

    /// <summary>
    /// Copies the unit's identity and team and picks the portrait and HP bar color. Only a Nexus
    /// with a CardId above 3000 gets a shifted id: a Dark one loses 2000 and a Light one loses
    /// 1000. For example, CardId 3005 becomes 1005 or 2005.
    /// </summary>
    public void Init(Unit _unit, TowerDamageAlert _parentSystem)
    {
        followTarget = _unit.transform;

        entityID = _unit.EntityID;
        entityType = _unit.UnitType;
        entityTeamType = _unit.team;

        isMyTeam = _unit.IsSameTeam();

        parentSystem = _parentSystem;

        int targetTabletID = _unit.property.CardId;
        if ((_unit.property.CardId > 3000) && (_unit.property.UnitType == GameEntityMajorType.Entity_Nexus))
        {
            if (_unit.team == TeamType.Dark)
            {
                targetTabletID -= 2000;
            }
            else if (_unit.team == TeamType.Light)
            {
                targetTabletID -= 1000;
            }
        }

        StringTable.GetPortraitC(TargetImage, targetTabletID);

        SingleModeGame gameUI = MainSystem.ui.Get<SingleModeGame>();
        if (gameUI)
        {
            if (_unit.IsSameTeam())
            {
                HPBar.color = gameUI.preset.GetMyTeamColor;
            }
            else
            {
                HPBar.color = gameUI.preset.GetEnemyTeamColor;
            }
        }

        unit = _unit;
    }

    public void UpdateData(float curHP, float maxHP)
    {
        HPBar.fillAmount = curHP / maxHP;

        if (curHP <= 0f)
        {
            // Setting the start one second ahead keeps the alert within its duration for 3.5
            // seconds after the unit breaks.
            alertStartTime = Time.time + 1;
            BrokenImage.SetActive(true);
            CircleImage.color = Color.red;
        }
    }

    void UpdateDirectionArrow(Vector3 targetPos, Vector3 currentPos)
    {
        // The root and its arrow are visible only while the target is off screen.
        root.SetActive(!isInScreen);

        if (root.activeSelf == true)
        {
            Vector3 direction = (targetPos - currentPos).normalized;

            // The -90 degree offset means a zero rotation points along +y. A direction of (1,0)
            // gives an angle of 0 - 90 = -90.
            DirectionArrowTransform.eulerAngles = new Vector3(0f, 0f, Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - 90f);
        }

    }

    public void OnAttack(int depthCorrection)
    {
        if (widgetOrgDepth.Count <= 0)
            return;

        // A hit within 1.5 seconds of the last start only extends the window; the depths and
        // effects are left as they are.
        if (Time.time - alertStartTime < ALERT_INFORM_TERM_TIME)
        {
            alertStartTime = Time.time;
            return;
        }

        alertStartTime = Time.time;

        DepthCorrectionValue = depthCorrection;

        for (int i = 0; i < widgets.Count; i++)
        {
            // With an original depth of 5 and a correction of 2, the widget depth becomes 5 + 20 =
            // 25.
            widgets[i].depth = widgetOrgDepth[i] + DepthCorrectionValue * 10;
        }

        if (false == IsActive)
            tweenStater.PlayTween();

        if (isMyTeam == true)
        {
            // Turning the effect off and then on again restarts it even when it is already
            // showing.
            MyTeamEffect.SetActive(false);
            MyTeamEffect.SetActive(true);
        }
        else
        {
            EnemyTeamEffect.SetActive(false);
            EnemyTeamEffect.SetActive(true);
        }
    }

    public bool IsInDurationTime()
    {
        if (Time.time - alertStartTime <= ALERT_DURATION_TIME)
            return true;

        return false;
    }

    /// <summary>
    /// Converts the viewport point into pixels and, when it is off screen, moves it onto the margin
    /// rect along the line from the screen center. It then lifts it out of any exclude rect and
    /// snaps it to whole pixels before placing the item.
    /// </summary>
    protected virtual void UpdatePosition(Vector3 pos)
    {
        followTargetPos = GetInScreenPos(pos);
        isInScreen = parentSystem.ScreenRect.Contains(followTargetPos);

        if (MainSystem.level.mode == BattleEnum.Off_Rune_AT
            && entityType == GameEntityMajorType.Entity_Nexus
            && UnitManager.MyTeam == TeamType.Light
            && unit.team == TeamType.Light)
        {
            // In this mode, for a Light Nexus seen by the Light team, a coordinate past the rect's
            // maximum is mirrored to its negative.
            if (followTargetPos.x > screenMarginRect.max.x)
            {
                followTargetPos.x *= -1;
            }

            if (followTargetPos.y > screenMarginRect.max.y)
            {
                followTargetPos.y *= -1;
            }
        }

        if (false == isInScreen)
        {
            Vector2 startPos = Vector2.zero;
            Vector2 endPos = followTargetPos;
            Vector2 inter1 = new Vector2(float.MaxValue, float.MaxValue);
            Vector2 inter2 = new Vector2(float.MaxValue, float.MaxValue);

            // One candidate hit is taken against the left or right margin edge and one against the
            // top or bottom edge. A candidate that never gets set keeps float.MaxValue, whose
            // squared magnitude is infinite, so it loses the comparison.
            if (followTargetPos.x > screenMarginRect.max.x)
            {
                LineIntersection(startPos, endPos, new Vector2(screenMarginRect.max.x, screenMarginRect.min.y), new Vector2(screenMarginRect.max.x, screenMarginRect.max.y), ref inter1);
            }
            else if (followTargetPos.x < screenMarginRect.min.x)
            {
                LineIntersection(startPos, endPos, new Vector2(screenMarginRect.min.x, screenMarginRect.min.y), new Vector2(screenMarginRect.min.x, screenMarginRect.max.y), ref inter1);
            }

            if (followTargetPos.y > screenMarginRect.max.y)
            {
                LineIntersection(startPos, endPos, new Vector2(screenMarginRect.min.x, screenMarginRect.max.y), new Vector2(screenMarginRect.max.x, screenMarginRect.max.y), ref inter2);
            }
            else if (followTargetPos.y < screenMarginRect.min.y)
            {
                LineIntersection(startPos, endPos, new Vector2(screenMarginRect.min.x, screenMarginRect.min.y), new Vector2(screenMarginRect.max.x, screenMarginRect.min.y), ref inter2);
            }

            // The hit closer to the center is used, because it is where the center-to-target line
            // first crosses the margin.
            if (inter1.sqrMagnitude < inter2.sqrMagnitude)
            {
                pos.x = inter1.x;
                pos.y = inter1.y;
            }
            else
            {
                pos.x = inter2.x;
                pos.y = inter2.y;
            }

            if (true == screenMarginRect.Contains(pos))
            {
                pos.x = Mathf.Max(screenMarginRect.min.x, Mathf.Min(screenMarginRect.max.x, pos.x));
                pos.y = Mathf.Max(screenMarginRect.min.y, Mathf.Min(screenMarginRect.max.y, pos.y));
            }
        }

        // A point inside an exclude rect is moved up to that rect's yMax.
        for (int i = 0; i < parentSystem.ExcludeRects.Count; i++)
        {
            Rect rect = parentSystem.ExcludeRects[i];

            if (rect.Contains(pos))
            {
                if ((rect.xMin <= pos.x && pos.x <= rect.xMax))
                {
                    if ((rect.yMin <= pos.y && pos.y <= rect.yMax))
                    {
                        pos.y = rect.yMax;
                    }
                }
                else if ((rect.yMin <= pos.y && pos.y <= rect.yMax))
                {
                    if ((rect.xMin <= pos.x && pos.x <= rect.xMax))
                    {
                        pos.x = rect.xMin;
                    }
                }
            }
        }

        // Flooring to whole pixels and setting z to 0 keeps the item on the UI plane.
        pos.x = Mathf.FloorToInt(pos.x);
        pos.y = Mathf.FloorToInt(pos.y);
        pos.z = 0f;

        selfTransform.localPosition = pos;
    }

    /// <summary>
    /// Maps a viewport point through the UI camera to world space, then scales it by width times
    /// screenToRatio and half the height, and adds offsetPos.
    /// </summary>
    Vector3 GetInScreenPos(Vector3 pos)
    {
        Vector2 screenPixelSize = MainSystem.SCREEN_PIXEL_SIZE;

        Vector3 pt = uiCamera.ViewportToWorldPoint(pos);

        Vector3 rt = new Vector3();
        rt.x = (pt.x * screenPixelSize.x * screenToRatio) + offsetPos.x;
        rt.y = (pt.y * screenPixelSize.y * 0.5f) + offsetPos.y;
        rt.z = 0f;

        return rt;
    }

    void UpdateTransparent()
    {
        bool isPlayerUnits = false;
        // If any transparency rect contains the item, its panel is dimmed to 0.3 alpha; otherwise
        // it is fully opaque.
        for (int i = 0; i < parentSystem.TransRects.Count; i++)
        {
            if (parentSystem.TransRects[i].Contains(selfTransform.localPosition))
            {
                isPlayerUnits = true;
            }
        }

        if (true == isPlayerUnits)
        {
            rootPanel.alpha = 0.3f;
        }
        else
        {
            rootPanel.alpha = 1f;
        }
    }

    /// <summary>
    /// Intersects the two segments as infinite lines. It returns false only when both lines are
    /// vertical or share a slope, and in that case intersectPos is left unchanged. Example: a line
    /// from (0,0) to (200,100) meeting the vertical line x=100 gives a slope of 0.5 and the point
    /// (100,50).
    /// </summary>
    bool LineIntersection(Vector2 p1Start, Vector2 p1End, Vector2 p2Start, Vector2 p2End, ref Vector2 intersectPos)
    {
        if (p1End.x == p1Start.x)
        {
            if (p2End.x == p2Start.x)
            {
                return false;
            }

            float slope2 = (p2End.y - p2Start.y) / (p2End.x - p2Start.x);
            float b2 = slope2 * p1Start.x - slope2 * p2Start.x + p2Start.y;

            intersectPos = new Vector2(p1Start.x, b2);
            return true;
        }

        if (p2End.x == p2Start.x)
        {
            float slope1 = (p1End.y - p1Start.y) / (p1End.x - p1Start.x);
            float b1 = slope1 * p2Start.x - slope1 * p1Start.x + p1Start.y;

            intersectPos = new Vector2(p2Start.x, b1);
            return true;
        }

        float slope = (p1End.y - p1Start.y) / (p1End.x - p1Start.x);
        float z = (p2End.y - p2Start.y) / (p2End.x - p2Start.x);

        if (slope == z)
        {
            return false;
        }

        // This is (b2 - b1) / (slope - z), where each b is that line's y-intercept, y minus slope
        // times x.
        float px = ((-z * p2Start.x + p2Start.y) + (slope * p1Start.x - p1Start.y)) / (slope - z);
        float py = slope * (px - p1Start.x) + p1Start.y;

        intersectPos = new Vector2(px, py);
        return true;
    }
    /// <summary>
    /// Set in Init and read by UpdatePosition for the unit's team.
    /// </summary>
    Unit unit;
}
