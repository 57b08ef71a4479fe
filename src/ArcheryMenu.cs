/*
 * Options menu for toggling sound and music and for adjusting mouse sensitivity. Open refreshes
 * both toggle button labels from the game's settings, and each toggle calls into the game before
 * relabelling its button. The sensitivity subview is shown or hidden through an animator flag.
 * Showing it first loads the slider's range and value from the settings manager, and
 * SaveSensitivity writes the slider back and hides the subview.
 */
using Assets.Archery_Contest.UI.Scripts;
using UnityEngine;
using UnityEngine.UI;

public class ArcheryMenu : Menu
{
    private const string ShowsSensitivityName = "ShowsSensitivity";

    #region UI References
    public Text ToggleSoundText;
    public Text ToggleMusicText;
    public Slider SensitivitySlider;
    public Animator SubviewsAnimator;
    #endregion

    #region Computed
    public bool ShowsSensitivity
    {
        get { return SubviewsAnimator.GetBool(ShowsSensitivityName); }
        set
        {
            // The slider is loaded before the flag is set, so the subview opens on the current
            // settings. Hiding leaves the slider as it is.
            if (value)
            {
                UpdateSensivitySlider();
            }

            SubviewsAnimator.SetBool(ShowsSensitivityName, value);
        }
    }

    private ArcheryGame Game
    {
        get { return ArcheryGame.Instance; }
    }
    #endregion

    public override void Open()
    {
        base.Open();
        UpdateToggleSoundButtonText();
        UpdateToggleMusicButtonText();
    }

    public void SaveSensitivity()
    {
        // The cast truncates toward zero, so a slider value of 4.7 is stored as 4.
        Game.SettingsManager.MouseSensitivity = (int)SensitivitySlider.value;
        ShowsSensitivity = false;
    }

    public void ToggleSound()
    {
        Game.ToggleSound();
        UpdateToggleSoundButtonText();
    }

    public void ToggleMusic()
    {
        Game.ToggleMusic();
        UpdateToggleMusicButtonText();
    }

    #region Private
    private void UpdateToggleSoundButtonText()
    {
        ToggleSoundText.text = UiHelpers.GetSoundButtonText(Game.IsSoundEnabled);
    }

    private void UpdateToggleMusicButtonText()
    {
        ToggleMusicText.text = UiHelpers.GetMusicButtonText(Game.IsMusicEnabled);
    }

    private void UpdateSensivitySlider()
    {
        GameSettingsManager settingsManager = Game.SettingsManager;
        SensitivitySlider.minValue = settingsManager.MinimumMouseSensivity;
        SensitivitySlider.maxValue = settingsManager.MaximumMouseSensitivity;
        SensitivitySlider.value = settingsManager.MouseSensitivity;
    }
    #endregion
}
