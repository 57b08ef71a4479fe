/*
 * Picks the pause menu, HUD or scoreboard each frame from the game's pause and round state, and
 * offers button handlers to start, unpause and restart. Awake installs the custom cursor with its
 * hotspot at the top-left corner.
 */
using UnityEngine;

public class ArcheryMenuManager : MenuManager {
    #region Menus
    public Menu PauseMenu;
    public Menu Hud;
    public Menu ScoreBoard;
    #endregion

    public Texture2D cursorTexture;

    #region References
    public ArcheryPlayerController bow;
    #endregion

    #region Computed properties
    private ArcheryGame Game
    {
        get { return ArcheryGame.Instance; }
    }
    #endregion

    public void Awake()
    {
        Cursor.SetCursor(cursorTexture, Vector2.zero, CursorMode.Auto);
    }

    public void Update()
    {
        if (Game.IsGamePaused && !PauseMenu.IsOpen)
        {
            ShowMenu(PauseMenu);
        }
        else if(!Game.IsGamePaused && PauseMenu.IsOpen)
        {
            ShowMenu(Hud);
        }
        else if (Game.HasRoundEnded())
        {
            ShowMenu(ScoreBoard);
        }
    }

    public void StartGame()
    {
        Game.BeginRound();
        ShowMenu(Hud);
    }

    public void UnpauseGame()
    {
        if (Game.IsGamePaused)
        {
            Game.ToggleGamePaused();
        }
    }

    public void RestartGame()
    {
        Game.RestartGame();
    }
}
