/*
 * Drives the menus through the host's text commands. "call X" runs the handler X, and Run answers
 * with a status line of "[build index scene name]" and the quoted visible texts. The tests cover
 * the main menu pages and quit, a new game over existing saves, and options that apply each
 * control and come back from the save file on the next Play.Start. They also cover clamping and
 * defaults when loading the save, and the pause menu. Tests that restart read their save through
 * the same temporary directory passed to each Play.Start.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using PriviRex;
using Xunit;

public class MenuTests
{
    [Fact]
    public void MainMenuOpensItsPagesAndQuits()
    {
        var host = Play.Start();
        Assert.Equal("[0 MainMenu] | \"Main Menu\" | \"play\" | \"credits\" | \"options\" | \"quit\"", host.Status());
        Assert.Contains("resolution 1920x1080", host.Run("call OnOptionsClick"));
        Assert.Contains("\"Main Menu\"", host.Run("call OnOptionsBack"));
        // Quitting only sets host.quit: the menu keeps answering, and Credits then loads scene 5.
        host.Run("call OnQuitClick");
        Assert.True(host.quit);
        Assert.StartsWith("[5 Credits]", host.Run("call OnCreditsClick"));
    }

    [Fact]
    public void WithSavesPlayOffersANewGameThatClearsThem()
    {
        var dir = Directory.CreateTempSubdirectory().FullName;
        // A level run in the same directory takes a save point, so the following Start finds a
        // save and offers "new" and "load".
        Play.Level(dir).Run("call SavePoint start");

        var host = Play.Start(dir);
        Assert.Contains("\"new\" | \"load\"", host.Status());
        // Play.Start sets loadedSave to -2, so -1 here shows the new game set it while clearing
        // the saves and loading the night scene, index 4.
        Assert.StartsWith("[4 ForestNight]", host.Run("call OnPlayClick"));
        Assert.Empty(Save.Data.saves);
        Assert.Equal(-1, Player.loadedSave);
    }

    [Fact]
    public void OptionsListResolutionsOnceApplyEachControlAndAreReadNextRun()
    {
        var dir = Directory.CreateTempSubdirectory().FullName;
        var host = Play.Start(dir);
        host.Run("call OnOptionsClick");
        // The resolution list comes from the host's Screen.resolutions, in the same order.
        Assert.Equal(new[] { "1280x720", "1920x1080", "2560x1440" }, Play.Find<Dropdown>("resolution").options.Select(o => o.text));
        Assert.Equal(11, Play.Find<Dropdown>("framerate").options.Count);
        // Defaults before any change: 4x antialiasing and vsync on.
        Assert.Equal((4, 1), (QualitySettings.antiAliasing, QualitySettings.vSyncCount));

        host.Do("call OnVolumeChanged 0.25", "call OnFramerateChanged 3", "call OnResolutionChanged 2", "call OnAntiAliasingChanged 3",
            "call OnVsyncChanged false", "call OnFieldOfViewChanged 1", "call OnSensitivityChanged 0.6", "call OnReflectionsChanged 1", "call OnOptionsBack");
        var applied = (AudioListener.volume, Application.targetFrameRate, Screen.width, QualitySettings.antiAliasing, QualitySettings.vSyncCount,
            LookInput.FIELD_OF_VIEW, LookInput.SENSITIVITY, RealtimeEnvironmentReflections.PROBE_RESOLUTION);
        // Traced values: volume 0.25 passes straight through. Resolution 2 is the third entry,
        // 2560 wide. Vsync false gives 0. Sensitivity 0.6 is squared and scaled by 11, 0.36 × 11 =
        // 3.96.
        Assert.Equal((0.25f, 30, 2560, 8, 0, 100f, 0.6f * 0.6f * 11f, 512), applied);

        // AudioListener.volume is set back to 1 before the next run, so the 0.25 seen afterwards
        // can only come from the save file in dir.
        AudioListener.volume = 1f;
        Play.Start(dir);
        Assert.Equal(0.25f, AudioListener.volume);
        Assert.Equal(2, Save.Data.resolution);
    }

    [Fact]
    public void SavedResolutionBeyondThisDisplayIsClamped()
    {
        var dir = Directory.CreateTempSubdirectory().FullName;
        Play.Start(dir);
        // Index 9 is beyond the three listed resolutions, so loading clamps it to 2, the last
        // index.
        Save.Data.resolution = 9;
        Save.SaveToFile();
        Play.Start(dir);
        Assert.Equal(2, Save.Data.resolution);
    }

    [Fact]
    public void UnreadableSaveFileGivesTheDefaults()
    {
        var dir = Directory.CreateTempSubdirectory().FullName;
        // Three bytes are not a readable save, so loading falls back to the defaults, resolution 1
        // being 1920x1080.
        File.WriteAllBytes(Path.Combine(dir, "save.dat"), new byte[] { 1, 2, 3 });
        Play.Start(dir);
        Assert.Equal((1f, 0.30151135f, 1), (Save.Data.volume, Save.Data.sensitivity, Save.Data.resolution));
    }

    [Fact]
    public void PauseKeyTogglesHalfASecondApartAndStopsTime()
    {
        var host = Play.Level();
        host.Run("wait 0.5");
        // 125 seconds = 2 × 60 + 5, hence "2 minutes and 5 seconds".
        Save.lastSaveTime = DateTime.Now.Ticks - 125 * TimeSpan.TicksPerSecond;
        Assert.Contains("Paused Last save 2 minutes and 5 seconds ago.", host.Run("press pause"));
        Assert.Equal((0f, false), (Time.timeScale, Player.player.look.enabled));
        // A second toggle right after the first is ignored and time stays stopped. The later
        // toggle counts only after half a second has passed at timeScale 0, so that gap runs on a
        // clock that keeps going while paused.
        host.Do("release pause", "press pause", "release pause");
        Assert.Equal(0f, Time.timeScale);
        host.Do("wait 0.5", "press pause", "release pause");
        Assert.Equal((1f, true), (Time.timeScale, Player.player.look.enabled));
    }

    [Fact]
    public void PauseMenuResumesOpensOptionsUnstucksAndQuits()
    {
        var host = Play.Level();
        host.Walk(1, 0.5f);
        // With no save yet, Unstuck puts the body back at z 0. After the save point at the start,
        // it does the same from the pause menu.
        host.Do("press pause", "release pause", "call OnUnstuckClick");
        Assert.Equal(0f, Play.Body.z);
        host.Run("call SavePoint start");
        host.Walk(1, 0.5f);
        host.Do("wait 0.5", "press pause", "release pause");
        Assert.Contains("resolution", host.Run("call OnOptionsClick"));
        Assert.Contains("\"resume\"", host.Run("call OnOptionsBack"));
        Assert.DoesNotContain("\"resume\"", host.Run("call OnResumeClick"));
        Assert.Equal(1f, Time.timeScale);

        host.Do("wait 0.5", "press pause", "release pause", "call OnUnstuckClick");
        Assert.Equal(0f, Play.Body.z);
        host.Do("press pause", "release pause");
        Assert.StartsWith("[0 MainMenu]", host.Run("call OnQuitClick"));
    }
}
