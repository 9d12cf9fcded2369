using UnityEngine;

/// <summary>
/// Holds one power-up for its user, the racer that owns the slot. The HUD slot belongs to the local
/// racer and stores a pickup one second after it is handed in; a racer's own slot is filled at once.
/// </summary>
public class PowerUpSlot : MonoBehaviour
{
    public NetworkPlatformer m_currentUser;
    public PickupObject pickUpToStartPowerUp;
    public PowerUpTypes nextPowerUp;

    private PickupObject _nextPickup;
    private PowerUpTypes currentPowerUp;
    private bool hasPowerUp;

    /// <summary>
    /// The pickup to store once the slot is ready, one second after it is set.
    /// </summary>
    public PickupObject nextPickup
    {
        get
        {
            return _nextPickup;
        }
        set
        {
            _nextPickup = value;
            Invoke(nameof(StoreNextPickup), 1f);
        }
    }

    private void StoreNextPickup()
    {
        pickUpToStartPowerUp = _nextPickup;
        _nextPickup = null;
        storePowerUpInSlot(nextPowerUp);
    }

    public void storePowerUpInSlot(PowerUpTypes type)
    {
        currentPowerUp = type;
        hasPowerUp = true;
    }

    /// <summary>
    /// Starts the held power-up for the slot's user and empties the slot; an empty slot does nothing.
    /// </summary>
    public void useCurrentPowerUp()
    {
        if (!hasPowerUp)
        {
            return;
        }
        hasPowerUp = false;
        if (m_currentUser == null)
        {
            m_currentUser = GameController.Instance.clientPlatformer;
        }
        pickUpToStartPowerUp.startPowerUpOnPlayer(currentPowerUp, m_currentUser);
    }
}
