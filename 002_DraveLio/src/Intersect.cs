/*
 * Tests a rectangle, oriented on the XZ plane toward each other Intersect, against that object's
 * circle. Every instance adds itself to a shared static list in Start and removes itself in
 * OnDestroy. Only instances with isMain set run the test in Update, against every other registered
 * instance, and each test also turns the main object to look at its target.
 */
using UnityEngine;
using System.Collections.Generic;

public class Intersect : MonoBehaviour
{
    public IntersectType type;
    public bool isMain = false;
    public float radius;
    public float width;
    public Vector2 offset = Vector2.zero;

    /// <summary>
    /// A static list shared by all instances for the life of the process.
    /// </summary>
    static List<Intersect> list = new List<Intersect>();

    void Start()
    {
        list.Add(this);
    }

    void Update()
    {
        if (isMain == false)
            return;

        for (int i = 0; i < list.Count; ++i)
        {
            if (list[i] == this)
                continue;

            IntersectProc(list[i]);
        }
    }

    void OnDestroy()
    {
        list.Remove(this);
    }

    // 원형 vs AABB
    bool IntersectProc(Intersect target)
    {
        transform.LookAt(target.transform);

        Vector2 center = new Vector2(transform.position.x, transform.position.z);
        Vector2 targetCenter = new Vector2(target.transform.position.x, target.transform.position.z);

        Vector2 dir = (targetCenter - center).normalized;
        // The main object's width is the rectangle's x extent and its radius is the rectangle's
        // length along y; the target's radius is used as the circle radius.
        Vector2 size = new Vector2(width, radius);
        float angle = 0.0f;
        
        // Gives a clockwise angle from +Z in the range 0 to 360. A dir of (1,0) gives 90, (0,-1)
        // gives 180 and (-1,0) gives 180+90 = 270.
        if (dir.x >= 0.0f)
        {
            angle = Vector2.Angle(dir, new Vector2(0.0f, 1.0f));
        }
        else
        {
            angle = 180.0f + (Vector2.Angle(dir, new Vector2(0.0f, -1.0f)));
        }

        // The angle is negated to turn the clockwise angle into a counter-clockwise rotation. At
        // an angle of 90, rotation is (0,-1), so an offset of (0,1) becomes (1,0): pointing
        // forward, toward the target.
        float mathAngle = -angle * Mathf.Deg2Rad;
        Vector2 rotation = new Vector2(Mathf.Cos(mathAngle), Mathf.Sin(mathAngle));

        Vector2 newOffset = new Vector2(offset.x * rotation.x - offset.y * rotation.y,
                                        offset.x * rotation.y + offset.y * rotation.x);

        Vector2 rectCenter = center + newOffset;
        
        // The inverse rotation, used to bring the circle into the rectangle's local frame.
        rotation.x = Mathf.Cos(-mathAngle);
        rotation.y = Mathf.Sin(-mathAngle);

        if (IntersectCircleRect(ref targetCenter, target.radius, ref rectCenter, ref size, ref rotation) == false)
        {
            return false;
        }
        
        return true;
    }

    bool IntersectCircleRect(ref Vector2 circleCenter, float radius, ref Vector2 rectCenter, ref Vector2 rectSize, ref Vector2 rotation)
    {
        // Translates the circle centre to the rectangle centre and then rotates it. Taking
        // absolute values folds it into the first quadrant, since the rectangle is symmetric.
        Vector2 newCenter = circleCenter - rectCenter;
        Vector2 newCircleCenter = new Vector2(newCenter.x * rotation.x - newCenter.y * rotation.y,
                                              newCenter.x * rotation.y + newCenter.y * rotation.x);

        newCircleCenter.x = Mathf.Abs(newCircleCenter.x);
        newCircleCenter.y = Mathf.Abs(newCircleCenter.y);

        Vector2 halfSize = rectSize * 0.5f;

        // Rejects early when the circle lies beyond the half size plus the radius on either axis.
        if (newCircleCenter.x > halfSize.x + radius)
        {
            return false;
        }

        if (newCircleCenter.y > halfSize.y + radius)
        {
            return false;
        }

        // Inside the half width, and already within the half height plus the radius, means an
        // overlap with a side.
        if (newCircleCenter.x <= halfSize.x)
        {
            return true;
        }

        if (newCircleCenter.y <= halfSize.y)
        {
            return true;
        }

        // Corner case: the circle overlaps if the corner lies within its radius. With half size
        // (1,2), radius 1 and centre (1.6,2.6), the sum is 0.36+0.36 = 0.72 ≤ 1, so it overlaps.
        if ((newCircleCenter.x - halfSize.x) * (newCircleCenter.x - halfSize.x) +
            (newCircleCenter.y - halfSize.y) * (newCircleCenter.y - halfSize.y) <= radius * radius)
        {
            return true;
        }

        return false;
    }

    void OnDrawGizmos()
    {
    }
}
