/*
 * Covers platform creation, pooling, touch controls and breaking on Level1, with the bot stopped
 * or both racers frozen. SendCreatePlatform creates platforms, and each owner's SpawnedPlatforms
 * dictionary tracks them keyed by platformID; Only asserts that the dictionary holds exactly one
 * entry and returns its platform. A despawned platform leaves the dictionary after its despawn has
 * played, and the next creation reuses and reactivates it.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class PlatformTests : EngineTest
{
    static PlatformBehavior Only(NetworkPlatformer racer)
    {
        return Assert.Single(racer.Platformer.SpawnedPlatforms).Value;
    }

    [Fact]
    public void CreationGoesThroughTheMasterOnlyWhenAllowedAndUsesTheOwnersLayers()
    {
        LoadLevel1();
        StopBot();
        NetworkPlatformer player = Racer(0), bot = Racer(1);
        Run(0.5f);

        // Neither a call without the flag nor a flagged call at y -3 creates anything; only the
        // flagged call at y 2 after platformVariations is emptied does.
        player.SendCreatePlatform(new Vector3(0f, 2f, 0f));
        player.SendCreatePlatform(new Vector3(0f, -3f, 0f), true);
        Assert.Empty(player.Platformer.SpawnedPlatforms);

        player.Platformer.platformVariations = new RuntimeAnimatorController[0];
        player.SendCreatePlatform(new Vector3(0f, 2f, 0f), true);
        bot.SendCreatePlatform(new Vector3(3f, 2f, 0f), true);
        foreach (NetworkPlatformer racer in new[] { player, bot })
        {
            KeyValuePair<int, PlatformBehavior> spawned = Assert.Single(racer.Platformer.SpawnedPlatforms);
            // The client's platform uses Player and the bot's Enemy: the layer named side plus
            // Platform, the sorting layer named side, and an effector mask of the side's own
            // layer. Each key equals its platform's platformID.
            string side = racer == player ? "Player" : "Enemy";
            Assert.Equal(spawned.Key, spawned.Value.platformID);
            Assert.Same(racer, spawned.Value.networkedOwner);
            Assert.Equal(LayerMask.NameToLayer(side + "Platform"), spawned.Value.gameObject.layer);
            Assert.Equal(side, spawned.Value.GetComponent<SpriteRenderer>().sortingLayerName);
            Assert.Equal(LayerMask.GetMask(side), spawned.Value.platformEffector.colliderMask);
        }
    }

    [Fact]
    public void APlatformGoesBackToThePoolOnceItsDespawnHasPlayedAndComesBackFromIt()
    {
        LoadLevel1();
        StopBot();
        NetworkPlatformer player = Racer(0);
        player.Physics.Frozen = true;
        player.Platformer.platformVariations = new[] { Level1.PlatformController("plain") };
        player.SendCreatePlatform(new Vector3(0f, 2f, 0f), true);
        PlatformBehavior platform = Only(player);
        Assert.Equal("PlatformCreate", platform.platformSFXSource.clip.name);
        Assert.True(platform.interactable);

        // Despawn(false) makes the platform non-interactable within 0.1 seconds while it stays in
        // the dictionary; by 0.5 seconds it is removed and inactive and has played
        // PlatformUnspawn.
        platform.Despawn(false);
        Run(0.1f);
        Assert.False(platform.interactable);
        Assert.Same(platform, Only(player));
        Run(0.4f);
        Assert.Empty(player.Platformer.SpawnedPlatforms);
        Assert.False(platform.gameObject.activeSelf);
        Assert.Equal("PlatformUnspawn", platform.platformSFXSource.clip.name);

        // The next creation reuses the same pooled object, and the create sound follows the
        // variation: tree4 gives PlatformCreateTree where plain gave PlatformCreate.
        player.Platformer.platformVariations = new[] { Level1.PlatformController("tree4") };
        player.SendCreatePlatform(new Vector3(0f, 2f, 0f), true);
        Assert.Same(platform, Only(player));
        Assert.True(platform.gameObject.activeSelf && platform.interactable);
        Assert.Equal("PlatformCreateTree", platform.platformSFXSource.clip.name);

        // Despawn(true) plays PlatformDestroyed at once instead of PlatformUnspawn and still
        // empties the dictionary within half a second.
        platform.Despawn(true);
        Assert.Equal("PlatformDestroyed", platform.platformSFXSource.clip.name);
        Run(0.5f);
        Assert.Empty(player.Platformer.SpawnedPlatforms);
    }

    [Fact]
    public void TapsJumpOnTheGroundAndBuildUnderTheFeetInMidAir()
    {
        LoadLevel1();
        StopBot();
        NetworkPlatformer player = Racer(0);
        Run(0.5f);
        // With platformer input disabled a tap starts nothing; once it is enabled, a tap on the
        // ground starts the jump windup.
        PlayerInput.Instance.InputEnabledPlatformer = false;
        Touch(Vector3.zero, Vector3.zero);
        Assert.False(player.Physics.preparingJump);

        PlayerInput.Instance.InputEnabledPlatformer = true;
        Touch(Vector3.zero, Vector3.zero);
        Assert.True(player.Physics.preparingJump);
        Run(0.3f);
        Vector3 feet = player.Physics.Bottom.position;
        // 0.3 seconds into the jump, a tap builds a platform at the recorded feet x, and a second
        // tap in the air adds no other platform.
        Touch(Vector3.zero, Vector3.zero);
        PlatformBehavior platform = Only(player);
        Assert.Equal(feet.x, platform.transform.position.x, 0);
        Touch(Vector3.zero, Vector3.zero);
        Assert.Same(platform, Only(player));

        player.Physics.Frozen = true;
        Run(0.5f);
        // Standing frozen 1.2 units beside and 0.2 below the platform, a tap leaves the same
        // single platform.
        Vector3 beside = platform.transform.position + new Vector3(1.2f, -0.2f, 0f);
        Place(player, beside.x, beside.y);
        Touch(Vector3.zero, Vector3.zero);
        Assert.Same(platform, Only(player));
    }

    [Fact]
    public void ASwipeDownBreaksTheEnemyPlatformItCrossesOncePerCooldown()
    {
        FrozenRacers();
        NetworkPlatformer player = Racer(0), bot = Racer(1);
        bot.SendCreatePlatform(new Vector3(0f, 2f, 0f), true);
        PlatformBehavior first = Only(bot);

        // A swipe at x 3 misses the bot's platform at x 0; one through x 0 from y 3 to y 1 breaks
        // it. The next swipe, made right away over a fresh platform, leaves that one interactable
        // within the cooldown, while the first finishes breaking and goes inactive.
        Touch(new Vector3(3f, 3f, 0f), new Vector3(3f, 1f, 0f));
        Run(0.5f);
        Assert.True(first.interactable);

        Touch(new Vector3(0f, 3f, 0f), new Vector3(0f, 1f, 0f));
        Assert.False(first.interactable);
        bot.SendCreatePlatform(new Vector3(0f, 2f, 0f), true);
        Touch(new Vector3(0f, 3f, 0f), new Vector3(0f, 1f, 0f));
        Run(0.5f);
        Assert.False(first.gameObject.activeSelf);
        Assert.True(Only(bot).interactable);
    }

    [Fact]
    public void DoJumpOrCreatePlatformBuildsOnlyInMidAir()
    {
        LoadLevel1();
        StopBot();
        NetworkPlatformer player = Racer(0);
        Run(0.5f);
        // On the ground the call creates nothing. After DoJump and 0.3 seconds it builds at the
        // given point, owned by this Platformer, and 0.6 seconds later a call at x 5 leaves a
        // single platform there.
        player.Platformer.DoJumpOrCreatePlatform(new Vector3(0f, 2f, 0f));
        Assert.Null(Object.FindObjectOfType<PlatformBehavior>());

        player.DoJump();
        Run(0.3f);
        player.Platformer.DoJumpOrCreatePlatform(new Vector3(0f, 2f, 0f));
        PlatformBehavior platform = Only(player);
        Assert.Same(player.Platformer, platform.owner);
        Assert.Equal(2f, platform.transform.position.y);
        Run(0.6f);
        player.Platformer.DoJumpOrCreatePlatform(new Vector3(5f, 2f, 0f));
        Assert.Equal(5f, Only(player).transform.position.x);
    }
}
