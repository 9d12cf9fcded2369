using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

/// <summary>
/// Pausing sets the global Time.timeScale, so every scaled-time system stops, networked racers
/// included.
/// </summary>
public class PauseMenu : MonoBehaviour
{
    /// <summary>
    /// Static, so the value outlives the scene; every scene load below resets it together with
    /// timeScale.
    /// </summary>
    public static bool GameIsPaused = false;

    public GameObject pauseMenuUI;

    public AudioSource clickAudioSource;

    public UnityEvent OnPause = new UnityEvent();
    public UnityEvent OnUnPause = new UnityEvent();

    // Start is called before the first frame update
    void Start()
    {
        pauseMenuUI.SetActive(false);
    }


    // Update is called once per frame
    void Update()
    {
        //Checks player hits escape
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // The click plays before the state changes, so it sounds on both pause and resume.
            ClickSound();
            if (GameIsPaused)
            {
                Resume();
            }
            else
            {
                Pause();
            }
        }
    }

    void ClickSound()
    {
        //Window Close Button Sound
        if (clickAudioSource != null)
        {
            AudioManager.instance.Play("Click", clickAudioSource);
        }
        else
        {
            //if its null play at AudioSource
            AudioManager.instance.Play("Click");
        }
    }

    public void Resume()
    {
        pauseMenuUI.SetActive(false);
        Time.timeScale = 1f;
        GameIsPaused = false;
        if (OnUnPause != null)
        {
            OnUnPause.Invoke();
        }
    }


    void Pause()
    {
        pauseMenuUI.SetActive(true);
        Time.timeScale = 0f;
        GameIsPaused = true;
        if (OnPause != null)
        {
            OnPause.Invoke();
        }
    }

    public void RestartGame()
    {
        // timeScale must be reset before loading, or the new scene starts frozen.
        Time.timeScale = 1f;
        GameIsPaused = false;
        SceneManager.LoadScene("Level1");
    }

    public void RestartTutorial()
    {
        Time.timeScale = 1f;
        GameIsPaused = false;
        SceneManager.LoadScene("Tutorial");
    }

    public void LoadMenu()
    {
        Time.timeScale = 1f;
        GameIsPaused = false;

        //Ensures you go to main menu when you load
        StartMenuOptions.Instance.Screen = StartMenuScreen.MainMenu;

        // To show logo start menu animation from start
        StartMenuOptions.Instance.PlayStartMenuAnimation = true;
        StartMenuOptions.Instance.LogoNormalizedTime = 0f;

        LoadingOptions.TargetScene = "StartMenu";
        // The loading scene is opened first, and it reads TargetScene to decide what comes next.
        SceneManager.LoadScene("FirstLoading");
    }

    public void QuitGame()
    {
        Application.Quit();
    }
}
