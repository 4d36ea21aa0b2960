using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Persistent singleton: it loads scenes with their arguments, keeps the game time and pauses it.
/// </summary>
public class GameController : MonoBehaviour
{
	private static GameController instance;

	public static GameController Instance
	{
		get
		{
			return instance;
		}
	}

	private SceneArgumentsList sceneArguments;

	/// <summary>
	/// Scaled game time, so it stands still while the game is paused.
	/// </summary>
	public static float CurrentTime
	{
		get
		{
			return Time.time;
		}
	}

	public float currentTime
	{
		get
		{
			return CurrentTime;
		}
	}

	/// <summary>
	/// Paused means the game time stands still.
	/// </summary>
	public static bool IsPaused
	{
		get
		{
			return Time.timeScale == 0f;
		}
	}

	void Awake()
	{
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad (gameObject);
		} else {
			Destroy (gameObject);
		}
	}

	public void SetPause(bool paused)
	{
		Time.timeScale = paused ? 0f : 1f;
	}

	/// <summary>
	/// The arguments that the current scene was loaded with, or null.
	/// </summary>
	public SceneArgumentsList GetSceneArgumentsList()
	{
		return sceneArguments;
	}

	public void ReplaceTopScene(string sceneName)
	{
		ReplaceTopScene (sceneName, null);
	}

	public void ReplaceTopScene(string sceneName, SceneArgumentsList arguments)
	{
		sceneArguments = arguments;
		SceneManager.LoadScene (sceneName);
	}
}
