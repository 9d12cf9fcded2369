/// <summary>
/// Pairs a player's info with whether that player is racing right now.
/// </summary>
public class RaceData
{
    public PlayerInfo Info;
    public bool CurrentlyRacing;

    public RaceData(PlayerInfo info, bool racing)
    {
        Info = info;
        CurrentlyRacing = racing;
    }
}
