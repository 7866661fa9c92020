// The host's part, in place of the Unity player and the scene and prefab assets: builds in code the
// assets, prefabs and two scenes that the scripts find, reference, load or instantiate (materials
// and clips are named placeholders), then runs the game from commands typed one a line.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;

public static class Example
{
    /// <summary>An optional first argument seeds Random.</summary>
    public static void Main(string[] args)
    {
        // With no argument Start gets null and Random keeps whatever generator it already has; a
        // first argument that is not an integer makes int.Parse throw before anything is built.
        Start(args.Length > 0 ? int.Parse(args[0]) : null);
        // Reading stops at the end of input, or as soon as a script or a click has called
        // Application.Quit, which sets Engine.HasQuit.
        for (string line; !Engine.HasQuit && (line = Console.ReadLine()) != null;)
        {
            Command(line.Trim());
        }
    }

    /// <summary>Registers the assets and scenes, then runs the menu's first frame.</summary>
    public static void Start(int? seed)
    {
        // Reset empties Objects, Assets and Scenes, so calling Start again, as the tests do before
        // each game, rebuilds everything instead of adding a second copy.
        Engine.Reset();
        if (seed is int value)
        {
            UnityEngine.Random.InitState(value);
        }
        // These materials carry their colour under "_EmissionColor". The Package prefab loads
        // "package_geren" by that exact name, so the two spellings must stay the same.
        foreach (var (name, color) in new[] { ("package_geren", Color.green), ("package_red", Color.red), ("package_yellow", Color.yellow), ("package_magenta", Color.magenta) })
        {
            var material = new Material { name = name };
            material.SetColor("_EmissionColor", color);
            Asset(material);
        }
        foreach (var name in new[] { "lang_c", "lang_cs", "lang_cpp", "lang_java", "lang_python", "skybox" })
        {
            Asset(new Material { name = name });
        }
        // The Game scene loads these clips by name for its music source and for the serialized
        // fields of GameManager and SFXEmitter.
        foreach (var name in new[] { "music", "defeat", "move", "deploy", "machine" })
        {
            Asset(new AudioClip { name = name });
        }

        // Prefab stores a build function, not a finished object. Instantiate runs the lambda on a
        // fresh GameObject, so every instance gets components of its own.
        Prefab("Player", player =>
        {
            player.AddComponent<BallController>();
            player.AddComponent<MeshRenderer>();
        });
        Prefab("Package", package =>
        {
            package.AddComponent<Package>();
            package.AddComponent<Jumper>();
            // The Box is a child of the package, so its Animation can shift the Box's
            // localPosition while the package itself keeps its place.
            var box = Child(package, "Box");
            box.AddComponent<MeshRenderer>().material = Load<Material>("package_geren");
            box.AddComponent<BoxCollider>();
            box.AddComponent<BoxAnimationReceiver>();
            var animation = box.AddComponent<Animation>();
            // Each jump moves the Box 6 along z in 0.5 s, the distance between two lanes.
            // jump_left goes +6, toward lane -1 at z 6, and jump_right goes -6. EmitSparks fires
            // at 0.45 s, just before JumpEnd at the clip's end.
            animation.clips["jump_left"] = Jump(6);
            animation.clips["jump_right"] = Jump(-6);
            Child(box, "Caption").AddComponent<MeshRenderer>();
        });
        Prefab("Machine", machine =>
        {
            var animation = machine.AddComponent<Animation>();
            // Animation sends an event once its time passes the event's time, including a time
            // equal to the clip length. So OnAnimationCompleted at 2 s is sent on the frame the
            // clip finishes.
            animation.clips["machine_catch_down"] = new AnimationClip { length = 2, events = new[] { (0.5f, "OnCatchObject"), (1.5f, "OnDropObject"), (2f, "OnAnimationCompleted") } };
            // The tests reach this renderer by the same Base/RingAxis/Ring path to read the
            // machine's colour.
            var ring = Child(Child(Child(machine, "Base"), "RingAxis"), "Ring");
            ring.AddComponent<MeshRenderer>().material = new Material { name = "ring" };
            ring.AddComponent<BRALAZO_Rotator>();
            // The detector sits at (0, 1, 2.2) from the machine. Machines at z -8.2, -2.2 or 3.8
            // therefore put it on the lanes at -6, 0 and 6, and a machine at y -1 puts it at y 0.
            var detector = Child(machine, "Detector", new Vector3(0, 1, 2.2f));
            detector.AddComponent<MacineProximityDetector>();
            detector.AddComponent<BoxCollider>();
            // ProximityDetector is a private serialized field, so it is set by reflection, and
            // only after the detector exists.
            Serialize(machine.AddComponent<Machine>(), "ProximityDetector", detector.transform);
        });
        Prefab("NightlyReleaseSign", sign =>
        {
            sign.AddComponent<CheckpointParticles>();
            sign.AddComponent<ParticleSystem>();
            // One lane object for each ball lane (z -6, 0, 6), 2 below the sign. A sign at y 2
            // puts the lanes at y 0, the packages' height.
            foreach (var z in new[] { -6, 0, 6 })
            {
                var lane = Child(sign, "Lane", new Vector3(0, -2, z));
                lane.AddComponent<CheckpointLane>();
                lane.AddComponent<MeshRenderer>();
            }
        });
        Prefab("Sparks", sparks =>
        {
            sparks.AddComponent<Sparks>();
            sparks.AddComponent<ParticleSystem>();
        });
        // One prefab per digit, named digit_0 to digit_9. Each closes over the material made in
        // its own iteration, so every instance of one digit shares a single Material.
        for (int digit = 0; digit < 10; ++digit)
        {
            var material = new Material { name = $"digit_{digit}" };
            Prefab(material.name, number => number.AddComponent<MeshRenderer>().material = material);
        }

        // The list order gives the build indices: Menu is 0 and Game is 1. LoadScene only marks a
        // pending load, and the following Frame builds the menu and runs its Starts.
        Engine.Scenes.Add(Menu);
        Engine.Scenes.Add(Game);
        SceneManager.LoadScene(0);
        Engine.Frame();
    }

