/*
 * Follows what the portal receives. Stats go out only once a session has an id, a name and a
 * token. A guest who signs in at the end of a round sends that round's statistics, later hits send
 * totals as they happen, and each score threshold a round passes is counted once. The tests check
 * the output lines that begin with "Portal:".
 */
using System.Linq;
using Xunit;

public class PortalTests
{
    [Fact]
    public void AGuestSignsInAtTheRoundsEndAndThatRoundsStatisticsGoOut()
    {
        using (var play = new Play())
        {
            play.ShootAtMiddleTarget();
            var score = Play.Game.StatisticsManager.Score;
            play.Run("wait 60");
            Assert.Contains("Portal: the registration box is shown", play.Output);
            Assert.DoesNotContain("Portal: stat", play.Output);

            // The output length is noted before sign-in, so only the lines that sign-in causes are
            // checked.
            var signIn = play.Output.Length;
            play.Run("signin 7 archer");
            var submitted = play.LinesSince(signIn).Where(l => l.StartsWith("Portal: stat")).ToArray();
            // Score is sent first and the completed-rounds total last, with eleven stats in all.
            Assert.Equal("Portal: stat Score = " + score, submitted[0]);
            Assert.Contains("Portal: stat Accuracy_In_Single_Round = 100", submitted);
            Assert.Contains("Portal: stat Headshots_In_Single_Round = 0", submitted);
            Assert.Equal("Portal: stat Rounds_Completed_Total = 1", submitted.Last());
            Assert.Equal(11, submitted.Length);

            var replay = play.Output.Length;
            play.Run("click Replay");
            play.ShootAtMiddleTarget();
            // Once the player is signed in, a hit in the replayed round sends a _Total stat right
            // away, without waiting for the round to end.
            Assert.Contains(play.LinesSince(replay), l => l.StartsWith("Portal: stat ") && l.EndsWith("_Total = 1"));
            play.Run("wait 60");
            Assert.Contains("Portal: stat Rounds_Completed_Total = 1", play.LinesSince(replay));
            // The registration box is not shown again to a player who is already signed in.
            Assert.DoesNotContain("Portal: the registration box is shown", play.LinesSince(replay));
        }
    }

    [Fact]
    public void ASessionNeedsIdNameAndToken()
    {
        using (var play = new Play())
        {
            var portal = KongregateIntegration.Instance;
            // Two fields are not enough for a session; nothing is sent until the third one, the
            // token, is present.
            portal.HandleApiInitialized("7|archer");
            portal.SubmitAddHeadshot();
            Assert.DoesNotContain("Portal: stat", play.Output);

            portal.HandleApiInitialized("7|archer|token");
            portal.SubmitAddHeadshot();
            Assert.Contains("Portal: stat Headshots_Total = 1", play.Output);
        }
    }

    [Fact]
    public void ARoundCountsTowardEachScoreThresholdItPasses()
    {
        using (var play = new Play())
        {
            KongregateIntegration.Instance.HandleApiInitialized("7|archer|token");
            // The hits are added straight to the statistics; the round started next keeps them,
            // and its end reports 5000.
            for (var bullseye = 0; bullseye < 50; bullseye++)
            {
                Play.Game.StatisticsManager.AddHit(new HitInfo(UnityEngine.Vector3.zero, UnityEngine.Vector3.forward, 100, true));
            }

            play.Run("click Start", "wait 60");
            Assert.Contains("Portal: stat Score = 5000", play.Output);
            foreach (var threshold in new[] { 1000, 2000, 3000, 4000 })
            {
                Assert.Contains("Portal: stat Rounds_Completed_Above_" + threshold + "_Total = 1", play.Output);
            }

            // A score that only equals a threshold does not count toward it, so 5000 passes 1000
            // to 4000 but not 5000.
            Assert.DoesNotContain("Above_5000", play.Output);
        }
    }
}
