// Plain stand-in for the Unity engine's runtime: time driven by the host's frame steps, the
// application, the screen, audio, scenes from the host's build list, and the scripts' attributes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale = 1f;
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static float realtimeSinceStartup { get; private set; }

        internal static void Advance(float dt)
        {
            deltaTime = dt * timeScale;
            time += deltaTime;
            realtimeSinceStartup += dt;
        }
    }

    public static class Application
    {
        public static string persistentDataPath = "";
        public static int targetFrameRate = -1;
        public static event Action quitting;
        public static void Quit() { quitting?.Invoke(); }
    }

    public struct Resolution
    {
        public int width, height, refreshRate;
    }

    /// <summary>The host sets the display's resolutions and the current one.</summary>
    public static class Screen
    {
        public static Resolution[] resolutions = new Resolution[0];
        public static Resolution currentResolution;
        public static int width => currentResolution.width;
        public static int height => currentResolution.height;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            currentResolution.width = width;
            currentResolution.height = height;
        }
    }

    public class AudioSource : Behaviour
    {
        /// <summary>The stand-in's speaker: every source that started playing, for the host to hear.</summary>
        public static readonly List<AudioSource> played = new List<AudioSource>();
        public float volume = 1f, pitch = 1f;
        public void Play() { played.Add(this); }
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
    }

    public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    public class SpaceAttribute : Attribute { public SpaceAttribute(float height) { } }
    public class ColorUsageAttribute : Attribute { public ColorUsageAttribute(bool showAlpha, bool hdr) { } }
    public class HideInInspector : Attribute { }
    public class SerializeField : Attribute { }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
        public string name;
    }

    public static class SceneManager
    {
        /// <summary>The host's build settings: each scene's name and what builds it.</summary>
        public static readonly List<(string name, Action build)> buildList = new List<(string, Action)>();
        static Scene active = new Scene { buildIndex = -1, name = "" };
        static int pending = -1;

        public static Scene GetActiveScene() => active;
        public static void LoadScene(int sceneBuildIndex) { pending = sceneBuildIndex; }
        public static void LoadScene(string sceneName) { pending = buildList.FindIndex(s => s.name == sceneName); }

        /// <summary>At the end of the frame the scene's objects give way to the loaded scene's.</summary>
        internal static void LoadPending()
        {
            if (pending < 0) return;
            int index = pending;
            pending = -1;
            Engine.Clear();
            active = new Scene { buildIndex = index, name = buildList[index].name };
            buildList[index].build();
        }
    }
}
