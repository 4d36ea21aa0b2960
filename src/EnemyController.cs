/*
 * Moves an enemy along its local up axis at a fixed speed. It turns at a limited rate toward the
 * first "AI"-layer object that entered its trigger, or toward facing down (180°) when it has no
 * target. Both movement and animation speed are scaled by SlomoController's TimeModifier.
 * Knockdown stops movement and turns the collider into a trigger, and leaving a "Bounds" collider
 * destroys the enemy.
 */
using UnityEngine;

public class EnemyController : MonoBehaviour
{
	[SerializeField]
	private GameObject collisionEffect;

	[SerializeField]
	private float movementSpeed;

	[SerializeField]
	private float rotationSpeed;

	private Transform targetTransform;

	private Animator animator;

	private bool canMove = true;

	void Start ()
	{
		animator = GetComponentInChildren<Animator> ();
	}

	void Update ()
	{
		float timeModifier = SlomoController.Instance.TimeModifier;

		animator.speed = timeModifier;

		if (!canMove) {
			return;
		}

		float deltaTime = Time.deltaTime * timeModifier;

		// A target that was deactivated raises no exit event, so it is dropped here instead.
		if (targetTransform != null && !targetTransform.gameObject.activeInHierarchy) {
			targetTransform = null;
		}

		Quaternion targetRotation = transform.rotation;

		if (targetTransform != null) {
			Vector3 movementDirection = (targetTransform.position - transform.position).normalized;
			
			float angle = Mathf.Atan2 (movementDirection.y, movementDirection.x) * Mathf.Rad2Deg;
			
			// Atan2 measures angles from +x, but the enemy moves along its local up. Subtracting
			// 90° lines up with the direction, so a target straight above gives 90 - 90 = 0.
			targetRotation = Quaternion.Euler (0f, 0f, angle - 90);
		}
		else {
			targetRotation = Quaternion.Euler(0f,0f, 180f);
		}

		// Turning is capped at rotationSpeed degrees per scaled second. Movement follows this new
		// facing even before the target rotation is reached.
		Quaternion rotation = Quaternion.RotateTowards (this.transform.rotation, targetRotation, rotationSpeed * deltaTime);

		Vector3 vector = ( rotation * Vector3.up ).normalized * movementSpeed;
		transform.rotation = rotation;
		transform.position += vector * deltaTime;


	}

	public void Knockdown()
	{
		GetComponent<Collider2D>().isTrigger = true;

		canMove = false;
	}

	private void OnCollisionEnter2D(Collision2D collision)
	{

	}

	void OnTriggerEnter2D(Collider2D other)
	{
		int layer = other.gameObject.layer;

		// A new target is taken only when none is held, so the first AI to enter is followed until
		// it leaves.
		if (targetTransform == null && layer == LayerMask.NameToLayer ("AI")) {
			targetTransform = other.transform;
		} 
	}

	private void OnTriggerExit2D(Collider2D other)
	{
		int layer = other.gameObject.layer;

		if (layer == LayerMask.NameToLayer ("AI") && other.transform == targetTransform) {
			targetTransform = null;
		}
		else if (layer == LayerMask.NameToLayer ("Bounds")) {
			gameObject.SetActive(false);
			Destroy(this.gameObject);
		}
	}
}
