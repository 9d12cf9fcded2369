/// <summary>
/// How the StartMenu scene opens, set before it is loaded.
/// </summary>
public class StartMenuOptions
{
    public static readonly StartMenuOptions Instance = new StartMenuOptions();

    public StartMenuScreen Screen = StartMenuScreen.MainMenu;
    public bool PlayStartMenuAnimation = true;
    public float LogoNormalizedTime;
}
