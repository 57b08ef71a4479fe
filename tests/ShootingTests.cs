/*
 * Checks the bow from input to flight. Holding Fire1 takes the bow through its draw states and
 * zooms the camera, and releasing it launches an arrow along the view at a speed set by the draw
 * time. Releasing early puts the bow away without a shot. The mouse turns the view only during a
 * round and only within limits, and a falling arrow goes back to the pool. Flight measures an
 * arrow's velocity over one step of 0.02 s.
 */
using UnityEngine;
using Xunit;

public class ShootingTests
{
    [Fact]
    public void HoldingAndReleasingFire1LaunchesAnArrowAlongTheView()
    {
        using (var play = new Play())
        {
            play.Run("click Start", "mouse 2 -1 0.5", "down Fire1", "wait 0.6");
            Assert.Equal(BowState.Drawing, ArcheryRange.Bow.GetCurrentBowState());
            Assert.Contains("Sound: BowDrawing", play.Output);
            // By 2 s the bow is aiming with its hands shaking, and the view has zoomed from 60 to
            // 30.
            play.Run("wait 1.4");
            Assert.Equal(BowState.Aiming, ArcheryRange.Bow.GetCurrentBowState());
            Assert.True(ArcheryRange.Bow.GetComponent<ShakingHandsBehaviour>().IsWorking());
            Assert.Equal(30, Camera.main.fieldOfView, 1);

            play.Run("up Fire1");
            var view = ArcheryRange.Bow.fppCamera.transform.rotation;
            // Less the one step of the arrow's own gravity that its first frame adds.
            var launch = Flight() - 30 * Physics.gravity * 0.02f * 0.02f;
            // In the view's frame: along its forward, turned aside by the aim spread alone.
            var inView = Quaternion.Inverse(view) * launch.normalized;
            // The direction stays within about 2 degrees of the view's forward (at most 0.035 to
            // the side) but never lies exactly on it (at least 1e-5 off).
            Assert.InRange(inView.z, 0.998f, 1);
            Assert.InRange(new Vector3(inView.x, inView.y, 0).magnitude, 1e-5f, 0.035f);
            // A full draw launches the arrow at 60 units a second.
            Assert.Equal(60, launch.magnitude, 0);
            Assert.Contains("Sound: BowRelease", play.Output);
            // The release snaps the zoom back to 60 and hides the bow's animated arrow until the
            // bow is idle again.
            Assert.Equal(60, Camera.main.fieldOfView);
            Assert.False(ArcheryRange.Bow.animatedArrow.renderer.enabled);
            play.Run("wait 1");
            Assert.Equal(BowState.Idle, ArcheryRange.Bow.GetCurrentBowState());
            Assert.True(ArcheryRange.Bow.animatedArrow.renderer.enabled);
        }
    }

    [Fact]
    public void TheDrawTimeSetsTheLaunchSpeed()
    {
        using (var play = new Play())
        {
            // to_position lasts 0.5 s, so holding 0.7 s draws for about 0.2 s of the 1 s draw.
            play.Run("click Start", "hold Fire1 0.7");
            // Speed is 60 times (0.15 + 0.85 × the drawn fraction), so a draw of 0.15 to 0.25
            // gives between about 16.7 and 21.8.
            Assert.InRange(Flight().magnitude, (0.15f + 0.85f * 0.15f) * 60, (0.15f + 0.85f * 0.25f) * 60);
        }
    }

    [Fact]
    public void ReleasingBeforeTheDrawPutsTheBowAwayWithNoArrowAndAZoomBackTo60()
    {
        using (var play = new Play())
        {
            play.Run("click Start", "hold Fire1 0.3");
            // Released at 0.3 s, before to_position ends, the bow goes to FromPosition and is idle
            // 0.4 s later, with no arrow shot.
            Assert.Equal(BowState.FromPosition, ArcheryRange.Bow.GetCurrentBowState());
            play.Run("wait 0.4");
            Assert.Equal(BowState.Idle, ArcheryRange.Bow.GetCurrentBowState());
            Assert.Empty(Play.ArrowsInFlight());

            play.Run("down Fire1", "wait 0.9");
            // After 0.9 s of holding, the zoom is only partway down; releasing restores 60 on both
            // camera references.
            Assert.InRange(Camera.main.fieldOfView, 40, 55);
            play.Run("up Fire1");
            Assert.Equal(60, Camera.main.fieldOfView);
            Assert.Equal(60, ArcheryRange.Bow.fppCamera.fieldOfView);
        }
    }

    [Fact]
    public void TheMouseTurnsTheViewWithinItsLimitsOnlyInARound()
    {
        using (var play = new Play())
        {
            // Before Start, neither the mouse nor Fire1 has any effect.
            play.Run("mouse 3 3 1", "hold Fire1 2");
            Assert.Equal(Quaternion.identity, ArcheryRange.Rig.transform.localRotation);
            Assert.Equal(BowState.Idle, ArcheryRange.Bow.GetCurrentBowState());
            Assert.Empty(Play.ArrowsInFlight());

            play.Run("click Start", "mouse 1 0 1");
            Assert.Equal(new Vector3(0, 5, 0), ArcheryRange.Rig.transform.localEulerAngles);
            play.Run("mouse 0 1 1");
            Assert.Equal(new Vector3(5, 5, 0), ArcheryRange.Rig.transform.localEulerAngles);
            // Turning far past the limits stops the view at a pitch of -15 and a yaw of -55.
            play.Run("mouse -20 -20 1");
            Assert.Equal(Quaternion.Euler(-15, -55, 0), ArcheryRange.Rig.transform.localRotation);
        }
    }

    [Fact]
    public void TheViewTurnsOnFromTheRotationItStartsWith()
    {
        using (var play = new Play())
        {
            Engine.RegisterScene("Tilted", () =>
            {
                ArcheryRange.Build();
                // The scene tilts the rig before the round starts, and the mouse turn adds to that
                // rotation instead of starting from zero.
                ArcheryRange.Rig.transform.localEulerAngles = new Vector3(-5, 20, 0);
            });
            Engine.LoadScene("Tilted");
            play.Run("wait 0.02", "click Start", "mouse 1 0 1");
            Assert.Equal(Quaternion.Euler(-5, 25, 0), ArcheryRange.Rig.transform.localRotation);
        }
    }

    [Fact]
    public void AnArrowThatFallsPastTheMinimumHeightGoesBackToThePool()
    {
        using (var play = new Play())
        {
            // With no ground, an arrow shot low passes under the targets and falls on.
            ArcheryRange.TargetHolders[1].gameObject.SetActive(false);
            // A 20-unit downward mouse move aims the shot low.
            play.Run("click Start", "mouse 0 20 1", "hold Fire1 2", "wait 0.1");
            Assert.Single(Play.ArrowsInFlight());
            play.Run("wait 1.5");
            // About 1.6 s after the release, the arrow is expected to be back in the pool, leaving
            // none in flight.
            Assert.Empty(Play.ArrowsInFlight());
        }
    }

    /// <summary>
    /// The velocity of the arrow in flight, over its next frame.
    /// </summary>
    private static Vector3 Flight()
    {
        var arrow = Assert.Single(Play.ArrowsInFlight()).transform;
        var from = arrow.position;
        Commands.Wait(0.02f);
        // The displacement over one 0.02 s step, divided by the step, gives the velocity.
        return (arrow.position - from) / 0.02f;
    }
}
