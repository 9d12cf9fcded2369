using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The race scene's shared art: profile pictures, off-screen indicators and animator controllers by
/// player number, and the skins by name.
/// </summary>
public class ResourceHelper : MonoBehaviour
{
    private static ResourceHelper s_Instance;

    public Sprite[] profileSprites;
    public Image[] rightIndicatorImages;
    public Image[] leftIndicatorImages;
    public RuntimeAnimatorController[] animatorControllers;
    public RuntimeAnimatorController[] freezeAnimators;

    [SerializeField]
    private PlayerSkin[] playerSkinList;
    [SerializeField]
    private PlatformSkin[] platformSkinList;

    public Dictionary<string, PlayerSkin> playerSkins = new Dictionary<string, PlayerSkin>();
    public Dictionary<string, PlatformSkin> platformSkins = new Dictionary<string, PlatformSkin>();

    /// <summary>
    /// The one found in the scene.
    /// </summary>
    public static ResourceHelper Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = FindObjectOfType<ResourceHelper>();
            }
            return s_Instance;
        }
    }

    void Awake()
    {
        // Keyed by the skin asset's name, e.g. "dodo" or "green".
        foreach (PlayerSkin skin in playerSkinList)
        {
            playerSkins[skin.name] = skin;
        }
        foreach (PlatformSkin skin in platformSkinList)
        {
            platformSkins[skin.name] = skin;
        }
    }
}
