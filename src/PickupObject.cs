using System.Collections;
using UnityEngine;
using UnityEngine.Events;

#pragma warning disable 649

/// <summary>
/// A world pickup handled by the master client: it grants a power-up type to the touching racer,
/// then stays unusable while inCooldown is set.
/// </summary>
[RequireComponent(typeof(CircleCollider2D))]
public class PickupObject : Photon.MonoBehaviour, IPunObservable
{
    [Tooltip("Power up duration")]
    [SerializeField]
    private PowerUpTypes type;
    [Tooltip("Power up duration")]
    [SerializeField]
    public float duration;
    [Tooltip("Power up effects")]
    [SerializeField]
    private GameObject powerUpEffect;
    [SerializeField]
    private GameObject IceCubeSnowEffect;

    [Tooltip("Pickup Cooldown")]
    [SerializeField]
    private float pickupCooldown;
    private bool inCooldown;

    public UnityEvent OnStartedPowerup;

    public UnityEvent OnFinishedPowerup;

    public SpriteRenderer pickupRenderer;

    static Color enabled = new Color(1, 1, 1, 1);
    static Color disabled = new Color(1, 1, 1, 0);

    void Start()
    {
        pickupRenderer = GetComponent<SpriteRenderer>();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Pickups resolve only on the master client, so two clients can never both take one.
        if (!PhotonNetwork.isMasterClient || inCooldown) { return; }
        Platformer otherPlayer = collision.GetComponent<Platformer>();
        if (otherPlayer != null)
        {
            AudioManager.instance.Play("PowerUpCollected", otherPlayer.playerInfo);
            NetworkPlatformer platformer = otherPlayer.networkPlatformer;
            GameController.Instance.PlatformerReceivedPowerUp(otherPlayer, this);

            PowerUpSlot powerUpSlot = otherPlayer.PowerUpSlot;

            // The local racer's slot fills later, through nextPickup; a remote racer's slot is
            // filled at once.
            if (platformer.Platformer.playerInfo.isClient)  // platform is player's instance
            {
                // these platforms will be stored to power up slot after 1 second when the
                // power slot manager is ready
                powerUpSlot.nextPickup = this;
                powerUpSlot.nextPowerUp = type;
            } else
            {
                // in this case the platform is a remote counterpart, which means we must be the master client.
                // why? because photon does not listen to power up pickup rpcs from non-owners
                // master client can give power up to a remote platform instanteneously
                powerUpSlot.pickUpToStartPowerUp = this;
                powerUpSlot.storePowerUpInSlot(type);
            }
            PickupCooldown();
        }
    }

    public void startPowerUpOnPlayer(PowerUpTypes typeOfPowerUp, NetworkPlatformer i_currentUser)
    {
        switch (typeOfPowerUp)
        {
            case PowerUpTypes.Popsicle:
                StartCoroutine(doPopsicle(i_currentUser, duration));
                PickupCooldown();
                break;
            case PowerUpTypes.Snowflake:
                StartCoroutine(doSnowflake(GetRandomTarget(i_currentUser), duration));
                PickupCooldown();
                break;
            case PowerUpTypes.Icicles:
                StartCoroutine(doIcicles(GetRandomTarget(i_currentUser), duration));
                PickupCooldown();
                break;
            case PowerUpTypes.Fish:
                StartCoroutine(doFish(i_currentUser, duration));
                PickupCooldown();
                break;
            default:
                break;
        }
    }

    void PickupCooldown()
    {
        inCooldown = true;
        pickupRenderer.color = disabled;
        CancelInvoke(nameof(EndCooldown));
        Invoke(nameof(EndCooldown), pickupCooldown);
    }

    void EndCooldown()
    {
        inCooldown = false;
        pickupRenderer.color = enabled;
    }

    /// <summary>
    /// Returns the first racer that is not the user, which with two racers is always the opponent.
    /// Returns null when there is no other racer.
    /// </summary>
    NetworkPlatformer GetRandomTarget(NetworkPlatformer user)
    {
        GameController controller = GameController.Instance;
        foreach (NetworkPlatformer target in controller.platformers)
        {
            if (target != user)
            {
                return target;
            }
        }
        return null;
    }

