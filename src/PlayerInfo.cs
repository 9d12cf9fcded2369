using UnityEngine;

/// <summary>
/// A racer's player: its Photon player and its skin. Each racer gets its own copy of the asset.
/// </summary>
public class PlayerInfo : ScriptableObject
{
    public PhotonPlayer photonPlayer;
    public PlayerSkin playerSkin;

    /// <summary>
    /// True when this racer is controlled by this client.
    /// </summary>
    public bool isClient
    {
        get { return photonPlayer != null && photonPlayer.Equals(PhotonNetwork.player); }
    }
}
