/*
 * Decides once whether a shot scored or missed, plays a sound for what the ball hits, and removes
 * the ball with an ordinary enemy it strikes. The trigger handlers, the stall check in Update and
 * the WaitForMiss coroutine share resultDecided, so whichever settles first wins. Entering
 * ScoreArea counts as decided with no sound, while leaving Bounds, stopping, or one second after
 * striking an Obstacle plays the miss sound. An optional BallCollisionHandler can take over a
 * collision after its sound has played.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Collider2D))]
public class BallController : MonoBehaviour
{
	[SerializeField]
	GameObject enemyCollisionSfx;

	[SerializeField]
	GameObject rodCollisionSfx;

	[SerializeField]
	GameObject missSfx;

	[SerializeField]
	GameObject goalKeeperCollisionSfx;

	[SerializeField]
	GameObject collisionEffect;

	bool resultDecided;
	
	Animator animator;

	/// <summary>
	/// Negative means no timed removal; DestroyTimed sets it to an absolute game time.
	/// </summary>
	float selfDestroyAt = -1;

	// Use this for initialization
	void Start ()
	{
		animator = GetComponent<Animator>(); 
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Animation slows with slow motion only when slow motion affects the player.
		float mod = SlomoController.Instance.AffectsPlayer ? SlomoController.Instance.TimeModifier : 1;
		animator.speed = mod;

		// resultDecided makes the result one-shot, so the miss sound plays once. A ball with a parent
		// is not judged.
		if(!resultDecided && transform.parent == null)
		{
			// A loose ball moving slower than 0.05 units per second counts as a miss.
			if(GetComponent<Rigidbody2D>().velocity.magnitude < 0.05f)
			{
				Instantiate(missSfx);
				resultDecided = true;
			}
		}

		if(selfDestroyAt>0 && GameController.CurrentTime>=selfDestroyAt)
		{
			Destroy(this.gameObject);
			this.gameObject.SetActive(false);
		}
	}

	void OnTriggerEnter2D(Collider2D collider)
	{
		if(!resultDecided && transform.parent == null)
		{
			int layer = collider.gameObject.layer;

			if(layer == LayerMask.NameToLayer("ScoreArea"))
			{
				resultDecided = true;
			}
		}
	}

	void OnTriggerExit2D(Collider2D collider)
	{
		if(!resultDecided && transform.parent == null)
		{
			int layer = collider.gameObject.layer;
			
			if(layer == LayerMask.NameToLayer("Bounds"))
			{
				Instantiate(missSfx);
				resultDecided = true;
			}
		}
	}

	IEnumerator WaitForMiss(float delay)
	{
		yield return new WaitForSeconds(delay);
		if(!resultDecided)
		{
			Instantiate(missSfx);
			resultDecided = true;
		}
	}
	
	void OnCollisionEnter2D(Collision2D collision)
	{
		Collider2D col = collision.collider;
		int layer = col.gameObject.layer;
		bool collideWithEnemy = layer == LayerMask.NameToLayer("Enemies");
		// Goalkeepers share the Enemies layer but are told apart by tag, so they get their own
		// sound and survive.
		bool isGoalKeeper = collideWithEnemy && col.gameObject.tag=="GoalKeeper";
				
		if(collideWithEnemy && !isGoalKeeper)
		{
			Instantiate(enemyCollisionSfx);
		}
		else if(collideWithEnemy)
		{
			Instantiate(goalKeeperCollisionSfx);
		}
		else if(layer == LayerMask.NameToLayer("Obstacles"))
		{
			Instantiate(rodCollisionSfx);
			StartCoroutine(WaitForMiss(1));
		}

		BallCollisionHandler handler = GetComponent<BallCollisionHandler>();
		// If the handler reports the collision handled, the kill, effect and score below are
		// skipped.
		if(handler != null && handler.HandleCollision(collision))
			return;

		if(collideWithEnemy && !isGoalKeeper)
		{
			//Collision effect
			Vector3 collisionPoint = Vector3.Lerp(transform.position, col.transform.position, 0.5f);
			GameObject explosion = Instantiate(collisionEffect, collisionPoint, Quaternion.identity) as GameObject;
			explosion.GetComponent<LayerOrderSetter>().SetSortingOrder(1000);
			
			//Destruct
			gameObject.SetActive(false);
			Destroy(this.gameObject);
			Destroy(col.gameObject);
			
			//Add score
			if(GameSessionController.Instance)
			{
				GameSession session = GameSessionController.Instance.Session;
				session.enemiesKilled++;
			}
		}
	}

	public void DestroyTimed(float delay)
	{
		selfDestroyAt = GameController.Instance.currentTime + delay;
	}
}
