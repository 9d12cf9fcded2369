/*
 * Turns 2D trigger entries into tutorial events. The tag or name of this trigger object decides
 * which UnityEvent fires, and most cases also require the entering collider to be tagged Player.
 * Each check runs independently. Because an object has one tag, at most one tag-based case fires,
 * though a name-based case can fire as well. The Swim case checks the entering NetworkPlatformer's
 * PlayerNumber instead: 1 fires onAfterDestroy and 0 fires onSwim.
 */
using UnityEngine;
using UnityEngine.Events;

public class TutorialEvents : MonoBehaviour
{
    public Tutorial tutorial;
    public UnityEvent onBeforeJump;
    public UnityEvent onJumpFailure;
    public UnityEvent onSwimFailure;
    public UnityEvent onPickupFailure;
    public UnityEvent onAfterJump;
    public UnityEvent onBeforeSwim;
    public UnityEvent onSwim;
    public UnityEvent onAfterSwim;
    public UnityEvent onCreateFailure;
    public UnityEvent onAfterCreate;
    public UnityEvent onAfterDestroy;
    public UnityEvent onPickedPowerup;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (this.gameObject.CompareTag("TBeforeJump") && collision.gameObject.CompareTag("Player"))
        {
            onBeforeJump.Invoke();
        }
        if (this.gameObject.CompareTag("TJumpFailure") && collision.gameObject.CompareTag("Player"))
        {
            onJumpFailure.Invoke();
        }
        if (this.gameObject.CompareTag("TAfterJump") && collision.gameObject.CompareTag("Player"))
        {
            onAfterJump.Invoke();
        }
        if (this.gameObject.CompareTag("TCreateFailure") && collision.gameObject.CompareTag("Player"))
        {
            onCreateFailure.Invoke();
        }
        if (this.gameObject.CompareTag("TAfterCreation") && collision.gameObject.CompareTag("Player"))
        {
            onAfterCreate.Invoke();
        }
        // No Player tag is needed here, so either platformer can fire an event; colliders without
        // a NetworkPlatformer are ignored.
        if (this.gameObject.CompareTag("Swim"))
        {                
            if (collision.gameObject.GetComponent<NetworkPlatformer>() && collision.gameObject.GetComponent<NetworkPlatformer>().PlayerNumber == 1)
            {
                onAfterDestroy.Invoke();
            }
            if (collision.gameObject.GetComponent<NetworkPlatformer>() && collision.gameObject.GetComponent<NetworkPlatformer>().PlayerNumber == 0)
            {
                onSwim.Invoke();
            }
        }
        // This case and the next one match the object's name rather than its tag.
        if (this.gameObject.name == "Swim Failure" && collision.gameObject.CompareTag("Player"))
        {
            onSwimFailure.Invoke();
        }
        if (this.gameObject.name == "Pickup Failure" && collision.gameObject.CompareTag("Player"))
        {
            onPickupFailure.Invoke();
        }
        if (this.gameObject.CompareTag("TAfterSwim") && collision.gameObject.CompareTag("Player"))
        {
            onAfterSwim.Invoke();
        }
        if (this.gameObject.CompareTag("Popsicle") && collision.gameObject.CompareTag("Player"))
        {
            onPickedPowerup.Invoke();
        }
    }
}
