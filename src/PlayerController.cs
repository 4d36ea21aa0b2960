/*
 * Runs the player character as a single scene-wide instance that carries a ball on a pivot, kicks
 * it off as a free physics body, and dies on contact with enemies or unsafe obstacles. Collisions
 * are first offered to a PlayerCollisionHandler on the same object. The built-in death or
 * ball-catch handling runs only when that handler is absent or returns false. Other code hears
 * about deaths and kicks through the onPlayerDied and onBallKick delegates. The mesh animator's
 * speed follows the slow-motion modifier every frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    [SerializeField]
    private GameObject gameOverSfx;
    [SerializeField]
    private GameObject playerDeathSfx;
    [SerializeField]
    private GameObject powerupCollectSfx;

    public delegate void OnPlayerDied();
    public OnPlayerDied onPlayerDied;

    public delegate void OnBallKick();
    public OnBallKick onBallKick;

    /// <summary>
    /// Set by the first instance to wake; later copies remove themselves and leave it unchanged.
    /// </summary>
    private static PlayerController instance;

    [Range(0.1f, 100.0f)]
    [SerializeField]
    private float ballSpeed = 20.0f;

    [SerializeField]
    private GameObject mesh;
    [SerializeField]
    private GameObject ballPivot;
    [SerializeField]
    private GameObject ballPrototype;

    /// <summary>
    /// The ball currently held on the pivot, or null once it has been kicked; HasBall and the
    /// Ball-layer catch in OnCollisionEnter2D depend on this being cleared.
    /// </summary>
    private GameObject ball;

    [SerializeField]
    private GameFieldController gameFieldController;

    [SerializeField]
    private GameObject deathEffect;

    private Animator animator;

    public static PlayerController Instance
    {
        get
        {
            return instance;
        }
    }

    public GameObject Mesh
    {
        get
        {
            return mesh;
        }
    }

    public GameObject Ball
    {
        get
        {
            return ball;
        }
    }

    private bool isDead = false;

    public bool IsDead {
        get {
            return isDead;
        }
    }

    void Awake()
    {
        if(instance == null)
        {
            instance = this;

            animator = mesh.GetComponent<Animator>();
        }
        else
        {
            // A duplicate removes only this component, and the early return keeps it from loading
            // a skin onto its mesh.
            Destroy(this);
            return;
        }

        // An absent "skin" preference comes back as null, and LoadSkin then falls back to the
        // default skin.
        LoadSkin(PlayerPrefs.GetString("skin",null));
    }

    public void KickBall(Vector3 direction)
    {
        // There is nothing to kick without a held ball, and a dead player is deactivated, so kicks
        // after death are ignored.
        if(ball == null || !gameObject.activeSelf)
            return;

        // Detaching first makes the ball move in world space and stop following the pivot.
        ball.transform.SetParent(null);
        // Advances the ball by one frame's travel before physics takes over, at the field's
        // forward speed plus ballSpeed; e.g. field 10, ballSpeed 20 and a 0.02 s frame move it 0.6
        // units, then give it a velocity of 30 units per second.
        ball.transform.position += direction * (gameFieldController.ForwardMovementSpeed + ballSpeed) * Time.deltaTime;
        Rigidbody2D rigid = ball.GetComponent<Rigidbody2D>();
        // Undoes AttachBall's kinematic and trigger setup so the ball collides as a normal body.
        rigid.isKinematic = false;
        rigid.velocity = direction * (gameFieldController.ForwardMovementSpeed + ballSpeed);
        ball.GetComponent<Collider2D>().isTrigger = false;
        // Clearing the reference lets the player catch a ball again through the Ball layer.
        ball = null;

        if(onBallKick != null) onBallKick();
    }

    public void LoadSkin(string name)
    {
        if(string.IsNullOrEmpty(name))
            name = "Default";
        // Looks under Skins in Resources; when nothing is found the current controller stays in
        // place.
        var controller = Resources.Load<RuntimeAnimatorController>("Skins/"+name);

        if(controller != null)
        {
            // A fresh copy is assigned rather than the loaded asset itself.
            mesh.GetComponent<Animator>().runtimeAnimatorController = Instantiate<RuntimeAnimatorController>(controller);
        }
    }

    public bool HasBall()
    {
        return ball != null;
    }

    /// <summary>
    /// Waits delay seconds of scaled time before spawning a new held ball.
    /// </summary>
    IEnumerator SpawnBallAfter(float delay)
    {
        yield return new WaitForSeconds(delay);

        SpawnBall();
    }

    public void SetBallHidden(bool hidden)
    {
        ballPivot.SetActive(!hidden);
    }

    /// <summary>
    /// Makes a ball ride the pivot: kinematic and trigger, so physics neither moves it nor bounces
    /// it off things, with its motion cleared and its animator speed reset to 1.
    /// </summary>
    private void AttachBall(GameObject ball)
    {
        this.ball = ball;
        ball.GetComponent<Rigidbody2D>().isKinematic = true;
        ball.GetComponent<Collider2D>().isTrigger = true;
        ball.GetComponentInChildren<Animator>().speed = 1;
        ball.GetComponent<Rigidbody2D>().velocity = Vector3.zero;
        ball.GetComponent<Rigidbody2D>().angularVelocity = 0;
        ball.transform.rotation = Quaternion.identity;
        ball.transform.position = Vector3.zero;
        // With worldPositionStays false, the zero position and identity rotation set above become
        // local values, so the ball sits exactly on the pivot.
        ball.transform.SetParent(ballPivot.transform, false);
    }

    private void Update()
    {
        // Slow motion changes the player's animation speed only when the active effect was started
        // with affectsPlayer; otherwise the animator runs at normal speed. A SlomoController must
        // exist in the scene.
        var timeModifier = SlomoController.Instance.AffectsPlayer ? SlomoController.Instance.TimeModifier : 1.0f;
        animator.speed = timeModifier;
    }

    public void SpawnBall()
    {
        GameObject ball = GameObject.Instantiate(ballPrototype);

        AttachBall(ball);
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        PlayerCollisionHandler handler = GetComponent<PlayerCollisionHandler>();

        // A handler that returns true has fully dealt with the contact, and the default rules
        // below are skipped.
        if(handler != null && handler.HandleCollision(collision))
            return;

        Collider2D col = collision.collider;
        var obj = col.gameObject;
        var layer = obj.layer;
        // Enemy contact destroys the enemy, and the effect is spawned midway between the two
        // objects.
        if(layer == LayerMask.NameToLayer("Enemies"))
        {
            var point = Vector3.Lerp(transform.position, col.transform.position, 0.5f);
            GameObject effect = Instantiate(deathEffect, point, Quaternion.identity) as GameObject;
            effect.GetComponent<LayerOrderSetter>().SetSortingOrder(100);
            // Deactivating the player stops its updates and physics, and IsDead is what other code
            // can query afterwards.
            gameObject.SetActive(false);
            isDead = true;
            // Only enemy contact removes the other object and plays death sounds; the obstacle
            // death below does neither.
            Destroy(col.gameObject);

            GameObject.Instantiate(playerDeathSfx);
            GameObject.Instantiate(gameOverSfx);

            if(onPlayerDied != null) onPlayerDied();
        }
        else if(layer == LayerMask.NameToLayer("Ball") && !HasBall())
        {
            // Catching happens only with empty hands; a second ball hitting a player who already
            // holds one gets no handling here.
            AttachBall(col.gameObject);
        }
        else if(layer == LayerMask.NameToLayer("Obstacles") && col.gameObject.tag == "CollisionNotSafe")
        {
            // Unlike enemy contact, the effect appears at the player's own position and the
            // obstacle stays in place.
            var point = transform.position;
            GameObject effect = Instantiate(deathEffect, point, Quaternion.identity) as GameObject;
            effect.GetComponent<LayerOrderSetter>().SetSortingOrder(100);
            gameObject.SetActive(false);
            isDead = true;

            if(onPlayerDied != null) onPlayerDied();
        }
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        var layer = collider.gameObject.layer;
        if(layer == LayerMask.NameToLayer("PowerUp"))
        {
            Powerup powerup = collider.GetComponent<Powerup>();

            if(powerup != null)
            {
                powerup.PickUp(this);

                GameObject.Instantiate(powerupCollectSfx);
            }

            // The pickup is removed even when it carries no Powerup component, and PickUp runs
            // before the removal.
            Destroy(collider.gameObject);
        }
    }
}
