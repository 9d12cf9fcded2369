using UnityEngine;

/// <summary>
/// The looks of a racer's platforms, found by its name (green, red) in ResourceHelper.platformSkins.
/// </summary>
public class PlatformSkin : ScriptableObject
{
    public RuntimeAnimatorController[] platformVariations;
}
