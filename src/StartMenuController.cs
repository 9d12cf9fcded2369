using UnityEngine;

/// <summary>
/// The start menu: it opens on the screen that StartMenuOptions names and plays the menu theme.
/// </summary>
public class StartMenuController : MonoBehaviour
{
    public GameObject mainMenu;
    public GameObject levelSelection;

    void Start()
    {
        SetActiveScreen(StartMenuOptions.Instance.Screen);
        AudioManager.instance.PlayMenuTheme();
    }

    /// <summary>
    /// Shows that screen and hides the other.
    /// </summary>
    public void SetActiveScreen(StartMenuScreen screen)
    {
        mainMenu.SetActive(screen == StartMenuScreen.MainMenu);
        levelSelection.SetActive(screen == StartMenuScreen.LevelSelection);
    }
}
