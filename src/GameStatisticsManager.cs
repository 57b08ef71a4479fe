/*
 * Accumulates one round's shot statistics from HitInfo records and raises an event for each
 * category a shot falls into, so listeners can react hit by hit. The counters live on the
 * instance, which ArcheryGame creates afresh in Awake, so they reset with every scene load. The
 * replay and restart totals are static and survive reloads. AddRestart and AddReplay increase
 * those totals and notify listeners; the restart event carries the time left, score, shots and
 * accuracy at that moment.
 */
using UnityEngine;

public class GameStatisticsManager
{
	#region Statistics
    public event StatisticIncremented HeadshotsIncremented;
    public event StatisticIncremented BullseyesIncremented;
    public event StatisticIncremented FiftiesIncremented;
    public event StatisticIncremented TwentyFivesIncremented;
    public event StatisticIncremented TensIncremented;
    public event StatisticIncremented FivesIncremented;
    public event StatisticIncremented DistantHitsIncremented;
    public event StatisticIncremented MovingHitsIncremented;
    public event GameReplayed GameReplayed;
    public event GameRestarted GameRestarted;
    
    public int Score { get; private set; }
    public int Shots { get; private set; }
    public int Hits { get; private set; }
    public int Misses { get; private set; }
    public int HeadShots { get; private set; }
    public int Bullseyes { get; private set; }
    public int Fifties { get; private set; }
    public int TwentyFives { get; private set; }
    public int Tens { get; private set; }
    public int Fives { get; private set; }
    public int DistantHits { get; private set; }
    public int MovingHits { get; private set; }
    public int StaticHits { get; private set; }

    /// <summary>
    /// Static fields are shared by every instance and survive the scene reload that rebuilds this
    /// manager.
    /// </summary>
    private static int _totalReplays = 0;
    public int TotalReplays
    {
        get { return _totalReplays; }
        private set { _totalReplays = value; }
    }
    
    private static int _totalRestarts;
    public int TotalRestarts
    {
        get { return _totalRestarts; }
        private set { _totalRestarts = value; }
    }
    
    /// <summary>
    /// Reads the game singleton and truncates to whole seconds, for example 12.7 becomes 12.
    /// </summary>
    public int TimeRemaining
    {
        get { return (int)ArcheryGame.Instance.TimeRemaining; }
    }

    public float Accuracy
    {
        // The percentage of shots that hit, such as 7 hits from 10 shots giving 70. The float cast
        // avoids integer division, where 7/10 would give 0, and zero shots returns 0 instead of
        // dividing by zero.
        get { return Shots > 0 ? Hits / (float)Shots * 100 : 0; }
    }
	#endregion
    
    #region Methods

    public void AddHit(HitInfo hitInfo)
    {
        Shots++;
        // The score is added before the hit check, so whatever ScoreWithBonuses holds for a miss
        // is counted as well.
        Score += hitInfo.ScoreWithBonuses;
        
        if (hitInfo.IsHit)
        {
            Hits++;
        }
        else
        {
            Misses++;
        }

        // The category checks are independent, so a shot flagged in several categories increments
        // each counter and raises each event.
        if (hitInfo.IsHeadshot)
        {
            HeadShots++;
            if (HeadshotsIncremented != null)
            {
                HeadshotsIncremented();
            }
        }

        if (hitInfo.IsBullseye)
        {
            Bullseyes++;
            if (BullseyesIncremented != null)
            {
                BullseyesIncremented();
            }
        }

        if (hitInfo.IsFifty)
        {
            Fifties++;
            if (FiftiesIncremented != null)
            {
                FiftiesIncremented();
            }
        }

        if (hitInfo.IsTwentyFive)
        {
            TwentyFives++;
            if (TwentyFivesIncremented != null)
            {
                TwentyFivesIncremented();
            }
        }

        if (hitInfo.IsTen)
        {
            Tens++;
            if (TensIncremented != null)
            {
                TensIncremented();
            }
        }

        if (hitInfo.IsFive)
        {
            Fives++;
            if (FivesIncremented != null)
            {
                FivesIncremented();
            }
        }

        if (hitInfo.IsDistantTarget)
        {
            DistantHits++;
            if (DistantHitsIncremented != null)
            {
                DistantHitsIncremented();
            }
        }

        // Every hit that is not on a moving target counts as static.
        if (hitInfo.IsMovingTarget)
        {
            MovingHits++;
            if (MovingHitsIncremented != null)
            {
                MovingHitsIncremented();
            }
        }
        else if (hitInfo.IsHit)
        {
            StaticHits++;
        }

    }

    public void AddRestart()
    {
        TotalRestarts++;
        Debug.Log("Adding restart in StatsMngr - delegate not null? " + (GameRestarted != null));
        if (GameRestarted != null)
        {
            // The values are read at the moment of the restart, before ArcheryGame reloads the
            // scene.
            GameRestarted(TimeRemaining, Score, Shots, Accuracy);
        }
    }
    
    public void AddReplay()
    {
        TotalReplays++;
        Debug.Log("Adding REPLAY in StatsMngr - delegate not null? " + (GameReplayed != null));
        if (GameReplayed != null)
        {
            GameReplayed();
        }
    }

    #endregion
}
