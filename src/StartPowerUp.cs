/*
 * Component whose Start and Update methods do nothing.
 */
using UnityEngine;

public class StartPowerUp : MonoBehaviour
{

    void Start()
    {

    }

    void Update()
    {

    }
}
