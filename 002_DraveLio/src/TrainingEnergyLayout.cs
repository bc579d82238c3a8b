/*
 * Keeps the player and opponent cost labels at a fixed distance to the left of the ranked button,
 * and moves each label's backdrop sprites along with it. Initialize stores the three widgets and
 * records where each backdrop started. Every LateUpdate then measures the button, moves both
 * labels, and shifts each backdrop by however far its label has moved since that snapshot. The
 * offset is worked out from the snapshot each frame, so it does not build up over frames.
 */
using UnityEngine;

/// <summary>
/// A very high order makes this LateUpdate run after most other scripts, so the final label
/// positions are set here.
/// </summary>
[DefaultExecutionOrder(10000)]
public sealed class TrainingEnergyLayout : MonoBehaviour
{
    private Transform ranked;
    private UILabel playerCost;
    private UILabel opponentCost;
    private DeckBackdrop playerBackdrop;
    private DeckBackdrop opponentBackdrop;

    /// <summary>
    /// Until this is called, ranked is null and LateUpdate does nothing. The label and sprite
    /// positions at the time of this call become the baseline for every later backdrop shift.
    /// </summary>
    public void Initialize(Transform button, UILabel player, UILabel opponent)
    {
        ranked = button;
        playerCost = player;
        opponentCost = opponent;
        playerBackdrop = CaptureBackdrop(player);
        opponentBackdrop = CaptureBackdrop(opponent);
    }

    private static DeckBackdrop CaptureBackdrop(UILabel cost)
    {
        if (cost == null || cost.transform.parent == null)
        {
            return null;
        }

        // Only a child named "BG" under the label's own parent counts; without one the label moves
        // but has no backdrop to follow it.
        var backdrop = cost.transform.parent.Find("BG");
        if (backdrop == null)
        {
            return null;
        }

        var backdropRoot = backdrop;
        var value = new DeckBackdrop
        {
            Cost = cost,
            OriginalCostX = cost.transform.localPosition.x,
        };
        // The search includes inactive sprites. When several sprites match, the last one found
        // wins, and a single sprite can be both Shape and Fill.
        foreach (var sprite in backdropRoot.GetComponentsInChildren<UISprite>(true))
        {
            if (sprite.spriteName == "Training_BG")
            {
                value.Shape = sprite;
                value.ShapePosition = sprite.transform.localPosition;
            }
            if (sprite.name == "BG2 (Sprite)")
            {
                value.Fill = sprite;
                value.FillPosition = sprite.transform.localPosition;
                value.FillWidth = sprite.width;
            }
        }
        return value;
    }

    private static void AlignBackdrop(DeckBackdrop backdrop)
    {
        if (backdrop == null || backdrop.Cost == null)
        {
            return;
        }

        var parentSpace = backdrop.Cost.transform;
        // The label's local x offset from its captured x is converted to world space, so each
        // sprite can convert it back into its own parent's space.
        var displacement = parentSpace.parent.TransformVector(new Vector3(
            parentSpace.localPosition.x - backdrop.OriginalCostX,
            0,
            0));
        if (backdrop.Shape != null)
        {
            backdrop.Shape.transform.localPosition =
                backdrop.ShapePosition + backdrop.Shape.transform.parent.InverseTransformVector(displacement);
        }
        if (backdrop.Fill != null)
        {
            var local = backdrop.Fill.transform.parent.InverseTransformVector(displacement);
            backdrop.Fill.transform.localPosition = backdrop.FillPosition + local;
            var scaleX = Mathf.Abs(backdrop.Fill.transform.localScale.x);
            // The fill is widened when its left end moves left and narrowed when it moves right.
            // With scale 1 and a captured width of 100, a shift of -20 gives width 120 and a shift
            // of +30 gives 70. The result never drops below 2.
            backdrop.Fill.width = Mathf.Max(2, backdrop.FillWidth - Mathf.RoundToInt(local.x / Mathf.Max(0.001f, scaleX)));
        }
    }

    private void LateUpdate()
    {
        if (ranked == null || ranked.parent == null || !ranked.gameObject.activeInHierarchy)
        {
            return;
        }

        var frame = ranked.parent;
        var rankedBounds = NGUIMath.CalculateRelativeWidgetBounds(frame, ranked, true, true);
        // For a button 60 units tall the gap is max(38, 48) = 48; for one 40 units tall it stays
        // at 38.
        var gap = Mathf.Max(38f, rankedBounds.size.y * 0.8f);
        var right = rankedBounds.min.x - gap;
        Align(playerCost, frame, right);
        Align(opponentCost, frame, right);
        AlignBackdrop(playerBackdrop);
        AlignBackdrop(opponentBackdrop);
    }

    private static void Align(UILabel label, Transform frame, float right)
    {
        if (label == null || !label.gameObject.activeInHierarchy)
        {
            return;
        }

        var bounds = NGUIMath.CalculateRelativeWidgetBounds(frame, label.transform, true, true);
        // Both bounds are in the frame's space, so this moves the label's right edge onto the
        // target. Offsets under 0.01 are skipped to avoid tiny updates every frame.
        var displacement = right - bounds.max.x;
        if (Mathf.Abs(displacement) < 0.01f)
        {
            return;
        }

        label.transform.position += frame.TransformVector(new Vector3(displacement, 0, 0));
    }

    private sealed class DeckBackdrop
    {
        public UILabel Cost;
        public float OriginalCostX;
        public UISprite Shape;
        public UISprite Fill;
        public Vector3 ShapePosition;
        public Vector3 FillPosition;
        public int FillWidth;
    }
}
