/*
 * Tests the three power-ups, Fireball, Unstoppable and Concentration, and the slow-motion
 * controller that Concentration uses. PickUp spawns a power-up on the player and steps one frame
 * so it is collected. The tests then check components on the ball or player, time scaling, mixer
 * volumes and ball mass.
 */
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

public class PowerupTests
{
    static void PickUp(string powerup)
    {
        Game.Spawn(powerup, Game.Player.transform.position);
        Engine.Step();
    }

    [Fact]
    public void FireballGoesThroughEnemies_UnstoppableSurvivesForAWhile_ConcentrationSlowsTime()
    {
        Game.Start();
        Game.Play();
        var ball = Game.Player.Ball;
        PickUp("Fireball");
        // Fireball adds its collision handler and starts the ball's particles.
        Assert.NotNull(ball.GetComponent<FireballCollisionHandler>());
        Assert.True(ball.GetComponentInChildren<ParticleSystem>().isPlaying);
        var enemy = Game.Spawn("Stopper", Game.Player.transform.position + new Vector3(0f, 2f));
        Game.Kick();
        Game.Do("wait 0.2");
        // The ball goes through the enemy, keeping its upward speed of 13, and the enemy counts as
        // killed.
        Assert.True(enemy == null && ball != null);
        Assert.Equal(13f, ball.GetComponent<Rigidbody2D>().velocity.y, 3);
        Assert.Equal(1, Game.Session.enemiesKilled);

        PickUp("Unstoppable");
        // An enemy met 5.5 seconds after picking up Unstoppable is expected to stay where it ends
        // up. One second later the handler is gone, and that enemy, moved onto the player, does
        // not kill.
        Game.Do("wait 5.5");
        var knocked = Game.Spawn("Enemy", Game.Player.transform.position);
        Engine.Step();
        var spot = knocked.transform.position;
        Game.Do("wait 1");
        Assert.Null(Game.Player.GetComponent<UnstopableCollisionHandler>());
        Assert.True(knocked != null && knocked.transform.position == spot);
        Engine.Do(() => knocked.transform.position = Game.Player.transform.position);
        Engine.Step();
        Assert.False(Game.Player.IsDead);

        PickUp("Concentration");
        Game.Do("wait 0.5");
        // Concentration halves time within half a second and restores it within 8 more seconds,
        // after which an enemy kills again.
        Assert.Equal(0.5f, SlomoController.Instance.TimeModifier);
        Game.Do("wait 8");
        Assert.Equal(1f, SlomoController.Instance.TimeModifier);
        Game.Die();
        Assert.True(Game.Player.IsDead);
    }

    [Fact]
    public void Slomo_EasesInAndOut_WithMixerAndOverlay_FireballMassRestoredOnDeactivate()
    {
        Game.Start();
        var slomo = SlomoController.Instance;
        var mixer = Game.Get<AudioMixer>(slomo, "audioMixer");
        float ambient, concentration;
        // With a target of 0.5 and a 1-second duration, the first frame gives 0.65 and 0.3 seconds
        // later gives 0.5. At that point ambient is at −16, concentration at 0 and the overlay at
        // half alpha; after another second all are back at their resting values.
        Engine.Do(() => slomo.Activate(0.5f, 1f, false));
        Engine.Step();
        Assert.Equal(0.65f, slomo.TimeModifier, 4);
        Engine.Run(0.3f);
        mixer.GetFloat("AmbientVolume", out ambient);
        mixer.GetFloat("ConcentrationVolume", out concentration);
        Assert.Equal((0.5f, -16f, 0f, 0.5f), (slomo.TimeModifier, ambient, concentration, Game.Get<SpriteRenderer>(slomo, "fade").color.a));
        Engine.Run(1f);
        mixer.GetFloat("AmbientVolume", out ambient);
        mixer.GetFloat("ConcentrationVolume", out concentration);
        Assert.Equal((1f, 0f, -80f, 0f), (slomo.TimeModifier, ambient, concentration, Game.Get<SpriteRenderer>(slomo, "fade").color.a));

        Game.Play();
        var body = Game.Player.Ball.GetComponent<Rigidbody2D>();
        PickUp("Fireball");
        Engine.Step();
        // Fireball sets the ball's mass to 1000000, and Deactivate puts it back to 1.
        Assert.Equal(1000000f, body.mass);
        body.GetComponent<FireballCollisionHandler>().Deactivate();
        Assert.Equal(1f, body.mass);
    }
}
