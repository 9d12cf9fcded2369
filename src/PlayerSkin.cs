using UnityEngine;

/// <summary>
/// A racer's look, found by its name (dodo, mammoth) in ResourceHelper.playerSkins.
/// </summary>
public class PlayerSkin : ScriptableObject
{
    public RuntimeAnimatorController controller;
}
