/*
 * Plays the freeze and unfreeze animations for a networked platformer. Each call loads the
 * target's controller from ResourceHelper.freezeAnimators, chosen by PlayerNumber, and then fires
 * the Freeze or Unfreeze trigger. Freeze also raises OnFreeze. OnUnfreeze is raised by
 * UnfreezeAtHalfpointSMB when its state passes the halfway point.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(Animator))]
public class FreezeEffect : MonoBehaviour
{
    private Animator _animator;
    public Animator Animator
    {
        get
        {
            // Looked up on first access and cached afterwards.
            if (!_animator)
            {
                _animator = GetComponent<Animator>();
            }
            return _animator;
        }
    }

    public UnityEvent OnFreeze = new UnityEvent();
    public UnityEvent OnUnfreeze = new UnityEvent();

    public void Freeze(NetworkPlatformer target)
    {
        if (!Animator || !target)
        {
            Debug.LogError("FreezeEffect enabled without a target or an animator!");
            // Besides logging, disables this component when the target or the animator is missing.
            enabled = false;
            return;
        }
        // PlayerNumber is used as an index, so it must be within the freezeAnimators array.
        Animator.runtimeAnimatorController = ResourceHelper.Instance.freezeAnimators[target.PlayerNumber];
        Animator.SetTrigger("Freeze");
        OnFreeze.Invoke();
    }

    public void Unfreeze(NetworkPlatformer target)
    {
        if (!Animator || !target)
        {
            Debug.LogError("FreezeEffect enabled without a target or an animator!");
            enabled = false;
            return;
        }
        Animator.runtimeAnimatorController = ResourceHelper.Instance.freezeAnimators[target.PlayerNumber];
        Animator.SetTrigger("Unfreeze");
    }
}
