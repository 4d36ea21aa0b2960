/*
 * Base for components that decide how ball collisions are handled.
 */
using UnityEngine;

[RequireComponent (typeof(Collider2D))]
public abstract class BallCollisionHandler : MonoBehaviour {

	public abstract bool HandleCollision( Collision2D collision );
	public abstract void Deactivate();

}
