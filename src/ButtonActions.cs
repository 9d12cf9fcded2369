/*
 * Handles menu button callbacks: click and pop sounds, the first-play tutorial prompt, quitting,
 * and scene changes. Most scene changes set LoadingOptions.TargetScene and then load the
 * FirstLoading scene, and they stop or start the menu theme on AudioManager. Both tutorial choices
 * set the DidTutorial PlayerPrefs flag, so the prompt is offered only until one of them is made.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ButtonActions : MonoBehaviour
{
    public GameObject tutorialPopup;
    public GameObject tutorialInfo;
    public GameObject tutorialPopupBlocker;
    public Toggle tutorialCheckbox;
    public AudioSource buttonAudios;

    public void ClickSound()
    {
        if (buttonAudios != null)
        {
            // With a source assigned, the click plays through that source, so its positional
            // settings apply.
            AudioManager.instance.Play("Click", buttonAudios);
        }
        else
        {
            AudioManager.instance.Play("Click");
        }
    }

    public void PopSound(float pitchMod)
    {
        if (buttonAudios != null)
        {
            AudioManager.instance.Play("ButtonPopQuiet", buttonAudios);
        }
        else
        {
            // Equal bounds make the pitch exactly pitchMod. When buttonAudios is set, pitchMod is
            // not used at all.
            AudioManager.instance.PlayRandomPitch("ButtonPopQuiet", pitchMod, pitchMod);
        }
    }

    public void DoQuitGame()
    {
        Application.Quit();
        Debug.Log("Quitting game...");
    }

    public void PressedPlay(StartMenuController controller)
    {
        // A missing key reads as the default 0, so a fresh install shows the tutorial prompt
        // instead of level selection.
        if (PlayerPrefs.GetInt("DidTutorial", 0) == 0)
        {
            tutorialPopup.SetActive(true);
            tutorialPopupBlocker.SetActive(true);
        }
        else 
        {
            controller.SetActiveScreen(StartMenuScreen.LevelSelection);
        }
    }

    public void StartTutorial()
    {
        PlayerPrefs.SetInt("DidTutorial", 1);
        // The destination is stored before FirstLoading is loaded, instead of loading Tutorial
        // directly.
        LoadingOptions.TargetScene = "Tutorial";
        SceneManager.LoadScene("FirstLoading");
        AudioManager.instance.StopMenuTheme();
    }

    public void PressedNotNow()
    {
        PlayerPrefs.SetInt("DidTutorial", 1);
        tutorialPopup.SetActive(false);
        tutorialInfo.SetActive(true);
    }

    public void StartGame()
    {
        LoadingOptions.TargetScene = "Level1";
        SceneManager.LoadScene("FirstLoading");
        AudioManager.instance.StopMenuTheme();
    }

    public void PlayAgain()
    {
        // Loads Level1 directly, without going through FirstLoading.
        SceneManager.LoadScene("Level1");
        AudioManager.instance.StopMenuTheme();
    }

    public void RestartGame()
    {
        SceneManager.LoadScene("Lobby");
    }

    public void BackToMenu()
    {
        // Asks for the start-menu animation. LoadLevelSelection turns it off and opens the level
        // selection screen instead.
        StartMenuOptions.Instance.PlayStartMenuAnimation = true;
        LoadingOptions.TargetScene = "StartMenu";
        LoadingOptions.LogoNormalizedTime = 0f;
        SceneManager.LoadScene("FirstLoading");
        // PlayMenuTheme leaves music that is already playing alone, so this does not restart it.
        AudioManager.instance.PlayMenuTheme();
    }

    public void LoadStats()
    {
        SceneManager.LoadScene("Statistics");
    }

    public void LoadLevelSelection()
    {
        StartMenuOptions.Instance.PlayStartMenuAnimation = false;
        StartMenuOptions.Instance.Screen = StartMenuScreen.LevelSelection;
        LoadingOptions.LogoNormalizedTime = 0f;
        LoadingOptions.TargetScene = "StartMenu";
        SceneManager.LoadScene("FirstLoading");
        AudioManager.instance.PlayMenuTheme();
    }
}
