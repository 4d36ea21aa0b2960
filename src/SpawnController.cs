/*
 * Spawns enemy waves forever from Start. After a random wait between the two intervals, it places
 * a random number of randomly chosen enemy prefabs at randomly picked spawn points. Waves are
 * skipped until Enemies has been given a non-empty array.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpawnController : MonoBehaviour
{
    [SerializeField]
    private GameObject[] points;
    private GameObject[] enemies;

    [SerializeField]
    private float minWaveInterval = 1.0f;
    [SerializeField]
    private float maxWaveInterval = 4.0f;

    public GameObject[] Enemies
    {
        set
        {
            enemies = value;
        }
    }

    void Start()
    {
        StartCoroutine(SpawnWave());
    }

    IEnumerator SpawnWave()
    {
        while (true)
        {
            yield return new WaitForSeconds(UnityEngine.Random.Range(minWaveInterval, maxWaveInterval));

            if (enemies == null || enemies.Length == 0) continue;

            // Each wave starts from a new copy, so picks act on the list and not on the serialized
            // array.
            var availablePoints = new List<GameObject>(points);

            // The integer Range excludes its upper bound: 4 points and 3 enemies give 1 or 2, and
            // a bound of 1 gives 1.
            int count = UnityEngine.Random.Range(1, Mathf.Min(availablePoints.Count, enemies.Length));

            for (int i = 0; i < count; ++i)
            {
                GameObject point = TakeRandom<GameObject>.From(availablePoints);
                Spawn(point.transform.position);
            }
        }
    }

    private void Spawn(Vector3 position)
    {
        int random = UnityEngine.Random.Range(0, enemies.Length);
        GameObject enemy = enemies[random];
        // Uses the prefab's own rotation; the same prefab may be picked more than once per wave.
        GameObject.Instantiate(enemy, position, enemy.transform.rotation);
    }
}