    /// Popsicle Power up function
    public IEnumerator doPopsicle(NetworkPlatformer user, float duration)
    {
        OnStartedPowerup.Invoke();

        user.hasPopsicle = true;

        Vector3 PopsicleEffectPosition = user.transform.position;
        PopsicleEffectPosition.x = PopsicleEffectPosition.x - 0.4f;

        GameObject PopsicleEffect = Instantiate(powerUpEffect, PopsicleEffectPosition, Quaternion.Euler(0, -90, 0));
        PopsicleEffect.transform.parent = user.transform;
        PopsicleEffect.transform.localPosition = Vector3.up * 0.19f;

        user.photonView.RPC("ReceivedPopsicle", PhotonTargets.AllViaServer, (double)duration);
        // Added, not multiplied, so that an overlapping popsicle is reversed exactly by the
        // matching subtraction.
        user.Physics.Modifiers.SpeedModMult += 0.5f;
        // A one-off 1.5x kick: velocity (4, 2) becomes (6, 3).
        user.Physics.body.velocity = user.Physics.body.velocity * 1.5f;

        yield return new WaitForSeconds(duration);

        Destroy(PopsicleEffect);
        user.Physics.Modifiers.SpeedModMult -= 0.5f;
        user.hasPopsicle = false;

        OnFinishedPowerup.Invoke();
    }

    ///Snowflake Power up function
    [SerializeField]
    public IEnumerator doSnowflake(NetworkPlatformer target, float duration)
    {
        if (target == null)
        {
            yield break;
        }
        // The effect sits at y = 5 above the target's x; the ice cube sits 0.4 above the target.
        Vector3 effectVector = new Vector3(0, 5, 0);
        Vector3 iceCubePosition = target.transform.position;
        effectVector.x = target.transform.position.x;
        target.isFrozen = true;

        iceCubePosition.y = iceCubePosition.y + 0.4f;
        GameObject snowFlakeEffect = Instantiate(powerUpEffect, effectVector, transform.rotation);
        GameObject IceCubeSprite = Instantiate(IceCubeSnowEffect, iceCubePosition, target.transform.rotation);

        target.photonView.RPC("GotSnowflaked", PhotonTargets.AllViaServer, (double)duration);
        target.Physics.Frozen = true;
        // Kinematic and zero velocity keep the frozen racer pinned in mid-air until the duration
        // ends.
        target.Physics.body.isKinematic = true;
        target.Physics.body.velocity = Vector2.zero;
        yield return new WaitForSeconds(duration);

        Destroy(IceCubeSprite);
        Destroy(snowFlakeEffect);
        target.Physics.Frozen = false;
        target.Physics.body.isKinematic = false;
        target.isFrozen = false;
    }

    ///Icicles Power up function
    public IEnumerator doIcicles(NetworkPlatformer target, float duration)
    {
        if (target == null)
        {
            yield break;
        }
        Vector3 effectVector = new Vector3(0, 5, 0);
        // The icicles appear 2 units ahead of the target.
        effectVector.x = target.transform.position.x + 2;

        GameObject IciclesEffect = Instantiate(powerUpEffect, effectVector, transform.rotation);

        target.photonView.RPC("GotIcicle", PhotonTargets.AllViaServer, (double)duration);

        yield return new WaitForSeconds(duration);
    }

    ///Power up function
    public IEnumerator doFish(NetworkPlatformer user, float duration)
    {
        //gets the fish effect position and sets it to the position of the player
        Vector3 FishEffectPosition = user.transform.position;
        FishEffectPosition.x = FishEffectPosition.x - 0.6f;
        FishEffectPosition.y = FishEffectPosition.y + 0.4f;

        //instantiates the Effect on top of the powerup and rotates it so it will be visible if the the player changes its rotation
        GameObject FishEffect = Instantiate(powerUpEffect, FishEffectPosition, Quaternion.Euler(0, -90, 0));
        //sets the player avatar as its parent
        FishEffect.transform.parent = user.transform;
        //gets the fish effect behavior component
        FishEffectBehaviour fishEffBehaviour = FishEffect.GetComponent<FishEffectBehaviour>();
        //sets the fish effect player to the player using the power up
        fishEffBehaviour.platformer = user.Platformer;

        //increases the movement velocity of the player
        user.GetComponent<PlatformerPhysics>().physicsCache.swimSpeed += 3;
        user.photonView.RPC("ReceivedPopsicle", PhotonTargets.AllViaServer, (double)duration);

        yield return new WaitForSeconds(duration);

        //destroys the fish behaviour and subtracts the increased movevement velocity from the player
        Destroy(FishEffect);
        user.GetComponent<PlatformerPhysics>().physicsCache.swimSpeed -= 3;
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            // The master streams the cooldown flag so that remote clients can mirror the pickup's
            // state.
            stream.SendNext(inCooldown);
        }
        else
        {
            bool receivedCooldown = (bool)stream.ReceiveNext();
            if (receivedCooldown != inCooldown)
            {
                pickupRenderer.color = receivedCooldown ? disabled : enabled;
            }
            inCooldown = receivedCooldown;
        }
    }
}
