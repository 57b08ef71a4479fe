/*
 * Covers pausing, the settings menu, the music and the stored preferences. The pause key pauses
 * only during a round, and a pause freezes both the clock and the targets. Settings saved in one
 * Play session are read back by a new session given the same file. Muting follows whichever music
 * piece is playing. GameSettingsManager reads and writes a key=value file named by the
 * PLAYERPREFS_FILE environment variable.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SettingsTests
{
    [Fact]
    public void PauseStopsTheClockAndTheTargetsAndResumeStartsThemAgain()
    {
        using (var play = new Play())
        {
            var menus = ArcheryRange.MenuManager;
            // Before a round starts, pressing Pause does nothing.
            play.Run("down Pause", "up Pause");
            Assert.False(Play.Game.IsGamePaused);

            // The game is paused 1.2 s into the round, so the clock shows 59 however long the
            // pause lasts.
            play.Run("click Start", "wait 1.2", "down Pause", "up Pause", "wait 0.1");
            Assert.True(Play.Game.IsGamePaused);
            Assert.Same(menus.PauseMenu, menus.CurrentMenu);
            Assert.True(Screen.showCursor);
            // The targets' rotations are recorded before the wait so the test can show that they
            // stay still while paused.
            var rotations = ArcheryRange.Targets.Select(t => t.transform.localRotation).ToArray();
            play.Run("wait 3");
            Assert.Equal(59, Play.Game.TimeRemaining);
            Assert.Equal(rotations, ArcheryRange.Targets.Select(t => t.transform.localRotation));

            play.Run("click Resume");
            Assert.Same(menus.Hud, menus.CurrentMenu);
            play.Run("wait 1");
            Assert.Equal(58, Play.Game.TimeRemaining);
            // Pressing Pause a second time resumes the round and goes straight back to the HUD.
            play.Run("down Pause", "up Pause", "wait 0.1", "down Pause", "up Pause");
            Assert.False(Play.Game.IsGamePaused);
            Assert.Same(menus.Hud, menus.CurrentMenu);
        }
    }

    [Fact]
    public void SavedSettingsAreReadBackByTheNextRun()
    {
        string settingsFile;
        using (var play = new Play())
        {
            settingsFile = play.SettingsFile;
            // Sound is turned off and a sensitivity of 8 is saved. The later change to 3 is
            // cancelled and must not stick.
            play.Run("click Sound", "click Sensitivity", "slide 8", "click Save", "click Sensitivity", "slide 3", "click Cancel");
            Assert.Equal("Sound Off", ArcheryRange.MainMenu.ToggleSoundText.text);
            Assert.Contains("Analytics: sensivityChanged {previousValue=5, newValue=8}", play.Output);
        }

        // A new session given the saved file starts with the stored settings.
        using (var play = new Play(settingsFile))
        {
            Assert.Equal("Sound Off", ArcheryRange.MainMenu.ToggleSoundText.text);
            Assert.Equal("Music On", ArcheryRange.MainMenu.ToggleMusicText.text);
            play.Run("click Sensitivity");
            Assert.Equal(8, ArcheryRange.MainMenu.SensitivitySlider.value);
            play.Run("click Start", "mouse 1 0 1");
            // At sensitivity 8, one unit of mouse x over 1 s turns the rig by 8 degrees, where the
            // default of 5 turns it by 5.
            Assert.Equal(8, ArcheryRange.Rig.transform.localEulerAngles.y, 3);
            play.Run("hold Fire1 2");
            // With sound off, releasing the bow plays no bow sound.
            Assert.DoesNotContain("Sound: Bow", play.Output);
        }
    }

    [Fact]
    public void MusicOffMutesThePlayingPieceAndMusicOnUnmutesIt()
    {
        using (var play = new Play())
        {
            var music = GameObject.Find("Music").GetComponent<ArcheryMusicManager>();
            var menuPiece = music.MainMenuPlayer.GetComponent<AudioSource>();
            Assert.True(menuPiece.isPlaying);
            play.Run("click Music");
            Assert.True(menuPiece.mute);
            Assert.Contains("Sound: MainMenuMusic muted", play.Output);

            // Starting a round switches to the in-game piece, which is reported as muted because
            // music is off.
            play.Run("click Start");
            Assert.Same(music.InGamePlayer, music.CurrentPlayer);
            Assert.False(menuPiece.isPlaying);
            Assert.Contains("Sound: InGameMusic (muted)", play.Output);
            // Turning music back on from the pause menu leaves the menu piece current, unmuted and
            // playing.
            play.Run("down Pause", "up Pause", "wait 0.1", "click Music");
            Assert.Same(music.MainMenuPlayer, music.CurrentPlayer);
            Assert.False(menuPiece.mute);
            Assert.True(menuPiece.isPlaying);
        }
    }

    [Fact]
    public void PausedOutsideARoundTheMenuMusicPlaysOn()
    {
        using (var play = new Play())
        {
            // The scene holds only a game and a sound manager whose audio source does not play on
            // awake.
            Engine.RegisterScene("Music", () =>
            {
                new GameObject("ArcheryGame").AddComponent<ArcheryGame>();
                var sound = new GameObject("SoundManager");
                sound.AddComponent<AudioSource>().playOnAwake = false;
                sound.AddComponent<SoundManager>().MenuMusic = new AudioClip("MenuMusic", 120);
            });
            Engine.LoadScene("Music");
            play.Run("wait 0.02");
            Play.Game.PauseGame();
            var length = play.Output.Length;
            play.Run("wait 1");
            // While the game is paused outside a round, the only line printed is the wait itself,
            // and the menu music keeps playing.
            Assert.Equal(new[] { "waited 1 s" }, play.LinesSince(length));
            Assert.True(GameObject.Find("SoundManager").GetComponent<AudioSource>().isPlaying);
        }
    }

    [Fact]
    public void SettingsDefaultUntilStoredAndReadStoredValues()
    {
        var file = Path.GetTempFileName();
        // A new temp file is empty, so every setting starts at its default.
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", file);
        var settings = new GameSettingsManager();
        Assert.True(settings.MusicEnabled);
        Assert.True(settings.SoundEnabled);
        Assert.Equal(5, settings.MouseSensitivity);
        settings.MusicEnabled = false;
        settings.MouseSensitivity = 9;
        // Only the settings that were assigned are written, in the order they were set.
        Assert.Equal(new[] { "MusicEnabled=0", "MouseSensitivity=9" }, File.ReadAllLines(file));

        var stored = Path.GetTempFileName();
        // The test expects only the value 1 to read as on, so SoundEnabled=2 reads as off.
        File.WriteAllLines(stored, new[] { "MusicEnabled=1", "SoundEnabled=2", "MouseSensitivity=3" });
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", stored);
        settings = new GameSettingsManager();
        Assert.True(settings.MusicEnabled);
        Assert.False(settings.SoundEnabled);
        Assert.Equal(3, settings.MouseSensitivity);
    }
}
