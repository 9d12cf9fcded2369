/// <summary>
/// Something that status effects can be put on and taken off.
/// </summary>
public interface StatusEffectHandler<TEffectHandler>
    where TEffectHandler : StatusEffectHandler<TEffectHandler>
{
    void AddStatusEffect(StatusEffect<TEffectHandler> effect);
    void RemoveStatusEffect(StatusEffect<TEffectHandler> effect);
    void OnStatusChange();
}
