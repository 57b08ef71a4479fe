/*
 * Runs one timed archery round as a scene singleton. It holds the settings and statistics objects,
 * moves from PreBeginPlay through InProgress to Ended, counts the remaining time down once a
 * second, and freezes play with Time.timeScale when the round ends or the game pauses. Hits arrive
 * through ProcessHit, which records statistics, plays a cheer for headshots or bullseyes and
 * spawns a pooled floating score label. Ending a round raises RoundEnded and reports the
 * statistics to analytics. RestartGame counts a replay or a restart and then reloads the main
 * scene, whose Awake builds fresh managers.
 */
using UnityEngine;

public class ArcheryGame : MonoBehaviour
{
    #region Enums and Delegates

    public enum State
    {
        PreBeginPlay,
        InProgress,
        Paused,
        Ended
    }

    public delegate void RoundEndedEvent();

    #endregion

    #region Public Fields

    public AudioClip HeadShootCheer;

    public string mainSceneName;

    public float timeLimit;

    public event RoundEndedEvent RoundEnded;

    #endregion

    #region Non-Public Fields

    /// <summary>
    /// Set in Awake, so after a scene reload the new scene's instance replaces the old one.
    /// </summary>
    private static ArcheryGame instance;

    // FlyingScore Pooling
    private static GameObject flyingScorePrefab;

    private bool isGamePaused;

    private State currentState;

    /// <summary>
    /// Counts down by whole seconds from timeLimit and may pass below zero when timeLimit has a
    /// fraction, for example 2.5, 1.5, 0.5, -0.5.
    /// </summary>
    private float timeRemaining;

    #endregion

    #region Properties

    public GameSettingsManager SettingsManager { get; private set; }

    public GameStatisticsManager StatisticsManager { get; private set; }

    public static ArcheryGame Instance
    {
        get { return instance; }
    }

    public bool IsMusicEnabled
    {
        get { return SettingsManager.MusicEnabled; }
    }

    public bool IsSoundEnabled
    {
        get { return SettingsManager.SoundEnabled; }
    }

    public bool IsGamePaused
    {
        get { return isGamePaused; }
    }

    public float TimeRemaining
    {
        // Clamped so displays and statistics never show a negative time.
        get { return Mathf.Max(0, timeRemaining); }
    }

    #endregion

    #region MonoBehaviour Messages

    private void Awake()
    {
        // Awake sets the singleton and managers before any Start in the scene, where other
        // components subscribe to StatisticsManager events.
        instance = this;
        SettingsManager = new GameSettingsManager();
        StatisticsManager = new GameStatisticsManager();
    }

    private void Start()
    {
        // Subscribes analytics to this scene's newly created StatisticsManager.
        AnalyticsManager.Instance.Initialize();
        InitializeFlyingScorePrefab();
        // The round waits here until BeginRound is called; Update returns early until then.
        currentState = State.PreBeginPlay;
        timeRemaining = timeLimit;
    }

    private void Update()
    {
        if (currentState == State.PreBeginPlay)
        {
            return;
        }

        // Round has Begun
        if (AreRoundEndConditionsMet() && !HasRoundEnded())
        {
            // The HasRoundEnded check keeps EndRound to a single call, because the remaining time
            // stays at or below zero on every later frame.
            EndRound();
        }
    }

    #endregion

    #region Methods

    private bool AreRoundEndConditionsMet()
    {
        // Only the clock can end a round.
        return timeRemaining <= 0;
    }

    private void StartRoundClock()
    {
        // The IsInvoking guard stops repeated BeginRound calls from stacking a second timer that
        // would count down twice as fast.
        if (!IsInvoking("DecreaseTimeRemaning"))
        {
            // The first tick comes after one second, so a 60 second limit reaches 0 after 60
            // seconds of play.
            InvokeRepeating("DecreaseTimeRemaning", 1.0f, 1.0f);
        }
    }

    private void StopRoundClock()
    {
        if (IsInvoking("DecreaseTimeRemaning"))
        {
            CancelInvoke("DecreaseTimeRemaning");
        }
    }

    private void DecreaseTimeRemaning()
    {
        // InvokeRepeating runs on scaled time, so ticks stop while Time.timeScale is 0 during a
        // pause.
        timeRemaining--;
    }

    public void BeginRound()
    {
        Debug.Log("Starting round...");
        currentState = State.InProgress;
        StartRoundClock();
        // Undoes the timeScale of 0 left by a pause or by a previous round's end, which carries
        // over across the scene reload.
        Time.timeScale = 1f;
    }

    public bool HasRoundBegun()
    {
        return currentState != State.PreBeginPlay;
    }

