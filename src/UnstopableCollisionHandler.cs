using UnityEngine;

/// <summary>
/// Added by the unstoppable power-up: for Duration seconds the player runs through enemies and
/// unsafe obstacles instead of dying. Enemies hit are knocked down, anything else on their layer is
/// removed; each hit shows the effect and plays the sound. Then the handler removes itself.
/// </summary>
public sealed class UnstopableCollisionHandler : PlayerCollisionHandler
{
	private GameObject collisionEffect;
	private GameObject sfx;
	private float endTime;

	public GameObject CollisionEffect
	{
		set
		{
			collisionEffect = value;
		}
	}

	public float Duration
	{
		set
		{
			endTime = GameController.CurrentTime + value;
		}
	}

	public GameObject SFX
	{
		set
		{
			sfx = value;
		}
	}

	void Update()
	{
		if (GameController.CurrentTime >= endTime) {
			Deactivate ();
		}
	}

	public override void Deactivate()
	{
		enabled = false;

		Destroy (this);
	}

	public override bool HandleCollision(Collision2D collision)
	{
		GameObject other = collision.collider.gameObject;
		bool isEnemy = other.layer == LayerMask.NameToLayer ("Enemies");

		if (isEnemy || (other.layer == LayerMask.NameToLayer ("Obstacles") && other.tag == "CollisionNotSafe")) {
			GameObject effect = Instantiate (collisionEffect, other.transform.position, Quaternion.identity) as GameObject;
			effect.GetComponent<LayerOrderSetter>().SetSortingOrder(1000);

			Instantiate (sfx);

			if (isEnemy) {
				EnemyController enemy = other.GetComponent<EnemyController> ();

				if (enemy != null) {
					enemy.Knockdown ();
				} else {
					Destroy (other);
				}
			}

			return true;
		}

		return false;
	}
}
