/*
 * Countdown display for the next ball. OnBallSpawnTriggered activates it with a delay, and Update
 * redraws the seconds label and the fill bar each frame. The display hides itself when time runs
 * out or when Cancel is called.
 */
using l10n;
using UnityEngine;
using UnityEngine.UI;

public class BallSpawnTimerController : MonoBehaviour {

	[SerializeField]
	private Image timerBar;
	[SerializeField]
	private Text timerLabel;
	[SerializeField]
	private PlayerController player;

	private float nextSpawnAt;
	private float spawnDelay;
	private string textTemplate;

	void Awake() {
		textTemplate = LString.Translate( "KEY_GAME_SCREEN_NEXT_BALL" );
	}

	public void OnBallSpawnTriggered(float delay) {
		spawnDelay = delay;
		nextSpawnAt = GameController.CurrentTime + delay;
		gameObject.SetActive( true );
		Update();
	}

	public void Cancel() {
		gameObject.SetActive( false );
	}

	void Update() {

		float currentTime = GameController.CurrentTime;

		// Example: 1.3 s left shows 2, and anything from 0 to 0.99 s shows 1.
		int secondsLeft = Mathf.FloorToInt( nextSpawnAt - currentTime ) + 1;

		timerLabel.text = string.Format(textTemplate, secondsLeft.ToString());
		timerBar.fillAmount = 1.0f - ( nextSpawnAt - currentTime ) / spawnDelay;

		if ( currentTime >= nextSpawnAt ) {
			gameObject.SetActive( false );
		}
	}

}
