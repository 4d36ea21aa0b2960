/*
 * Respawns a ball ballSpawnDelay seconds after each kick and shows the countdown. The pending
 * spawn is dropped if the player gets a ball or dies first.
 */
using UnityEngine;

[RequireComponent (typeof (PlayerController))]
public class BallTimedSpawn : MonoBehaviour
{
	[SerializeField]
	private float ballSpawnDelay = 3.0f;
	[SerializeField]
	private BallSpawnTimerController spawnTimer;

	private bool charging;
	private float spawnBallAt;
	private PlayerController player;

	/// <summary>
	/// The first ball spawns at once at scene start, with no timer.
	/// </summary>
	void Start() {
		
		player = GetComponent<PlayerController> ();
		player.SpawnBall ();

		GetComponent<PlayerController> ().onBallKick += () => {
			spawnBallAt = GameController.CurrentTime + ballSpawnDelay;
			charging = true;
			spawnTimer.OnBallSpawnTriggered(ballSpawnDelay);
		};

	}

	void Update() {
		if ( charging ) {
			if ( player.HasBall() || player.IsDead ) {
				spawnTimer.Cancel();
				charging = false;
			}
			else if ( GameController.CurrentTime >= spawnBallAt ) {
				charging = false;
				player.SpawnBall();
			}
		}
	}
}
