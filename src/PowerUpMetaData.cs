using UnityEngine;

/// <summary>
/// PowerUpMetadata.cs - Manages the power up prefab information of a power up that
/// exists in an Item Bank (not the same as a pick up gameobject in the game).
/// </summary>
[System.Serializable]
public abstract class PowerUpMetadata
{
    public Sprite PowerUpSprite;
    public PowerUp powerUp;
    public ParticleSystem PowerUpEffect;
    public bool overridesSlot;
    [Tooltip("Is the power up a continuous effect that has a duration, or is it an instantaneous effect?")]
    public bool isContinuous;
    [Tooltip("Duration for continuous power ups.")]
    public float duration;

    public bool TryPickUp(PickupObject pickup, Platformer platformer)
    {
        // Each call builds a new PowerUp from this metadata.
        PowerUp thepowerUp = new PowerUp(this);
        bool pickedUp = thepowerUp.TryPickUp(pickup, platformer);

        if (overridesSlot && pickedUp) {
            }
        return pickedUp;
    }

    public void UsePowerUp(Platformer user, Platformer[] targets = null)
    {
        user.StartCoroutine(powerUp.doUse(user, targets));
    }
}
