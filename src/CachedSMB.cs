/*
 * Base class for animator state behaviours that need a component reference. InitializeAnimator
 * finds the animator's behaviours of this type, stores the component in each and runs OnStart.
 * _MonoBehaviour stays null until InitializeAnimator is called.
 */
using UnityEngine;

public abstract class CachedSMB<TMonoBehaviour> : StateMachineBehaviour where TMonoBehaviour : MonoBehaviour
{
    protected TMonoBehaviour _MonoBehaviour;

    public static void InitializeAnimator(Animator animator, TMonoBehaviour monoBehaviour)
    {
        CachedSMB<TMonoBehaviour>[] cachedBehaviours = animator.GetBehaviours<CachedSMB<TMonoBehaviour>>();
        {
            foreach (CachedSMB<TMonoBehaviour> cachedBehaviour in cachedBehaviours)
            {
                cachedBehaviour.InternalInitialize(animator, monoBehaviour);
            }
        }
    }

    protected void InternalInitialize(Animator animator, TMonoBehaviour monoBehaviour)
    {
        _MonoBehaviour = monoBehaviour;
        OnStart(animator);
    }

    /// <summary>
    /// Hook for subclasses; it runs after _MonoBehaviour is set.
    /// </summary>
    public virtual void OnStart(Animator animator) { }
}
