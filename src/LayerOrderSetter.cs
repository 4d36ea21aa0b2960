using UnityEngine;

/// <summary>
/// Sets the sorting order of the renderers under this object, plus OrderOffset.
/// </summary>
public class LayerOrderSetter : MonoBehaviour
{
	[SerializeField]
	private int orderOffset;

	public int OrderOffset
	{
		get
		{
			return orderOffset;
		}
	}

	public virtual void SetSortingOrder(int order)
	{
		Renderer[] renderers = GetComponentsInChildren<Renderer> ();

		for (int i = 0; i < renderers.Length; i++) {
			renderers[i].sortingOrder = order + orderOffset;
		}
	}
}
