/*
 * Counts trigger entries of "Stage" layer colliders tagged StageWithGoals and, after every
 * `stages` of them, toggles the inverted controls and persists the change through
 * PlayerAnchorController.
 */
using UnityEngine;

[RequireComponent(typeof(PlayerAnchorController))]
public class InverseAnchor : MonoBehaviour 
{
    private int stageIndex = 0;
    
    private bool inverse = false;
    
    [SerializeField] private int stages = 1;
    
    void OnTriggerEnter2D(Collider2D collider)
    {
        int layer = collider.gameObject.layer;
        if(layer == LayerMask.NameToLayer("Stage") &&
            collider.tag == "StageWithGoals"
            )
        {
            stageIndex++;
            
            // With stages set to 2, controls flip on the 2nd, 4th and so on of these stages.
            if(stageIndex % stages == 0)
            {
                stageIndex = 0;
                inverse = !inverse;                
                GetComponent<PlayerAnchorController>().SetInversed(inverse);
            }
        }
    }
}
