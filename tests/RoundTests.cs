/*
 * Walks a round from the main menu to the score board. The cursor is free on menus and locked in
 * play, the HUD clock counts down from 01:00, and once 60 seconds have run out the game stops time
 * and shows zeroed results. The last test checks the minutes:seconds clock format.
 */
using Assets.Archery_Contest.UI.Scripts;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RoundTests
{
    [Fact]
    public void ARoundStartsFromTheMainMenuAndEndsOnTheScoreBoardWhenTheClockRunsOut()
    {
        using (var play = new Play())
        {
            var menus = ArcheryRange.MenuManager;
            Assert.Same(ArcheryRange.MainMenu, menus.CurrentMenu);
            Assert.True(menus.CurrentMenu.IsOpen);
            Assert.True(Screen.showCursor);

            play.Run("click Start");
            var hud = (ArcheryHud)menus.Hud;
            Assert.Same(hud, menus.CurrentMenu);
            Assert.False(Screen.showCursor);
            Assert.True(Screen.lockCursor);
            Assert.Equal("01:00", hud.TimeText.text);
            play.Run("wait 1");
            Assert.Equal("00:59", hud.TimeText.text);

            // At 59.9 s into the round it has not yet ended; the next 0.1 s ends it.
            play.Run("wait 58.9");
            Assert.False(Play.Game.HasRoundEnded());
            play.Run("wait 0.1");
            var scoreBoard = (ArcheryScoreBoard)menus.ScoreBoard;
            Assert.True(Play.Game.HasRoundEnded());
            Assert.Equal(0, Time.timeScale);
            Assert.Same(scoreBoard, menus.CurrentMenu);
            Assert.True(Screen.showCursor);
            Assert.Equal(new[] { "0", "0%", "0", "0" }, new[] { scoreBoard.ScoreText.text, scoreBoard.AccuracyText.text, scoreBoard.HeadshotsText.text, scoreBoard.BullseyesText.text });
        }
    }

    [Fact]
    public void TheClockReadsInWholeMinutesAndSeconds()
    {
        // Fractions of a second are dropped (125.7 s reads 02:05), and minutes are not capped at
        // two digits.
        Assert.Equal("02:05", UiHelpers.TimeToString(125.7f));
        Assert.Equal("00:00", UiHelpers.TimeToString(0));
        Assert.Equal("100:00", UiHelpers.TimeToString(6000));
    }
}
