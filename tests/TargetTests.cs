/*
 * Exercises archery targets in a live play session: the director raising targets during a round, a
 * static target's flip-up and automatic lowering, two grouped targets blocking each other, and a
 * moving target's round trip. Each fact opens a Play in a using block so the session is disposed
 * afterwards. Time is driven either by play.Run wait commands or by Commands.Wait in 0.02-second
 * steps, and the checks read the IsActive, CanBeActivated, transform and renderer state of
 * ArcheryRange.Targets.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class TargetTests
{
    [Fact]
    public void DuringARoundTheDirectorRaisesATargetEveryHalfSecondWarmUpFirstAndFourAtMost()
    {
        using (var play = new Play())
        {
            var targets = ArcheryRange.Targets;
            play.Run("wait 2");
            Assert.DoesNotContain(targets, t => t.IsActive);

            play.Run("click Start");
            var rises = new List<KeyValuePair<float, UpDownArcheryTargetController>>();
            var mostUp = 0;
            // 1000 steps of 0.02 s sample about 20 seconds of the round.
            for (var frame = 0; frame < 1000; frame++)
            {
                // Snapshot taken before the wait so Except below yields only targets that rose
                // during this step, stamped with the time after it.
                var wasUp = targets.Where(t => t.IsActive).ToArray();
                Commands.Wait(0.02f);
                rises.AddRange(targets.Where(t => t.IsActive).Except(wasUp).Select(t => new KeyValuePair<float, UpDownArcheryTargetController>(Time.time, t)));
                mostUp = System.Math.Max(mostUp, targets.Count(t => t.IsActive));
                // Targets 3 and 4 form a group, so this check runs on every step.
                Assert.False(targets[3].IsActive && targets[4].IsActive, "both targets of the group are up");
            }

            Assert.Equal(4, mostUp);
            // Names are sorted, so the order among the first three rises does not matter, only
            // which targets they are.
            Assert.Equal(new[] { "Target1", "Target2", "Target3" }, rises.Take(3).Select(r => r.Value.gameObject.name).OrderBy(n => n));
            Assert.Equal(0.5f, rises[1].Key - rises[0].Key, 2);
            Assert.Equal(0.5f, rises[2].Key - rises[1].Key, 2);

            // After 40 more seconds, the set of raised targets must stay unchanged over the next 2
            // seconds.
            play.Run("wait 40");
            var upAtTheEnd = targets.Where(t => t.IsActive).ToArray();
            play.Run("wait 2");
            Assert.Equal(upAtTheEnd, targets.Where(t => t.IsActive));
        }
    }

    [Fact]
    public void AStaticTargetFlipsUpAndGoesDownBySelf7SecondsLater()
    {
        using (var play = new Play())
        {
            var target = ArcheryRange.Targets[0];
            var hinge = target.GetComponent<TargetUpDownBehaviour>();
            Assert.InRange(target.transform.localEulerAngles.x, 89.9f, 90.1f);
            target.Activate();
            play.Run("wait 0.6");
            Assert.True(hinge.IsUp());
            // DeltaAngle maps an angle such as 357 to -3, so an upright target may overshoot zero
            // by up to 3.7 degrees.
            Assert.InRange(Mathf.DeltaAngle(0, target.transform.localEulerAngles.x), -3.7f, 0.01f);
            Assert.All(target.GetComponentsInChildren<MeshRenderer>(), r => Assert.True(r.enabled));

            // Active at 0.6 + 6.3 = 6.9 s, then down by 7.6 s.
            play.Run("wait 6.3");
            Assert.True(target.IsActive);
            play.Run("wait 0.7");
            Assert.False(target.IsActive);
            Assert.True(hinge.IsDown());
            Assert.InRange(target.transform.localEulerAngles.x, 86.3f, 90.01f);
            Assert.All(target.GetComponentsInChildren<MeshRenderer>(), r => Assert.False(r.enabled));
        }
    }

    [Fact]
    public void WhileOneTargetOfAGroupIsUpTheOtherStaysDown()
    {
        using (var play = new Play())
        {
            var left = ArcheryRange.Targets[3];
            var right = ArcheryRange.Targets[4];
            left.Activate();
            right.Activate();
            Assert.False(right.IsActive);
            Assert.False(right.CanBeActivated);

            // 7.6 s is long enough for the left target to go down by itself.
            play.Run("wait 7.6");
            Assert.False(left.IsActive);
            right.Activate();
            Assert.True(right.IsActive);
            Assert.False(left.CanBeActivated);
        }
    }

    [Fact]
    public void AMovingTargetTravelsToItsDestinationAndBackThenGoesDown()
    {
        using (var play = new Play())
        {
            var mover = ArcheryRange.Targets[7];
            var start = mover.transform.position;
            var activated = Time.time;
            mover.Activate();
            var farthest = start.x;
            // The loop ends once the target goes down, and is capped at 600 × 0.02 = 12 s, the
            // upper bound checked below.
            for (var frame = 0; frame < 600 && mover.IsActive; frame++)
            {
                Commands.Wait(0.02f);
                farthest = Mathf.Max(farthest, mover.transform.position.x);
            }

            Assert.False(mover.IsActive);
            Assert.InRange(Time.time - activated, 10.5f, 12);
            Assert.InRange(farthest, 9.9f, 10.1f);
            Assert.InRange(mover.transform.position.x, start.x - 0.1f, start.x + 0.1f);
        }
    }
}
