/*
 * Drives a platform's despawn from its animator state: entering the state makes the platform
 * non-interactable, and leaving it cancels the spawn. Each callback looks up PlatformBehavior on
 * the animator's object when InitializeAnimator was not run.
 */
using UnityEngine;

public class DespawnOnEndSMB : CachedSMB<PlatformBehavior>
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateEnter(animator, stateInfo, layerIndex);
        if (!_MonoBehaviour)
        {
            _MonoBehaviour = animator.GetComponent<PlatformBehavior>();
        }
        _MonoBehaviour.UnsetInteractable();
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateExit(animator, stateInfo, layerIndex);
        if (!_MonoBehaviour)
        {
            _MonoBehaviour = animator.GetComponent<PlatformBehavior>();
        }
        _MonoBehaviour.CancelSpawn();
    }
}
