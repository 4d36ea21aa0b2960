/*
 * Spawns a ball once the player holds a touch on the game field for chargeTime seconds without
 * having a ball, and shows a countdown meanwhile. The touch events start and stop the charge, and
 * Update either finishes it or drops it if a ball appears first.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using l10n;

[RequireComponent (typeof(PlayerController))]
public class BallChargeSpawn: MonoBehaviour
{
	[SerializeField]
	private float chargeTime = 2.0f;
	[SerializeField]
	private GameFieldTouchArea touchArea;
	[SerializeField]
	private BallSpawnTimerController timer;
	private bool charging;
	private float chargeCompleteAt;

	void Start() {
		
		GetComponent<PlayerController>().SpawnBall();

		touchArea.onTouchStarted	+= OnTouchStarted;
		touchArea.onTouchFinished	+= OnTouchFinished;

	}

	private void OnTouchStarted(PointerEventData eventData) {

		if ( !GetComponent<PlayerController>().HasBall() ) {
			charging = true;
			timer.OnBallSpawnTriggered( chargeTime );
			chargeCompleteAt = GameController.CurrentTime + chargeTime;
		}

	}

	private void OnTouchFinished(PointerEventData eventData) {

		charging = false;
		timer.Cancel();

	}

	void Update() {

		if ( charging ) {

			PlayerController player = GetComponent<PlayerController>();
			if ( player.HasBall() ) {
				charging = false;
				timer.Cancel();
			}
			else if ( GameController.CurrentTime > chargeCompleteAt ) {
				charging = false;
				player.SpawnBall();
			}

		}

	}

}
