/*
 * Wraps a PowerUpMetadata entry. OnPickup instantiates the metadata's particle effect if it has
 * one. doUse runs OnUseStart, then yields one frame per true OnUseUpdate, then calls OnUseEnd,
 * which destroys that effect. Use forwards to the metadata, which starts its own powerUp's doUse
 * on the user.
 */
using System;
using System.Collections;
using UnityEngine;

public class PowerUp
{
    private PowerUpMetadata powerUpMetadata;
    private ParticleSystem effectParticle;
    [Tooltip("Duration for continuous power ups.")]
    public float duration;
    public PowerUp(PowerUpMetadata metadata)
    {
        powerUpMetadata = metadata;
    }

    public virtual bool OverrideSlot { get; set; }


    protected bool OnPickup(PickupObject pickup, Platformer user)
    {
        if (powerUpMetadata.PowerUpEffect != null)
        {
            effectParticle = UnityEngine.Object.Instantiate(powerUpMetadata.PowerUpEffect);
        }
        
        return true;
    }

    // OnUseStart should return true if the power up is meant to start.
    protected virtual bool OnUseStart(Platformer user, Platformer[] targets = null)
    {
        return true;
    }

    protected virtual void OnUseEnd(Platformer user, Platformer[] targets = null)
    {
        if(effectParticle != null)
        {
            GameObject.Destroy(effectParticle.gameObject);
        }
        
    }

    // OnUseUpdate should return true if this PowerUp is ongoing and you want another update call.
    protected virtual bool OnUseUpdate(Platformer user, Platformer[] targets = null)
    {
        return true;
    }

    public bool TryPickUp(PickupObject pickup, Platformer platformer)
    {
        return OnPickup(pickup, platformer);
    }

    public void Use(Platformer user, Platformer[] targets = null)
    {
        powerUpMetadata.UsePowerUp(user, targets);
    }

    public void UsePowerUp(Platformer user, Platformer[] targets = null)
    {
    }

    public IEnumerator doUse(Platformer user, Platformer[] targets = null)
    {
        if(OnUseStart(user, targets)) {
            // With the base OnUseUpdate returning true, this loop continues until an override
            // returns false or the coroutine is stopped.
            do {
                yield return null;
            } while (OnUseUpdate(user, targets));
        }

        // OnUseEnd also runs when OnUseStart returns false, so the effect is cleaned up either
        // way.
        OnUseEnd(user, targets);
    }
}
