/*
 * Base for player collision handlers: handle a collision, or deactivate.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public abstract class PlayerCollisionHandler : MonoBehaviour
{
	public abstract bool HandleCollision(Collision2D collision);
	public abstract void Deactivate();
}
