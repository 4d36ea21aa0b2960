/*
 * Base for collectibles; PlayerController calls PickUp when the player enters one's trigger.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public abstract class Powerup : MonoBehaviour
{
    public abstract void PickUp(PlayerController player);
}
