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

    /// <summary>Steps frames until that much game time has passed.</summary>
    protected static void Run(float seconds)
    {
        float end = Time.time + seconds - 0.001f;
        do
        {
            Engine.Step(Frame);
        }
        while (Time.time < end);
    }
}
