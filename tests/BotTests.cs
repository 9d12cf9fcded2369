/*
 * Exercises the bot's jump prediction and building on level 1. PredictionDummy replays the bot's
 * launch velocity under 9.81 gravity and returns the point where the heading first falls to a
 * given angle. The bot then builds its platform near that point. A newer jump cancels a build
 * still pending from an earlier one.
 */
using UnityEngine;
using Xunit;

public class BotTests : EngineTest
{
    [Fact]
    public void ThePredictionGivesTheArcsPointOnceItsHeadingHasComeDownToTheAngle()
    {
        LoadLevel1();
        StopBot();
        NetworkPlatformer bot = Racer(1);
        PredictionDummy dummy = Object.FindObjectOfType<PredictionDummy>();
        Place(bot, 0f, 0f);
        bot.Rigidbody.velocity = new Vector2(4f, 12f);
        dummy.PredictJump();

        // The heading is level once the 12 upward speed has gone, at 12 / 9.81 ≈ 1.223 s.
        float apexTime = 12f / 9.81f;
        // Before the heading has come down to the angle, the test expects the -1000 marker for y
        // instead of a point.
        Assert.Equal(-1000f, dummy.GetPositionByAngle(0f, apexTime - 0.1f).y);
        Vector3 apex = dummy.GetPositionByAngle(0f, apexTime + 0.1f);
        Assert.Equal(4f * apexTime, apex.x, 3);
        // The apex height is v·t/2 = 12 · 1.223 / 2 ≈ 7.34, and the apex x is 4 · 1.223 ≈ 4.89.
        Assert.Equal(12f * apexTime / 2f, apex.y, 3);
        Vector3 falling = dummy.GetPositionByAngle(-45f, 5f);
        // The heading is -45° once the vertical speed is -4, a change of 16 from launch, at 16 /
        // 9.81 s, so x ≈ 6.52.
        Assert.Equal(4f * 16f / 9.81f, falling.x, 3);
        // The launch heading atan(12/4) ≈ 71.6° is already below 80°, so the starting y of 0 comes
        // back at time 0.
        Assert.Equal(0f, dummy.GetPositionByAngle(80f, 0f).y);
    }

    [Fact]
    public void AfterAJumpFromTheGroundTheBotBuildsWhereItsArcComesDownToItsAim()
    {
        LoadLevel1();
        NetworkPlatformer bot = Racer(1);
        Run(0.5f);
        bot.DoJump();
        Run(1.5f);

        PlatformBehavior built = Assert.Single(bot.Platformer.SpawnedPlatforms).Value;
        // The bot aims along (5, 2), which is about 21.8° above the horizontal.
        float aim = Vector2.SignedAngle(Vector2.right, new Vector2(5f, 2f));
        Vector3 predicted = Object.FindObjectOfType<PredictionDummy>().GetPositionByAngle(aim, 5f);
        Assert.Equal(predicted.x, built.transform.position.x, 2);
        // The built platform sits 0.15 below the predicted point, while its x matches.
        Assert.Equal(predicted.y - 0.15f, built.transform.position.y, 2);
    }

    [Fact]
    public void ASecondJumpStopsTheBuildThatTheFirstJumpStillAwaits()
    {
        LoadLevel1();
        NetworkPlatformer bot = Racer(1);
        // A taller view, so that neither jump turns back at its top
        Camera.main.orthographicSize = 15f;
        Place(bot, 0f, -2f);
        Engine.Step(Frame);
        bot.Physics.JumpWindupEnded();
        Run(0.3f);
        bot.Physics.JumpWindupEnded();
        Run(0.9f);
        Assert.Empty(bot.Platformer.SpawnedPlatforms);
        Run(0.6f);
        Assert.Single(bot.Platformer.SpawnedPlatforms);
    }

    [Fact]
    public void InTheRaceTheBotJumpsOutOfTheWaterAndBuildsAlongItsArc()
    {
        LoadLevel1();
        NetworkPlatformer bot = Racer(1);
        bool swam = false;
        // The loop stops at the first built platform or after 600 frames.
        for (int frame = 0; frame < 20 * 30 && bot.Platformer.SpawnedPlatforms.Count == 0; frame++)
        {
            Engine.Step(Frame);
            swam |= bot.Physics.swim;
        }

        PlatformBehavior built = Assert.Single(bot.Platformer.SpawnedPlatforms).Value;
        Assert.True(swam);
        Assert.True(bot.Physics.inMidAirMobile());
        Assert.Equal(bot.Physics.Bottom.position.x, built.transform.position.x, 0);
        Assert.Equal(LayerMask.NameToLayer("EnemyPlatform"), built.gameObject.layer);
        Assert.True(built.transform.position.y >= -2.4f);
    }

    [Fact]
    public void TheBotUsesItsPowerUpAndBreaksTheTargetsPlatformInRange()
    {
        LoadLevel1();
        NetworkPlatformer player = Racer(0), bot = Racer(1);
        player.Physics.Frozen = true;
        bot.Physics.physicsCache.runSpeed = 0f;
        bot.SendCreatePlatform(Vector3.zero, true);
        Place(bot, 0f, 0.5f);
        player.SendCreatePlatform(new Vector3(4f, 2f, 0f), true);
        PowerUpSlot slot = bot.Platformer.PowerUpSlot;
        slot.pickUpToStartPowerUp = GameObject.Find("Icicles").GetComponent<PickupObject>();
        slot.storePowerUpInSlot(PowerUpTypes.Icicles);

        Run(6f);

        Assert.True(bot.Physics.onBuilt);
        Assert.True(player.Platformer.icicleExpires > 0);
        Assert.Empty(player.Platformer.SpawnedPlatforms);
    }
}