    private static void Menu()
    {
        var menu = new GameObject("Menu").AddComponent<MenuUIController>();
        menu.startButton = new GameObject("Start").AddComponent<Button>();
        menu.exitButton = new GameObject("Exit").AddComponent<Button>();
        var video = new GameObject("Video");
        var stream = video.AddComponent<streamVideo>();
        stream.rawImage = video.AddComponent<RawImage>();
        stream.videoPlayer = video.AddComponent<VideoPlayer>();
    }

    private static void Game()
    {
        var manager = new GameObject("GameManager");
        var game = manager.AddComponent<GameManager>();
        // These are the starting intervals; the tests see the package and machine spacings drop
        // below them (9.9, 9.8) once the game has run.
        game.DistanceBetweenPackages = 10;
        game.MachineDeltaTime = 10;
        game.CheckpointDeltaTime = 15;
        Serialize(game, "DefeatClip", Load<AudioClip>("defeat"));
        var music = manager.AddComponent<AudioSource>();
        music.clip = Load<AudioClip>("music");
        music.loop = true;
        // In this host, Play only prints "(sound: music)".
        music.Play();

        var camera = new GameObject("Camera");
        camera.AddComponent<Camera>();
        var follow = camera.AddComponent<CameraFollow>();
        // An offset of -10 along x and 5 up places the camera behind and above whatever it
        // follows.
        Serialize(follow, "followOffset", new Vector3(-10, 5, 0));
        Serialize(follow, "followSpeed", 5f);

        var sfx = new GameObject("SFX");
        var emitter = sfx.AddComponent<SFXEmitter>();
        Serialize(emitter, "MoveSound", Load<AudioClip>("move"));
        Serialize(emitter, "DeploySound", Load<AudioClip>("deploy"));
        Serialize(emitter, "MachineSound", Load<AudioClip>("machine"));
        // The tests expect every SFX clip to be played through this one source.
        sfx.AddComponent<AudioSource>();

        var ui = new GameObject("UI").AddComponent<UIController>();
        ui.pauseMenuCanvas = Child(ui.gameObject, "PauseMenu");
        ui._pauseMenuExitButton = Child(ui.pauseMenuCanvas, "PauseExit").AddComponent<Button>();
        ui._pauseMenuResumeButton = Child(ui.pauseMenuCanvas, "Resume").AddComponent<Button>();
        // The pause and end canvases start inactive, so GameObject.Find, and with it Click, cannot
        // reach their buttons until UIController activates them.
        ui.pauseMenuCanvas.SetActive(false);
        ui.endGameCanvas = Child(ui.gameObject, "EndMenu");
        ui._endGameMenuExitButton = Child(ui.endGameCanvas, "EndExit").AddComponent<Button>();
        ui._endGameMenuRestartButton = Child(ui.endGameCanvas, "Restart").AddComponent<Button>();
        ui.endScoreText = Child(ui.endGameCanvas, "EndScore").AddComponent<TextMeshProUGUI>();
        ui.endGameCanvas.SetActive(false);
        ui.scoreCanvas = Child(ui.gameObject, "ScoreCanvas");
        ui.gameScoreText = Child(ui.scoreCanvas, "GameScore").AddComponent<TextMeshProUGUI>();

        new GameObject("Score").AddComponent<ParticleNumbers>().transform.position = new Vector3(0, 6, 0);
        // The belt stays 20 ahead along x of the controlled object. A package at x 5 puts the belt
        // at x 25.
        Serialize(new GameObject("Belt").AddComponent<InfiniteBelt>(), "XOffset", 20f);
        RenderSettings.skybox = Load<Material>("skybox");
    }

