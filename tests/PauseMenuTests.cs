/*
 * Checks the pause menu. Escape toggles GameIsPaused, the time scale and the menu object, and a
 * scaled coroutine started on the menu stalls while the game is paused; LoadMenu restores time and
 * sends the start menu through the loading scene.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class PauseMenuTests : EngineTest
{
    [Fact]
    public void EscapeStopsScaledTimeUntilItIsPressedAgain()
    {
        Builder.Make<AudioManager>("Audio", a => a.sounds = new Sound[0]);
        var menu = new GameObject("PauseMenuUI");
        PauseMenu pause = Builder.Make<PauseMenu>("Pause", p => p.pauseMenuUI = menu);
        bool waited = false;
        // A half-second scaled wait shows whether scaled time really stops: two seconds paused
        // leave it unfinished, one second after unpausing completes it.
        pause.StartCoroutine(Wait(() => waited = true));
        Engine.Step(Frame);
        Assert.False(menu.activeSelf);

        Input.PressKey(KeyCode.Escape);
        Run(2f);
        Assert.True(PauseMenu.GameIsPaused);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(menu.activeSelf);
        Assert.False(waited);

        Input.PressKey(KeyCode.Escape);
        Run(1f);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(menu.activeSelf);
        Assert.True(waited);
    }

    static IEnumerator Wait(System.Action done)
    {
        yield return new WaitForSeconds(0.5f);
        done();
    }

    [Fact]
    public void LoadMenuOpensTheMainMenuThroughTheLoadingScene()
    {
        PauseMenu pause = Builder.Make<PauseMenu>("Pause", p => p.pauseMenuUI = new GameObject("UI"));
        // The screen starts at LevelSelection and time at zero so that LoadMenu's reset of both is
        // visible.
        StartMenuOptions.Instance.Screen = StartMenuScreen.LevelSelection;
        Time.timeScale = 0f;

        pause.LoadMenu();
        Engine.Step(Frame);

        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(StartMenuScreen.MainMenu, StartMenuOptions.Instance.Screen);
        Assert.True(StartMenuOptions.Instance.PlayStartMenuAnimation);
        Assert.Equal("StartMenu", LoadingOptions.TargetScene);
        Assert.Equal("FirstLoading", SceneManager.GetActiveScene().name);
    }
}
