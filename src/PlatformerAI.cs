/*
 * Lets a computer-controlled platformer play by scheduling itself with Unity Invoke timers and
 * reacting to its own jump event. Each jump asks a prediction dummy where the body will be and,
 * after a short delay, requests a platform there through the network platformer. Leaving the water
 * requests a platform under the feet. A self-rescheduling controller loop randomly fires power-ups
 * and destroys the target's current platform when it is close. A second loop raises
 * onDestroyedPlatform, and a repeating check jumps out of water when nothing blocks overhead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A script that will control a platformer.
/// It creates platforms after each jump, uses power ups, leaves the water and destroys the target's platforms.
/// </summary>
[RequireComponent(typeof(Platformer))]
public class PlatformerAI : MonoBehaviour
{
    [SerializeField]
    private UnityEvent onDestroyedPlatform = new UnityEvent();
    [Tooltip("The player this AI script takes control of")]
    [SerializeField]
    private Platformer _target;

    [SerializeField]
    private PredictionDummy _dummy;

    private Platformer _platformer;
    private NetworkPlatformer _netPlatformer;
    private Transform _bottom, _top;
    private Rigidbody2D _body;

    private RaycastHit2D[] testBuffer = new RaycastHit2D[2];

    private float enemyJumpTime;

    private Coroutine creatingPlatform = null;

    /// <summary>
    /// Both odds are checked against a single draw in EnemyController. A roll of 0.2 uses a
    /// power-up and may also destroy, while a roll of 0.35 only uses a power-up.
    /// </summary>
    private const float
    powerUpChance = 0.4f,
    destroyChance = 0.31f;

    private ContactFilter2D builtContactFilter;

    private bool leavingWater = false;

    // Use this for initialization
    void Start() {
        _platformer = GetComponent<Platformer>();
        _netPlatformer = GetComponent<NetworkPlatformer>();
        _body = GetComponent<Rigidbody2D>();
        _bottom = _platformer.Physics.Bottom;
        _top = _platformer.Physics.Top;
        // Limits raycasts to non-trigger colliders on the built-platform layer, which is the
        // filter EnemyLeaveWater casts with.
        builtContactFilter.SetLayerMask(_platformer.builtPlatLayer);
        builtContactFilter.useLayerMask = true;
        builtContactFilter.useTriggers = false;
        builtContactFilter.useDepth = false;
        // The two loops start from named timers, and each loop reschedules itself at its end.
        Invoke("EnemyController", 2.5f);
        Invoke("EnemyDestroys", 2f);
        _platformer.Physics.onPlayerJump.AddListener(() => {
            _dummy.PredictJump();
            // StartCoroutine runs CreateNextPlatform up to its first yield before this assignment,
            // so inside it creatingPlatform still refers to the previous attempt, which then gets
            // stopped.
            creatingPlatform = StartCoroutine(CreateNextPlatform());
        });
    }
    private void Update() {
        // Each exit from the water restarts a 0.16s timer, and clearing the flag makes one exit
        // produce one request.
        if(_netPlatformer.Physics.leftWater) {
            CancelInvoke("CreatePlatformAtBottom");
            Invoke("CreatePlatformAtBottom", 0.16f);
            _netPlatformer.Physics.leftWater = false;
        }
    }

    private void CreatePlatformAtBottom() {
        _netPlatformer.SendCreatePlatform(_bottom.position, false);
    }

    private IEnumerator CreateNextPlatform() {
        if(_platformer.Physics.inWater) {
            yield break;
        }
        if(creatingPlatform != null) {
            StopCoroutine(creatingPlatform);
        }
        var maintainHeight = 0f;
        var maintainDistance = 5;
        // Aims at a point 5 units ahead at height 0. A body at y -2 gives the vector (5, 2), about
        // 21.8 degrees, and a body at y 1 gives about -11.3 degrees.
        float angle = Vector2.SignedAngle(Vector2.right, new Vector2(maintainDistance, maintainHeight - _platformer.Physics.body.position.y));
        yield return new WaitForSeconds(0.1f);
        float accumSecs = 0.1f;
        // Samples the dummy 0.35s past the elapsed time. While the sampled y stays below -900, it
        // polls again every 0.05s until the elapsed time reaches about 2 seconds, then sends the
        // last sample.
        Vector3 position = _dummy.GetPositionByAngle(angle, accumSecs + 0.35f);
        while (position.y < -900 && accumSecs < 2) {
            yield return new WaitForSeconds(0.05f);
            accumSecs += 0.05f;
            position = _dummy.GetPositionByAngle(angle, accumSecs + 0.35f);
        }
        // The platform request goes 0.15 units below the sampled point.
        _netPlatformer.SendCreatePlatform(position + Vector3.down * 0.15f, false);
        creatingPlatform = null;
    }

    private void OnEnable()
    {
        _dummy.gameObject.SetActive(true);
    }
    
    /// <summary>
    /// Controls the enemy behavior:
    /// Powerups, platforms and stuff
    /// </summary>
    private void EnemyController()
    {
        enemyJumpTime = Random.Range(0.25f, 0.5f);

        // While frozen past the snowflake expiry, the only action is despawning its own current
        // platform.
        if(_netPlatformer.Physics.Frozen && PhotonNetwork.time > _netPlatformer.Platformer.snowFlakeExpires) {
            if(_netPlatformer.Platformer.GetCurrentPlatform() != null) {
                var ice = _netPlatformer.Platformer.GetCurrentPlatform();
                ice.Despawn(false);
            }
        }
        else
        {
            if(_netPlatformer.Physics.swim && !leavingWater)
            {
                // leavingWater is set by the first EnemyLeaveWater run, which keeps a second
                // repeating invoke from starting.
                InvokeRepeating("EnemyLeaveWater", 0.1f, 0.25f);
            }
            // Acts only in these states, or within 0.25s after its own last confirmed creation.
            if(_netPlatformer.Physics.preparingJump || _netPlatformer.Physics.onBuilt || _netPlatformer.Physics.swim || _netPlatformer.Physics.Frozen || PhotonNetwork.time - _platformer.lastCreationTime < 0.25) { // increased response to it being necessary to make platforms
                float random = Random.Range(0f, 1f);
                if(random <= powerUpChance) {
                    _platformer.PowerUpSlot.m_currentUser = _netPlatformer;
                    _platformer.PowerUpSlot.useCurrentPowerUp();
                }
                    // Also requires the target within 8 units and the target's platform older than
                    // 0.15s of network time.
                    if(random <= destroyChance && TargetInRange() && _target.GetCurrentPlatform() != null && PhotonNetwork.time - _target.creationTime > 0.15f) { // decreased destroy chance for more balanced
                        _netPlatformer.SendDestroyPlatform(_target.GetCurrentPlatform().transform.position, _target.GetCurrentPlatform().transform.position);
                    }
            }
        }
        // Runs again after a random 0.25 to 0.5 seconds.
        Invoke("EnemyController", enemyJumpTime);
    }

    void EnemyLeaveWater() {
        leavingWater = true;
        // Casts a ray from height -4 up 8 units at the AI's x, storing up to two built-platform
        // hits in testBuffer.
        var hits = Physics2D.Raycast(new Vector2(transform.position.x, -4f), Vector2.up, builtContactFilter, testBuffer, 8);
        Debug.DrawLine(new Vector2(transform.position.x, -4f), transform.position + Vector3.up * 3, Color.red, 0.5f);
        if(hits == 0) { // no platforms up in the way
            Debug.Log("No blocking platform found");
            _netPlatformer.Physics.DoJump();
        }
        // A blocking platform ends the repeats as well, so jumping resumes only when
        // EnemyController starts them again.
        if(!_netPlatformer.Physics.swim || hits >0) { // once enemy leaves water stop investigating
            leavingWater = false;
            CancelInvoke("EnemyLeaveWater");
        }
    }

    /// <summary>
    /// Destroy player platforms, only if :
    /// Target platform is about to reach us
    /// </summary>
    private void EnemyDestroys() {
        // Network time, as creationTime is set from it.
        if(TargetInRange() && PhotonNetwork.time - _target.creationTime > 0.3f) { // inceased time to destroy so he can return to action quicky after simple jump
            onDestroyedPlatform.Invoke();
        }
        // Checks again after a random 1 to 3 seconds.
        float randomTime = Random.Range(1f, 3f);
        Invoke("EnemyDestroys", randomTime);
    }

    private bool TargetInRange() {
        if(_target == null) {
            // Takes the client's platformer as the target the first time one is needed.
            _target = GameController.Instance.clientPlatformer.Platformer;
        }
        if(_target.GetCurrentPlatform() == null) {
            return false;
        }
        // In range means the horizontal distance between the target's current platform and this AI
        // is under 8 units.
        return _target != null && Mathf.Abs(_target.GetCurrentPlatform().transform.position.x - transform.position.x) < 8f;
    }

    /// <summary>
    /// Projects the bottom point's height under gravity, with time raised to at least peak time +
    /// 0.2 for the horizontal term. An upward velocity of 5 with gravity -9.81 gives a peak time of
    /// about 0.51s.
    /// </summary>
    private Vector3 PredictPosition(float time) {
        Rigidbody2D rig = GetComponent<Rigidbody2D>();
        float currentVelocity = rig.velocity.y;

        float finalPos = _platformer.Physics.Bottom.position.y;
        float origTime = time;
        float hitTime = float.PositiveInfinity;
        float peakTime = -currentVelocity / Physics2D.gravity.y;

        if(time < peakTime + 0.2f) {
            time = peakTime + 0.2f;
        }

        if(currentVelocity > 0) {
            float distUp = Camera.main.ViewportToWorldPoint(Vector3.one).y - _platformer.Physics.Top.position.y;
            float[] roots = GetTimeRoots(currentVelocity, Physics2D.gravity.y * hitTime, distUp);
            if(roots != null) {
                if(0 < roots[0] && roots[0] < time) {
                    hitTime = roots[0];
                }
                if(0 < roots[1] && roots[1] < roots[0]) {
                    hitTime = roots[1];
                }
            }

            if (hitTime < time) {
                float hitVelocity = currentVelocity + Physics2D.gravity.y * hitTime;
                origTime = origTime - hitTime;
                currentVelocity = -hitVelocity * _platformer.Physics.topBounciness;
                finalPos += distUp;
            } else {
                // Without a ceiling hit, the projection moves to the apex and continues from rest
                // for the remaining time.
                origTime = origTime - peakTime;
                finalPos += peakTime * currentVelocity + Physics2D.gravity.y * peakTime * peakTime / 2;
                currentVelocity = 0;
            }
        }

        if (origTime > 0)
            finalPos += (currentVelocity * origTime) + (Physics2D.gravity.y * origTime * origTime / 2);
        // Keeps the predicted height at least 0.05 above the camera's bottom edge.
        finalPos = Mathf.Max(finalPos, Camera.main.ViewportToWorldPoint(Vector3.zero).y + .05f);

        return new Vector3(_platformer.Physics.Bottom.position.x + (rig.velocity.x * time), finalPos, -10);
    }
    

    private float[] GetTimeRoots(float startVelocity, float acceleration, float distance) {
        float[] roots = new float[2];
        float descrim = Mathf.Sqrt((startVelocity * startVelocity) + (4 * acceleration * distance));
        // A negative value under the square root yields NaN, which is reported as null.
        if(float.IsNaN(descrim))
            return null;

        roots[0] = ((startVelocity) + descrim) / Physics2D.gravity.y;
        roots[1] = ((startVelocity) - descrim) / Physics2D.gravity.y;

        return roots;
    }
}
