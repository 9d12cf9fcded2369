/*
 * Checks pickups and the power-ups they give on Level1, with the racers mostly frozen and moved by
 * Place onto pickup positions. A touched pickup stores a power-up in the racer's PowerUpSlot;
 * useCurrentPowerUp then applies it for a limited time through physics modifiers, the physics
 * cache or the other racer. Separate facts cover the pickup cooldown and its serialization, icicle
 * particles, FreezeEffect events and the HUD countdown.
 */
using UnityEngine;
using Xunit;

public class PowerUpTests : EngineTest
{
    /// <summary>
    /// Finds the named scene object and returns its PickupObject, so the name must exist in the
    /// loaded level.
    /// </summary>
    static PickupObject Pickup(string name)
    {
        return GameObject.Find(name).GetComponent<PickupObject>();
    }

    [Fact]
    public void ThePlayersPickupReachesTheHudSlotASecondLaterAndTheBotsAtOnce()
    {
        NetworkPlatformer player = FrozenRacers()[0], bot = Racer(1);
        HUDController hud = Object.FindObjectOfType<HUDController>();
        PlatformerPhysics.PhysicsModifiers speed = player.Physics.Modifiers;

        // At x 8 the player takes the Popsicle. The HUD shows it after 0.5 seconds, but a use then
        // does nothing; after 1.1 seconds the use raises SpeedModMult to 1.5, which falls back to
        // 1 after 3.1 more seconds, and a further use with the slot spent changes nothing.
        Place(player, 8f, -2f);
        Run(0.5f);
        Assert.True(hud.powerUpImage.enabled);
        Assert.Equal("Popsicle", hud.powerUpImage.sprite.name);
        player.Platformer.PowerUpSlot.useCurrentPowerUp();
        Assert.Equal(1f, speed.SpeedModMult);
        Run(0.6f);
        player.Platformer.PowerUpSlot.useCurrentPowerUp();
        Assert.Equal(1.5f, speed.SpeedModMult);
        Assert.True(player.hasPopsicle);
        Run(3.1f);
        Assert.Equal(1f, speed.SpeedModMult);
        player.Platformer.PowerUpSlot.useCurrentPowerUp();
        Assert.Equal(1f, speed.SpeedModMult);

        // The bot's pickup at x 28 is usable one frame later, raising swimSpeed from 1.5 to 4.5
        // for about three seconds.
        Place(bot, 28f, -4.5f);
        Engine.Step(Frame);
        bot.Platformer.PowerUpSlot.useCurrentPowerUp();
        Assert.Equal(4.5f, bot.Physics.physicsCache.swimSpeed);
        Run(3.1f);
        Assert.Equal(1.5f, bot.Physics.physicsCache.swimSpeed);
    }

    [Fact]
    public void SnowflakeFreezesTheOtherRacerForItsDurationAndIciclesMarkTheirExpiry()
    {
        NetworkPlatformer bot = FrozenRacers()[1];
        bot.Physics.Frozen = false;
        PowerUpSlot slot = Racer(0).Platformer.PowerUpSlot;

        // The slot is filled directly rather than by touching the pickup. The snowflake freezes
        // the other racer in three ways and undoes all three within 3.1 seconds; icicles instead
        // set icicleExpires three seconds past now.
        slot.pickUpToStartPowerUp = Pickup("Snowflake");
        slot.storePowerUpInSlot(PowerUpTypes.Snowflake);
        slot.useCurrentPowerUp();
        Assert.True(bot.isFrozen && bot.Physics.Frozen && bot.Rigidbody.isKinematic);
        Run(3.1f);
        Assert.False(bot.isFrozen || bot.Physics.Frozen || bot.Rigidbody.isKinematic);

        slot.pickUpToStartPowerUp = Pickup("Icicles");
        slot.storePowerUpInSlot(PowerUpTypes.Icicles);
        slot.useCurrentPowerUp();
        Assert.Equal(Time.time + 3.0, bot.Platformer.icicleExpires, 3);
    }

