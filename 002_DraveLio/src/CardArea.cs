/*
 * Works out touch areas for cards in screen pixels. SetBounds must run first: it projects the
 * world bounds of the main boundary collider and of each card slot collider through a camera and
 * stores the corners. SetScale then turns how far a touch lies outside the main boundary into a
 * ratio from 0 to 1 and a scale from scaleCurve. The two IsTouch checks test the current touch
 * against the stored rectangles.
 */
using UnityEngine;

/// <summary>
/// 터치 범위 계산.
/// </summary>
[System.Serializable]
public struct CardArea
{
    public float maxRange;
    public AnimationCurve scaleCurve;
    public BoxCollider2D boundary;
    /// <summary>
    /// Screen-pixel corners that stay zero until SetBounds runs and then hold the values of its
    /// last call.
    /// </summary>
    Vector2 boundMaxPix;
    Vector2 boundMinPix;

    public BoxCollider2D[] cardSlotBoundary;
    Vector2[] slotBoundMax;
    Vector2[] slotBoundMin;

    public void SetBounds(Camera cam)
    {
        boundMaxPix = cam.WorldToScreenPoint(boundary.bounds.max);
        boundMinPix = cam.WorldToScreenPoint(boundary.bounds.min);

        slotBoundMax = new Vector2[cardSlotBoundary.Length];
        slotBoundMin = new Vector2[cardSlotBoundary.Length];

        for (int i = 0; i < cardSlotBoundary.Length; i++)
        {
            slotBoundMax[i] = cam.WorldToScreenPoint(cardSlotBoundary[i].bounds.max);
            slotBoundMin[i] = cam.WorldToScreenPoint(cardSlotBoundary[i].bounds.min);
        }
    }

    public float SetScale(Vector3 touchPos, out Vector3 outScale)
    {
        // Only y is divided by SCREEN_RESOLUTION_SCALE.y before the comparisons; the IsTouch
        // methods use the touch position unscaled.
        touchPos.y = touchPos.y * (1f / MainSystem.SCREEN_RESOLUTION_SCALE.y);

        // When the touch is beside a corner, that corner point is passed to TouchHelper, and
        // beside a side, that edge line; a touch inside the rectangle leaves defL at 0.
        float defL = 0;
        if (touchPos.x >= boundMaxPix.x)
        {
            if (touchPos.y >= boundMaxPix.y)
                defL = TouchHelper.GetLenght_FromPointToPoint(boundMaxPix.x, boundMaxPix.y, touchPos);
            else if (touchPos.y <= boundMinPix.y)
                defL = TouchHelper.GetLenght_FromPointToPoint(boundMaxPix.x, boundMinPix.y, touchPos);
            else
                defL = TouchHelper.GetLenght_FromLineToPoint(boundMaxPix.x, boundMinPix.y, boundMaxPix.x, boundMaxPix.y, touchPos);
        }

        else if (touchPos.x <= boundMinPix.x)
        {
            if (touchPos.y >= boundMaxPix.y)
                defL = TouchHelper.GetLenght_FromPointToPoint(boundMinPix.x, boundMaxPix.y, touchPos);
            else if (touchPos.y <= boundMinPix.y)
                defL = TouchHelper.GetLenght_FromPointToPoint(boundMinPix.x, boundMinPix.y, touchPos);
            else
                defL = TouchHelper.GetLenght_FromLineToPoint(boundMinPix.x, boundMinPix.y, boundMinPix.x, boundMaxPix.y, touchPos);
        }
        else
        {
            if (touchPos.y >= boundMaxPix.y)
                defL = TouchHelper.GetLenght_FromLineToPoint(boundMinPix.x, boundMaxPix.y, boundMaxPix.x, boundMaxPix.y, touchPos);
            else if (touchPos.y <= boundMinPix.y)
                defL = TouchHelper.GetLenght_FromLineToPoint(boundMinPix.x, boundMinPix.y, boundMaxPix.x, boundMinPix.y, touchPos);
        }

        // Example: defL 100 with maxRange 200 gives 0.5, while 300 would give 1.5 and is capped to
        // 1; only the upper end is clamped.
        float outN = defL / maxRange;

        if (outN >= 1f)
            outN = 1f;

        float defS = scaleCurve.Evaluate(outN);
        Vector3 out_result = Vector3.one * defS;
        outScale = out_result;

        return outN;
    }

    /// <summary>
    /// 카드를 이동하기 위해 카드를 클릭하는 영역을 설정합니다.
    /// </summary>
    /// <returns>True : 카드 클릭가능, False : 카드 클릭불가능</returns>
    public bool IsTouchInAllCardArea()
    {
        Vector3 tScreenPos = TouchHelper.GetPosition();

        // Points on the edges count as inside; the test compares against the screen-pixel corners
        // stored by SetBounds.
        if ((boundMaxPix.x >= tScreenPos.x) && (boundMinPix.x <= tScreenPos.x) &&
            (boundMaxPix.y >= tScreenPos.y) && (boundMinPix.y <= tScreenPos.y))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// 해당 카드슬롯의 영역을 클릭했는지 체크
    /// </summary>
    /// <param name="slotIndex"></param>
    /// <returns></returns>
    public bool IsTouchInCardSlot(int slotIndex)
    {
        Vector3 tScreenPos = TouchHelper.GetPosition();

        // slotIndex follows the order of cardSlotBoundary and must be below its length.
        if ((slotBoundMax[slotIndex].x >= tScreenPos.x) && (slotBoundMin[slotIndex].x <= tScreenPos.x) &&
            (slotBoundMax[slotIndex].y >= tScreenPos.y) && (slotBoundMin[slotIndex].y <= tScreenPos.y))
        {
            return true;
        }

        return false;
    }
}
