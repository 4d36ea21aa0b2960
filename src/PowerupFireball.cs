/*
 * Turns the player's ball into a fireball, spawning a held ball first if needed. It swaps the
 * ball's collision handling for a FireballCollisionHandler and starts the fireball animation,
 * particles and sound.
 */
using UnityEngine;

public class PowerupFireball : Powerup
{
    [SerializeField]
    private GameObject collisionEffect;
    [SerializeField]
    private AudioClip sfx;

    public override void PickUp(PlayerController player)
    {
        if(!player.HasBall())
        {
            player.SpawnBall();
        }

        var ballCollisionHandler = player.Ball.GetComponent<BallCollisionHandler>();
        // The ball's normal collision handler is switched off so the fireball handler added below
        // takes over.
        if(ballCollisionHandler != null)
            ballCollisionHandler.Deactivate();

        player.Ball.GetComponentInChildren<Animator>().SetTrigger("Fireball");
        player.Ball.GetComponentInChildren<ParticleSystem>().Simulate(0.01f);
        player.Ball.GetComponentInChildren<ParticleSystem>().Play();

        player.Ball.GetComponent<AudioSource>().clip = sfx;
        player.Ball.GetComponent<AudioSource>().Play();

        var ballHandler = player.Ball.AddComponent<FireballCollisionHandler>();
        ballHandler.CollisionEffect = collisionEffect;
    }
}
