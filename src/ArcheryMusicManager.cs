/*
 * Chooses which music player runs and keeps both players' mute state matched to the game's music
 * setting. The in-game piece plays while a round is in progress and unpaused; otherwise the
 * main-menu piece plays. On a change it stops the outgoing player before starting the new one. A
 * mute change is pushed to both players only when the setting differs from the cached value.
 */
using UnityEngine;

public class ArcheryMusicManager : MonoBehaviour
{
    #region References
    public ArcheryMusicPiecePlayer MainMenuPlayer;
    public ArcheryMusicPiecePlayer InGamePlayer;
    #endregion

    #region Computed
    public ArcheryMusicPiecePlayer CurrentPlayer;
    private bool previousIsMusicMutedValue;

    private ArcheryGame Game
    {
        get { return ArcheryGame.Instance; }
    }
    #endregion

    public void Awake()
    {
        // Starting from not muted means no SetMuted call is made until music is disabled, so the
        // players keep their own initial mute state until then.
        previousIsMusicMutedValue = false;
    }

    public void Update()
    {
        SelectMusicBasedOnGameState();
        UpdateMusicMutedBasedOnGameSettings();
    }

    private void SelectMusicBasedOnGameState()
    {
        ArcheryMusicPiecePlayer newPlayer = null;

        if (Game.IsRoundInProgress() && !Game.IsGamePaused)
        {
            newPlayer = InGamePlayer;
        }
        else
        {
            newPlayer = MainMenuPlayer;
        }
        
        if (CurrentPlayer != newPlayer)
        {
            if (CurrentPlayer != null)
            {
                CurrentPlayer.StopPlaying();
            }
            
            if (newPlayer != null) {
                CurrentPlayer = newPlayer;
                CurrentPlayer.StartPlaying();
            }
        }
    }

    private void UpdateMusicMutedBasedOnGameSettings()
    {
        bool newIsMuteValue = !Game.IsMusicEnabled;
        
        if (newIsMuteValue != previousIsMusicMutedValue)
        {
            MainMenuPlayer.SetMuted(newIsMuteValue);
            InGamePlayer.SetMuted(newIsMuteValue);
            previousIsMusicMutedValue = newIsMuteValue;
        }
    }
}