    [Fact]
    public void APickupComesBackOnlyWhenItsCooldownEnds()
    {
        NetworkPlatformer bot = FrozenRacers()[1];
        PickupObject popsicle = Pickup("Popsicle");
        PowerUpSlot slot = bot.Platformer.PowerUpSlot;

        Place(bot, 8f, -2f);
        Engine.Step(Frame);
        // Taking the pickup hides it (alpha 0). The bot leaves and comes back within two seconds,
        // still in the cooldown, and gets nothing; after 3.5 seconds away the pickup is visible
        // again and can be taken.
        Assert.Same(popsicle, slot.pickUpToStartPowerUp);
        Assert.Equal(0f, popsicle.pickupRenderer.color.a);
        slot.pickUpToStartPowerUp = null;
        Place(bot, 0f, -2f);
        Run(1f);
        Place(bot, 8f, -2f);
        Run(1f);
        Assert.Null(slot.pickUpToStartPowerUp);

        Place(bot, 0f, -2f);
        Run(3.5f);
        Assert.Equal(1f, popsicle.pickupRenderer.color.a);
        Place(bot, 8f, -2f);
        Engine.Step(Frame);
        Assert.Same(popsicle, slot.pickUpToStartPowerUp);

        // A read stream carrying false shows the pickup and one carrying true hides it, so the
        // serialized flag is the hidden state.
        popsicle.OnPhotonSerializeView(new PhotonStream(false, new object[] { false }), null);
        Assert.Equal(1f, popsicle.pickupRenderer.color.a);
        popsicle.OnPhotonSerializeView(new PhotonStream(false, new object[] { true }), null);
        Assert.Equal(0f, popsicle.pickupRenderer.color.a);
    }

    [Fact]
    public void IcicleParticlesBreakOnlyAnInteractablePlatform()
    {
        NetworkPlatformer bot = FrozenRacers()[1];
        bot.SendCreatePlatform(new Vector3(0f, 2f, 0f), true);
        PlatformBehavior platform = Assert.Single(bot.Platformer.SpawnedPlatforms).Value;
        DestroyPlatform icicles = Builder.Make<DestroyPlatform>("Icicles", d => d.penguinHitSource = d.gameObject.AddComponent<AudioSource>());

        // The first particle hit breaks the interactable platform with PlatformDestroyed; after
        // that sound is stopped, a second hit on the now non-interactable platform plays nothing.
        icicles.gameObject.SendMessage("OnParticleCollision", platform.gameObject);
        Run(0.1f);
        Assert.False(platform.interactable);
        Assert.Equal("PlatformDestroyed", platform.platformSFXSource.clip.name);
        platform.platformSFXSource.Stop();
        icicles.gameObject.SendMessage("OnParticleCollision", platform.gameObject);
        Assert.False(platform.platformSFXSource.isPlaying);
    }

    [Fact]
    public void FreezeEffectPlaysTheTargetsFreezeAndUnfreezesOnceHalfwayThrough()
    {
        LoadLevel1();
        FreezeEffect ice = Builder.Make<FreezeEffect>("Ice");
        int frozen = 0, unfrozen = 0;
        ice.OnFreeze.AddListener(() => frozen++);
        ice.OnUnfreeze.AddListener(() => unfrozen++);

        // Freezing racer 1 selects freezeAnimators[1] and fires OnFreeze once. OnUnfreeze fires
        // between 0.4 and 0.7 seconds after Unfreeze and never again, and freezing null disables
        // the effect.
        ice.Freeze(Racer(1));
        Assert.Same(ResourceHelper.Instance.freezeAnimators[1], ice.Animator.runtimeAnimatorController);
        Assert.Equal(1, frozen);
        ice.Unfreeze(Racer(1));
        Run(0.4f);
        Assert.Equal(0, unfrozen);
        Run(0.3f);
        Assert.Equal(1, unfrozen);
        Run(1.5f);
        Assert.Equal(1, unfrozen);

        ice.Freeze(null);
        Assert.False(ice.enabled);
    }

    [Fact]
    public void TheFirstFinisherStartsTheHudCountdown()
    {
        LoadLevel1();
        StopBot();
        HUDController hud = Object.FindObjectOfType<HUDController>();
        // One frame after the bot is placed at the finish, the HUD reads 'Race ends in 3', then
        // drops by one each second.
        Place(Racer(1), 56f, 0f);
        Engine.Step(Frame);
        Assert.Equal("Race ends in 3", hud.countdownText.text);
        Run(1.1f);
        Assert.Equal("Race ends in 2", hud.countdownText.text);
        Run(1f);
        Assert.Equal("Race ends in 1", hud.countdownText.text);
    }
}
