/// <summary>
/// The prefix that picks a racer's own sound set, e.g. "dodo" plays "dodoWin" for "Win".
/// </summary>
public class PlatformerSounds
{
    public string soundPrefix = "";

    /// <summary>
    /// Takes the prefix from the player's "PlayerSkin" property, so the skin has to be set first.
    /// </summary>
    public void updatePrefix(PhotonPlayer player)
    {
        soundPrefix = player.CustomProperties["PlayerSkin"].ToString();
    }
}
