using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's social data. The Parse user and installation ids are stored in PlayerPrefs, so a
/// signed-in user is found again at the next start; the loaded user and friends are kept in memory.
/// </summary>
public class SocialDatabase : ScriptableObject
{
	public GoalHeroUserObject parseUser;
	public IEnumerable<GoalHeroUserObject> friends;
	public GoalHeroUserObject[] friendArray;
	public int friendLimit = 50;

	public string parseUserID
	{
		get
		{
			return PlayerPrefs.GetString ("parse_user_id", string.Empty);
		}
		set
		{
			PlayerPrefs.SetString ("parse_user_id", value);
		}
	}

	public string parseInstallationID
	{
		get
		{
			return PlayerPrefs.GetString ("parse_installation_id", string.Empty);
		}
		set
		{
			PlayerPrefs.SetString ("parse_installation_id", value);
		}
	}

	/// <summary>
	/// Forgets the loaded user and friends; the stored ids stay.
	/// </summary>
	public void ResetDatabase()
	{
		parseUser = null;
		friends = null;
		friendArray = null;
	}
}
