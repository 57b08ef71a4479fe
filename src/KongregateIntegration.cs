/*
 * Connects the game to the Kongregate web API through Application.ExternalEval and ExternalCall,
 * which run script in the hosting web page. Start asks the page to initialize the API and to
 * report logins back by SendMessage to this object's name, then subscribes to the statistics
 * events and to RoundEnded. A session is built from the pipe-separated user id, name and token
 * that the page sends. While a session exists, each category increment is submitted as a running
 * total, and a finished round submits its per-round figures and score bands. Without a session,
 * the end of a round opens the registration box.
 */
using UnityEngine;

public class KongregateIntegration : MonoBehaviour 
{
    #region Non-Public Fields

    /// <summary>
    /// Static, so a sign-in survives the scene reloads that restarts and replays cause.
    /// </summary>
    private static KongUser _session;
    /// <summary>
    /// Set only by HandleApiInitialized, and only when parsing succeeds; while it is false, every
    /// InitApi call runs the page script again.
    /// </summary>
    private static bool IsInitialized;
    #endregion

    #region Properties

    private static KongregateIntegration _instance = null;
    
    public static KongregateIntegration Instance
    {
        get { return _instance; }
    }
    
    private static bool IsUserSignedIn
    {
        get { return _session != null; }
    }

    private ArcheryGame Game
    {
        get { return ArcheryGame.Instance; }
    }
    
    private GameStatisticsManager Statistics
    {
        get { return Game.StatisticsManager; }
    }
    
    #endregion

    #region MonoBehaviour Methods

    public void Awake()
    {
        _instance = this;
    }
    
	public void Start()
	{
        InitApi();
	    // Subscribes to the current scene's game and statistics objects, which are new after every
	    // reload.
	    Game.RoundEnded += HandleRoundEnded;
        var stats = Game.StatisticsManager;
        stats.HeadshotsIncremented += SubmitAddHeadshot;
        stats.BullseyesIncremented += SubmitAddBullseye;
        stats.FiftiesIncremented += SubmitAddFifties;
        stats.TwentyFivesIncremented += SubmitAddTwentyFives;
        stats.TensIncremented += SubmitAddTens;
        stats.FivesIncremented += SubmitAddFives;
        stats.DistantHitsIncremented += SubmitAddDistantHits;
        stats.MovingHitsIncremented += SubmitAddMovingHits;
	}

    #endregion

    #region Methods

    public void HandleRoundEnded()
    {
        // Guests are prompted to register instead of having their round submitted.
        if (IsUserSignedIn)
        {
            SubmitRoundStatistics();
        }
        else
        {
            ShowSignInDialog();
        }
    }

    public void InitApi()
	{
        if (IsInitialized)
        {
            return;
        }
        
		try
        {
			// The type check skips initialization when the support script is absent. The page
			// receives this object's name and the callback method name as strings, so renaming
			// either one breaks the callback.
			Application.ExternalEval("if (typeof(kongregateUnitySupport) != 'undefined') { kongregateUnitySupport.initAPI('" + gameObject.name + "', 'HandleApiInitialized'); };");
            // On login the page joins the user id, username and auth token with '|' and sends them
            // to HandleApiUserSignedIn.
            Application.ExternalEval("kongregate.services.addEventListener('login', function(){" +
		                        "\tvar services = kongregate.services;" +
		                        "\tvar params=[services.getUserId(), services.getUsername(), services.getGameAuthToken()].join('|');" +
		                        "\tkongregateUnitySupport.getUnityObject().SendMessage('" + gameObject.name + "', 'HandleApiUserSignedIn', params);" +
		                       "});");
		}
		catch
        {
		}
	}

    public void HandleApiInitialized(string userInfo)
    {
        // Only the initialization callback records whether parsing succeeded.
        IsInitialized = CreateSession(userInfo);
    }

    public void HandleApiUserSignedIn(string userInfo)
    {
        CreateSession(userInfo);
        // Submitting right after sign-in records a round that had already ended; during a round,
        // SubmitRoundStatistics returns without sending anything.
        SubmitRoundStatistics();
    }
    
    public void ShowSignInDialog()
    {
        Application.ExternalEval("if (kongregate.services.isGuest()) { kongregate.services.showRegistrationBox(); }");
    }

