/*
 * Moves a keeper toward one of the points assigned through MovePoints, picking a new random target
 * after a random delay. Both the movement and the animation speed are scaled by the slow-motion
 * modifier. The keeper removes itself when it leaves a collider on the Bounds layer.
 */
using UnityEngine;
using System.Collections;

public class GoalKeeperController : MonoBehaviour
{
	[SerializeField] GameObject collisionEffect;
	Transform[] movePoints;
	[SerializeField] float movementSpeed;
	[SerializeField] float minChangePositionDelay = 1;
	[SerializeField] float maxChangePositionDelay = 2;
	Vector3 targetPosition;
	
	Animator animator;
	
	/// <summary>
	/// Has to be set to a non-empty array before Start runs, because Start and StartMove index it
	/// at once.
	/// </summary>
	public Transform[] MovePoints
	{
		set { movePoints = value; }
	}
	
    void Start()
    {
        animator = GetComponentInChildren<Animator>();
        targetPosition = movePoints[Random.Range(0, movePoints.Length)].position;
        StartCoroutine(StartMove());
    }
    
    void Update()
    {
        float slomoModifier = SlomoController.Instance.TimeModifier;
        animator.speed = slomoModifier;
        
        float deltaTime = Time.deltaTime * slomoModifier;
        
        if((targetPosition - transform.position).magnitude > float.Epsilon)
        {
            Vector3 direction = (targetPosition - transform.position).normalized;
            Vector3 intended = transform.position + direction.normalized * movementSpeed * deltaTime;
            
            // Snaps to the target instead of overshooting; with a step of 0.2 and 0.15 left, the
            // keeper lands exactly on the target.
            if((transform.position - intended).magnitude > (transform.position - targetPosition).magnitude)
            {
                transform.position = targetPosition;
            }
            else
            {
                transform.position += direction.normalized * movementSpeed * deltaTime;
            }
        }
    }
    
    IEnumerator StartMove()
    {
        // Point positions are copied once, so later changes to the transforms do not move the
        // targets.
        Vector3[] positions = new Vector3[movePoints.Length];
        
        for(int i = 0; i < movePoints.Length; i++)
        {
            positions[i] = movePoints[i].position;
        }
        
        while(gameObject.activeSelf)
        {
            // The wait is multiplied by the slow-motion modifier.
            yield return new WaitForSeconds(Random.Range(minChangePositionDelay, maxChangePositionDelay) * SlomoController.Instance.TimeModifier);
            targetPosition = positions[Random.Range(0, positions.Length)];
        }
    }
    
    void OnCollisionEnter2D(Collision2D collision)
    {
    }
    void OnTriggerExit2D(Collider2D other)
    {
        int triggeredLayer = other.gameObject.layer;
        
        if(triggeredLayer == LayerMask.NameToLayer("Bounds"))
        {
            gameObject.SetActive(false);
            Destroy(gameObject);
        }
    }
}
