/*
 * Freezes the physics of each player whose collider enters this trigger, keeping the last one in
 * finisher.
 */
using UnityEngine;

public class FinishLine : MonoBehaviour
{
    Platformer finisher;
    private void OnTriggerEnter2D(Collider2D collider)
    {
        if (ColliderCache.TryGetPlatformer(collider, out finisher))
        {
            finisher.Physics.Frozen = true;
        }
    }

}
