/*
 * Logs a message at construction, Awake, Start and OnLevelWasLoaded, to show the order in which
 * Unity calls them on a component.
 */
using UnityEngine;

public class AwakeStartTest : MonoBehaviour
{
    public AwakeStartTest()
    {
        Debug.Log("Constructor");
    }
    private void Awake()
    {
        Debug.Log("Awake");
    }

    private void Start()
    {
        Debug.Log("Start");
    }

    private void OnLevelWasLoaded(int level)
    {
        Debug.Log("OnLevelWasLoaded");
    }
}
