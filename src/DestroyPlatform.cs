/*
 * When this object's particles hit an interactable platform tagged EnemyPlatform or Platform, it
 * despawns the platform and plays a hit sound through penguinHitSource.
 */
using UnityEngine;

public class DestroyPlatform : MonoBehaviour
{
    public AudioSource penguinHitSource;

    private void OnParticleCollision(GameObject other)
    {
        if (other.gameObject.tag == "EnemyPlatform" ||
            other.gameObject.tag == "Platform")
        {
            PlatformBehavior behavior = other.GetComponent<PlatformBehavior>();
            // Platforms without a PlatformBehavior, or not interactable, are ignored.
            if (behavior && behavior.interactable)
            {
                behavior.Despawn(true);
                if (AudioManager.instance != null)
                {
                    AudioManager.instance.Play("PenguinHitPlatform", penguinHitSource);
                }
            }
        }
    }
}
