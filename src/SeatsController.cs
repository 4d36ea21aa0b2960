/*
 * Randomly dresses the stands on Awake. Each SpriteRenderer under the fan and trash roots is shown
 * or hidden with even odds, and each one that is shown gets a random sprite from the matching
 * array.
 */
using System;
using UnityEngine;

public class SeatsController : MonoBehaviour
{
    [SerializeField]
    private GameObject fanSpawn;
    [SerializeField]
    private GameObject trashSpawn;
    [SerializeField]
    private Sprite[] fans;
    [SerializeField]
    private Sprite[] trash;

    void Awake()
    {
        // Only renderers active at this point are found, including one on the root itself.
        var fanSprites = fanSpawn.GetComponentsInChildren<SpriteRenderer>();
        for(int i = 0; i < fanSprites.Length; i++)
        {
            // The integer Range excludes its upper bound, so this yields 0 or 1.
            bool active = UnityEngine.Random.Range(0,2) == 1;
            fanSprites[i].gameObject.SetActive(active);
            if(active)
                fanSprites[i].sprite = fans[UnityEngine.Random.Range(0, fans.Length)];
        }

        var trashSprites = trashSpawn.GetComponentsInChildren<SpriteRenderer>();
        for(int i = 0; i < trashSprites.Length; i++)
        {
            bool active = UnityEngine.Random.Range(0,2) == 1;
            trashSprites[i].gameObject.SetActive(active);
            if(active)
                trashSprites[i].sprite = trash[UnityEngine.Random.Range(0, trash.Length)];
        }
    }
}
