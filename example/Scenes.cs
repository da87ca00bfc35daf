// The build list's scenes, built in code because scene files are not in the repository; art is left
// out, so things are named boxes. Lengths are in metres; the player starts at the origin facing +z.
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using PriviRex;

public static class Scenes
{
    static Host host;

    public static void Register(Host h)
    {
        host = h;
        SceneManager.buildList.Clear();
        SceneManager.buildList.Add(("MainMenu", MainMenu));
        SceneManager.buildList.Add(("Level", Level));
        SceneManager.buildList.Add(("Sinkhole", Sinkhole));
        SceneManager.buildList.Add(("Blank", () => { }));
        SceneManager.buildList.Add(("ForestNight", ForestNight));
        SceneManager.buildList.Add(("Credits", () => { }));
    }

    static InputActionReference Ref(string action) => InputActionReference.Create(host.actions[action]);

    /// <summary>Without a parent it is a scene's root, kept inactive until the scene is built.</summary>
    static GameObject Node(string name, GameObject parent, float x = 0f, float y = 0f, float z = 0f)
    {
        var go = new GameObject(name);
        if (parent == null) go.SetActive(false);
        else go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    static GameObject Box(string name, GameObject parent, Vector3 position, Vector3 size, bool trigger = false)
    {
        var go = Node(name, parent, position.x, position.y, position.z);
        var box = go.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = trigger;
        return go;
    }

    static T Ui<T>(string name, GameObject parent) where T : Component
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent.transform, false);
        return go.AddComponent<T>();
    }

    static Text Label(string name, GameObject parent, string text)
    {
        var t = Ui<Text>(name, parent);
        t.text = text;
        return t;
    }

    static void MainMenu()
    {
        var root = Node("MainMenu", null);
        // Built before the menu, so OptionsMenu.Awake has loaded the save before MainMenu hides it.
        var options = Options(root);
        var title = Label("title", root, "Main Menu").gameObject;
        var buttons = Ui<RectTransform>("buttons", root).gameObject;
        var play = Label("play", buttons, "play");
        var load = Label("load", buttons, "load").gameObject;
        load.SetActive(false);
        foreach (var b in new[] { "credits", "options", "quit" }) Label(b, buttons, b);
        var menu = Node("menu", root).AddComponent<MainMenu>();
        menu.options = options;
        menu.mainMenu = buttons;
        menu.title = title;
        menu.loadBtn = load;
        menu.playTxt = play;
        menu.firstSelected = play.gameObject.AddComponent<Selectable>();
        root.SetActive(true);
    }

    static GameObject Options(GameObject parent)
    {
        var options = Ui<OptionsMenu>("options", parent);
        var panel = options.gameObject;
        options.resolution = Ui<Dropdown>("resolution", panel);
        options.framerate = Ui<Dropdown>("framerate", panel);
        options.antiAliasing = Ui<Dropdown>("antiAliasing", panel);
        foreach (var row in new[] { "off", "2x", "4x", "8x" }) options.antiAliasing.options.Add(new Dropdown.OptionData(row));
        options.vsync = Ui<Toggle>("vsync", panel);
        options.volume = Ui<Slider>("volume", panel);
        options.fieldOfView = Ui<Slider>("fieldOfView", panel);
        options.reflections = Ui<Slider>("reflections", panel);
        options.sensitivity = Ui<Slider>("sensitivity", panel);
        options.firstSelected = options.resolution;
        Label("back", panel, "back");
        return panel;
    }

    static void ForestNight()
    {
        var root = Node("ForestNight", null);
        var cam = Node("camera", root, 0f, 1.6f, 0f);
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        var night = Node("cutscene", root).AddComponent<ForestNight>();
        night.meteor = Node("meteor", root, 0f, 50f, 1000f).transform;
        night.slight = Node("light", root, 0f, 50f, 1000f).transform;
        night.bottle = Node("bottle", cam).transform;
        night.rumble = Node("rumble", root).AddComponent<AudioSource>();
        night.sipSfx = Node("sip", cam).AddComponent<AudioSource>();
        root.SetActive(true);
    }

    static void PlayerRig(GameObject root)
    {
        // The stand-in's bodies pass through the ground, so the player's does not fall.
        var body = Box("body", root, new Vector3(0f, 1f, 0f), new Vector3(1f, 2f, 1f));
        body.tag = "Player";
        var rbody = body.AddComponent<Rigidbody>();
        rbody.useGravity = false;
        rbody.constraints = RigidbodyConstraints.FreezeRotation;
        body.AddComponent<PlatformMovement>();
        body.AddComponent<PlatformMovementInput>().moveAction = Ref("move");

        var cam = Node("camera", body, 0f, 0.6f, 0f);
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>().backgroundColor = new Color(0.25f, 0.25f, 0.25f);
        cam.AddComponent<AudioListener>();
        cam.AddComponent<MainAudioListener>();
        cam.AddComponent<LookInput>().lookAction = Ref("look");
        cam.AddComponent<PlayerInteraction>().actions = new[] { Ref("interact") };
        cam.AddComponent<AutoExposure>();
        var step = cam.AddComponent<FootstepAudio>();
        step.stepSfx = Node("step", cam).AddComponent<AudioSource>();

        var hud = Ui<RectTransform>("hud", root).gameObject;
        var player = cam.AddComponent<Player>();
        player.step = step;
        player.pause = Ref("pause");
        player.owSfx = Node("ow", cam).AddComponent<AudioSource>();
        player.heartPrefab = Ui<Image>("heart", Ui<RectTransform>("hearts", hud).gameObject).gameObject;
        player.interactionText = Label("interaction", hud, "");
        player.onscreenText = Label("onscreen", hud, "");
        player.overlayImage = Ui<Image>("overlay", hud);
        player.bloodSplat = Ui<Image>("blood", hud);
        player.interactionText.gameObject.SetActive(false);
        player.overlayImage.gameObject.SetActive(false);
        player.bloodSplat.gameObject.SetActive(false);

        var pause = Ui<InGameMenu>("pause", hud);
        pause.gameObject.SetActive(false);
        pause.menu = Ui<RectTransform>("menu", pause.gameObject).gameObject;
        pause.firstSelected = Label("resume", pause.menu, "resume").gameObject.AddComponent<Selectable>();
        foreach (var b in new[] { "options", "unstuck", "quit" }) Label(b, pause.menu, b);
        pause.options = Options(pause.gameObject);
        pause.lastSave = Label("lastSave", pause.gameObject, "");
        player.pauseMenu = pause.gameObject;
    }

    static HoldableItem Item(string name, GameObject parent, Vector3 position, bool resets)
    {
        var go = Box(name, parent, position, Vector3.one * 0.5f);
        var body = go.AddComponent<Rigidbody>();
        body.useGravity = false;
        var item = go.AddComponent<HoldableItem>();
        item.interactionRange = 3f;
        item.cooldownTime = 1f;
        item.toggleKinematic = body;
        item.resets = resets;
        item.holdPosition = new Vector3(0.4f, -0.4f, 0.8f);
        return item;
    }

    /// <summary>The item is placed a little towards the player's start, where it can be seen again.</summary>
    static void Spot(string name, GameObject parent, Vector3 position, HoldableItem wants, string hint)
    {
        var spot = Box(name, parent, position, Vector3.one * 0.5f).AddComponent<PlaceableItem>();
        spot.requiredItem = wants;
        spot.requiredText = hint;
        spot.interactionRange = 3f;
        var toStart = new Vector3(-position.x, 0f, -position.z).normalized * 0.5f;
        spot.placeTransform = Node("place", spot.gameObject, toStart.x, 0f, toStart.z).transform;
    }

    static void Level()
    {
        var root = Node("Level", null);
        Box("ground", root, new Vector3(0f, -0.5f, 0f), new Vector3(100f, 1f, 100f));
        PlayerRig(root);
        // Ahead, to the right, to the left and behind the start, all at eye height.
        Box("potatoes", root, new Vector3(0f, 1.6f, 2.5f), Vector3.one * 0.6f).AddComponent<HealingPotatoes>();
        var lantern = Item("lantern", root, new Vector3(2.5f, 1.6f, 0f), true);
        Spot("pedestal", root, new Vector3(-2.5f, 1.6f, 0f), lantern, "A lantern would stand here.");
        Spot("altar", root, new Vector3(0f, 1.6f, -2.5f), Item("gem", root, new Vector3(-8f, 0.2f, -8f), false), "Something round fits here.");

        // The bug waits 12 m ahead; its trigger reaches from 9 to 15 m.
        var bug = Box("bug", root, new Vector3(0f, 0.2f, 12f), new Vector3(6f, 4f, 6f), true);
        var spider = bug.AddComponent<Spider>();
        spider.legs = new Transform[4];
        for (int i = 0; i < 4; i++) spider.legs[i] = Node("leg" + i, bug).transform;
        spider.enabled = false;
        var faceBug = bug.AddComponent<FaceBug>();
        faceBug.jumpSpeed = 8f;
        faceBug.velocityPrediction = 0.5f;

        // The ruin behind the start shows only while the camera is in its volume.
        var volume = Node("ruinVolume", root, 0f, 1f, -10f);
        volume.transform.localScale = new Vector3(8f, 4f, 8f);
        volume.AddComponent<CullingVolume>().objects = new[] { Node("ruin", root, 0f, 1f, -12f) };

        var probe = Node("probe", root, 5f, 2f, 5f);
        probe.AddComponent<ReflectionProbe>();
        probe.AddComponent<RealtimeEnvironmentReflections>();

        // A brook behind a wall to the right.
        Box("wall", root, new Vector3(5f, 1.5f, 0f), new Vector3(0.5f, 3f, 4f));
        var brook = Node("brook", root, 8f, 1f, 0f);
        brook.AddComponent<AudioSource>();
        brook.AddComponent<AudioOcclusion>();

        Box("exit", root, new Vector3(0f, 1f, 30f), new Vector3(4f, 4f, 1f), true).AddComponent<LoadSceneTrigger>().sceneName = "Sinkhole";
        root.SetActive(true);
    }

    static void Sinkhole()
    {
        // Player.FallInSinkhole muted the audio on the way down; this scene turns it back on.
        ApplySettings.Volume();
        var root = Node("Sinkhole", null);
        Box("ground", root, new Vector3(0f, -0.5f, 0f), new Vector3(100f, 1f, 100f));
        PlayerRig(root);

        // The prefab waits under an inactive holder, so only its copies fall.
        var prefabs = Node("prefabs", root);
        prefabs.SetActive(false);
        var rock = Box("rock", prefabs, Vector3.zero, Vector3.one);
        rock.AddComponent<Rigidbody>();
        rock.AddComponent<FallingRock>();
        var spawner = Node("rocks", root, 0f, 8f, 3f);
        spawner.transform.localScale = new Vector3(4f, 1f, 4f);
        var rocks = spawner.AddComponent<FallingRocks>();
        rocks.prefabs = new[] { rock };
        rocks.spawnRate = 0.5f;
        rocks.rumbling = spawner.AddComponent<AudioSource>();

        var exit = Box("exit", root, new Vector3(0f, 1f, 15f), new Vector3(4f, 4f, 1f), true).AddComponent<LoadSceneTrigger>();
        exit.sceneName = "";
        exit.sceneId = 5;
        root.SetActive(true);
    }
}
