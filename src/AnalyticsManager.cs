/*
 * Sends game and settings events to Unity Analytics as custom events. Each event is a name plus a
 * string-keyed parameter dictionary, and all of them go out through one private helper. The class
 * is a lazily created singleton that reaches the game through ArcheryGame.Instance, so Initialize
 * must run after that instance exists. Initialize subscribes to the statistics manager's restart
 * and replay events. Round completion and settings changes arrive as direct calls from the game
 * and from the settings manager's setters.
 */
using System.Collections.Generic;
using UnityEngine.Cloud.Analytics;

public class AnalyticsManager
{
    #region Singleton

    /// <summary>
    /// Created on the first read of Instance and kept in a static field, so it outlives scene
    /// reloads.
    /// </summary>
    private static AnalyticsManager _instance;

    /// <summary>
    /// The private constructor leaves Instance as the only way to obtain an object.
    /// </summary>
    private AnalyticsManager()
    {
        
    }
    public static AnalyticsManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new AnalyticsManager();
            }
            return _instance;
        }
    }
    
    #endregion

    private ArcheryGame Game
    {
        get { return ArcheryGame.Instance; }
    }
    
    public void Initialize()
    {
        // Each call adds another subscription to whichever statistics manager the current game
        // holds. ArcheryGame.Start calls this once per scene load, after Awake has built a fresh
        // manager.
        Game.StatisticsManager.GameRestarted += NotifyRestart;
        Game.StatisticsManager.GameReplayed += NotifyReplay;
    }

    private void NotifyCustomEvent(string eventName, IDictionary<string,object>eventParams)
    {
        // This is the single point where events leave the game, so every Notify method funnels
        // here.
        UnityAnalytics.CustomEvent(eventName, eventParams);
    }

    public void NotifyRoundCompleted(GameStatisticsManager stats)
    {
        string eventName = "roundCompleted";

        // Values are read when this is called, which gives a snapshot of the round as it ends;
        // accuracy is a percentage from 0 to 100.
        Dictionary<string, object> eventParams = new Dictionary<string, object>();
        eventParams.Add("shots", stats.Shots);
        eventParams.Add("score", stats.Score);
        eventParams.Add("headshots", stats.HeadShots);
        eventParams.Add("bullseyes", stats.Bullseyes);
        eventParams.Add("fifties", stats.Fifties);
        eventParams.Add("twentyfives", stats.TwentyFives);
        eventParams.Add("tens", stats.Tens);
        eventParams.Add("distantHits", stats.DistantHits);
        eventParams.Add("movingHits", stats.MovingHits);
        eventParams.Add("accuracy", stats.Accuracy);

        NotifyCustomEvent(eventName, eventParams);
    }

    /// <summary>
    /// The parameter list matches the arguments the statistics manager passes when it raises
    /// GameRestarted: time left, score, shots and accuracy.
    /// </summary>
    public void NotifyRestart(int timeLeft, int score, int shots, float accuracy)
    {
        string eventName = "restart";
        
        Dictionary<string, object> eventParams = new Dictionary<string, object>();
        eventParams.Add("timeLeft", timeLeft);
        eventParams.Add("score", score);
        eventParams.Add("shots", shots);
        eventParams.Add("accuracy", accuracy);
        
        NotifyCustomEvent(eventName, eventParams);
    }

    public void NotifyReplay()
    {
        // An empty dictionary, so the event carries only its name.
        NotifyCustomEvent("replay", new Dictionary<string, object>());
    }

    public void NotifyMusicEnabledChanged(bool newValue)
    {
        string eventName = "musicEnabledChanged";
        
        Dictionary<string, object> eventParams = new Dictionary<string, object>();
        eventParams.Add("newValue", newValue);
        
        NotifyCustomEvent(eventName, eventParams);
    }

    public void NotifySoundEnabledChanged(bool newValue)
    {
        string eventName = "soundEnabledChanged";
        
        Dictionary<string, object> eventParams = new Dictionary<string, object>();
        eventParams.Add("newValue", newValue);
        
        NotifyCustomEvent(eventName, eventParams);
    }
    
    /// <summary>
    /// previousValue is the stored value read by the settings setter before it saves the new one.
    /// </summary>
    public void NotifySensivityChanged(float previousValue, float newValue)
    {
        string eventName = "sensivityChanged";
        
        Dictionary<string, object> eventParams = new Dictionary<string, object>();
        eventParams.Add("previousValue", previousValue);
        eventParams.Add("newValue", newValue);
        
        NotifyCustomEvent(eventName, eventParams);
    }
}