    /// <summary>A KeyCode name, wait S, click NAME or show.</summary>
    public static void Command(string line)
    {
        // The limit of 2 keeps everything after the first space as one word, so a button name may
        // contain spaces. An empty line gives [""], which matches nothing and prints the help.
        string[] words = line.Split(' ', 2);
        if (Enum.TryParse(words[0], out KeyCode key))
        {
            // Enum.TryParse also accepts the enum's numeric values as text. The key is down for
            // this one frame only, because Engine clears the keys at the end of the frame.
            Engine.Frame(key);
        }
        else if (words[0] == "wait" && words.Length == 2)
        {
            // Invariant culture makes "0.5" parse the same in every locale. A malformed number
            // throws out of Command.
            Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
        }
        else if (words[0] == "click" && words.Length == 2)
        {
            Click(words[1]);
        }
        else if (words[0] == "show")
        {
            // A null parent starts the tree at the root objects.
            Show(null, "");
        }
        else
        {
            Console.WriteLine("Commands: LeftArrow, RightArrow, Space, P, A, D, C, wait S, click NAME, show");
        }
    }

    public static void Wait(float seconds)
    {
        // The frame count is the seconds divided by 1/60 and rounded: wait 2.6 gives 156 frames
        // and wait 0.5 gives 30. While paused the frames still run, only with a deltaTime of 0.
        for (int frame = 0; frame < Math.Round(seconds / Engine.Step) && !Engine.HasQuit; ++frame)
        {
            Engine.Frame();
        }
    }

    /// <summary>Clicks the active button of that name.</summary>
    public static void Click(string name) => GameObject.Find(name)?.GetComponent<Button>()?.onClick.Invoke();

    /// <summary>Prints the active objects as a tree, with world position and material name or text.</summary>
    private static void Show(Transform parent, string indent)
    {
        // Only active objects are listed, and recursion enters only listed objects, so an inactive
        // object hides its whole subtree.
        foreach (var obj in Engine.Objects.Where(o => o.activeSelf && o.transform.parent == parent).ToList())
        {
            Vector3 p = obj.transform.position;
            // A renderer's material name comes before text. An object with neither prints nothing
            // after its position.
            string look = obj.GetComponent<Renderer>()?.material?.name ?? obj.GetComponent<TextMeshProUGUI>()?.text;
            // The format "0.##" drops trailing zeros: 6 prints as "6" and 9.875 as "9.88".
            Console.WriteLine($"{indent}{obj.name} ({p.x:0.##}, {p.y:0.##}, {p.z:0.##}) {look}");
            Show(obj.transform, indent + "  ");
        }
    }

    /// <summary>
    /// Gives null for a name that was never registered or for an asset of another type.
    /// </summary>
    private static T Load<T>(string name) where T : UnityEngine.Object => Resources.Load<T>(name);

    /// <summary>
    /// Assets are keyed by name only, so a later asset with the same name replaces the earlier one.
    /// </summary>
    private static void Asset(UnityEngine.Object asset) => Engine.Assets[asset.name] = asset;

    /// <summary>A prefab: the code that builds one instance of that name.</summary>
    private static void Prefab(string name, Action<GameObject> build) => Engine.Assets[name] = GameObject.Prefab(name, build);

    private static GameObject Child(GameObject parent, string name, Vector3 localPosition = default)
    {
        var child = new GameObject(name);
        // Setting the parent keeps the world position, which here is the origin. The local
        // position must therefore be assigned afterwards to place the child relative to its
        // parent.
        child.transform.parent = parent.transform;
        child.transform.localPosition = localPosition;
        return child;
    }

    /// <summary>
    /// Half a second for a whole lane change; z is the total shift along the lane axis.
    /// </summary>
    private static AnimationClip Jump(float z) =>
        new() { length = 0.5f, offset = new Vector3(0, 0, z), events = new[] { (0.45f, "EmitSparks"), (0.5f, "JumpEnd") } };

    /// <summary>Sets a private [SerializeField] field, as Unity's serializer does.</summary>
    private static void Serialize(object script, string field, object value) =>
        script.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(script, value);
}
