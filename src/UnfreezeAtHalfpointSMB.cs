/*
 * Raises the FreezeEffect's OnUnfreeze on the first state update at or past half of the state's
 * normalized time. The flag is reset on each entry, so it fires once per entry into the state.
 */
using UnityEngine;

public class UnfreezeAtHalfpointSMB : CachedSMB<FreezeEffect>
{
    private bool unfreeze;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateEnter(animator, stateInfo, layerIndex);
        unfreeze = true;
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateUpdate(animator, stateInfo, layerIndex);
        if (stateInfo.normalizedTime >= 0.5f && unfreeze)
        {
            unfreeze = false;
            FreezeEffect freezeEffect = animator.GetComponent<FreezeEffect>();
            freezeEffect.OnUnfreeze.Invoke();
        }
    }


}
