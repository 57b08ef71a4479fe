/*
 * Checks that the round clock counts down once per second of scaled time, first at a time scale of
 * 1 and then at 0.5.
 */
using UnityEngine;
using Xunit;

public class EngineLoopTests
{
    [Fact]
    public void AfterBeginRoundTheClockCountsDownOnceASecondOfScaledTime()
    {
        // Time.timeScale is shared by all tests, and a finished round leaves it at 0, so it is set
        // first.
        Time.timeScale = 1;
        Engine.RegisterScene("Clock", () =>
        {
            var game = new GameObject("ArcheryGame").AddComponent<ArcheryGame>();
            game.timeLimit = 60;
        });
        Engine.LoadScene("Clock");
        Engine.Step(0.02f);
        ArcheryGame.Instance.BeginRound();

        Commands.Wait(0.98f);
        Assert.Equal(60, ArcheryGame.Instance.TimeRemaining);
        Commands.Wait(0.02f);
        Assert.Equal(59, ArcheryGame.Instance.TimeRemaining);
        // At half scale each waited second adds only 0.5 s of game time, so two waits are needed
        // for the next tick.
        Time.timeScale = 0.5f;
        Commands.Wait(1);
        Assert.Equal(59, ArcheryGame.Instance.TimeRemaining);
        Commands.Wait(1);
        Assert.Equal(58, ArcheryGame.Instance.TimeRemaining);
    }
}
