/*
 * At startup, spawns four platforms from a LeanGameObjectPool, one every half second, in a row
 * across the middle of the camera view.
 */
using System.Collections;
using Lean.Pool;
using UnityEngine;

public class TestingRecycledPlatform : MonoBehaviour
{
    [SerializeField]
    LeanGameObjectPool pool;

    void Start()
    {
        StartCoroutine(createPlatforms());
    }

    IEnumerator createPlatforms()
    {
        // Spawn four platforms in a row across the screen
        for (int i = 1; i <= 4; i++)
        {
            yield return new WaitForSeconds(0.5f);
            // Viewport x runs from 1/6 to 4/6 of the width at half height. Subtracting forward
            // times the camera's z moves the point from the camera's plane to z = 0.
            Vector3 spawnPos = Camera.main.ViewportToWorldPoint(new Vector3((float)i / 6, 0.5f, 0f))
                - Vector3.forward * Camera.main.transform.position.z;
            pool.Spawn(spawnPos, pool.Prefab.transform.rotation);
        }
    }
}
