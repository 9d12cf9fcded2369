/*
 * Generic component for an effect on a platformer. It records whether the effect expires, its
 * duration in seconds, and a start time taken from PhotonNetwork.time in the constructor. When
 * enabled, it reparents itself under the affected platformer's transform.
 */
using UnityEngine;

public class StatusEffect<TEffectHandler> : MonoBehaviour
    where TEffectHandler : StatusEffectHandler<TEffectHandler>
{
    [Tooltip("Does this effect have an expiration date?")]
    public bool doesExpire = false;

    [Tooltip("If it does have an expiration date, what is its duration in seconds?")]
    public double Duration = 0f;
    [HideInInspector]
    public double StartTime { get; protected set; }

    private Platformer _affected;

    public StatusEffect(Platformer affected)
    {
        _affected = affected;
        StartTime = PhotonNetwork.time;
    }

    void OnEnable()
    {
        this.transform.SetParent(this._affected.transform);
    }
}
