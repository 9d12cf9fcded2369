using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: loads Level1, runs the race offline against the bot at 30 frames a second until the
/// FinishLine scene opens or 180 s have passed, and prints each racer's place, name and time.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Level1.Register();
        SceneManager.LoadScene("Level1");
        Debug.Output = TextWriter.Null;
        while (SceneManager.GetActiveScene().name != "FinishLine" && Time.time < 180f)
        {
            Engine.Step(1f / 30f);
        }
        Debug.Output = null;

        GameResult results = GameResult.Instance;
        Console.WriteLine("Race over after {0:F1} s", Time.time);
        for (int i = 0; i < results.finishOrder.Count; i++)
        {
            float time = results.finishTimes[i];
            Console.WriteLine("{0}. {1,-6} {2}", i + 1, results.finishOrder[i].photonPlayer.NickName,
                float.IsNaN(time) ? "did not finish" : time.ToString("F2") + " s");
        }
    }
}
