/*
 * Checks the saved race results and the statistics screen. GameResult keeps the finish order and
 * times, the client's place, the best time, and win and loss counts in PlayerPrefs. Statistics
 * reads them back as text.
 */
using UnityEngine;
using Xunit;

public class GameResultTests : EngineTest
{
    [Fact]
    public void FinishOrderKeepsTwoFinishersAndTheClientsPlace()
    {
        PlayerInfo bot = Info(new PhotonPlayer(false, -1, "Momo"));
        PlayerInfo client = Info(PhotonNetwork.player);
        GameResult.ResetResults();

        GameResult.PlayerFinished(bot, 12f);
        GameResult.PlayerFinished(client, float.NaN);
        // A racer already in the order is not added again, so the bot keeps its first time of 12.
        GameResult.PlayerFinished(bot, 20f);

        Assert.Equal(new[] { bot, client }, GameResult.Instance.finishOrder);
        // A NaN time is stored as given for the client.
        Assert.Equal(new[] { 12f, float.NaN }, GameResult.Instance.finishTimes);
        Assert.Equal(1, GameResult.Instance.playerClientIndex);
    }

    [Fact]
    public void BestTimeStoresTheFirstWriteThenKeepsTheSmallestRealTime()
    {
        Assert.True(float.IsNaN(GameResult.BestTime));
        // Even NaN is written when no best time exists yet, which creates the key.
        GameResult.BestTime = float.NaN;
        Assert.True(PlayerPrefs.HasKey("BestTime"));
        GameResult.BestTime = 40f;
        Assert.Equal(40f, GameResult.BestTime);
        GameResult.BestTime = 50f;
        GameResult.BestTime = float.NaN;
        // A larger time and a NaN both leave the stored 40 in place.
        Assert.Equal(40f, GameResult.BestTime);
        GameResult.BestTime = 30f;
        Assert.Equal(30f, GameResult.BestTime);
    }

    [Fact]
    public void WinsAndLossesCountAndQuittingLosesOnlyARunningRaceUntilTheNextReset()
    {
        GameResult.AddWin();
        GameResult.AddWin();
        GameResult.AddLoss();
        // Quitting while the race runs adds a loss, making 2. With raceEnded set, a quit adds
        // nothing. After ResetResults clears that flag, the next quit adds a third.
        GameResult.OnApplicationQuit();
        GameResult.raceEnded = true;
        GameResult.OnApplicationQuit();
        Assert.Equal(2, PlayerPrefs.GetInt("Losses"));
        GameResult.ResetResults();
        GameResult.OnApplicationQuit();

        Assert.Equal(2, PlayerPrefs.GetInt("Wins"));
        Assert.Equal(3, PlayerPrefs.GetInt("Losses"));
    }
}

public class StatisticsTests : EngineTest
{
    static TMPro.TextMeshProUGUI Text(string label)
    {
        var text = new GameObject(label).AddComponent<TMPro.TextMeshProUGUI>();
        text.text = label;
        return text;
    }

    static Statistics Show()
    {
        Statistics stats = Builder.Make<Statistics>("Statistics", s =>
        {
            s.winsText = Text("Wins:");
            s.lossesText = Text("Losses:");
            s.bestTimeText = Text("Best:");
        });
        Engine.Step(Frame);
        return stats;
    }

    [Fact]
    public void ShowsDashesUntilValuesAreSaved()
    {
        Statistics empty = Show();
        // With no saved values, each label gets a space and a dash.
        Assert.Equal("Best: –", empty.bestTimeText.text);
        Assert.Equal("Wins: –", empty.winsText.text);

        PlayerPrefs.SetInt("Wins", 3);
        PlayerPrefs.SetInt("Losses", 2);
        PlayerPrefs.SetFloat("BestTime", 75.456f);
        Statistics saved = Show();
        Assert.Equal("Wins:3", saved.winsText.text);
        Assert.Equal("Losses:2", saved.lossesText.text);
        // The saved values follow the label with no space. 75.456 s shows as minutes 01, seconds
        // 15 and hundredths rounded to 46.
        Assert.Equal("Best:01:15.46", saved.bestTimeText.text);
    }
}