    private void EndRound()
    {
        currentState = State.Ended;
        if (RoundEnded != null)
        {
            // Analytics is notified only inside this null check, so the round-completed event is
            // sent only when something has subscribed to RoundEnded.
            RoundEnded();
            AnalyticsManager.Instance.NotifyRoundCompleted(StatisticsManager);
        }
        Debug.Log("Ending round...");
        StopRoundClock();
        // Freezes scaled time; PauseGame and UnpauseGame refuse to change it once the round has
        // ended.
        Time.timeScale = 0f;
    }

    public bool IsRoundInProgress()
    {
        return currentState == State.InProgress;
    }

    public bool HasRoundEnded()
    {
        return currentState == State.Ended;
    }

    public void ProcessHit(HitInfo hitInfo)
    {
        // Every shot is recorded, misses included, before the label text is chosen.
        StatisticsManager.AddHit(hitInfo);

        string scoreText = "miss";
        if (hitInfo.IsHit)
        {
            if (hitInfo.IsHeadshot || hitInfo.IsBullseye)
            {
                PlayAudioClip(HeadShootCheer);
            }

            scoreText = hitInfo.GetDecoratedHitMessage();
        }

        // Misses show the text "miss" without animation, because the animate flag is the hit flag.
        SpawnFlyingScore(hitInfo.HitLocation, scoreText, hitInfo.IsHit);
    }

    public void RestartGame()
    {
        // A reload after the round ends counts as a replay; a reload before the round has ended
        // counts as a restart.
        if (HasRoundEnded())
        {
            StatisticsManager.AddReplay();
        }
        else
        {
            StatisticsManager.AddRestart();    
        }

        // Reloading rebuilds this object and its managers, while the statistics manager's static
        // replay and restart totals carry over.
        Application.LoadLevel(mainSceneName);
    }

    public void ToggleSound()
    {
        // Going through the setter also reports the change to analytics and saves it.
        SettingsManager.SoundEnabled = !SettingsManager.SoundEnabled;
    }

    public void ToggleMusic()
    {
        SettingsManager.MusicEnabled = !SettingsManager.MusicEnabled;
    }

    public void ToggleGamePaused()
    {
        if (IsGamePaused)
        {
            UnpauseGame();
        }
        else
        {
            PauseGame();
        }
    }
    
    public void PauseGame()
    {
        // Pausing is refused after the round has ended, so that state keeps its own freeze.
        if (!HasRoundEnded())
        {
            Time.timeScale = 0f;
            isGamePaused = true;
        }
    }

    public void UnpauseGame()
    {
        // Unpausing does nothing after the end, so it cannot undo the end-of-round freeze.
        if (!HasRoundEnded() && IsGamePaused)
        {
            Time.timeScale = 1f;
            isGamePaused = false;
        }
    }

    private void PlayAudioClip(AudioClip clip)
    {
        SoundManager.Instance.PlaySoundOnce(clip, Vector3.zero);
    }

    private void InitializeFlyingScorePrefab()
    {
        // Loaded by name from a Resources folder; a failure only writes a log line.
        flyingScorePrefab = (GameObject)Resources.Load("FlyingScorePrefab");
        if (flyingScorePrefab == null)
        {
            Debug.Log("ERROR! Failed to assign flyingScorePrefab. Is the name of the Resource correct?");
        }
    }

    private FlyingScore SpawnFlyingScore(Vector3 location, string text, bool animate)
    {
        // Scale FlyingScore to target size 
        var cameraPosition = Camera.main.transform.position;

        // The scale grows linearly with the hit's depth from the camera relative to a fixed z
        // value. With the camera at z 0, a hit at that z gives 0.75 + 1.5 × 1 = 2.25, and a hit at
        // half that depth gives 1.5.
        var targetZ = Mathf.Abs(21.63114f - cameraPosition.z);
        var flyZ = Mathf.Abs(location.z - cameraPosition.z);
        float baseScale = 1.5f;
        float newScale = 0.75f + baseScale * (flyZ / targetZ);
        
        // Finally, spawn object
        var flyingScoreObject = GameObjectPool.Instance.Spawn(flyingScorePrefab, Vector3.zero, Quaternion.identity);
        var flyingScore = flyingScoreObject.GetComponent<FlyingScore>();
        
        flyingScore.transform.localScale = new Vector3(newScale, newScale, newScale);
        flyingScore.Show(location, text, animate);
        // Enable must come after Spawn's StartUsing, because activation runs OnEnable, which
        // starts the lifetime timer from the value StartUsing stored.
        flyingScore.GetComponent<PooledGameObject>().Enable();
        
        return flyingScore;
    }
    
    #endregion
}
