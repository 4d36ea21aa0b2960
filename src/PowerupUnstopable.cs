/*
 * Switches off the player's current collision handler and adds an UnstopableCollisionHandler set
 * up with this pickup's effect, duration and sound.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public sealed class PowerupUnstopable : Powerup
{
    [SerializeField]
    private GameObject sfx;
    [SerializeField]
    private GameObject collisionEffect;
    [SerializeField]
    private float duration = 6.0f;

    public override void PickUp(PlayerController player)
    {
        var handler = player.GetComponent<PlayerCollisionHandler>();
        // With no existing handler, the new one is still added.
        if(handler != null)
            handler.Deactivate();

        var unstopable = player.gameObject.AddComponent<UnstopableCollisionHandler>();
        unstopable.CollisionEffect = collisionEffect;
        unstopable.Duration = duration;
        unstopable.SFX = sfx;
    }
}
