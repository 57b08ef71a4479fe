/*
 * Immutable record of one arrow hit: location, direction, base score and flags. The tier checks
 * compare the base score with fixed values, and the bonus doubles distant hits.
 */
using UnityEngine;

public class HitInfo
{
    /// <summary>
    /// Left at their defaults, the values give a non-hit scoring 0.
    /// </summary>
    public HitInfo(Vector3 hitLocation, Vector3 hitDirection, int score = 0, bool isHit = false, bool isMovingTarget = false, bool isDistantTarget = false)
    {
        Score = score;
        IsHit = isHit;
        IsMovingTarget = isMovingTarget;
        IsDistantTarget = isDistantTarget;
        HitLocation = hitLocation;
        HitDirection = hitDirection;
    }

    public bool IsHit { get; private set; }
    public int Score { get; private set; }

    public bool IsMovingTarget { get; private set; }
    public bool IsDistantTarget { get; private set; }

    public Vector3 HitLocation { get; private set; }
    public Vector3 HitDirection { get; private set; }

    /// <summary>
    /// Tier checks use the unbonused Score, so a distant 100 still counts as a bullseye.
    /// </summary>
    public bool IsHeadshot { get { return Score == 150; } }
    public bool IsBullseye { get { return Score == 100; } }
    public bool IsFifty { get { return Score == 50; } }
    public bool IsTwentyFive { get { return Score == 25; } }
    public bool IsTen { get { return Score == 10; } }
    public bool IsFive { get { return Score == 5; } }

    /// <summary>
    /// A distant 50 gives 100, and its message reads "50 x2".
    /// </summary>
    public int ScoreWithBonuses
    {
        get
        {
            var result = Score;

            if (IsDistantTarget)
            {
                result *= 2;
            }

            return result;
        }
    }

    public string GetDecoratedHitMessage()
    {
        return IsDistantTarget ? Score + " x2" : Score.ToString();
    }
}
