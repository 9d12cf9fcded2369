using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The FirstLoading scene's loader: it loads the scene that LoadingOptions.TargetScene names.
/// </summary>
public class FirstLoading : MonoBehaviour
{
    void Start()
    {
        SceneManager.LoadSceneAsync(LoadingOptions.TargetScene);
    }
}
