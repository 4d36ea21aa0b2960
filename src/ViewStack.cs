using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Screens shown one over another: only the top one is active.
/// </summary>
public class ViewStack : MonoBehaviour
{
	private readonly List<GameObject> views = new List<GameObject>();

	public GameObject Top
	{
		get
		{
			return views.Count > 0 ? views[views.Count - 1] : null;
		}
	}

	public void Push(GameObject view)
	{
		if (Top != null) {
			Top.SetActive (false);
		}
		views.Add (view);
		view.SetActive (true);
	}

	public void Pop()
	{
		Top.SetActive (false);
		views.RemoveAt (views.Count - 1);
		if (Top != null) {
			Top.SetActive (true);
		}
	}
}
