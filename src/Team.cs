using UnityEngine;

/// <summary>
/// A team: the enemy prefabs that attack on a stage.
/// </summary>
public class Team : ScriptableObject
{
	[SerializeField]
	private GameObject[] players;

	public GameObject[] Players
	{
		get
		{
			return players;
		}
	}
}
