/*
 * Plays the level and checks its objects through status lines and component fields: picking up and
 * placing items with their cooldowns, the face bug's jump, cling, drop and crawl, falling rocks in
 * the Sinkhole scene, the night cutscene before the level, and scene-loading triggers. Turns
 * follow Play.Turn: 3 is 90° right, 6 and -6 a half turn.
 */
using System.Linq;
using PriviRex;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class WorldTests
{
    [Fact]
    public void HoldableIsPickedUpIntoTheHandWithAFullHandAndCooldown()
    {
        var host = Play.Level();
        var gem = Play.Find<HoldableItem>("gem");
        host.Turn(3);
        Assert.Contains("\"Pick Up - E\"", host.Status());
        Assert.Contains("holding lantern", host.Do("press interact", "release interact"));
        var lantern = Player.player.holding;
        // Picking up parents the lantern to the player's transform at its holdPosition, makes it
        // kinematic and disables its collider.
        Assert.Equal((Player.player.transform, lantern.holdPosition, true), (lantern.transform.parent, lantern.transform.localPosition, lantern.toggleKinematic.isKinematic));
        Assert.False(lantern.GetComponent<Collider>().enabled);

        // With the hand full, the gem is ignored. Once the hand is emptied, an interaction time of
        // now with a 5-second cooldown still blocks it.
        gem.Interact(Player.player.GetComponent<PlayerInteraction>(), 0);
        Assert.Same(lantern, Player.player.holding);
        Player.player.holding = null;
        gem.interactionTime = Time.time;
        gem.cooldownTime = 5f;
        gem.Interact(Player.player.GetComponent<PlayerInteraction>(), 0);
        Assert.Null(Player.player.holding);
    }

    [Fact]
    public void PlaceableWaitsOutTheCooldownAndAResettingItemCanBeTakenAgain()
    {
        var host = Play.Level();
        host.Turn(3);
        host.Do("press interact", "release interact");
        host.Turn(-6);
        // Turning 180° back faces the placeable. The interact right after pickup does not place,
        // and only after a second does it.
        Assert.Contains("holding lantern | \"Place Item - E\"", host.Do("press interact", "release interact"));
        host.Run("wait 1");
        Assert.DoesNotContain("holding", host.Do("press interact", "release interact"));
        // Just after placing, interact only shows the pick-up prompt. After another second, the
        // resetting item can be taken again.
        Assert.Contains("\"Pick Up - E\"", host.Do("press interact", "release interact"));
        host.Run("wait 1");
        Assert.Contains("holding lantern", host.Do("press interact", "release interact"));
    }

    [Fact]
    public void PlaceableShowsItsHintAndClosesForAnItemThatDoesNotReset()
    {
        var host = Play.Level();
        host.Turn(6);
        Assert.Contains("\"Something round fits here.\"", host.Status());
        var gem = Play.Find<HoldableItem>("gem");
        // Hold puts the gem straight into the hand. Placing it, an item that does not reset,
        // disables the altar's collider.
        gem.Hold();
        host.Do("press interact", "release interact");
        Assert.Null(Player.player.holding);
        Assert.False(Play.Find<PlaceableItem>("altar").GetComponent<Collider>().enabled);
    }

    [Fact]
    public void FaceBugJumpsClingsDropsAndCrawls()
    {
        var host = Play.Level();
        host.Walk(1, 2.2f);
        host.Run("wait 0.3");
        var bug = Play.Find<FaceBug>();
        // Walking 2.2 seconds triggers the bug. After 0.3 seconds it clings under the player's
        // transform and has taken a heart.
        Assert.Equal((4, Player.player.transform), (Player.player.health, bug.transform.parent));
        host.Run("wait 1");
        var spider = bug.GetComponent<Spider>();
        // A second later it drops: it is unparented, Spider takes over and FaceBug is disabled,
        // then it keeps moving.
        Assert.Equal((null, true, false), (bug.transform.parent, spider.enabled, bug.enabled));
        var at = bug.transform.position;
        host.Run("wait 1");
        Assert.NotEqual(at, bug.transform.position);
    }

    [Fact]
    public void FaceBugMissesAPlayerWhoIsGoneAndLands()
    {
        var host = Play.Level();
        host.Walk(1, 2.2f);
        // Moving the body away mid-jump makes the bug miss. Health stays 5, and a single Spider
        // lands at y 0.
        Player.player.rbody.transform.localPosition = Vector3.up;
        host.Run("wait 1.5");
        var bug = Object.FindObjectsOfType<Spider>().Single();
        Assert.Equal((5, true), (Player.player.health, bug.enabled));
        Assert.Equal(0f, bug.transform.position.y, 3);
        Assert.False(bug.GetComponent<FaceBug>().enabled);
    }

    [Fact]
    public void RocksFallInsideTheBoxHurtVanishAndShake()
    {
        var host = Play.Level(scene: 2);
        var camera = Player.player.transform;
        host.Wait(0.5f);
        var rock = Play.Find<FallingRock>("rock(Clone)").transform;
        // Rocks spawn inside x −2..2 and z 1..5 with scale 0.4..5 while the camera shakes and the
        // rumble pitch stays 0.6..1. Later they hurt and are destroyed.
        Assert.InRange(rock.localPosition.x, -2f, 2f);
        Assert.InRange(rock.localPosition.z, 1f, 5f);
        Assert.InRange(rock.localScale.x, 0.4f, 5f);
        Assert.NotEqual(Player.player.cameraBasePos, camera.localPosition);
        Assert.InRange(Play.Find<FallingRocks>().rumbling.pitch, 0.6f, 1f);
        host.Wait(3f);
        Assert.True(Player.player.health < 5);
        host.Wait(2.5f);
        Assert.DoesNotContain(rock, Object.FindObjectsOfType<Transform>());

        // Disabling the rocks puts the camera back at its base position with no frame in between.
        Play.Find<FallingRocks>().enabled = false;
        Assert.Equal(Player.player.cameraBasePos, camera.localPosition);
    }

    [Fact]
    public void NightCutsceneSipsRumblesSipsAndReachesTheLevel()
    {
        var host = Play.Start();
        host.Run("call OnPlayClick");
        var light = Play.Find<Transform>("light");
        host.Wait(7.5f);
        // After 7.5 seconds: one sip, one rumble, still scene 4, and the light grown past 900.
        // After 5.5 more: a second sip and the level, index 1.
        Assert.Equal((1, 1, 0), (Play.Sounds("sip"), Play.Sounds("rumble"), SceneManager.GetActiveScene().buildIndex - 4));
        Assert.True(light.localScale.x > 900f);
        host.Wait(5.5f);
        Assert.Equal(2, Play.Sounds("sip"));
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void LoadSceneTriggersLoadByNameAndByIndex()
    {
        var host = Play.Level();
        // The trigger past z 30 and the one at z 15 load Sinkhole (2) and Credits (5).
        Player.player.rbody.transform.localPosition = new Vector3(0f, 1f, 30f);
        Assert.StartsWith("[2 Sinkhole]", host.Run("wait 0.3"));
        Player.player.rbody.transform.localPosition = new Vector3(0f, 1f, 15f);
        Assert.StartsWith("[5 Credits]", host.Run("wait 0.3"));
    }
}
