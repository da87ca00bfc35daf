/*
 * Plays the level and checks the player's state through Player.player and the host's status line.
 * That covers hearts and damage, death and the scene reload, saving and loading a checkpoint,
 * respawn at a save, the stumble and sinkhole sequences, walking and looking, and interaction
 * prompts. Play.Turn(x) turns x degrees a frame for 30 frames, so 1 is 30° and 3 is a quarter
 * turn.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlayerTests
{
    [Fact]
    public void DamageHidesHeartsAndDeathReloadsTheScene()
    {
        var host = Play.Level();
        var first = Player.player;
        Assert.Contains("hearts 5", host.Status());
        // The cloned heart images are expected to be scaled differently from the template heart.
        Assert.NotEqual(Play.Find<Image>("heart").transform.localScale.x, Play.Find<Image>("heart(Clone)").transform.localScale.x);

        // Damage returns true only on the hit that kills: 5 − 2 = 3 is false, 3 − 9 is true, and a
        // hit after death is false again.
        Assert.False(first.Damage(2));
        Assert.Matches("hearts 3 \\| blood .*sounds: ow$", host.Status());
        Assert.True(first.Damage(9));
        Assert.False(first.Damage(1));
        // After 0.6 seconds the scene has reloaded, with a new Player instance at 5 hearts.
        host.Wait(0.6f);
        Assert.NotSame(first, Player.player);
        Assert.Contains("hearts 5", host.Status());
    }

    [Fact]
    public void CheckpointSurvivesARestartAndLoadPutsItBack()
    {
        var dir = Directory.CreateTempSubdirectory().FullName;
        var host = Play.Level(dir);
        host.Walk(1, 0.5f);
        host.Turn(1);
        Player.player.Damage(1);
        host.Do("call SavePoint start", "call SavePoint again");
        // Two save points leave one entry in slot 0, not two.
        Assert.Equal((0, 1), (Player.loadedSave, Save.Data.saves.Count));
        Vector3 saved = Play.Body;

        host = Play.Start(dir);
        host.Run("call OnLoadClick");
        // Loading in a new run restores the position, the 30° yaw from Turn(1) and the 4 hearts
        // left after one hit.
        Assert.Equal((saved, 30f, 4), (Play.Body, Player.player.look.yaw, Player.player.health));
    }

    [Fact]
    public void DeathWithASaveRespawnsAtIt()
    {
        var host = Play.Level();
        host.Run("call SavePoint start");
        host.Walk(1, 0.5f);
        Player.player.Damage(5);
        host.Wait(0.6f);
        Assert.Equal((0f, 5), (Play.Body.z, Player.player.health));
    }

    [Fact]
    public void StumbleHurtsFadesAndResetsTheBody()
    {
        var host = Play.Level();
        host.Walk(1, 0.5f);
        // The stumble costs a heart and shows the overlay. After 1.1 seconds, the body sits at the
        // second vector and the yaw at the third vector's 90°.
        Assert.Contains("hearts 4 | blood | overlay", host.Run("call Stumble 0,0,-1 0,1,3 0,90,0"));
        Assert.True(Player.player.animating);
        host.Wait(1.1f);
        Assert.Equal((new Vector3(0f, 1f, 3f), false), (Play.Body, Player.player.animating));
        Assert.Equal(90f, Player.player.look.yaw, 3);
        Assert.DoesNotContain("overlay", host.Status());
    }

    [Fact]
    public void SinkholeDropsTheHeldItemFadesAndLoadsTheRocks()
    {
        var host = Play.Level();
        host.Run("call FallInSinkhole");
        Assert.StartsWith("[2 Sinkhole]", host.Run("wait 1.1"));
        host = Play.Level();
        host.Turn(3);
        host.Do("press interact", "release interact");
        var lantern = Player.player.holding;
        host.Run("call FallInSinkhole");
        // Falling detaches the held lantern. At 0.8 seconds the overlay is partway, and after 1.1
        // seconds Sinkhole is loaded with 5 hearts.
        Assert.Null(lantern.transform.parent);
        Assert.Contains("overlay 0.", host.Run("wait 0.8"));
        Assert.StartsWith("[2 Sinkhole] | hearts 5", host.Run("wait 0.3"));
    }

    [Fact]
    public void MoveAndLookWalkTurnAndStep()
    {
        var host = Play.Level();
        host.Run("press move 0 1");
        host.Wait(1f);
        // One second of forward walking gives 3 to 5 step sounds and about 4 units of travel.
        Assert.InRange(Play.Sounds("step"), 3, 5);
        host.Run("release move");
        Assert.InRange(Play.Body.z, 3.9f, 4.2f);

        host.Turn(3);
        host.Walk(1, 0.5f);
        Assert.InRange(Play.Body.x, 1.9f, 2.1f);
        // A look input of 100 in one press is expected to clamp pitch at -90.
        host.Do("press look 0 100", "release look");
        Assert.Equal(-90f, Player.player.look.pitch);
    }

    [Fact]
    public void InteractionShowsInRangeHidesOutOfItAndActs()
    {
        var host = Play.Level();
        Player.player.Damage(3);
        // Three hits leave 2 hearts, and eating heals back to 5. Stepping back or turning 30° away
        // hides the prompt, so both distance and facing decide it.
        Assert.Contains("\"Eat Potatoes(Heal) - E\"", host.Status());
        Assert.Contains("hearts 5", host.Do("press interact", "release interact"));
        host.Walk(-1, 0.3f);
        Assert.DoesNotContain("Eat", host.Status());
        host.Walk(1, 0.3f);
        host.Turn(1);
        Assert.DoesNotContain("Eat", host.Status());
    }
}
