/*
 * Drives one platformer character: it spawns its own platforms from a pool, removes them and
 * tracks cooldown timestamps for creating and destroying. Spawned platforms live in an ID-keyed
 * dictionary, and _currentPlatformID marks the newest one, so a new creation despawns the previous
 * one. Creation and destruction each keep a network timestamp and a local one, so local prediction
 * checks use a clock apart from confirmed actions. Assigning playerInfo wires up the power-up
 * slot, and Update flags water by height. The sound helpers pass names, optionally prefixed, to
 * the audio manager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Lean.Pool;
using System;

[RequireComponent(typeof(PlatformerPhysics))]
public class Platformer : MonoBehaviour, StatusEffectHandler<Platformer>
{
    [System.Serializable]
    public class PlatformerEvent : UnityEvent<Platformer>{ }

    [Tooltip("Associated Player")]
    [SerializeField]
    public PlayerInfo _playerInfo;
    public RuntimeAnimatorController[] platformVariations;

    //network platformer this instance is bound to
    public NetworkPlatformer networkPlatformer;

    Transform _deathLocation;
    public bool death;
    public bool finished;
    [HideInInspector]
    public double lastCreationTime = Double.NegativeInfinity;
    [HideInInspector]
    public double lastDestructionTime = Double.NegativeInfinity;
    [HideInInspector]
    public double lastCreationTimeLocal = Double.NegativeInfinity;
    [HideInInspector]
    public double lastDestructionTimeLocal = Double.NegativeInfinity;

    [HideInInspector]
    public double snowFlakeExpires = Double.NegativeInfinity;
    [HideInInspector]
    public double popsicleExpires = Double.NegativeInfinity;
    [HideInInspector]
    public double icicleExpires = Double.NegativeInfinity;

    //platform behavior component
    [HideInInspector]
    public Dictionary<int, PlatformBehavior> SpawnedPlatforms = new Dictionary<int, PlatformBehavior>(10);

    PlatformerPhysics _physics;
    public PlatformerPhysics Physics => _physics;

    //platform layer mask
    public LayerMask builtPlatLayer; // built platform layer MASK
    public LayerMask platformOverrideLayerMask;

    public double creationTime;
/// <summary>
/// Client instances use the shared HUD power-up slot, found by object name. Other instances use a
/// slot on this object, added if missing, whose user is set to this object's networkPlatformer.
/// </summary>
public PlayerInfo playerInfo {
    get {
        return _playerInfo;
    }
    set {
        _playerInfo = value;
        if(value.isClient) {
            PowerUpSlot = GameObject.Find("HUDPowerUpSlot").GetComponent<PowerUpSlot>();
        } else {
            PowerUpSlot = gameObject.GetComponent<PowerUpSlot>();
            if(PowerUpSlot == null) {
                PowerUpSlot = gameObject.AddComponent<PowerUpSlot>();
            }
            PowerUpSlot.m_currentUser = networkPlatformer;
        }
    }
} 

    [Tooltip("Platform Pool")]
    [SerializeField]
    private LeanGameObjectPool platformPool;

    [Tooltip("Platform Destruction Layer Mask")]
    [SerializeField]
    public LayerMask _destroyPlatformLM;


    private int _currentPlatformID;
    /// <summary>
    /// Returns null once the current ID has left the dictionary, for example after
    /// DestroyPlatform(int) removed it.
    /// </summary>
    public PlatformBehavior GetCurrentPlatform() {
        PlatformBehavior platform;
        if(SpawnedPlatforms.TryGetValue(_currentPlatformID, out platform)) {
            return platform;
        }
        return null;
    }

    public UnityEvent onPowerUpChanged;
    PowerUpSlot _powerUpSlot;
    public string platformSpriteOverrideLayerName = "Player";

    [Header("Platform Abilities")]
    [Tooltip("Enemy Platform Destruction Cooldown")]
    [SerializeField]
    public double destructionCooldown = 0.5f;

    [Tooltip("Platform Creation Cooldown")]
    [SerializeField]
    public double creationCooldown = 0.5f;

    [Tooltip("Platform Creation Duration")]
    [SerializeField]
    public double creationDuration = 0.5f;

    [Tooltip("Platform Destruction Duration")]
    [SerializeField]
    public double destructionDuration = 0.5f;

    [Tooltip("Time until respawn")]
    [SerializeField]
    private float deathDuration = 1f;

    [Tooltip("Jumper enters the water when falls to this height.")]
    [SerializeField]
    private float waterHeight = -4.5f;
    public int platformOverrideLayer = -1;

    public PowerUpSlot PowerUpSlot
    {
        get
        {
            return _powerUpSlot;
        }
        set
        {
            _powerUpSlot = value;
        }

    }


    /// <summary>
    /// Returns true only when no slot object is assigned.
    /// </summary>
    public bool isPowerUpSlotFree()
    {
        return (PowerUpSlot == null);
    }

    public void Awake()
    {
        _physics = GetComponent<PlatformerPhysics>();
        networkPlatformer = GetComponent<NetworkPlatformer>();
        builtPlatLayer = LayerMask.GetMask("BuiltPlatform");
    }
    private void Update()
    {
        // Recomputed every frame: with waterHeight -4.5, a y of -4.6 sets inWater and a y of -4.4
        // clears it.
        _physics.inWater = transform.position.y < waterHeight;
    }

    /// <summary>
    /// Returns the platform to the pool and drops its dictionary entry. An unknown ID is ignored.
    /// </summary>
    public void DestroyPlatform(int platformID) {
        PlatformBehavior platform;
        if(SpawnedPlatforms.TryGetValue(platformID, out platform)) {
            platformPool.Despawn(platform.gameObject);
            SpawnedPlatforms.Remove(platformID);
        }
    }

    /// <summary>
    /// Draws up to 100 random keys from 0 to Int32.MaxValue - 1 and returns the first one not
    /// already in SpawnedPlatforms, or -1 if all 100 draws collide.
    /// </summary>
    public int GetUnusedPlatformKey() {
        for(int i = 0; i < 100; i++) {
        int platformID = UnityEngine.Random.Range(0, Int32.MaxValue);
            if(!SpawnedPlatforms.ContainsKey(platformID)) {
                return platformID;
            }
        }
        return -1;
    }

    public void DestroyPlatform(Vector3 destroyStart, Vector3 destroyEnd, double timeSent)
    {
        // The cooldown is measured from the last confirmed destruction. On success, the stamp is
        // set to the sender's time rather than to the current network time.
        if (PhotonNetwork.time - lastDestructionTime > destructionCooldown)
        {
            var direction = destroyEnd - destroyStart;
            // The ray reaches twice the start-to-end distance along that direction, so a 1 unit
            // segment probes 2 units.
            RaycastHit2D hit = Physics2D.Raycast(destroyStart, direction.normalized, direction.magnitude * 2, _destroyPlatformLM);
            PlatformBehavior platform;

            // Only colliders tagged Platform that the collider cache maps to a PlatformBehavior
            // qualify. Any other hit leaves the cooldown stamp unchanged.
            if (hit.collider && hit.collider.gameObject && hit.collider.gameObject.CompareTag("Platform") && ColliderCache.TryGetPlatform(hit.collider, out platform))
            {
                platform.Despawn(true);
                lastDestructionTime = timeSent;
            }
        }
    }

    public bool CanDestroyPlatform(Vector3 destroyStart, Vector3 destroyEnd, bool local, out PlatformBehavior platform)
    {
        // local chooses which stamp gates the check. On success both stamps advance, so neither
        // path can destroy again right away.
        double lastDestruction = lastDestructionTime;
        if(local) {
            lastDestruction = lastDestructionTimeLocal;
        }
        if (PhotonNetwork.time - lastDestruction > destructionCooldown)
        {
            var direction = destroyEnd - destroyStart;
            RaycastHit2D hit = Physics2D.Raycast(destroyStart, direction.normalized, direction.magnitude * 2, _destroyPlatformLM);

            if (hit.collider && hit.collider.gameObject && hit.collider.gameObject.CompareTag("Platform") && ColliderCache.TryGetPlatform(hit.collider, out var pb))
            {
                platform = pb;
                // The stamps are set in the future. With duration and cooldown both 0.5, the next
                // destruction passes only after network time exceeds now + 1.0.
                lastDestructionTime = PhotonNetwork.time + destructionDuration;
                lastDestructionTimeLocal = PhotonNetwork.time + destructionDuration;
                return true;
            }
        }

        platform = null;
        return false;
    }

    public void DoJumpOrCreatePlatform(Vector3 createPosition)
    {
        // Network time, as DoCreatePlatform sets lastCreationTime from it.
        if (_physics.inMidAirMobile() && PhotonNetwork.time - lastCreationTime > creationCooldown) {
            // Any built platform within 0.3 units of the spot blocks creation, and the existing
            // current platform is kept.
            Collider2D collider = Physics2D.OverlapCircle(new Vector2(createPosition.x, createPosition.y), 0.3f, builtPlatLayer);
            if(collider && collider.gameObject) {
                return;
            }
            DestroyPlatform(_currentPlatformID); // only destroy platform if we are gonna create a new one
            // Subtracting forward times the camera's z gives createPosition.z minus the camera z.
            // A camera at z -10 and a createPosition at z 0 put the platform at z 10.
            var obj = platformPool.Spawn(createPosition - Vector3.forward * Camera.main.transform.position.z, Quaternion.identity, null);
            var platform = obj.GetComponent<PlatformBehavior>();
            platform.owner = this;
            // The new key is drawn after the old entry was removed, so the old ID can be drawn
            // again.
            _currentPlatformID = GetUnusedPlatformKey();
            platform.platformID = _currentPlatformID;
            SpawnedPlatforms.Add(_currentPlatformID, platform);
            creationTime = PhotonNetwork.time;
            lastCreationTime = PhotonNetwork.time;
        }
    }
    public void DoWin()
    {
        // A kinematic body with zero velocity holds the character still while the Win animation
        // and sound play.
        Physics.body.isKinematic = true;
        Physics.body.velocity = Vector2.zero;
        Physics.animator.SetTrigger("Win");
        PlaySound("Win", true);
    }

    public void DoLose()
    {
        Physics.body.isKinematic = true;
        Physics.body.velocity = Vector2.zero;
        Physics.animator.SetTrigger("Lose");
    }
    public bool CanCreatePlatform(Vector3 createPosition, bool local, bool forced = false)
    {
        // forced skips the cooldown, mid-air and overlap checks.
        if (forced)
        {
            return true;
        }
        double lastCreation = lastCreationTime;
        if(local) {
            lastCreation = lastCreationTimeLocal;
            
        }
        // Applies the same mid-air, cooldown and 0.3-unit overlap rules as DoJumpOrCreatePlatform,
        // with no side effects. local chooses which creation stamp is checked.
        if (_physics.inMidAirMobile() && PhotonNetwork.time - lastCreation > creationCooldown)
        {
            var collider = Physics2D.OverlapCircle(new Vector2(createPosition.x, createPosition.y), 0.3f, builtPlatLayer);
            if(collider == null || collider.gameObject == null) {
                return true;
            }
        }

        return false;
    }

    //if other spawned platform is spawned again, happens if moving platformer spawn platform later than other
    public void DoCreatePlatform(Vector3 createPosition, double timeSent, int platformID, bool local)
    {
        // Returns before touching the current platform, so _currentPlatformID and both creation
        // stamps keep their values.
        if(SpawnedPlatforms.ContainsKey(platformID)) {
            return;
        }

        PlatformBehavior oldPlatform;
        // The previous current platform gets Despawn(false) here, and its dictionary entry is not
        // removed by this method.
        if(SpawnedPlatforms.TryGetValue(_currentPlatformID, out oldPlatform)) {
            oldPlatform.Despawn(false);
        }

        _currentPlatformID = platformID;

        var obj = platformPool.Spawn(createPosition - Vector3.forward * Camera.main.transform.position.z, Quaternion.identity, null);
        var platform = obj.GetComponent<PlatformBehavior>();

        // With the default value "Player", the sprite layer override applies unless the name is
        // set to null.
        if(platformSpriteOverrideLayerName != null){
            platform.changeSpriteLayer(platformSpriteOverrideLayerName);
        }

        if(platformVariations != null && platformVariations.Length > 0) {
            // Range with int arguments excludes the upper bound, so every index is valid.
            int index = UnityEngine.Random.Range(0, platformVariations.Length);
            platform.changeSkin(platformVariations[index]);
        }

        SpawnedPlatforms.Add(platformID, platform);

        creationTime = timeSent;

        platform.owner = this;
        platform.networkedOwner = networkPlatformer;
        platform.platformID = platformID;
        // The platform's timing is based on the sender's time plus creationDuration, for example
        // 12.0 + 0.5 = 12.5, not on when the message arrived.
        platform.Spawned(timeSent + creationDuration);
        
        // A value of -1 means no override. Otherwise both the object's layer and its effector's
        // collider mask change.
        if(platformOverrideLayer != -1) {
            obj.layer = platformOverrideLayer;
            platform.platformEffector.colliderMask = platformOverrideLayerMask.value;
        }

        // The local stamp always moves. The network stamp moves only for non-local creations, so a
        // locally predicted platform leaves the cooldown used by DoJumpOrCreatePlatform and
        // CanCreatePlatform(local: false) unchanged.
        lastCreationTimeLocal = timeSent;
        if(!local) {
            lastCreationTime = timeSent;
        }
    }

    /// <summary>
    /// Stops and hides the body for deathDuration seconds. It then moves the body to
    /// _deathLocation's x at height 2, restores physics and the sprite, and clears death.
    /// </summary>
    private IEnumerator Die()
    {
        GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        GetComponent<Rigidbody2D>().isKinematic = true;
        (GetComponent<SpriteRenderer>()).enabled = false;

        yield return new WaitForSeconds(deathDuration);
        transform.position = new Vector3(_deathLocation.position.x, 2, 0);
        GetComponent<Rigidbody2D>().isKinematic = false;
        GetComponent<Rigidbody2D>().velocity = new Vector2(0, 0);
        (GetComponent<SpriteRenderer>()).enabled = true;
        death = false;
    }

    //Implementation for StatusEffectHandler
    public void AddStatusEffect(StatusEffect<Platformer> effect)
    {
        throw new System.NotImplementedException();
    }

    public void RemoveStatusEffect(StatusEffect<Platformer> effect)
    {
        throw new System.NotImplementedException();
    }

    public void OnStatusChange()
    {
        throw new System.NotImplementedException();
    }

    //reworked Methods which need playerinfo to get info about localplayer
    public void PlaySound(string soundName, bool addPrefix) {
        if(addPrefix) {
            soundName = networkPlatformer.Sounds.soundPrefix + soundName;
        }
        AudioManager.instance.Play(soundName, playerInfo);
    }

    public void StopSound(string soundName, bool addPrefix = false) {
        if(addPrefix) {
            soundName = networkPlatformer.Sounds.soundPrefix + soundName;
        }
        AudioManager.instance.Stop(soundName, playerInfo);
    }

    public void PlaySound(string soundName) {
        AudioManager.instance.Play(soundName, playerInfo);
    }

    /// <summary>
    /// The SFX variants play through the physics component's SFX source, and the other variants use
    /// the manager's default routing.
    /// </summary>
    public void PlaySoundSFX(string soundName, bool addPrefix) {
        if(addPrefix) {
            soundName = networkPlatformer.Sounds.soundPrefix + soundName;
        }
        AudioManager.instance.Play(soundName, Physics.PhysicsSFXSource, playerInfo);
    }

    public void PlaySoundSFX(string soundName) {
        AudioManager.instance.Play(soundName, Physics.PhysicsSFXSource, playerInfo);
    }

    //called from animatior via animiationEvents

    public void DoStepA() {
        PlaySoundSFX("StepA", true);
    }

    public void DoStepB() {
        PlaySoundSFX("StepB", true);
    }

}
