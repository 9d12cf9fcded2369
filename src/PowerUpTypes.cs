/// <summary>
/// The power-ups a pickup can give.
/// </summary>
public enum PowerUpTypes
{
    Popsicle,
    Snowflake,
    Icicles,
    Fish
}
