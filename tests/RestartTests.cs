/*
 * Checks the two ways to start over. Restart from the pause menu reloads a fresh game on the main
 * menu and adds one to the restart total. Replay from the score board after the clock runs out
 * starts a new round. Both are checked through the analytics lines in the output.
 */
using Xunit;

public class RestartTests
{
    [Fact]
    public void RestartFromThePauseMenuReloadsAFreshRoundAndSendsRestart()
    {
        using (var play = new Play())
        {
            play.ShootAtMiddleTarget();
            var game = Play.Game;
            var score = game.StatisticsManager.Score;
            var restarts = game.StatisticsManager.TotalRestarts;
            play.Run("down Pause", "up Pause", "wait 0.1", "click Restart");

            // The restart event reports the state at the moment of the click: 55 seconds left
            // after one shot.
            Assert.Contains("Analytics: restart {timeLeft=55, score=" + score + ", shots=1, accuracy=100}", play.Output);
            // A new game instance replaces the old one, but the restart total carries over and
            // grows by one.
            Assert.NotSame(game, Play.Game);
            Assert.Same(ArcheryRange.MainMenu, ArcheryRange.MenuManager.CurrentMenu);
            Assert.True(ArcheryRange.MainMenu.IsOpen);
            Assert.Equal(0, Play.Game.StatisticsManager.Score);
            Assert.Equal(restarts + 1, Play.Game.StatisticsManager.TotalRestarts);
            play.Run("click Start", "wait 1");
            Assert.Equal(59, Play.Game.TimeRemaining);
        }
    }

    [Fact]
    public void ARoundsEndSendsRoundCompletedWithItsCountsAndReplayPlaysAgain()
    {
        using (var play = new Play())
        {
            play.ShootAtMiddleTarget();
            var statistics = Play.Game.StatisticsManager;
            play.Run("wait 60");
            Assert.Contains("Analytics: roundCompleted {shots=1, score=" + statistics.Score + ", headshots=0, bullseyes=" + statistics.Bullseyes
                + ", fifties=" + statistics.Fifties + ", twentyfives=" + statistics.TwentyFives + ", tens=" + statistics.Tens
                + ", distantHits=0, movingHits=" + statistics.MovingHits + ", accuracy=100}", play.Output);

            // The replay count is read before the click so the increase can be checked on the game
            // that comes next.
            var replays = statistics.TotalReplays;
            play.Run("click Replay");
            Assert.Contains("Analytics: replay {}", play.Output);
            Assert.Equal(replays + 1, Play.Game.StatisticsManager.TotalReplays);
            play.Run("click Start");
            Assert.True(Play.Game.IsRoundInProgress());
        }
    }
}
