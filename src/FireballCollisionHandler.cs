/*
 * Ball collision handler that gives the rigidbody a huge mass while attached, so hits barely slow
 * the ball. It destroys any "Enemies"-layer object it hits, spawns collisionEffect at that spot
 * and counts the kill in the session. Deactivate restores the saved mass and removes the
 * component.
 */
using UnityEngine;

public sealed class FireballCollisionHandler : BallCollisionHandler
{
	[SerializeField]
	private GameObject collisionEffect;

	private float defaultMass;

	public GameObject CollisionEffect
	{
		get
		{
			return collisionEffect;
		}

		set
		{
			this.collisionEffect = value;
		}
	}

	private void Start()
	{
		Rigidbody2D rigidbody = GetComponent<Rigidbody2D> ();
		defaultMass = rigidbody.mass;
		// The original mass is stored first so that Deactivate can restore it.
		rigidbody.mass = 1000000f;
	}

	public override void Deactivate()
	{
		GetComponent<Rigidbody2D> ().mass = defaultMass;

		enabled = false;

		Destroy (this);
	}

	public override bool HandleCollision(Collision2D collision)
	{

		Collider2D col = collision.collider;

		int layer = col.gameObject.layer;

		if (layer == LayerMask.NameToLayer ("Enemies")) {
			GameObject effect = Instantiate (collisionEffect, col.transform.position, Quaternion.identity) as GameObject;
			
			effect.GetComponent<LayerOrderSetter>().SetSortingOrder(1000);

			Destroy(col.gameObject);

			GameSession session = GameSessionController.Instance.Session;
			session.enemiesKilled ++;

			// Returns true only for enemies; a hit on any other layer returns false.
			return true;
		} 
		
		return false;
	}
}
