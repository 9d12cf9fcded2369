/*
 * End-to-end checks of an offline Level1 race between the player and the bot, plus running,
 * swimming, catch-up, skins, off-screen indicators and the fish effect. LoadLevel1 gives racer 0
 * as the client-controlled Dodo on the Player layer and racer 1 as the AI-driven Momo on the Enemy
 * layer. Facts then move racers with Place, stop the bot or freeze both, and read results from
 * physics state, GameResult and PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class RaceTests : EngineTest
{
    [Fact]
    public void OfflineRaceAgainstTheBotEndsInTheFinishLineScene()
    {
        GameController game = LoadLevel1();
        NetworkPlatformer player = Racer(0), bot = Racer(1);
        PlayerInfo playerInfo = player.Platformer.playerInfo, botInfo = bot.Platformer.playerInfo;

        Assert.True(PhotonNetwork.offlineMode);
        Assert.Same(player, game.clientPlatformer);
        Assert.Same(player, PlayerInput.Instance.ControlledPlatformer);
        Assert.True(playerInfo.isClient);
        Assert.Equal("Dodo", playerInfo.photonPlayer.NickName);
        Assert.Equal(LayerMask.NameToLayer("Player"), player.gameObject.layer);
        Assert.False(botInfo.isClient);
        Assert.Equal("Momo", botInfo.photonPlayer.NickName);
        Assert.Equal(LayerMask.NameToLayer("Enemy"), bot.gameObject.layer);
        Assert.True(bot.GetComponent<PlatformerAI>().enabled);
        Assert.True(player.Physics.enabled && bot.Physics.enabled);

        // Steps at most 60 * 30 frames and stops as soon as the scene is no longer Level1, so a
        // race that never ends fails on the assertion below instead of looping.
        for (int frame = 0; frame < 60 * 30 && SceneManager.GetActiveScene().name == "Level1"; frame++)
        {
            Engine.Step(Frame);
        }

        Assert.Equal("FinishLine", SceneManager.GetActiveScene().name);
        Assert.True(GameResult.raceEnded);
        // The bot finishes first: it comes before the player in finishOrder, and its time lies
        // between 5 and the current time minus 3. The player's time is NaN because it never
        // finished, and the player gets one loss with no win or best time.
        Assert.Equal(new[] { botInfo, playerInfo }, GameResult.Instance.finishOrder);
        Assert.InRange(GameResult.Instance.finishTimes[0], 5f, Time.time - 3f);
        Assert.True(float.IsNaN(GameResult.Instance.finishTimes[1]));
        Assert.Equal(1, PlayerPrefs.GetInt("Losses"));
        Assert.False(PlayerPrefs.HasKey("Wins") || PlayerPrefs.HasKey("BestTime"));
    }

    [Fact]
    public void APlayerWhoFinishesFirstCountsAWinAndItsBestTime()
    {
        LoadLevel1();
        StopBot();
        // With the bot stopped, the player placed at x 56 finishes first, and the stored BestTime
        // equals that finish time.
        Place(Racer(0), 56f, 3f);
        Run(10f);

        Assert.Equal("FinishLine", SceneManager.GetActiveScene().name);
        Assert.Equal(1, PlayerPrefs.GetInt("Wins"));
        Assert.False(PlayerPrefs.HasKey("Losses"));
        Assert.Equal(GameResult.Instance.finishTimes[0], GameResult.BestTime);
    }

    [Fact]
    public void RacerRunsWithStepSoundsLandsJumpsAfterTheWindupAndStopsWhenFrozen()
    {
        LoadLevel1();
        StopBot();
        NetworkPlatformer player = Racer(0);
        // Placed at the origin, the player settles on the ground at y -2 and runs at x velocity 4.
        // Its step sounds start with its skin name, dodo for the player and mammoth for the bot.
        Place(player, 0f, 0f);
        Run(1f);
        Assert.Equal(-2f, player.transform.position.y, 3);
        Assert.Equal(4f, player.Rigidbody.velocity.x);
        Assert.False(player.Physics.inMidAirMobile());
        Assert.StartsWith("dodoStep", player.Physics.PhysicsSFXSource.clip.name);
        Assert.StartsWith("mammothStep", Racer(1).Physics.PhysicsSFXSource.clip.name);

        // DoJump starts a windup: one frame later the player is still on the ground preparing, and
        // within 0.2 seconds it is airborne with upward velocity above 5.
        player.DoJump();
        Engine.Step(Frame);
        Assert.True(player.Physics.preparingJump);
        Assert.Equal(-2f, player.transform.position.y, 3);
        Run(0.2f);
        Assert.False(player.Physics.preparingJump);
        Assert.True(player.Rigidbody.velocity.y > 5f);
        Assert.True(player.Physics.inMidAirMobile());

        // x is sampled 0.1 seconds after freezing and stays the same over the next 0.5 seconds.
        player.Physics.Frozen = true;
        Run(0.1f);
        float x = player.transform.position.x;
        Run(0.5f);
        Assert.Equal(x, player.transform.position.x);
    }

    [Fact]
    public void RacerSwimsBelowWaterHeightAndLeavesTheWaterWithAJump()
    {
        LoadLevel1();
        StopBot();
        NetworkPlatformer player = Racer(0);
        // Catch-up is turned off, so the horizontal velocity asserted below equals swimSpeed
        // exactly.
        player.GetComponent<MechanicCatchUp>().enabled = false;
        Place(player, 15f, -3f);
        Run(1f);

        Assert.True(player.Physics.swim);
        Assert.True(player.transform.position.y < Level1.WaterHeight);
        Assert.Equal(player.Physics.physicsCache.swimSpeed, player.Rigidbody.velocity.x);
        Assert.Equal(0f, player.Rigidbody.velocity.y);

        // A jump from the water clears swim, sets leftWater and lifts the racer above WaterHeight
        // within half a second.
        player.DoJump();
        Run(0.5f);
        Assert.False(player.Physics.swim);
        Assert.True(player.Physics.leftWater);
        Assert.True(player.transform.position.y > Level1.WaterHeight);
    }

    [Fact]
    public void CatchUpBonusIsAddedOnceWhileNoRivalIsAheadWithinRange()
    {
        FrozenRacers();
        NetworkPlatformer player = Racer(0), bot = Racer(1);

        // With the bot at x 10, the player's SpeedModMult is 1.25 after 1.5 seconds, not larger,
        // and the bot's stays 1; with the bot moved to x -3, the player's returns to 1.
        Place(bot, 10f, -2f);
        Run(1.5f);
        Assert.Equal(1.25f, player.Physics.Modifiers.SpeedModMult);
        Assert.Equal(1f, bot.Physics.Modifiers.SpeedModMult);

        Place(bot, -3f, -2f);
        Run(0.5f);
        Assert.Equal(1f, player.Physics.Modifiers.SpeedModMult);
    }

    [Fact]
    public void SkinsComeFromThePlayersPropertiesWithDefaultsForMissingOnes()
    {
        GameController game = LoadLevel1();
        NetworkPlatformer player = Racer(0), bot = Racer(1);
        Assert.Equal("Dodo", player.GetComponent<Animator>().runtimeAnimatorController.name);
        Assert.Equal("greenPlatform1", player.Platformer.platformVariations[0].name);
        Assert.Equal("dodo", player.Platformer.playerInfo.playerSkin.name);
        Assert.Equal("dodo", player.Sounds.soundPrefix);
        Assert.Equal("Mammoth", bot.GetComponent<Animator>().runtimeAnimatorController.name);
        Assert.Equal("redPlatform4", bot.Platformer.platformVariations[1].name);

        // The guest sets only PlatformSkin; SetDefaultSkin fills PlayerSkin with mammoth and keeps
        // the platform skin it was given.
        var guest = new PhotonPlayer(false, 7, "Guest");
        guest.CustomProperties["PlatformSkin"] = "green";
        game.SetDefaultSkin(guest);
        Assert.Equal("mammoth", guest.CustomProperties["PlayerSkin"]);
        Assert.Equal("green", guest.CustomProperties["PlatformSkin"]);
    }

    [Fact]
    public void IndicatorsPointToTheSideWhereTheBotIsOffScreen()
    {
        FrozenRacers();
        NetworkPlatformer player = Racer(0), bot = Racer(1);
        ResourceHelper art = ResourceHelper.Instance;

        // A bot 12 units to the right or left lights the first indicator on that side; at 2 units
        // away neither is on.
        Place(bot, player.transform.position.x + 12f, -2f);
        Run(0.1f);
        Assert.True(art.rightIndicatorImages[0].enabled);
        Place(bot, player.transform.position.x - 12f, -2f);
        Run(0.1f);
        Assert.True(art.leftIndicatorImages[0].enabled);
        Place(bot, player.transform.position.x + 2f, -2f);
        Run(0.1f);
        Assert.False(art.rightIndicatorImages[0].enabled || art.leftIndicatorImages[0].enabled);
    }

    [Fact]
    public void FishEffectEmitsOnlyWhileItsRacerSwims()
    {
        LoadLevel1();
        StopBot();
        NetworkPlatformer player = Racer(0);
        FishEffectBehaviour fish = Builder.Make<FishEffectBehaviour>("Fish", f =>
        {
            f.gameObject.AddComponent<ParticleSystem>();
            f.platformer = player.Platformer;
        });
        // On land the emission multiplier stays 0; after a second of swimming at x 15, y -3 it is
        // 2.
        Run(0.2f);
        Assert.Equal(0f, fish.particleSystem.emission.rateOverDistanceMultiplier);
        Place(player, 15f, -3f);
        Run(1f);
        Assert.Equal(2f, fish.particleSystem.emission.rateOverDistanceMultiplier);
    }
}
