/*
 * Exposes lifetime player statistics as static properties over PlayerPrefs. Each property is bound
 * to one key and reads 0 when that key has never been written. Setters store the value as given,
 * so keeping best or maximum values is up to the caller, and the data lasts only as far as
 * PlayerPrefs saves it.
 */
using UnityEngine;

public static class PlayerStat
{
    public static int EnemiesKilled
    {
        get
        {
            return PlayerPrefs.GetInt("enemies_killed", 0);
        }
        set
        {
            PlayerPrefs.SetInt("enemies_killed", value);
        }
    }
    public static int GamesPlayed
    {
        get
        {
            return PlayerPrefs.GetInt("game_sessions_played", 0);
        }
        set
        {
            PlayerPrefs.SetInt("game_sessions_played", value);
        }
    }
    public static float TravelMetersTotal
    {
        get
        {
            return PlayerPrefs.GetFloat("travel_meters_total", 0);
        }
        set
        {
            PlayerPrefs.SetFloat("travel_meters_total", value);
        }
    }
    /// <summary>
    /// Kept under its own key, separate from TravelMetersTotal; nothing here ties the two together.
    /// </summary>
    public static float TravelMeters
    {
        get
        {
            return PlayerPrefs.GetFloat("travel_meters", 0);
        }
        set
        {
            PlayerPrefs.SetFloat("travel_meters", value);
        }
    }
    /// <summary>
    /// Stored under "goals_total" rather than a key named for score.
    /// </summary>
    public static int ScoreTotal
    {
        get
        {
            return PlayerPrefs.GetInt("goals_total", 0);
        }
        set
        {
            PlayerPrefs.SetInt("goals_total", value);
        }
    }

    /// <summary>
    /// Shares the "best_score" key that ScoreBoardController reads directly, so both show the same
    /// value.
    /// </summary>
    public static int BestScore
    {
        get
        {
            return PlayerPrefs.GetInt("best_score", 0);
        }
        set
        {
            PlayerPrefs.SetInt("best_score", value);
        }
    }
    /// <summary>
    /// Each of the in-a-row properties uses a "goals_N_sequence_max" key with its own count N.
    /// </summary>
    public static int Goals3Row
    {
        get
        {
            return PlayerPrefs.GetInt("goals_3_sequence_max", 0);
        }
        set
        {
            PlayerPrefs.SetInt("goals_3_sequence_max", value);
        }
    }
    public static int Goals7Row
    {
        get
        {
            return PlayerPrefs.GetInt("goals_7_sequence_max", 0);
        }
        set
        {
            PlayerPrefs.SetInt("goals_7_sequence_max", value);
        }
    }
    public static int Goals15Row
    {
        get
        {
            return PlayerPrefs.GetInt("goals_15_sequence_max", 0);
        }
        set
        {
            PlayerPrefs.SetInt("goals_15_sequence_max", value);
        }
    }
    public static int Goals20Row
    {
        get
        {
            return PlayerPrefs.GetInt("goals_20_sequence_max", 0);
        }
        set
        {
            PlayerPrefs.SetInt("goals_20_sequence_max", value);
        }
    }
    public static int Goals30Row
    {
        get
        {
            return PlayerPrefs.GetInt("goals_30_sequence_max", 0);
        }
        set
        {
            PlayerPrefs.SetInt("goals_30_sequence_max", value);
        }
    }
}
