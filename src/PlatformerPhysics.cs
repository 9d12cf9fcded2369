using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Moves a racer: it runs right by itself, stands on colliders, jumps once the jump windup has
/// played, swims slowly in the water and bounces back off the top of the camera view.
/// </summary>
[RequireComponent(typeof(Rigidbody2D))]
public class PlatformerPhysics : MonoBehaviour
{
    [System.Serializable]
    public class PhysicsCache
    {
        [Tooltip("Running speed in units per second")]
        public float runSpeed = 4f;
        [Tooltip("Swimming speed in units per second")]
        public float swimSpeed = 1.5f;
        [Tooltip("Upward speed at the start of a jump")]
        public float jumpSpeed = 12f;
    }

    /// <summary>
    /// Multipliers that power-ups and the catch-up bonus add to and take away from again.
    /// </summary>
    public class PhysicsModifiers
    {
        public float SpeedModMult = 1f;
    }

    public PhysicsCache physicsCache = new PhysicsCache();
    public PhysicsModifiers Modifiers = new PhysicsModifiers();

    [Tooltip("Share of the vertical speed kept when bouncing off the top of the view")]
    public float topBounciness = 0.5f;
    public Transform Bottom;
    public Transform Top;
    public AudioSource PhysicsSFXSource;
    public UnityEvent onPlayerJump = new UnityEvent();

    [HideInInspector]
    public Rigidbody2D body;
    [HideInInspector]
    public Animator animator;
    [HideInInspector]
    public NetworkPlatformer player;

    [HideInInspector]
    public bool Frozen;
    [HideInInspector]
    public bool inWater;
    [HideInInspector]
    public bool swim;
    [HideInInspector]
    public bool leftWater;
    [HideInInspector]
    public bool onBuilt;
    [HideInInspector]
    public bool preparingJump;

    private bool standing;
    private Collider2D ground;
    private int builtLayers;
    private ContactFilter2D groundFilter;
    private RaycastHit2D[] groundHits = new RaycastHit2D[1];

    void Awake()
    {
        body = GetComponent<Rigidbody2D>();
    }

    /// <summary>
    /// The built platform layers this racer stands on; it stands on the Default layer too.
    /// </summary>
    public void setContactFilter(LayerMask builtPlatformLayers)
    {
        builtLayers = builtPlatformLayers;
        groundFilter.SetLayerMask(builtPlatformLayers | LayerMask.GetMask("Default"));
        groundFilter.useTriggers = false;
    }

    public bool inMidAirMobile()
    {
        return !standing && !swim;
    }

    private void FixedUpdate()
    {
        // Standing means resting on a collider right below the feet.
        int hits = Physics2D.Raycast(Bottom.position + Vector3.up * 0.1f, Vector2.down, groundFilter, groundHits, 0.2f);
        standing = hits > 0 && body.velocity.y <= 0.01f;
        ground = standing ? groundHits[0].collider : null;
        onBuilt = standing && (builtLayers & (1 << ground.gameObject.layer)) != 0;

        // Floats at the surface while in the water; coming out of it is reported once in leftWater.
        if (inWater && body.velocity.y <= 0f)
        {
            swim = true;
            body.gravityScale = 0f;
            body.velocity = new Vector2(body.velocity.x, 0f);
        }
        else if (swim && !inWater)
        {
            swim = false;
            leftWater = true;
            body.gravityScale = 1f;
        }

        float speed = 0f;
        if (!Frozen)
        {
            speed = (swim ? physicsCache.swimSpeed : physicsCache.runSpeed) * Modifiers.SpeedModMult;
        }
        body.velocity = new Vector2(speed, body.velocity.y);
        animator.SetFloat("HorizontalSpeed", speed);

        if (body.velocity.y > 0f && Top.position.y > Camera.main.ViewportToWorldPoint(Vector3.one).y)
        {
            body.velocity = new Vector2(body.velocity.x, -body.velocity.y * topBounciness);
        }
    }

    /// <summary>
    /// Starts the jump windup when standing or swimming; the jump itself comes with JumpWindupEnded.
    /// </summary>
    public void DoJump()
    {
        if (Frozen || preparingJump || !(standing || swim))
        {
            return;
        }
        preparingJump = true;
        animator.SetInteger("CharacterState", 1);
        animator.SetTrigger("Jump");
    }

    /// <summary>
    /// Called by JumpWindupSMB once the windup has played.
    /// </summary>
    public void JumpWindupEnded()
    {
        preparingJump = false;
        animator.SetInteger("CharacterState", 0);
        body.velocity = new Vector2(body.velocity.x, physicsCache.jumpSpeed);

        PlatformBehavior platform;
        if (onBuilt && ColliderCache.TryGetPlatform(ground, out platform))
        {
            platform.handleJumped(new PlatformJumpInfo(gameObject));
        }
        onPlayerJump.Invoke();
    }
}
