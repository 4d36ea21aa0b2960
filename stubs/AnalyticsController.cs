// Stand-in for the game's analytics service: events are logged, nothing is sent.
using UnityEngine;

public static class AnalyticsController
{
    public static void LogEvent(string category, string action) { Debug.Log("Analytics: " + category + "/" + action); }
    public static void LogEvent(string category, string action, float value) { Debug.Log("Analytics: " + category + "/" + action + " " + value); }
}
