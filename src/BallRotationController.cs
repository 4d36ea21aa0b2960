/*
 * Sets the ball's animation speed from its velocity; downward motion gives a negative speed.
 */
using UnityEngine;

[RequireComponent (typeof(Rigidbody2D))]
public class BallRotationController : MonoBehaviour
{
	private Animator animator;
	private Rigidbody2D rigidbody;

	void Start() {
		animator = GetComponent<Animator>();
		rigidbody = GetComponent<Rigidbody2D>();
	}

	void Update () {
		if ( !rigidbody.isKinematic ) {
			Vector2 velocity = rigidbody.velocity;
			// Example: velocity (3, -4) gives 5 × -1 / 4 = -1.25.
			animator.speed = (velocity.magnitude * Mathf.Sign(velocity.y) / 4.0f); 
		}
	}
}
