/// <summary>
/// The screens of the start menu.
/// </summary>
public enum StartMenuScreen
{
    MainMenu,
    LevelSelection
}
