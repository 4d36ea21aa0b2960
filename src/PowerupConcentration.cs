/*
 * On pickup, starts slow motion at speedModifier for duration seconds without slowing the player's
 * own animation.
 */
using UnityEngine;

public class PowerupConcentration : Powerup
{
    [SerializeField]
    private float duration = 8.0f;
    [SerializeField]
    private float speedModifier = 0.5f;

    public override void PickUp(PlayerController player)
    {
        SlomoController.Instance.Activate(speedModifier, duration, false);
    }
}
