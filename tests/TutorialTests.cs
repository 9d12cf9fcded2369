/*
 * Runs the tutorial flow on a Level1 built with isTutorial set. BuildTutorial fills every public
 * Tutorial field by reflection with a fresh object, adds a trigger zone for each step and wires
 * the zone and popsicle events to the Tutorial handlers. Begin registers that builder under the
 * scene name Tutorial and loads it. Next presses one popup's button and steps until the following
 * popup shows, so the first fact walks the steps in order and the second checks the retry and skip
 * paths.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Xunit;

public class TutorialTests : EngineTest
{
    /// <summary>
    /// Assigned by BuildTutorial while the scene loads, so it only holds the current tutorial after
    /// Begin.
    /// </summary>
    Tutorial tutorial;

    /// <summary>
    /// Level1 as a tutorial: the enemy starts over the water, where its forced platform is, the first
    /// island lies where a jump out of the water lands, and the zones are wired to the steps.
    /// </summary>
    void BuildTutorial()
    {
        Level1.Build();
        GameController game = UnityEngine.Object.FindObjectOfType<GameController>();
        game.isTutorial = true;
        game.spawnPoints[1].position = new Vector3(16f, 0f, 0f);
        tutorial = Builder.Make<Tutorial>("Tutorial", t =>
        {
            // Each public field gets its own object named after it. GameObject fields get the
            // object itself, inactive except welcomePopup; SpriteRenderer fields get a disabled
            // renderer; Transform fields get the transform. Objects for other field types stay
            // active and unassigned.
            foreach (FieldInfo field in typeof(Tutorial).GetFields())
            {
                var go = new GameObject(field.Name);
                if (field.FieldType == typeof(GameObject)) field.SetValue(t, go);
                if (field.FieldType == typeof(SpriteRenderer)) field.SetValue(t, go.AddComponent<SpriteRenderer>());
                if (field.FieldType == typeof(SpriteRenderer)) go.GetComponent<SpriteRenderer>().enabled = false;
                if (field.FieldType == typeof(Transform)) field.SetValue(t, go.transform);
                go.SetActive(field.FieldType != typeof(GameObject) || field.Name == "welcomePopup");
            }
            t.enemyPlatform.position = new Vector3(16f, -1f, 0f);
            t.scaledCanvas = new GameObject("Canvas").AddComponent<Canvas>();
        });
        // Each zone is a trigger 1 unit wide and of the given height at (x, y), tagged with its
        // own name.
        Zone("TBeforeJump", -3f, -2f, 10f, e => e.onBeforeJump.AddListener(tutorial.OnBeforeJump));
        Zone("TAfterJump", 0f, 5f, 10f, e => e.onAfterJump.AddListener(tutorial.OnAfterJump));
        Zone("TAfterCreation", 5f, 5f, 10f, e => e.onAfterCreate.AddListener(tutorial.OnAfterCreation));
        Zone("Swim", 16f, -4.5f, 1.5f, e =>
        {
            e.onSwim.AddListener(tutorial.OnSwim);
            e.onAfterDestroy.AddListener(tutorial.OnAfterDestruction);
        });
        GameObject.Find("Island1").transform.position = new Vector3(25f, -5f, 0f);
        Zone("TAfterSwim", 25f, -1.5f, 1f, e => e.onAfterSwim.AddListener(tutorial.OnAfterSwim));
        PickupObject popsicle = GameObject.Find("Popsicle").GetComponent<PickupObject>();
        popsicle.transform.position = new Vector3(26.2f, -1.5f, 0f);
        // The popsicle gets its own TutorialEvents for the pickup step, while the start and finish
        // of the power-up come from its PickupObject events.
        popsicle.gameObject.AddComponent<TutorialEvents>().onPickedPowerup.AddListener(tutorial.OnPickedPowerup);
        popsicle.OnStartedPowerup.AddListener(tutorial.OnStartedPowerup);
        popsicle.OnFinishedPowerup.AddListener(tutorial.OnAfterPowerup);
    }

    static void Zone(string tag, float x, float y, float height, Action<TutorialEvents> wire)
    {
        Builder.Make<TutorialEvents>(tag, e =>
        {
            e.tag = tag;
            e.transform.position = new Vector3(x, y, 0f);
            e.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
            e.GetComponent<BoxCollider2D>().size = new Vector2(1f, height);
            wire(e);
        });
    }

    NetworkPlatformer Begin()
    {
        SceneManager.RegisterBuilder("Tutorial", BuildTutorial);
        SceneManager.LoadScene("Tutorial");
        // After 0.2 seconds of the loaded scene, BuildTutorial has run and tutorial is assigned.
        Run(0.2f);
        return Racer(0);
    }

    /// <summary>Presses a popup's button, then plays until the next popup freezes the player.</summary>
    static void Next(UnityAction button, GameObject popup, NetworkPlatformer player, Action play = null)
    {
        button();
        if (play != null) play();
        // Waits at most 150 frames; the assertions after the loop then report a popup that never
        // appeared.
        for (int frame = 0; frame < 150 && !popup.activeSelf; frame++)
        {
            Engine.Step(Frame);
        }
        Assert.True(popup.activeSelf);
        Assert.True(player.Physics.Frozen);
    }

    [Fact]
    public void TheStepsFollowEachOtherFromTheWelcomeToTheFinalPopup()
    {
        NetworkPlatformer player = Begin(), enemy = Racer(1);
        Assert.True(player.Physics.Frozen && enemy.Physics.Frozen);
        Assert.False(enemy.GetComponent<PlatformerAI>().enabled);
        // The enemy starts with one platform, the one the swipe at x 16 later aims at.
        Assert.Single(enemy.Platformer.SpawnedPlatforms);
        Assert.True(tutorial.dodoArrowAnim.enabled);

        Next(tutorial.StartRacing, tutorial.beforeJumpPopup, player);
        Next(tutorial.StartingJump, tutorial.afterJumpPopup, player, () => Touch(Vector3.zero, Vector3.zero));
        Next(tutorial.StartingCreation, tutorial.afterCreationPopup, player, () =>
        {
            Touch(Vector3.zero, Vector3.zero);
            Assert.Single(player.Platformer.SpawnedPlatforms);
        });
        // After the swipe, the destruction step has no button left to press, so Next gets an empty
        // action.
        tutorial.StartingDestruction();
        Touch(new Vector3(16f, 0f, 0f), new Vector3(16f, -2f, 0f));
        Next(() => { }, tutorial.afterDestructionPopup, player);
        Next(tutorial.StartingSwim, tutorial.swimPopup, player);
        Next(tutorial.OnBeginSwim, tutorial.afterSwimPopup, player, () => Touch(Vector3.zero, Vector3.zero));
        Next(tutorial.BeforePowerup, tutorial.powerupPopup, player);
        // The use comes 1.1 seconds after OnBeforeActivate; PowerUpTests shows that a use half a
        // second after pickup does nothing.
        tutorial.OnBeforeActivate();
        Run(1.1f);
        Next(player.Platformer.PowerUpSlot.useCurrentPowerUp, tutorial.afterPowerupPopup, player);
        tutorial.FinalPopup();
        Assert.True(tutorial.finalPopup.activeSelf && !tutorial.afterPowerupPopup.activeSelf);
    }

    [Fact]
    public void AFailureOffersToTryAgainFromTheLastRecordedPoint()
    {
        NetworkPlatformer player = Begin();
        // OnAfterSwim, called straight after the welcome, out of step order, shows the try-again
        // popup.
        tutorial.OnAfterSwim();
        Assert.True(tutorial.tryAgainPopup.activeSelf);

        // StartingJump records the point TryAgain returns to: the player's x matches the position
        // sampled right after it, and the retry unfreezes the player and hides the popup.
        tutorial.StartingJump();
        Vector2 recorded = player.Rigidbody.position;
        Run(0.5f);
        tutorial.OnJumpFailure();
        Assert.True(player.Physics.Frozen);
        tutorial.TryAgain();
        Assert.Equal(recorded.x, player.transform.position.x);
        Assert.False(player.Physics.Frozen || tutorial.tryAgainPopup.activeSelf);

        tutorial.SkipTutorial();
        Engine.Step(Frame);
        Assert.Equal("StartMenu", SceneManager.GetActiveScene().name);
    }
}
