/*
 * Keeps the results of the current race in a single GameResult object that survives scene loads,
 * and stores career totals in PlayerPrefs. GameController calls ResetResults when its scene starts
 * and PlayerFinished once per platformer as each finishes or times out. It then calls AddWin or
 * AddLoss and sets BestTime before the result scene is loaded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameResult : MonoBehaviour
{
    private static GameResult s_Instance;
    public List<PlayerInfo> finishOrder;
    public List<float> finishTimes;
    /// <summary>
    /// Position of the client's player in finishOrder; set by PlayerFinished and not changed by
    /// ResetResults.
    /// </summary>
    public int playerClientIndex;
    /// <summary>
    /// Static, so it survives scene loads; it is set when the finish countdown ends and cleared by
    /// ResetResults.
    /// </summary>
    public static bool raceEnded = false;
    private const int MAX_PLAYERS = 2;

    public static GameResult Instance
    {
        get
        {
            if (s_Instance != null)
            {
                return s_Instance;
            }

            // The instance doesn't exist in memory/scene.
            // Find any instance present in the scene.
            s_Instance = FindObjectOfType<GameResult>();

            // No instance in the scene, continue with the process.
            if (s_Instance != null)
            {
                return s_Instance;
            }

            // Instance doesn't exist anywhere, create a new one from scratch.
            Create();

            return s_Instance;
        }

        protected set
        {
            s_Instance = value;
        }
    }

    private static void Create()
    {
        var go = new GameObject("GameResult");
        s_Instance = go.AddComponent<GameResult>();
    }

    void Awake()
    {
        // A second GameResult destroys its own GameObject, so the first one keeps the results.
        if (Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(this);
    }

    public static void PlayerFinished(PlayerInfo player, float finishTime)
    {
        var results = Instance;

        // Entries beyond MAX_PLAYERS are dropped: with two recorded, a third call changes nothing.
        // finishTimes stays aligned with finishOrder by index.
        if (results.finishOrder.Count < MAX_PLAYERS)
        {
            if (player.isClient)
            {
                // Read before the Add, so the count equals the new entry's index: the second
                // finisher gets 1.
                results.playerClientIndex = results.finishOrder.Count;
            }
            results.finishOrder.Add(player);
            results.finishTimes.Add(finishTime);
        }
    }

    public static void ResetResults()
    {
        Instance.finishOrder = new List<PlayerInfo>(MAX_PLAYERS);
        Instance.finishTimes = new List<float>(MAX_PLAYERS);
        raceEnded = false;
    }

    public static float BestTime
    {
        get
        {
            if (!PlayerPrefs.HasKey("BestTime"))
            {
                // NaN stands for no best time saved yet.
                return float.NaN;
            }
            return PlayerPrefs.GetFloat("BestTime");
        }
        set
        {
            // The first value is stored even if it is NaN. After that a NaN is ignored and the
            // smaller time kept, e.g. a stored 40.2 and a new 35.1 leave 35.1; a stored NaN is
            // replaced by any real time.
            if (!PlayerPrefs.HasKey("BestTime"))
            {
                PlayerPrefs.SetFloat("BestTime", value);
            }
            else if (!float.IsNaN(value))
            {
                float oldBestScore = PlayerPrefs.GetFloat("BestTime");
                if (!float.IsNaN(oldBestScore))
                {
                    PlayerPrefs.SetFloat("BestTime", Mathf.Min(oldBestScore, value));
                }
                else
                {
                    PlayerPrefs.SetFloat("BestTime", value);
                }
            }
        }
    }

    public static void AddWin()
    {
        // A missing key starts the count at 1; AddLoss counts the same way.
        if (!PlayerPrefs.HasKey("Wins"))
        {
            PlayerPrefs.SetInt("Wins", 1);
        }
        else
        {
            int oldWins = PlayerPrefs.GetInt("Wins");
            PlayerPrefs.SetInt("Wins", oldWins + 1);
        }
    }

    public static void AddLoss()
    {
        if (!PlayerPrefs.HasKey("Losses"))
        {
            PlayerPrefs.SetInt("Losses", 1);
        }
        else
        {
            int oldLosses = PlayerPrefs.GetInt("Losses");
            PlayerPrefs.SetInt("Losses", oldLosses + 1);
        }
    }

    public static void OnApplicationQuit()
    {
        // Counts a loss only while the race has not ended; GameController calls this when the room
        // is left early.
        if (!raceEnded)
        {
            AddLoss();
        }
    }
}
