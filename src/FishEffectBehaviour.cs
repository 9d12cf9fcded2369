/*
 * Shows the particle trail only while the linked platformer swims. Each frame it sets the emission
 * rate-over-distance multiplier to 2 when Physics.swim is true, and to 0 otherwise.
 */
using UnityEngine;

public class FishEffectBehaviour : MonoBehaviour
{
    public ParticleSystem particleSystem;
    public ParticleSystem.EmissionModule emissionModule;
    public Platformer platformer;

    public void Awake()
    {
        if (!particleSystem)
        {
            particleSystem = GetComponent<ParticleSystem>();
        }
        if (particleSystem)
        {
            // EmissionModule is a struct that refers to the particle system, so setting properties
            // on this stored copy still changes the emission.
            emissionModule = particleSystem.emission;
        }
    }

    private void Update()
    {
        if (platformer)
        {
            if (platformer.Physics.swim)
            {
                emissionModule.rateOverDistanceMultiplier = 2f;
            }
            else
            {
                emissionModule.rateOverDistanceMultiplier = 0f;
            }           
        }
    }
}
