/*
 * Holds the current GameSession and its score, and turns finished runs into persistent statistics
 * and achievement progress. StartNewSession creates a session, ContinueSession restores one and
 * counts the attempt, UpdateScore adds the run to PlayerPrefs totals and records, and
 * SessionFinished updates the streak counters and clears the session. UpdateScore reads the
 * session, so it has to run before SessionFinished nulls it. After UpdateScore and
 * SessionFinished, local achievements are passed to one shared static AchievementLoader.
 */
using UnityEngine;
using UnityEngine.Events;
using FootballHero;

public class GameSessionController : MonoBehaviour
{
    /// <summary>
    /// Static, so one loader and its remote achievement map outlive scene reloads; only the first
    /// Awake creates it and starts the first synchronization.
    /// </summary>
    private static AchievementLoader achievementsLoader;
    
	[SerializeField]
	PlayerController player;
	[SerializeField]
	Achievement[] localAchievements;

    GameSession session;
	public GameSession Session {get { return session; } }
	
    public UnityEvent onScoreUpdated;
	
	private static GameSessionController instance;
	public static GameSessionController Instance { get { return instance; }}
	/// <summary>
	/// With no session, reading gives 0 and writing drops the value, but onScoreUpdated still
	/// fires.
	/// </summary>
	public int Score 
	{ 
		get {
			return session != null ? session.score : 0;
		}
		set {
			if(session != null)
			{
				session.score = value;				
			}
            onScoreUpdated.Invoke();
		}
	}

	/// <summary>
	/// CanContinueSession allows a continue only while session.attemptNumber is below this value.
	/// </summary>
	[SerializeField] int maxAttempts = 2;
	void Awake()
	{
		instance = this;

        if(achievementsLoader == null)
        {
            achievementsLoader = new AchievementLoader();
            achievementsLoader.Synchronize(localAchievements);
        }
	}

    private static Leaderboard leaderboardBest = new Leaderboard("LEADERBOARD_ID_PLACEHOLDER");
    
    public GameSession StartNewSession()
	{
		// bestScore is copied now, before this run can raise it, so the results screen can tell
		// whether the run set a new record.
		session = ScriptableObject.CreateInstance<GameSession>();
		session.bestScore = PlayerStat.BestScore;
        onScoreUpdated.Invoke();
		return session;
	}
    public bool CanContinueSession()
	{
		return session != null && session.attemptNumber < maxAttempts && HayZapObject.RewardedIsAviailable();
	}
	public void ContinueSession(GameSession session)
	{
		// The session is passed back in because SessionFinished sets the field to null.
		this.session = session;		
		session.attemptNumber++;
        onScoreUpdated.Invoke();
	}
    
    public void ShowLeaderboard()
    {
        if(Social.localUser.authenticated)
        {
            Social.ShowLeaderboardUI();
        }
        else
        {
            // The leaderboard opens only after authentication succeeds; on failure nothing is
            // shown.
            Social.localUser.Authenticate(
                delegate(bool success) 
                {
                    if(success)
                    {
                        Social.ShowLeaderboardUI();
                    }
                });
        }
    }
	
	public void SessionFinished()
	{
		PlayerPrefs.SetInt("game_sessions_played", PlayerPrefs.GetInt("game_sessions_played", 0) + 1);
		// Each streak grows by one when the run reaches its threshold and drops to 0 otherwise; a
		// score of 8 extends the 3 and 7 streaks and resets the 15 and 20 ones.
		PlayerPrefs.SetInt("goals_3_sequence", session.score >= 3 ? PlayerPrefs.GetInt("goals_3_sequence", 0) + 1 : 0);
		PlayerPrefs.SetInt("goals_7_sequence", session.score >= 7 ? PlayerPrefs.GetInt("goals_7_sequence", 0) + 1 : 0);
		PlayerPrefs.SetInt("goals_15_sequence", session.score >= 15 ? PlayerPrefs.GetInt("goals_15_sequence", 0) + 1 : 0);
		PlayerPrefs.SetInt("goals_20_sequence", session.score >= 20 ? PlayerPrefs.GetInt("goals_20_sequence", 0) + 1 : 0);
		
		// These maxima read the streaks just written above, so they have to stay after them.
		PlayerPrefs.SetInt("goals_3_sequence_max", Mathf.Max(PlayerPrefs.GetInt("goals_3_sequence_max", 0), PlayerPrefs.GetInt("goals_3_sequence", 0)));
		PlayerPrefs.SetInt("goals_7_sequence_max", Mathf.Max(PlayerPrefs.GetInt("goals_7_sequence_max", 0), PlayerPrefs.GetInt("goals_7_sequence", 0)));
		PlayerPrefs.SetInt("goals_15_sequence_max", Mathf.Max(PlayerPrefs.GetInt("goals_15_sequence_max", 0), PlayerPrefs.GetInt("goals_15_sequence", 0)));
		PlayerPrefs.SetInt("goals_20_sequence_max", Mathf.Max(PlayerPrefs.GetInt("goals_20_sequence_max", 0), PlayerPrefs.GetInt("goals_20_sequence", 0)));
		
		session = null;		
		achievementsLoader.Synchronize(localAchievements);
	}

	public void UpdateScore()
	{
		// travel_meters keeps the longest single run, while travel_meters_total adds every run.
		PlayerPrefs.SetInt("enemies_killed", PlayerPrefs.GetInt("enemies_killed", 0) + session.enemiesKilled);
		PlayerPrefs.SetFloat("travel_meters",  Mathf.Max(PlayerPrefs.GetFloat("travel_meters", 0), session.meters));
		PlayerPrefs.SetFloat("travel_meters_total", PlayerPrefs.GetFloat("travel_meters_total", 0) + session.meters);
		PlayerPrefs.SetInt("goals_total", PlayerPrefs.GetInt("goals_total", 0) + session.score);
		
		int score = session.score;

		AnalyticsController.LogEvent("gameEvents", "score", score);
		
		// The last score is stored under "score"; the share text on the results screen reads it
		// from there.
		PlayerPrefs.SetInt("score", score);
		// Only a new record is saved remotely, reported to the leaderboard and logged as
		// bestScore.
		if(score > PlayerPrefs.GetInt("best_score", 0))
		{           
            PlayerPrefs.SetInt("best_score", score);

            ParseController.Instance.SaveScore(score);

		    leaderboardBest.Report(score);

            AnalyticsController.LogEvent("gameEvents", "bestScore", score);
		}
		
		achievementsLoader.Synchronize(localAchievements);
	}
}
