/*
 * Destroys its own GameObject when a 2D trigger exit involves a collider on the layer named by
 * layerName. The layer is resolved once in Awake.
 */
using UnityEngine;

public class DestroyOnTriggerExit : MonoBehaviour
{
	[SerializeField]
	private string layerName;

	private int layer;

	private void Awake()
	{
		layer = LayerMask.NameToLayer (layerName);
	}

	private void OnTriggerExit2D(Collider2D other)
	{
		if (other.gameObject.layer == layer) {
			Destroy (this.gameObject);
		}
	}
}
