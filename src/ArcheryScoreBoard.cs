/*
 * End-of-round scoreboard that, on opening, fills its labels with the score, accuracy, headshots
 * and bullseyes from the game's statistics manager.
 */
using UnityEngine;
using UnityEngine.UI;

public class ArcheryScoreBoard : Menu
{
    public Text ScoreText;
    public Text AccuracyText;
    public Text HeadshotsText;
    public Text BullseyesText;

    private ArcheryGame Game
    {
        get { return ArcheryGame.Instance; }
    }

    public override void Open()
    {
        base.Open();
        ScoreText.text = Game.StatisticsManager.Score.ToString();
        // The format keeps no decimals, so an accuracy of 87.6 shows as 88%.
        AccuracyText.text = Game.StatisticsManager.Accuracy.ToString("0.") + "%";
        HeadshotsText.text = Game.StatisticsManager.HeadShots.ToString();
        BullseyesText.text = Game.StatisticsManager.Bullseyes.ToString();
    }
}