    private bool CreateSession(string userInfo)
    {
        try
        {
            // Splits on '|', so "a|b|c" gives id a, name b and token c. Fewer than three parts, or
            // a null string, throws inside the try and returns false, and any extra parts are
            // ignored.
            var userParts = userInfo.Split(new [] { '|' });
            _session = new KongUser(userParts[0], userParts[1], userParts[2]);
            return true;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Each handler submits the value 1 under a running-total stat name, once per event raised by
    /// the statistics manager.
    /// </summary>
    public void SubmitAddDistantHits() { SubmitAddStat("Distant_Target_Hits_Total"); }
    public void SubmitAddMovingHits() {SubmitAddStat("Moving_Target_Hits_Total");}
    public void SubmitAddHeadshot() { SubmitAddStat("Headshots_Total"); }
    public void SubmitAddBullseye() { SubmitAddStat("Bullseyes_Total"); }
    public void SubmitAddFifties() { SubmitAddStat("Fifties_Total"); }
    public void SubmitAddTwentyFives() { SubmitAddStat("TwentyFives_Total"); }
    public void SubmitAddTens() { SubmitAddStat("Tens_Total"); }
    public void SubmitAddFives() { SubmitAddStat("Fives_Total"); }
    
    public void SubmitRoundStatistics()
    {
        // Guards against mid-round calls from the sign-in callback.
        if (!Game.HasRoundEnded())
        {
            return;
        }

        SubmitStat("Score", Statistics.Score);
        // Accuracy is truncated to an int, so 73.9 is submitted as 73.
        SubmitStat("Accuracy_In_Single_Round", (int)Statistics.Accuracy);
        SubmitStat("Headshots_In_Single_Round", Statistics.HeadShots);
        SubmitStat("Bullseyes_In_Single_Round", Statistics.Bullseyes);
        SubmitStat("Fifties_In_Single_Round", Statistics.Fifties);
        SubmitStat("TwentyFives_In_Single_Round", Statistics.TwentyFives);
        SubmitStat("Tens_In_Single_Round", Statistics.Tens);
        SubmitStat("Fives_In_Single_Round", Statistics.Fives);
        SubmitStat("Distant_Target_Hits_In_Single_Round", Statistics.DistantHits);
        SubmitStat("Moving_Target_Hits_In_Single_Round", Statistics.MovingHits);
        SubmitAddRoundCompleted();
    }
    
    private void SubmitAddRoundCompleted()
    {
        SubmitAddStat("Rounds_Completed_Total");

        var score = Statistics.Score;
        
        // The bands are cumulative and strict. A score of 4500 submits the 4000, 3000, 2000 and
        // 1000 stats, and a score of exactly 5000 does not count as above 5000.
        if (score > 5000) SubmitAddRoundCompletedAboveFiveThousand();
        if (score > 4000) SubmitAddRoundCompletedAboveFourThousand();
        if (score > 3000) SubmitAddRoundCompletedAboveThreeThousand();
        if (score > 2000) SubmitAddRoundCompletedAboveTwoThousand();
        if (score > 1000) SubmitAddRoundCompletedAboveOneThousand();
    }

    private void SubmitAddRoundCompletedAboveOneThousand()
    {
        SubmitAddStat("Rounds_Completed_Above_1000_Total");
    }
    
    private void SubmitAddRoundCompletedAboveTwoThousand()
    {
        SubmitAddStat("Rounds_Completed_Above_2000_Total");
    }
    
    private void SubmitAddRoundCompletedAboveThreeThousand()
    {
        SubmitAddStat("Rounds_Completed_Above_3000_Total");
    }
    
    private void SubmitAddRoundCompletedAboveFourThousand()
    {
        SubmitAddStat("Rounds_Completed_Above_4000_Total");
    }
    
    private void SubmitAddRoundCompletedAboveFiveThousand()
    {
        SubmitAddStat("Rounds_Completed_Above_5000_Total");
    }

    private void SubmitAddStat(string name, int amount = 1)
    {
        SubmitStat(name, amount);
    }

    private void SubmitStat(string name, int value)
    {
        // Without a session every submission is dropped, and call errors are swallowed by the
        // empty catch.
        if (!IsUserSignedIn)
        {
            return;
        }
        
        try
        {
            Application.ExternalCall("kongregate.stats.submit", name, value);
        }
        catch
        {
        }
    }

    #endregion
    
    #region Nested Types
    
    private class KongUser
    {
        public KongUser(string id, string name, string token)
        {
            Id = id;
            Name = name;
            Token = token;
        }

        public string Id { get; private set; }

        public string Name { get; private set; }

        public string Token { get; private set; }
    }
    #endregion
}
