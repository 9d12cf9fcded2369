using UnityEngine;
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
    }

    /// <summary>Steps the frames of that many seconds.</summary>
    protected static void Run(float seconds)
    {
        for (int i = Mathf.RoundToInt(seconds / Frame); i > 0; i--)
        {
            Engine.Step(Frame);
        }
    }
}
