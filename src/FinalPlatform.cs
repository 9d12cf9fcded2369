/*
 * Reports players reaching the final platform. A trigger entry raises playerFinished and marks
 * that player's slot, and only a later solid collision by a marked player calls DoWin. The
 * component registers itself with GameController.Instance in Start.
 */
using UnityEngine;
using UnityEngine.Events;

public class FinalPlatform : MonoBehaviour
{
    /// <summary>
    /// Indexed by PlayerNumber, so it holds only players 0 and 1; slots are never cleared once set.
    /// </summary>
    private bool[] finished = new bool[2];

    public UnityEvent<Platformer> playerFinished = new Platformer.PlatformerEvent();

    private void Start()
    {
        GameController.Instance.FinalPlatform = this;
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        Platformer platformer;
        if (ColliderCache.TryGetPlatformer(collider, out platformer))
        {
            playerFinished.Invoke(platformer);
            finished[platformer.networkPlatformer.PlayerNumber] = true;
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        Platformer platformer;
        if (ColliderCache.TryGetPlatformer(collision.collider, out platformer))
        {
            if (finished[platformer.networkPlatformer.PlayerNumber])
            {
                platformer.DoWin();
            }
        }
    }
}
