using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty engine and the game's static state at its defaults.
/// </summary>
public abstract class EngineTest
{
    protected const float Frame = 1f / 30f;

    protected EngineTest()
    {
        Engine.Reset();
        GameResult.raceEnded = false;
        PauseMenu.GameIsPaused = false;
        StartMenuOptions.Instance.Screen = StartMenuScreen.MainMenu;
    }

    /// <summary>Steps the frames of that many seconds.</summary>
    protected static void Run(float seconds)
    {
        for (int i = Mathf.RoundToInt(seconds / Frame); i > 0; i--)
        {
            Engine.Step(Frame);
        }
    }

    /// <summary>Loads the example's Level1 and runs the frame in which the race starts.</summary>
    protected static GameController LoadLevel1()
    {
        Level1.Register();
        SceneManager.LoadScene("Level1");
        Engine.Step(Frame);
        Engine.Step(Frame);
        return GameController.Instance;
    }

    /// <summary>Racer 0 is the local player, racer 1 the bot.</summary>
    protected static NetworkPlatformer Racer(int number)
    {
        return GameController.Instance.platformers[number];
    }

    protected static void StopBot()
    {
        PlatformerAI ai = Racer(1).GetComponent<PlatformerAI>();
        ai.enabled = false;
        ai.CancelInvoke();
    }

    /// <summary>Loads Level1 with the bot stopped and both racers frozen.</summary>
    protected static NetworkPlatformer[] FrozenRacers()
    {
        LoadLevel1();
        StopBot();
        Racer(0).Physics.Frozen = Racer(1).Physics.Frozen = true;
        return new[] { Racer(0), Racer(1) };
    }

    protected static PlayerInfo Info(PhotonPlayer player)
    {
        PlayerInfo info = ScriptableObject.CreateInstance<PlayerInfo>();
        info.photonPlayer = player;
        return info;
    }

    /// <summary>A touch pressed at one world point and released at another in the next frame.</summary>
    protected static void Touch(Vector3 from, Vector3 to)
    {
        Input.PressMouse(Camera.main.WorldToScreenPoint(from));
        Engine.Step(Frame);
        Input.ReleaseMouse(Camera.main.WorldToScreenPoint(to));
        Engine.Step(Frame);
    }

    protected static void Place(NetworkPlatformer racer, float x, float y)
    {
        racer.Rigidbody.position = new Vector2(x, y);
        racer.Rigidbody.velocity = Vector2.zero;
    }
}
