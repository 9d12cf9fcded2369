/*
 * Periodically looks for the nearest other platformer ahead on the x axis and, after enough
 * consecutive results, adds or removes a speed bonus on this platformer's physics modifiers.
 * Enabling the component starts a repeating check every timeBetweenIterations seconds, and
 * disabling it cancels the check. Two counters track consecutive found and not-found results. The
 * chaseEnabled flag makes additions and removals alternate, so the bonus never stacks.
 */
using UnityEngine;



[RequireComponent(typeof(Platformer))]
public class MechanicCatchUp:MonoBehaviour
{
    [Header("Chase Logic Parameters")]
    [Tooltip("Chase Speed Bonus Multiplier (Speed += Speed * SpeedBonus)")]
    [Range(0, 3)] public float speedBonus;
    [Tooltip("Time between each chase check iteration")]
    public float timeBetweenIterations = 0.33f;
    [Tooltip("Number of consecutive iterations where platformer does not find any platformer in front of him before chase is enabled")]
    public int iterationsForChaseEnabled = 1;
    [Tooltip("Number of consecutive iterations where platformer does find a platformer in front of him before chase is disabled")]
    public int iterationsForChaseDisabled = 1;

    [Header("Chase Physics Parameters")]
    [Tooltip("Platformer Check Range in Unity Units")]
    [Range(1, 10f)] public float checkRange = 5;
    
    
    private Platformer myPlatformer;

    /// <summary>
    /// Each counter stops growing at its threshold, and each check result resets the opposite
    /// counter to zero.
    /// </summary>
    private int consequentNotFound = 0;
    private int consequentFound = 0;
    private bool chaseEnabled;

    void Start()
    {
        myPlatformer = GetComponent<Platformer>();
    }
    
    private void OnEnable()
    {
        InvokeRepeating(nameof(ChaseCheck),0f,timeBetweenIterations);
    }

    private void OnDisable()
    {
        CancelInvoke(nameof(ChaseCheck));
    }


    /// <summary>
    /// ChaseChecks for platformers in front and gives speed bonus if none found x itération in a row
    /// </summary>
    private void ChaseCheck()
    {
        var platformers = GameController.Instance.platformers;

        Platformer closestPlatformer = null;
        float closestPlatformer_dist = float.MaxValue;

        foreach (var platformer in platformers)
        {
            var dist = platformer.transform.position.x - myPlatformer.transform.position.x;
            if(platformer != myPlatformer && dist > 0 && dist < closestPlatformer_dist)
            {
                closestPlatformer_dist = dist;
                closestPlatformer = platformer.Platformer;
            }
        }

        // Having no platformer ahead, or having the nearest one within checkRange, counts toward
        // disabling. Only a nearest platformer beyond checkRange counts toward enabling: with
        // checkRange 5 and the nearest one 7 units ahead, consequentNotFound grows.
        if (closestPlatformer == null || closestPlatformer_dist <= checkRange)
        {
            consequentFound = consequentFound == iterationsForChaseDisabled ? consequentFound : consequentFound + 1;
            consequentNotFound = 0;
        }
        else
        {
            consequentNotFound = consequentNotFound == iterationsForChaseEnabled ? consequentNotFound : consequentNotFound + 1;
            consequentFound = 0;
        }

        // With speedBonus 0.5, SpeedModMult rises by 0.5 once when chase starts and falls by 0.5
        // once when it ends.
        if(consequentFound >= iterationsForChaseDisabled && chaseEnabled)
        {
            chaseEnabled = false;
            myPlatformer.Physics.Modifiers.SpeedModMult -= speedBonus;
        }
        else if(consequentNotFound >= iterationsForChaseEnabled && !chaseEnabled)
        {
            chaseEnabled = true;
            myPlatformer.Physics.Modifiers.SpeedModMult += speedBonus;
        }
    }
}
