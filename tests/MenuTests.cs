/*
 * Drives the menu buttons through scene loads. Scene builders are registered by name, and one step
 * loads a requested scene. The checks cover the tutorial prompt flag in PlayerPrefs, which screen
 * the start menu opens on, the menu theme across loads, and whether button sounds go to the shared
 * sounds or to the buttons' own source.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuTests : EngineTest
{
    static string Scene { get { return SceneManager.GetActiveScene().name; } }

    /// <summary>
    /// The returned manager holds MenuMusic at 0, Click at 1 and ButtonPopQuiet at 2, which the
    /// tests index directly.
    /// </summary>
    static AudioManager Menus()
    {
        SceneManager.RegisterBuilder("FirstLoading", () => Builder.Make<FirstLoading>("Loader"));
        SceneManager.RegisterBuilder("StartMenu", () => Builder.Make<StartMenuController>("Menu", m =>
        {
            m.mainMenu = new GameObject("MainMenu");
            m.levelSelection = new GameObject("LevelSelection");
        }));
        return Builder.Make<AudioManager>("Audio", a => a.sounds = new[]
        {
            new Sound { name = "MenuMusic", persistent = true },
            new Sound { name = "Click" },
            new Sound { name = "ButtonPopQuiet" },
        });
    }

    static ButtonActions Buttons()
    {
        return Builder.Make<ButtonActions>("Buttons", b =>
        {
            b.tutorialPopup = new GameObject("TutorialPopup");
            b.tutorialPopupBlocker = new GameObject("Blocker");
            b.tutorialInfo = new GameObject("TutorialInfo");
            // The popup objects start hidden, so any active one was shown by a button.
            b.tutorialPopup.SetActive(false);
            b.tutorialPopupBlocker.SetActive(false);
            b.tutorialInfo.SetActive(false);
        });
    }

    static StartMenuController OpenedMenu()
    {
        // 0.1 s is enough for the requested scene to load and for the menu to set up its screens.
        Run(0.1f);
        Assert.Equal("StartMenu", Scene);
        return Object.FindObjectOfType<StartMenuController>();
    }

    [Fact]
    public void PlayAsksForTheTutorialUntilItWasAnsweredThenShowsTheLevels()
    {
        Menus();
        SceneManager.LoadScene("StartMenu");
        StartMenuController menu = OpenedMenu();
        ButtonActions buttons = Buttons();

        // DidTutorial is unset, so Play shows the popup and its blocker instead of the levels.
        buttons.PressedPlay(menu);
        Assert.True(buttons.tutorialPopup.activeSelf && buttons.tutorialPopupBlocker.activeSelf);
        buttons.PressedNotNow();
        // Not now saves DidTutorial as 1 and swaps the popup for the info panel.
        Assert.Equal(1, PlayerPrefs.GetInt("DidTutorial"));
        Assert.True(buttons.tutorialInfo.activeSelf && !buttons.tutorialPopup.activeSelf);
        buttons.PressedPlay(menu);
        Assert.True(menu.levelSelection.activeSelf && !menu.mainMenu.activeSelf);

        // The prefs are cleared, so StartTutorial must write the flag itself.
        PlayerPrefs.DeleteAll();
        buttons.StartTutorial();
        Assert.Equal(1, PlayerPrefs.GetInt("DidTutorial"));
        Run(0.1f);
        Assert.Equal("Tutorial", Scene);
    }

    [Fact]
    public void StartGameGoesThroughTheLoadingSceneToLevel1AndStopsTheTheme()
    {
        AudioManager audio = Menus();
        audio.PlayMenuTheme();
        Buttons().StartGame();
        Engine.Step(Frame);
        Assert.Equal("FirstLoading", Scene);
        Engine.Step(Frame);
        // The loading scene lasts one frame before Level1 opens, and by then the theme has
        // stopped.
        Assert.Equal("Level1", Scene);
        Assert.False(audio.sounds[0].source.isPlaying);
    }

    [Fact]
    public void BackToMenuAndLevelSelectionOpenTheStartMenuOnTheirOwnScreen()
    {
        AudioManager audio = Menus();
        Buttons().BackToMenu();
        StartMenuController menu = OpenedMenu();
        Assert.True(menu.mainMenu.activeSelf && !menu.levelSelection.activeSelf);
        // BackToMenu opens the main screen with the start animation and the theme playing.
        // LoadLevelSelection opens the levels screen without the animation.
        Assert.True(StartMenuOptions.Instance.PlayStartMenuAnimation);
        Assert.True(audio.sounds[0].source.isPlaying);

        Buttons().LoadLevelSelection();
        menu = OpenedMenu();
        Assert.True(menu.levelSelection.activeSelf && !menu.mainMenu.activeSelf);
        Assert.False(StartMenuOptions.Instance.PlayStartMenuAnimation);
    }

    [Fact]
    public void TheOtherButtonsLoadTheirScenesOrQuit()
    {
        Menus();
        foreach (string scene in new[] { "Level1", "Lobby", "Statistics" })
        {
            ButtonActions buttons = Buttons();
            if (scene == "Level1") buttons.PlayAgain();
            if (scene == "Lobby") buttons.RestartGame();
            if (scene == "Statistics") buttons.LoadStats();
            // One frame per button is enough for each scene to be active.
            Engine.Step(Frame);
            Assert.Equal(scene, Scene);
        }
        Buttons().DoQuitGame();
        Assert.True(Application.quitCalled);
    }

    [Fact]
    public void ButtonSoundsUseTheButtonsOwnSourceWhenItHasOne()
    {
        AudioManager audio = Menus();
        ButtonActions buttons = Buttons();
        buttons.ClickSound();
        buttons.PopSound(1.2f);
        Assert.True(audio.sounds[1].source.isPlaying);
        // Without an own source, the shared sounds play, and PopSound sets the pitch on the shared
        // source.
        Assert.Equal(1.2f, audio.sounds[2].source.pitch);

        audio.sounds[1].source.Stop();
        audio.sounds[2].source.Stop();
        buttons.buttonAudios = buttons.gameObject.AddComponent<AudioSource>();
        buttons.ClickSound();
        buttons.PopSound(1.2f);
        Assert.True(buttons.buttonAudios.isPlaying);
        // With an own source, both sounds go to it, and its pitch stays at 1 whatever PopSound was
        // given.
        Assert.Equal(1f, buttons.buttonAudios.pitch);
        Assert.False(audio.sounds[1].source.isPlaying || audio.sounds[2].source.isPlaying);
    }
}
