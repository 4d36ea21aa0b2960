/*
 * Holds a leaderboard id and reports scores to it through Unity's Social API, but only when the
 * local user is authenticated. Otherwise it logs a message and the callback is never called.
 */
using UnityEngine;

public class Leaderboard
{
	private string id;

	public string Id {
		get {
			return id;
		}
	}

	public Leaderboard(string id)
	{
		this.id = id;
	}

	private bool isValid ()
	{
		return !string.IsNullOrEmpty (id);
	}

	public void Report(long score, System.Action<bool> callback = null)
	{
		if (Social.localUser.authenticated) {
			Social.ReportScore(score, id, callback);
		} else {
			Debug.Log ("score cannot be reported: user is not authenticated");
		}
	}

}
