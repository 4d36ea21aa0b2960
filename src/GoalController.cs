/*
 * Counts a goal the first time a collider on the Ball layer enters this trigger and spawns the
 * sound, the effect and the label. For a ball with no parent transform, it also schedules this
 * goal and the ball to be destroyed 0.2 seconds later; Update carries out that destruction with a
 * destroy effect.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class GoalController : MonoBehaviour 
{
    [SerializeField] GameObject goalSfx;
    [SerializeField] GameObject destroyEffect;
    [SerializeField] GameObject goalVFX;
	[SerializeField] GameObject goalLabel;
    float selfDestroyAt = -1;
    GameObject gameField;
	bool scored;
	
    void Start()
    {
        gameField = GameObject.Find("/GameField");
    }
    void OnTriggerEnter2D(Collider2D collider)
    {
        // The scored flag limits each goal to a single point, even if further balls enter.
        if(scored) return;
        
        if(collider.gameObject.layer == LayerMask.NameToLayer("Ball"))
        {
            scored = true;
            GameSessionController.Instance.Score++;
            // Only a ball without a parent ends the goal; otherwise the goal remains but cannot
            // score again.
            if(collider.transform.parent == null)
            {
                DestroyTimed(0.2f);
				
				collider.GetComponent<BallController>().DestroyTimed(0.2f);
            }
			
            if(goalSfx != null)
            {
                Instantiate(goalSfx);
            }
            
            if(goalVFX != null)
            {
                GameObject go = Instantiate(goalVFX) as GameObject;
                go.transform.SetParent(gameField.transform, false);
                go.GetComponent<LayerOrderSetter>().SetSortingOrder(1000);
            }
			
			if(goalLabel != null)
            {
                GameObject go = Instantiate(goalLabel) as GameObject;
                go.transform.SetParent(PlayerController.Instance.transform.parent, false);
                go.GetComponent<LayerOrderSetter>().SetSortingOrder(1001);
            }
        }
    }
    
    void Update()
    {
        // selfDestroyAt stays at -1 until DestroyTimed sets it.
        if(selfDestroyAt > 0 && GameController.CurrentTime >= selfDestroyAt)
        {
            GameObject go = Instantiate(destroyEffect, transform.position, Quaternion.identity) as GameObject;
            go.GetComponent<LayerOrderSetter>().SetSortingOrder(1000);
            Destroy(gameObject);
            gameObject.SetActive(false);
        }
    }
    void DestroyTimed(float delay)
    {
        selfDestroyAt = GameController.Instance.currentTime + delay;
    }
}
