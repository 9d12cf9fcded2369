/*
 * Drives one spawned platform: it keeps its owner, ID, jump count and spawn state, and sets its
 * sprite colours, sorting layers and animator skin. Spawned runs once, plays a creation sound, and
 * makes the platform interactable. An interactable platform despawns when jumped on or when its
 * owner moves more than 2.5 units past it. Despawn only fires animator triggers. CancelSpawn hands
 * removal to the owner's DestroyPlatform.
 */
using UnityEngine;

public class PlatformBehavior : MonoBehaviour
{
    [HideInInspector] public Platformer owner;
    [HideInInspector] public NetworkPlatformer networkedOwner;
    [HideInInspector] public int platformID;
    /// <summary>
    /// Incremented by OnDespawn, so it counts how many times this platform has despawned.
    /// </summary>
    [HideInInspector] public int platformSpawnNo { get; private set; }

    static Color created = new Color(0.8f, 1, 0.8f, 0.25f);
    static Color normal = new Color(1f, 1, 1, 1);
    static Color destroyedcreated = new Color(1, 0.8f, 0.8f, 0.25f);
    static Color destroyednormal = new Color(1, 0.8f, 0.8f, 0.77f);

    public bool Jumped { get => numJumps > 0; }
    public int TimesJumped { get => numJumps; }

    private SpriteRenderer platformSprite;

    public SpriteRenderer backgroundSprite;
    public SpriteRenderer foregroundSprite;

    private Rigidbody2D body;
    [HideInInspector] public bool interactable = true;

    private Animator platformAnimator;
    private PlatformEffector2D _effector;

    static float startGrow = 0.1f;
    static float endGrow = 1f;

    public Collider2D platformCollider;
    public PlatformEffector2D platformEffector;

    public AudioSource platformSFXSource;

    bool spawned = false;
    /// <summary>
    /// The hash is computed once so SetTrigger avoids a string lookup.
    /// </summary>
    int m_spawnedHash = Animator.StringToHash("Spawned");

    int numJumps;

    void Awake()
    {
        platformSpawnNo = 0;
        numJumps = 0;
        platformSprite = GetComponent<SpriteRenderer>();
        platformEffector = GetComponent<PlatformEffector2D>();
        platformAnimator = GetComponent<Animator>();
        body = GetComponent<Rigidbody2D>();
        CachedSMB<PlatformBehavior>.InitializeAnimator(platformAnimator, this);
    }

    private void OnEnable()
    {
        // The jump count restarts at zero each time the object is enabled.
        numJumps = 0;
    }

    void changeSpriteColor(Color color)
    {
        if (platformSprite != null) platformSprite.color = color;
        if (backgroundSprite != null) backgroundSprite.color = color;
        if (foregroundSprite != null) foregroundSprite.color = color;
    }

    public void changeSkin(RuntimeAnimatorController animator)
    {
        if (platformAnimator != null) platformAnimator.runtimeAnimatorController = animator;
    }

    public void changeSpriteLayer(string LayerName)
    {
        if (backgroundSprite != null) backgroundSprite.sortingLayerName = LayerName;
        if (platformSprite != null) platformSprite.sortingLayerName = LayerName;
        if (foregroundSprite != null) foregroundSprite.sortingLayerName = LayerName;
    }

    public void handleJumped(PlatformJumpInfo jumpInfo)
    {
        // Jumps are counted even when the platform is not interactable; only the despawn depends
        // on interactable.
        numJumps++;

        if (interactable)
        {
            Despawn(false);
        }
    }

    public void Update()
    {
        if (interactable && owner != null)
        {
            // For example, a platform at x = 10 despawns once its owner passes x = 12.5.
            if (owner.transform.position.x > transform.position.x + 2.5f)
            {
                Despawn(false);
            }
        }
    }

    public void Spawned(double timeFinishedSpawn)
    {
        // Guards against a second call replaying the sound and trigger.
        if (spawned) return;

        spawned = true;

        // A controller whose name contains "4" gets the tree creation sound.
        if (platformAnimator.runtimeAnimatorController.name.Contains("4"))
        {
            PlaySoundSFX("PlatformCreateTree");
        }
        else
        {
            PlaySoundSFX("PlatformCreate");
        }

        SetInteractable();

        if (platformAnimator != null) platformAnimator.SetTrigger(m_spawnedHash);
    }

    public void Despawn(bool destroyed)
    {
        if (destroyed)
        {
            PlaySoundSFX("PlatformDestroyed");
            platformAnimator.SetTrigger("Destroyed");
        }
        else
        {
            platformAnimator.SetTrigger("Despawned");
        }
    }

    public void DoUnSpawnSound()
    {
        PlaySoundSFX("PlatformUnspawn");
    }

    public void CancelSpawn()
    {
        if (spawned)
        {
            spawned = false;
            interactable = false;
            owner.DestroyPlatform(platformID);
        }
    }

    public void SetInteractable()
    {
        // interactable follows spawned, so calling this before Spawned enables the collider but
        // leaves the platform non-interactable.
        interactable = spawned;
        platformCollider.enabled = true;
    }

    public void UnsetInteractable()
    {
        interactable = false;
        platformCollider.enabled = false;
    }

    public void OnDespawn()
    {
        platformSpawnNo++;
    }

    public void PlaySoundSFX(string soundName)
    {
        // Requires networkedOwner and its PlayerInfo to be set before any sound plays.
        AudioManager.instance.Play(soundName, platformSFXSource, networkedOwner.Platformer.playerInfo);
    }
}
