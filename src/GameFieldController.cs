/*
 * Runs the scrolling game field. Its rigidbody moves up at forwardMovementSpeed, which eases
 * toward targetMovementSpeed, and session meters grow while playing. Stage prefabs are stacked end
 * to end at stageTop, and a new one is appended whenever the field's trigger meets a "Stage Load
 * Trigger". Entering a stage sets the enemy team and the weather. Start either begins a fresh
 * session, looping an empty stage until the first touch, or continues a passed-in session after a
 * get-ready countdown. On death the player gets the death screen if the session can continue,
 * otherwise the results screen.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;

public class GameFieldController : MonoBehaviour {

	public float ForwardMovementSpeed {
		get {
			return forwardMovementSpeed;
		}
	}

	/// <summary>
	/// Longest wait, in seconds, for balls to stop before the death or results screen appears.
	/// </summary>
	private static float deathScreenMaxAwaitTime = 3f;

	/// <summary>
	/// Speed that forwardMovementSpeed eases toward. OnPlayerDied sets it to 0, so the field slows
	/// to a stop.
	/// </summary>
	private float targetMovementSpeed;

	[SerializeField]
	private float forwardMovementSpeed = 1f;

	[SerializeField]
	private float metersPerUnit = 1f;

	[SerializeField]
	private PlayerController player;

	private SpawnController spawn;

	[SerializeField]
	private BoxCollider2D playerMovementLimit, cameraMovementLimit;

	[SerializeField]
	private GameObject emptyStage, shortStage;

	[SerializeField]
	private GameObject[] stages;

	[SerializeField]
	private int getreadyDelay = 3;

	[SerializeField]
	private int minRepeatStage = 2, maxRepeatStage = 3;

	[SerializeField]
	private ViewStack viewStack;

	[SerializeField]
	private GameObject gameScreen;

	[SerializeField]
	private GameObject getupScreen;

	[SerializeField]
	private GameObject pauseScreen;

	[SerializeField]
	private GetReadyScreenController getReadyScreen;

	[SerializeField]
	private GameObject deathScreen;

	[SerializeField]
	private GameObject holdToPlayHint;

	[SerializeField]
	private GameFieldTouchArea touchArea;

	private GameObject weatherVfx;

	private bool isPlaying;
	/// <summary>
	/// While true, the next generated stage after the loop ends is the short stage.
	/// ContinueSessionAfter clears it so a continued run skips the short stage.
	/// </summary>
	private bool firstStage = true;

	/// <summary>
	/// While this is set, GenerateNextStage keeps appending this prefab. OnGameStarted clears it.
	/// </summary>
	private GameObject loopStage;
	/// <summary>
	/// World y of the top edge of the last appended stage. The next stage goes right above it.
	/// </summary>
	private float stageTop;

	private Stage currentStage;
	/// <summary>
	/// Field look forced on generated stages for the rest of a run of repeats. Null means the next
	/// stage keeps its own look and starts a new run.
	/// </summary>
	private FieldSetting nextGeneratedStageSetting;
	/// <summary>
	/// Number of stages left in the current run of nextGeneratedStageSetting.
	/// </summary>
	private int stageRepeatCount;

	private Rigidbody2D rig2D;

	void Awake() {
		targetMovementSpeed = forwardMovementSpeed;
		rig2D = transform.GetComponent<Rigidbody2D> ();

		rig2D.velocity = new Vector2(0f, forwardMovementSpeed);

	}

	void Start () {
		
		spawn = GetComponentInChildren<SpawnController> ();

		SceneArgumentsList parameters = GameController.Instance.GetSceneArgumentsList ();
		
		GameSession session = parameters == null ? null : parameters.GetArgument<GameSession>();

		// Any touch while playing and paused resumes the game.
		touchArea.onTouchStarted += delegate (PointerEventData position) {
			if(isPlaying && GameController.IsPaused)
			{
				SetGamePaused(false);
			}
		};

		if (session != null) {
			
			FieldSetting setting = parameters.GetArgument<FieldSetting>();

			// A continued session rebuilds the field from stages[0] with the field look of the
			// stage where the player died.
			GameObject o = AppendStage(stages[0]);

			if(setting != null)
			{
				o.GetComponent<Stage>().OverrideSettings = setting;
			}

			StartCoroutine(ContinueSessionAfter(session, getreadyDelay));

			nextGeneratedStageSetting = setting;
			// A continued session gets a shorter first run than a fresh one, but at least 1. With
			// min 2 and max 3, Random.Range(2, 4) gives 2 or 3; minus 2 that is 0 or 1, and the
			// clamp makes it 1.
			stageRepeatCount = Mathf.Max(1, Random.Range (minRepeatStage, maxRepeatStage + 1) - 2);

			
		} else {
			AnalyticsController.LogEvent ("gameEvents", "game_session_started");

			AppendStage(emptyStage);
			loopStage = emptyStage;

			viewStack.Push(holdToPlayHint);

			GameSessionController.Instance.StartNewSession ();

			// This handler is added only for a new session. OnGameStarted ignores later touches
			// once isPlaying is true.
			touchArea.onTouchStarted += delegate (PointerEventData position) {
				OnGameStarted();
			};

			nextGeneratedStageSetting = stages[0].GetComponent<Stage>().Fields[0];
			stageRepeatCount = Mathf.Max(1, Random.Range (minRepeatStage, maxRepeatStage + 1) - 2);
		}

		player.onPlayerDied +=  OnPlayerDied;

		deathScreen.GetComponent<DeathScreenController> ().onFinished += OnDeathScreenFinished;

	}

	/// <summary>
	/// Counts down for delay seconds on the get-ready screen, then starts play. The session is
	/// continued before the wait begins.
	/// </summary>
	private IEnumerator ContinueSessionAfter(GameSession session, float delay)
	{
		GameSessionController.Instance.ContinueSession (session);

		firstStage = false;

		getReadyScreen.StartCountdown (delay);

		viewStack.Push (getReadyScreen.gameObject);
		
		yield return new WaitForSeconds (delay);

		OnGameStarted ();
	}

	private void GenerateNextStage()
	{
		// Before play starts, the loop stage repeats. The first generated stage after that is the
		// short stage, and from then on stages[0] repeats, holding one field look for
		// stageRepeatCount stages.
		if (loopStage != null) {
			AppendStage (loopStage);
		} else {
			if (firstStage) {
				firstStage = false;
				AppendStage (shortStage);
			} else {

				GameObject stage = AppendStage (stages[0]);
				stage.GetComponent<Stage>().SpawnPowerups();

				// A null setting starts a new run that keeps this stage's own look. With a count
				// of 3, this stage and the next two share the look; then the count reaches 0 and
				// the setting resets.
				if (nextGeneratedStageSetting == null) {

					nextGeneratedStageSetting = stage.GetComponent<Stage>().FieldSetting;
					stageRepeatCount = Random.Range (minRepeatStage, maxRepeatStage + 1);
				} else {
					stage.GetComponent<Stage>().OverrideSettings = nextGeneratedStageSetting;
				}

				stageRepeatCount --;

				if(stageRepeatCount <= 0)
				{
					nextGeneratedStageSetting = null;
				}
			}
		}

	}

	// Update is called once per frame
	void Update () {
		float timeModifier = SlomoController.Instance.AffectsPlayer ? SlomoController.Instance.TimeModifier : 1f;
		float deltaTime = Time.deltaTime * timeModifier;

		// Snaps to the target once within 0.005 of it, because the lerp only approaches the target
		// and never reaches it.
		if (Mathf.Abs (forwardMovementSpeed - targetMovementSpeed) < 0.005f) {
			forwardMovementSpeed = targetMovementSpeed;
		} else {
			// Lerping by 2×delta each frame eases exponentially. At 60 fps, about 3.3% of the
			// remaining gap closes per frame.
			forwardMovementSpeed = Mathf.Lerp (forwardMovementSpeed, targetMovementSpeed, deltaTime * 2);
		}

		rig2D.velocity = new Vector2(0f, forwardMovementSpeed);

		if (isPlaying && GameSessionController.Instance.Session != null) {
			// Distance counts only while playing with a session, and world units are converted
			// through metersPerUnit.
			GameSessionController.Instance.Session.meters += deltaTime * forwardMovementSpeed * metersPerUnit;
		}
	}

	GameObject AppendStage(GameObject proto)
	{
		GameObject result = Instantiate(proto) as GameObject;

		Bounds bounds = result.GetComponent<BoxCollider2D> ().bounds;

		float height = bounds.size.y;

		// Placing the center half a height above stageTop puts the stage's bottom edge at
		// stageTop. For example, stageTop 0 and height 10 give y 5 and a new stageTop of 10.
		result.transform.position = new Vector3 (0f, stageTop + height * 0.5f, 0f);

		stageTop += height;

		return result;
	}

	public Vector3 ClampPlayerPosition(Vector3 position)
	{
		Bounds limitBounds = playerMovementLimit.bounds;

		position.x = Mathf.Clamp (position.x, limitBounds.min.x, limitBounds.max.x);
		position.y = Mathf.Clamp (position.y, limitBounds.min.y, limitBounds.max.y);

		return position;
	}

	public Vector3 ClampCameraPosition(Vector3 position)
	{
		// Only x is clamped; the camera's y is left free.
		Bounds limitBounds = cameraMovementLimit.bounds;

		position.x = Mathf.Clamp (position.x, limitBounds.min.x, limitBounds.max.x);


		return position;
	}

	private void OnTriggerEnter2D(Collider2D other)
	{
		if (other.gameObject.layer == LayerMask.NameToLayer ("Stage")) {

			// A load trigger appends the next stage. Any other Stage-layer collider is the stage
			// body being entered.
			if (other.gameObject.tag == "Stage Load Trigger") {
				GenerateNextStage ();
			} else {
				Stage stage = other.GetComponent<Stage> (); 

				// The spawner gets the stage's team only while playing, once firstStage is
				// cleared, and only when the stage has a team; otherwise it gets no team.
				if (isPlaying && !firstStage && stage.Team != null) {
					spawn.Enemies = stage.Team.Players;
				} else {
					spawn.Enemies = null;
				}

				// The old weather stops emitting and is destroyed 3.5 s later, so its live
				// particles can fade out.
				if (weatherVfx != null) {
					ParticleSystem[] particles = weatherVfx.GetComponentsInChildren<ParticleSystem>();
					
					for(int i = 0; i<particles.Length; i++)
					{
						particles[i].Stop();
					}
					
					Destroy(weatherVfx, 3.5f);
					weatherVfx = null;
				}

				GameObject weatherPrefab = stage.FieldSetting.WeatherVFX;

				if(weatherPrefab != null && Random.value < stage.FieldSetting.PrecipitationProbability)
				{
					weatherVfx = Instantiate(weatherPrefab) as GameObject;
					// Parented to the field with its local placement kept, so the effect moves
					// with the field.
					weatherVfx.transform.SetParent(transform, false);

					weatherVfx.GetComponent<LayerOrderSetter>().SetSortingOrder(2000);
				}

				currentStage = stage;

			}
		}
	}
	
	private void OnPlayerDied () {

		// Hiding the touch area blocks further input, including the start and resume handlers.
		touchArea.gameObject.SetActive (false);
		
		isPlaying = false;
		
		GameSessionController.Instance.UpdateScore();
		
		if (GameSessionController.Instance.CanContinueSession()) {
			StartCoroutine (ShowDeathScreen());
		} else {
			StartCoroutine (ShowGetupScreen());
			GameSessionController.Instance.SessionFinished ();
		}

		// Removes the SpawnController component from this scene.
		if (spawn != null) {
			Destroy(spawn);
		}
		
		targetMovementSpeed = 0;
	}

	/// <summary>
	/// Returns true if any "Ball"-tagged object with a non-kinematic rigidbody is still moving.
	/// With no balls, it returns false.
	/// </summary>
	bool HasActiveBalls()
	{
		GameObject[] balls = GameObject.FindGameObjectsWithTag ("Ball");
	
		bool hasActiveBalls = true;
		

		if (balls == null || balls.Length == 0) {
			hasActiveBalls = false;
		} else {

			hasActiveBalls = false;

			for (int i = 0; i < balls.Length; i++) {
				Rigidbody2D rig = balls [i].GetComponent<Rigidbody2D> ();

				if (!rig.isKinematic) {

					if (rig.velocity.magnitude > float.Epsilon) {
						hasActiveBalls = true;
						break;
					}

				}
			}
		}

		return hasActiveBalls;
	}

	private IEnumerator ShowGetupScreen()
	{
		GameSession session = GameSessionController.Instance.Session;

		float awaitTime = 0f;

		// Checks every 0.5 s until the balls settle or deathScreenMaxAwaitTime passes. With 3 s,
		// that is at most six checks.
		while (true) {
			
			yield return new WaitForSeconds (0.5f);

			awaitTime += 0.5f;

			if (!HasActiveBalls () || awaitTime >= deathScreenMaxAwaitTime) {
				gameScreen.SetActive (false);
				getupScreen.GetComponent<GetupScreenController>().ShowResults (session);
				break;
			}
		}
	}

	private IEnumerator ShowDeathScreen()
	{
		float awaitTime = 0f;

		while (true) {
			
			yield return new WaitForSeconds (0.5f);

			awaitTime += 0.5f;

			if (!HasActiveBalls () || awaitTime >= deathScreenMaxAwaitTime) {
				viewStack.Push (deathScreen);
				
				break;
			}
		}
	}

	public void OnGameStarted()
	{
		if (isPlaying) {
			return;
		}

		GameSession session = GameSessionController.Instance.Session;

		// Recording starts once per session. The recorded flag stays set on a continue because the
		// same session object is passed on.
		if (!session.recorded && Everyplay.IsSupported () && Everyplay.IsRecordingSupported()) {
			Everyplay.StartRecording();
			session.recorded = true;
		}

		// Clearing loopStage lets GenerateNextStage move on to the short stage and then the
		// regular stages.
		loopStage = null;
		gameScreen.SetActive (true);
		isPlaying = true;
		// Removes the hold-to-play hint or get-ready screen that was pushed before play.
		viewStack.Pop ();

		// The stored value is a translation key. When no skin has been chosen, the default title
		// key is used instead.
		string skinName = PlayerPrefs.GetString ("skin_display_name", string.Empty);

		if (string.IsNullOrEmpty (skinName)) {
			skinName = "KEY_SHOP_DEFAULT_TITLE";
		}

		gameScreen.transform.FindChild ("SkinLabel").GetComponent<UnityEngine.UI.Text> ().text = l10n.LString.Translate (skinName);
	}

	public void OnDeathScreenFinished(bool tryAgain)
	{
		// Trying again reloads the Game scene with the session and, when known, the dying stage's
		// field look; Start reads both back.
		SceneArgumentsList parameters = new SceneArgumentsList ();

		if (tryAgain) {

			if(currentStage != null)
			{
				parameters.AddArgument(currentStage.FieldSetting);
			}

			GameSession session = GameSessionController.Instance.Session;
			parameters.AddArgument(session);

			GameController.Instance.ReplaceTopScene("Game", parameters);
		} else {
			// Giving up shows the results and ends the session right here.
			GameSession session = GameSessionController.Instance.Session;
			getupScreen.GetComponent<GetupScreenController>().ShowResults (session);
			GameSessionController.Instance.SessionFinished ();
		}
	}

	public void TogglePause()
	{
		if (isPlaying) {
			SetGamePaused(!GameController.IsPaused);
		}
	}

	private void SetGamePaused(bool paused)
	{
		// Video recording pauses and resumes along with the game.
		if (paused && Everyplay.IsRecording()) {
			Everyplay.PauseRecording();
		} else if (!paused && Everyplay.IsPaused ()) {
			Everyplay.ResumeRecording ();
		}

		GameController.Instance.SetPause (paused);
		
		gameScreen.SetActive (!paused);
		pauseScreen.SetActive (paused);
	}

	/// <summary>
	/// Losing focus during play pauses the game, but regaining focus does not resume it; that takes
	/// a touch or TogglePause. Outside play, pause simply follows the application state.
	/// </summary>
	public void OnApplicationPause(bool pause)
	{
		if (isPlaying) {
			if(pause)
			{
				SetGamePaused(true);
			}
		}
		else
		{
			GameController.Instance.SetPause (pause);
		}
	}
}
