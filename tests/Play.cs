using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The game's statics and the engine's are shared, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the host program as a player would, with the game's statics as a new run has them.</summary>
static class Play
{
    public static Host Start(string dir = null)
    {
        Save.Data = new Save();
        Save.Initialized = false;
        Save.lastSaveTime = -1;
        Player.loadedSave = -2;
        Player.respawning = false;
        Time.timeScale = 1f;
        AudioSource.played.Clear();
        return new Host(dir ?? Directory.CreateTempSubdirectory().FullName);
    }

    /// <summary>The level as a new game reaches it, without sitting through the cutscene.</summary>
    public static Host Level(string dir = null, int scene = 1)
    {
        var host = Start(dir);
        Player.loadedSave = -1;
        SceneManager.LoadScene(scene);
        host.Wait(2 * Host.Frame);
        return host;
    }

    /// <summary>Runs the commands and answers with the last status.</summary>
    public static string Do(this Host host, params string[] commands)
    {
        string status = null;
        foreach (var c in commands) status = host.Run(c);
        return status;
    }

    /// <summary>Turns by x degrees a frame for 30 frames: x 3 is a quarter turn to the right.</summary>
    public static void Turn(this Host host, float x)
    {
        host.actions["look"].value = new Vector2(x, 0f);
        host.Wait(0.5f);
        host.actions["look"].value = Vector2.zero;
    }

    public static void Walk(this Host host, float y, float seconds) => host.Do($"press move 0 {y}", $"wait {seconds}", "release move");

    public static T Find<T>(string name = null) where T : Component =>
        Object.FindObjectsOfType<T>().FirstOrDefault(c => name == null || c.gameObject.name == name);

    public static int Sounds(string name) => AudioSource.played.Count(a => a.gameObject.name == name);

    public static Vector3 Body => Player.player.rbody.transform.localPosition;
}
