/*
 * On entering its state, tells the platformer's physics that the jump windup has ended. It does so
 * only when CharacterState is 1 and InitializeAnimator has supplied the platformer.
 */
using UnityEngine;

public class JumpWindupSMB : CachedSMB<Platformer>
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateEnter(animator, stateInfo, layerIndex);
        if (_MonoBehaviour && animator.GetInteger("CharacterState") == 1)
        {
            _MonoBehaviour.Physics.JumpWindupEnded();
        }
    }
}
