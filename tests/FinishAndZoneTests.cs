/*
 * Covers the end of the race and the tutorial trigger zones. The final platform has a second box
 * collider as its reach trigger. A racer must be marked by that trigger before landing on the
 * platform counts as a finish. Each tutorial zone is tagged with its own name and raises one
 * UnityEvent for a tagged racer.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

public class FinishAndZoneTests : EngineTest
{
    [Fact]
    public void TheFinalPlatformMarksARacerByItsTriggerAndLetsOnlyAMarkedOneWin()
    {
        LoadLevel1();
        StopBot();
        NetworkPlatformer player = Racer(0), bot = Racer(1);
        FinalPlatform final = Object.FindObjectOfType<FinalPlatform>();
        var finished = new List<Platformer>();
        final.playerFinished.AddListener(finished.Add);
        // The second BoxCollider2D is the reach trigger that marks a racer.
        BoxCollider2D reach = final.gameObject.GetComponents<BoxCollider2D>()[1];

        // With the trigger off, the bot lands without being marked, so nothing is recorded and it
        // stays dynamic.
        reach.enabled = false;
        Place(bot, 56f, -1f);
        Run(0.5f);
        Assert.Empty(finished);
        Assert.False(bot.Rigidbody.isKinematic);

        reach.enabled = true;
        Place(player, 56f, 3f);
        Run(1.5f);
        // Once the trigger is back, both racers finish, the bot first. Only the player becomes
        // kinematic and starts the dodoWin sound.
        Assert.Equal(new[] { bot.Platformer, player.Platformer }, finished);
        Assert.True(player.Rigidbody.isKinematic);
        Assert.True(System.Array.Find(AudioManager.instance.sounds, s => s.name == "dodoWin").source.isPlaying);
        Assert.False(bot.Rigidbody.isKinematic);
    }

    [Fact]
    public void TheFinishLineFreezesTheRacer()
    {
        LoadLevel1();
        StopBot();
        Place(Racer(1), 59.5f, -1f);
        Run(0.3f);
        // Only the racer that crossed the line is frozen.
        Assert.True(Racer(1).Physics.Frozen);
        Assert.False(Racer(0).Physics.Frozen);
    }

    [Fact]
    public void TutorialZonesRaiseTheirEventForAPlayerTaggedRacer()
    {
        FrozenRacers();
        NetworkPlatformer player = Racer(0), bot = Racer(1);
        player.Rigidbody.isKinematic = bot.Rigidbody.isKinematic = true;
        var raised = new List<string>();
        var zones = new Dictionary<string, string>
        {
            { "TBeforeJump", "onBeforeJump" }, { "TJumpFailure", "onJumpFailure" }, { "TAfterJump", "onAfterJump" },
            { "TCreateFailure", "onCreateFailure" }, { "TAfterCreation", "onAfterCreate" }, { "TAfterSwim", "onAfterSwim" },
            { "Popsicle", "onPickedPowerup" }, { "Swim Failure", "onSwimFailure" }, { "Pickup Failure", "onPickupFailure" },
        };
        float x = -30f;
        var places = new Dictionary<string, float>();
        // Swim is added to the zone keys. It has no single expected event and is checked on its
        // own at the end.
        foreach (string zone in new List<string>(zones.Keys) { "Swim" })
        {
            // Each zone sits 3 units left of the one before, starting at x = -33, so the triggers
            // never overlap.
            places[zone] = x -= 3f;
            TutorialEvents events = Builder.Make<TutorialEvents>(zone, e =>
            {
                // Names with a space get "Untagged", so those zones rely on their component rather
                // than their tag.
                e.tag = zone.Contains(" ") ? "Untagged" : zone;
                e.transform.position = new Vector3(places[zone], 10f, 0f);
                e.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
            });
            foreach (string name in new[] { "onBeforeJump", "onJumpFailure", "onAfterJump", "onCreateFailure", "onAfterCreate",
                "onAfterSwim", "onPickedPowerup", "onSwimFailure", "onPickupFailure", "onSwim", "onAfterDestroy" })
            {
                ((UnityEvent)typeof(TutorialEvents).GetField(name).GetValue(events)).AddListener(() => raised.Add(zone + "." + name));
            }
        }

        foreach (KeyValuePair<string, string> zone in zones)
        {
            raised.Clear();
            Place(player, places[zone.Key], 9.5f);
            Run(0.1f);
            // Each visit must raise exactly the one event paired with that zone.
            Assert.Equal(new[] { zone.Key + "." + zone.Value }, raised);
        }

        raised.Clear();
        bot.tag = "Untagged";
        Place(bot, places["TBeforeJump"], 9.5f);
        Place(player, places["Swim"], 9.5f);
        Run(0.1f);
        Place(bot, places["Swim"], 9.5f);
        Run(0.1f);
        // The untagged bot raises nothing in TBeforeJump. The Swim zone yields exactly onSwim and
        // then onAfterDestroy across the two steps.
        Assert.Equal(new[] { "Swim.onSwim", "Swim.onAfterDestroy" }, raised);
    }
}
