/*
 * Per-run data, passed into the reloaded scene when the player continues.
 */
using UnityEngine;
using l10n;

public class GameSession : ScriptableObject
{
	public int score;
	public int enemiesKilled;
	public float meters;
	public int bestScore;

	public bool recorded = false;

	public int attemptNumber = 0;
}
