/*
 * Tests PowerUpBank's static lookups and a power-up's life cycle using CountedPowerUp, which logs
 * each hook it reaches. Before any bank exists, lookups fail and the random pick is null. Once a
 * bank is built with its PowerUpBankItems list set by name, the pickup name maps to the registered
 * instance.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class PowerUpBankTests : EngineTest
{
    class Metadata : PowerUpMetadata { }

    /// <summary>
    /// OnUseUpdate returns true while fewer than four calls are logged: after start and two
    /// updates, the third update is the fourth call, returns false and leads to end. OnUseEnd keeps
    /// the base behaviour so the effect is still cleaned up.
    /// </summary>
    class CountedPowerUp : PowerUp
    {
        public readonly List<string> Calls = new List<string>();
        public CountedPowerUp(PowerUpMetadata metadata) : base(metadata) { }
        protected override bool OnUseStart(Platformer user, Platformer[] targets = null) { Calls.Add("start"); return true; }
        protected override bool OnUseUpdate(Platformer user, Platformer[] targets = null) { Calls.Add("update"); return Calls.Count < 4; }
        protected override void OnUseEnd(Platformer user, Platformer[] targets = null) { Calls.Add("end"); base.OnUseEnd(user, targets); }
    }

    [Fact]
    public void LooksPowerUpsUpByPickupName()
    {
        Assert.False(PowerUpBank.TryGetPowerUp("Fish", out PowerUp none));
        Assert.Null(none);
        Assert.Null(PowerUpBank.GetRandomPowerUp());

        var fish = new CountedPowerUp(new Metadata());
        Builder.Make<PowerUpBank>("Bank", b => Builder.Set(b, "PowerUpBankItems", new List<PowerUpBankItem> { new PowerUpBankItem { PickupName = "Fish", PowerUpPrefab = fish } }));

        Assert.True(PowerUpBank.TryGetPowerUp("Fish", out PowerUp found));
        Assert.Same(fish, found);
        Assert.False(PowerUpBank.TryGetPowerUp("Popsicle", out found));
        Assert.Same(fish, PowerUpBank.GetRandomPowerUp());
    }

    [Fact]
    public void APickedUpPowerUpRunsItsLifeCycleOnTheUserAndThenDestroysItsEffect()
    {
        Platformer user = LoadLevel1().clientPlatformer.Platformer;
        var metadata = new Metadata { PowerUpEffect = new GameObject("Effect").AddComponent<ParticleSystem>() };
        var counted = new CountedPowerUp(metadata);
        metadata.powerUp = counted;
        Builder.Make<PowerUpBank>("Bank", b => Builder.Set(b, "PowerUpBankItems", new List<PowerUpBankItem> { new PowerUpBankItem { PickupName = "Fish", PowerUpPrefab = counted } }));

        PowerUpBank.TryGetPowerUp("Fish", out PowerUp powerUp);
        Assert.True(powerUp.TryPickUp(null, user));
        // The effect clone is looked up after pickup and before Use. Use runs start at once and
        // the first update only on the next frame; the clone survives that frame and is gone after
        // end.
        GameObject effect = GameObject.Find("Effect(Clone)");
        powerUp.Use(user);
        Assert.Equal(new[] { "start" }, counted.Calls);

        Engine.Step(Frame);
        Assert.Equal(new[] { "start", "update" }, counted.Calls);
        Assert.True(effect != null);
        Run(1f);
        Assert.Equal(new[] { "start", "update", "update", "update", "end" }, counted.Calls);
        Assert.True(effect == null);
    }
}
