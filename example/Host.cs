// The host program plays the engine's part for the game: it holds the build list of scenes (built in
// code by Scenes), the display, the input devices and the save folder, runs the frame loop at 60
// frames a second and takes typed commands, printing after each what a player would see and hear.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class Host
{
    public const float Frame = 1f / 60f;
    public readonly Dictionary<string, InputAction> actions = new Dictionary<string, InputAction>();
    public bool quit;

    public Host(string dataPath)
    {
        // Seeded, so that the same commands play the same game.
        Random.InitState(1);
        Application.persistentDataPath = dataPath;
        Application.quitting += () => quit = true;
        Screen.resolutions = new[] { Res(1280, 720, 60), Res(1280, 720, 144), Res(1920, 1080, 60), Res(1920, 1080, 144), Res(2560, 1440, 60) };
        Screen.currentResolution = Screen.resolutions[2];
        var asset = ScriptableObject.CreateInstance<InputActionAsset>();
        foreach (var (name, key) in new[] { ("move", "WASD"), ("look", "Mouse"), ("interact", "E"), ("pause", "Esc") })
            actions[name] = new InputAction(asset, key);
        Scenes.Register(this);
        SceneManager.LoadScene(0);
        Engine.Step(Frame);
        Engine.Step(Frame);
    }

    static Resolution Res(int width, int height, int refreshRate) => new Resolution { width = width, height = height, refreshRate = refreshRate };

    /// <summary>Runs one command, then a frame unless it waited, and answers with the status.</summary>
    public string Run(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (words[0])
            {
                case "call":
                    Call(words[1], words.Skip(2).ToArray());
                    break;
                case "press":
                    actions[words[1]].value = new Vector2(words.Length > 2 ? Float(words[2]) : 1f, words.Length > 3 ? Float(words[3]) : 0f);
                    break;
                case "release":
                    actions[words[1]].value = Vector2.zero;
                    break;
                case "wait":
                    Wait(Float(words[1]));
                    return Status();
                default:
                    return "commands: call METHOD [ARG...] | press ACTION [X [Y]] | release ACTION | wait SECONDS; actions: " + string.Join(", ", actions.Keys);
            }
        }
        catch (Exception e)
        {
            return "? " + (e.InnerException ?? e).Message;
        }
        int scene = SceneManager.GetActiveScene().buildIndex;
        Engine.Step(Frame);
        // A loaded scene is seen once its scripts have started, a frame later.
        if (SceneManager.GetActiveScene().buildIndex != scene) Engine.Step(Frame);
        return Status();
    }

    public void Wait(float seconds)
    {
        for (int i = Mathf.RoundToInt(seconds * 60f); i > 0 && !quit; i--) Engine.Step(Frame);
    }

    /// <summary>Calls the method on the scene's component that has it, as a button or a scene event does.</summary>
    void Call(string method, string[] args)
    {
        foreach (var c in Object.FindObjectsOfType<MonoBehaviour>())
        {
            var m = c.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.Instance);
            if (m == null || m.GetParameters().Length != args.Length) continue;
            m.Invoke(c, m.GetParameters().Select((p, i) => Parse(args[i], p.ParameterType)).ToArray());
            return;
        }
        throw new KeyNotFoundException("nothing in the scene answers " + method);
    }

    /// <summary>A vector is written x,y,z; a rotation as its Euler angles.</summary>
    static object Parse(string s, Type type)
    {
        if (type == typeof(string)) return s;
        if (type == typeof(bool)) return bool.Parse(s);
        if (type == typeof(int)) return int.Parse(s);
        if (type == typeof(float)) return Float(s);
        var v = s.Split(',').Select(Float).ToArray();
        return type == typeof(Quaternion) ? Quaternion.Euler(v[0], v[1], v[2]) : (object)new Vector3(v[0], v[1], v[2]);
    }

    static float Float(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    public string Status()
    {
        var scene = SceneManager.GetActiveScene();
        var parts = new List<string> { $"[{scene.buildIndex} {scene.name}]" };
        var player = Player.player;
        if (player != null)
        {
            parts.Add("hearts " + Object.FindObjectsOfType<Image>().Count(i => i.gameObject.name.StartsWith("heart")));
            if (player.bloodSplat.gameObject.activeInHierarchy) parts.Add("blood");
            if (player.overlayImage.gameObject.activeInHierarchy) parts.Add("overlay " + player.overlayImage.color.a.ToString("0.00"));
            if (player.holding != null) parts.Add("holding " + player.holding.gameObject.name);
        }
        foreach (var t in Object.FindObjectsOfType<Text>())
            if (t.text.Length > 0) parts.Add("\"" + t.text.Replace("\n", " ") + "\"");
        foreach (var d in Object.FindObjectsOfType<Dropdown>())
            parts.Add(d.gameObject.name + " " + (d.value < d.options.Count ? d.options[d.value].text : "-"));
        foreach (var s in Object.FindObjectsOfType<Slider>())
            parts.Add(s.gameObject.name + " " + s.value.ToString("0.00", CultureInfo.InvariantCulture));
        foreach (var t in Object.FindObjectsOfType<Toggle>())
            parts.Add(t.gameObject.name + (t.isOn ? " on" : " off"));
        if (AudioSource.played.Count > 0)
            parts.Add("sounds: " + string.Join(", ", AudioSource.played.Select(a => a.gameObject.name)));
        AudioSource.played.Clear();
        return string.Join(" | ", parts);
    }
}
