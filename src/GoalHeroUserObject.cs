using Parse;

/// <summary>
/// The game's user on the Parse backend: best score, Facebook id and friends.
/// </summary>
[ParseClassName(nameof(GoalHeroUserObject))]
public class GoalHeroUserObject : ParseObject
{
	public int score
	{
		get
		{
			return ContainsKey ("score") ? Get<int> ("score") : 0;
		}
		set
		{
			this["score"] = value;
		}
	}

	public string facebookID
	{
		get
		{
			return ContainsKey ("facebookID") ? Get<string> ("facebookID") : null;
		}
		set
		{
			this["facebookID"] = value;
		}
	}

	public ParseRelation<GoalHeroUserObject> friends
	{
		get
		{
			return GetRelation<GoalHeroUserObject> ("friends");
		}
	}
}
