using System.Collections.Generic;
using SWFA.Port.PcControls;
using Xunit;

namespace Program.Tests.Port {
// The engine-free arithmetic under the PC controls: edge pan, wheel throttle, zoom ladder, the camera's
// frame guard and the attack-move detector.
public class PcMathTests {
    [Fact]
    public void EdgePanLeansOnTheEdgesCombinesToAUnitDiagonalAndEasesIn() {
        PcPanMath.Edge(3f, 1075f, 1920f, 1080f, 8f, out int dx, out int dy);
        Assert.Equal((-1, 1), (dx, dy));                        // bottom-left corner (y grows downward)
        PcPanMath.Edge(960f, 540f, 1920f, 1080f, 8f, out dx, out dy);
        Assert.Equal((0, 0), (dx, dy));
        // A cursor on another monitor pans nothing; within the overshoot it still counts.
        PcPanMath.Edge(1990f, 540f, 1920f, 1080f, 8f, 48f, out dx, out dy);
        Assert.Equal((0, 0), (dx, dy));
        PcPanMath.Edge(1950f, 540f, 1920f, 1080f, 8f, 48f, out dx, out dy);
        Assert.Equal((1, 0), (dx, dy));

        PcPanMath.Combine(1, 0, 0, -1, out float x, out float y);
        Assert.Equal(1f, x * x + y * y, 4);                     // a diagonal is no faster than an edge
        PcPanMath.Combine(1, 0, -1, 0, out x, out y);
        Assert.Equal((0f, 0f), (x, y));                         // opposing votes cancel
        Assert.Equal(0.25f, PcPanMath.Ease(0f, 0.35f), 4);
        Assert.Equal(0.625f, PcPanMath.Ease(0.175f, 0.35f), 4);
        Assert.Equal(1f, PcPanMath.Ease(1f, 0.35f));
        Assert.Equal(2f, PcPanMath.ZoomScale(60f));
        Assert.Equal(1f, PcPanMath.ZoomScale(0f));
    }

    [Fact]
    public void WheelStepsOnceForAFlickThenOncePerNotchAndRestartsOnReversal() {
        var wheel = new PcWheelSteps();
        Assert.Equal(1, wheel.Feed(0f, 0.1f));                  // the first step needs only FirstStep
        Assert.Equal(0, wheel.Feed(0.05f, 3f));                 // cooling down: dropped
        Assert.Equal(0, wheel.Feed(0.20f, 0.5f));               // after the first, a whole notch is needed
        Assert.Equal(1, wheel.Feed(0.22f, 0.5f));
        Assert.Equal(-1, wheel.Feed(0.40f, -0.1f));             // a reversal starts a new gesture
        Assert.Equal(0, wheel.Feed(0.60f, float.NaN));
        Assert.Equal(1, wheel.Feed(2f, 0.2f));                  // a quiet gap ends the gesture
    }

    [Fact]
    public void ZoomLadderNeverWrapsAndStopsAtLevelZero() {
        Assert.Equal(2, PcZoomStep.Next(1, 2, -1f));
        Assert.Equal(2, PcZoomStep.Next(2, 0, -1f));            // the cyclic next would wrap: stays
        Assert.Equal(1, PcZoomStep.Next(2, 0, 1f));
        Assert.Equal(0, PcZoomStep.Next(0, 1, 1f));
        Assert.Equal(3, PcZoomStep.Next(3, 4, 0f));
    }

    [Fact]
    public void CameraSkipsFramesWhoseTimeStepDoesNotAdvance() {
        Assert.False(PcFrameGuard.SkipCameraFrame(1f / 60f, 1f / 60f));
        Assert.True(PcFrameGuard.SkipCameraFrame(0f, 1f / 60f));
        Assert.True(PcFrameGuard.SkipCameraFrame(float.NaN, 1f / 60f));
        Assert.True(PcFrameGuard.SkipCameraFrame(0.004f, 1f / 60f));   // a spike below the threshold
        Assert.False(PcFrameGuard.SkipCameraFrame(0.004f, 1f / 240f)); // short real frame: threshold scaled down
    }

    [Fact]
    public void AttackMoveWalksEngagesWhatComesInRangeResumesAndArrives() {
        var am = new PcAttackMove();
        am.Arm();
        Assert.Equal(PcAttackMove.Order.MoveTo, am.Start(0f, -1, 20f, 0f));
        Assert.Equal(PcAttackMove.Phase.Moving, am.State);
        var enemy = new List<PcEnemy> { new PcEnemy(7, 8f, 0f) };
        Assert.Equal(PcAttackMove.Order.None, am.Tick(0.1f, 5f, 0f, enemy));   // in range, but rate-limited
        Assert.Equal(PcAttackMove.Order.Attack, am.Tick(0.5f, 5f, 0f, enemy));
        Assert.Equal((PcAttackMove.Phase.Engaging, 7, 1), (am.State, am.TargetId, am.Engagements));
        Assert.Equal(PcAttackMove.Order.None, am.Tick(0.6f, 5f, 0f, enemy));   // alive within leash: keep fighting
        enemy[0] = new PcEnemy(7, 12f, 0f);
        Assert.Equal(PcAttackMove.Order.MoveTo, am.Tick(1.0f, 5f, 0f, enemy));   // beyond the leash: walk on
        Assert.Equal(PcAttackMove.Phase.Moving, am.State);
        Assert.Equal(PcAttackMove.Order.None, am.Tick(1.5f, 19.5f, 0f, null));
        Assert.False(am.Active);                                               // arrived

        // A click onto an enemy is a plain attack; a stalled walk is ordered again.
        am.Arm();
        Assert.Equal(PcAttackMove.Order.Attack, am.Start(2f, 9, 0f, 0f));
        Assert.Equal((PcAttackMove.Phase.Idle, 9), (am.State, am.TargetId));
        am.Arm();
        am.Start(3f, -1, 20f, 0f);
        Assert.Equal(PcAttackMove.Order.None, am.Tick(3.5f, 0f, 0f, null));
        Assert.Equal(PcAttackMove.Order.MoveTo, am.Tick(5.1f, 0f, 0f, null));
    }
}
}
