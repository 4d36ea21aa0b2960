using System;
using Facebook.Unity;
using UnityEngine;

/// <summary>
/// Persistent singleton that loads Facebook profile pictures: the user's own and, in links, the ids
/// of the friends whose pictures were loaded.
/// </summary>
public class Avatars : MonoBehaviour
{
	public static Avatars Instance;

	public string[] links = new string[0];

	void Awake()
	{
		if (Instance == null) {
			Instance = this;
			DontDestroyOnLoad (gameObject);
		} else {
			Destroy (gameObject);
		}
	}

	public void Load(string[] ids)
	{
		links = ids;

		for (int i = 0; i < ids.Length; i++) {
			LoadUserImage (ids[i], null);
		}
	}

	/// <summary>
	/// done gets the picture, or null when Facebook has none for that id.
	/// </summary>
	public void LoadUserImage(string facebookID, Action<Texture2D> done)
	{
		FB.API ("/" + facebookID + "/picture?type=square", HttpMethod.GET, delegate (IGraphResult result) {
			if (done != null) {
				done (result.Texture);
			}
		});
	}
}
