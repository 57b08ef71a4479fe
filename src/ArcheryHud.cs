/*
 * In-game HUD showing the score, the remaining time and a crosshair whose size follows the
 * player's aim spread. Open caches the current score and fills both labels. Each frame while open,
 * Update resizes the crosshair and shows or hides it, then refreshes the time. The score label is
 * rewritten and the animator's ScoreChanged flag set only when the score differs from the cached
 * value. Awake must run first, since it captures the crosshair's initial size that every resize
 * scales from.
 */
using Assets.Archery_Contest.UI.Scripts;
using UnityEngine;
using UnityEngine.UI;

public class ArcheryHud : Menu
{
    public Text ScoreText;
    public Text TimeText;

    public GameObject CrosshairPanel;
    public Animator ScoreTextAnimator;
    public ArcheryPlayerController Player;

    private RectTransform CrosshairRect;
    private Vector2 InitialCrosshairSize;

    #region
    private int Score
    {
        get { return Game.StatisticsManager.Score; }
    }

    private ArcheryGame Game
    {
        get { return ArcheryGame.Instance; }
    }
    #endregion

    private int _previousScore;

    public void Awake()
    {
        base.Awake();
        CrosshairRect = CrosshairPanel.GetComponent<RectTransform>();
        InitialCrosshairSize = CrosshairRect.sizeDelta;
    }

    public override void Open()
    {
        base.Open();
        _previousScore = Score;

        UpdateScoreLabel();
        UpdateTimeLabel();
    }

    public void Update()
    {
        base.Update();
        if (!IsOpen)
        {
            return;
        }

        UpdateCrosshair();

        UpdateTimeLabel();

        if (_previousScore != Score)
        {
            UpdateScoreLabel();
            _previousScore = Score;
        }
    }

    private void UpdateCrosshair()
    {
        CrosshairPanel.SetActive(ShouldDisplayCrosshair());

        // Size grows linearly from the initial width. A 40-unit base with a normalized spread of
        // 0.5 gives 60 by 60, and only the base's x is used, so the crosshair stays square.
        float crosshairSize = InitialCrosshairSize.x + InitialCrosshairSize.x*Player.GetNormalizedAimSpread();
        CrosshairRect.sizeDelta = new Vector2(crosshairSize, crosshairSize);
    }

    private void UpdateScoreLabel()
    {
        ScoreText.text = string.Format("{0}", Score);
        ScoreTextAnimator.SetBool("ScoreChanged", true);
    }

    private void UpdateTimeLabel()
    {
        TimeText.text = UiHelpers.TimeToString(Game.TimeRemaining);
    }

    private bool ShouldDisplayCrosshair()
    {
        return Player.GetCurrentBowState() == BowState.Aiming || Player.GetCurrentBowState() == BowState.Drawing;
    }
}
