using System.Collections.Generic;
using System.IO;
using Lean.Pool;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class DebugScriptsTests : EngineTest
{
    /// <summary>
    /// Every instance adds itself to the list in Awake, so the list counts the pooled platforms
    /// that are spawned.
    /// </summary>
    class Recorded : MonoBehaviour
    {
        public static List<Recorded> All = new List<Recorded>();
        void Awake() { All.Add(this); }
    }

    [Fact]
    public void AwakeStartTestLogsTheEnginesOrder()
    {
        var log = new StringWriter();
        Debug.Output = log;
        try
        {
            Object.DontDestroyOnLoad(Builder.Make<AwakeStartTest>("Kept").gameObject);
            Engine.Step(Frame);
            SceneManager.RegisterBuilder("Next", () => Builder.Make<AwakeStartTest>("New"));
            SceneManager.LoadScene("Next");
            Engine.Step(Frame);
        }
        finally
        {
            Debug.Output = null;
        }
        // The kept object logs Constructor, Awake and Start. The new one logs only Constructor and
        // Awake before both log OnLevelWasLoaded.
        Assert.Equal(new[] { "Constructor", "Awake", "Start", "Constructor", "Awake", "OnLevelWasLoaded", "OnLevelWasLoaded" }, log.ToString().Split(new[] { '\n' }, System.StringSplitOptions.RemoveEmptyEntries));
    }

    [Fact]
    public void TestingRecycledPlatformSpawnsFourPlatformsAcrossTheScreen()
    {
        Builder.Make<Camera>("Camera", c => c.tag = "MainCamera").transform.position = new Vector3(0f, 0f, -10f);
        GameObject prefab = GameObject.Prefab("Platform");
        prefab.AddComponent<Recorded>();
        LeanGameObjectPool pool = Builder.Make<LeanGameObjectPool>("Pool", p => p.Prefab = prefab);
        Builder.Make<TestingRecycledPlatform>("Test", t => Builder.Set(t, "pool", pool));
        // The list is cleared after setup, so only instances made during the run are counted.
        Recorded.All.Clear();

        Run(2.1f);

        Assert.Equal(4, Recorded.All.Count);
        for (int i = 0; i < 4; i++)
        {
            Vector3 viewport = Camera.main.WorldToViewportPoint(Recorded.All[i].transform.position);
            // The four platforms land at 1/6, 2/6, 3/6 and 4/6 of the viewport width, at mid
            // height, on the z = 0 plane.
            Assert.Equal((i + 1) / 6f, viewport.x, 4);
            Assert.Equal(0.5f, viewport.y, 4);
            Assert.Equal(0f, Recorded.All[i].transform.position.z, 4);
        }
    }
}
