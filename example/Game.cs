// The host's part of the game: builds in code the scene that the scripts look up, runs the
// engine loop on an input script read from standard input and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Sheepsh;

public static class Game
{
    /// <summary>The shepherd and the sheep of the scene last built, each with its pawn.</summary>
    public static readonly List<(GameObject body, Transform pawn)> Characters = new List<(GameObject, Transform)>();

    public static void Main()
    {
        // Invariant culture makes float.Parse in Play read '.' decimals and makes the F2 formats
        // in Screen print them, whatever the machine's locale.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        EngineLoop.Load(BuildScene);
        string line;
        // Reading stops at the end of input or once a frame calls Application.Quit, which clears
        // Running. A screen is printed only after lines that ran frames.
        while (EngineLoop.Running && (line = Console.ReadLine()) != null)
        {
            if (Play(line)) Console.Write(Screen());
        }
    }

    /// <summary>
    /// Runs one line of an input script: "N [Axis=value ...]" holds those axes for N frames,
    /// "click X Y" clicks mouse button 0 there for a frame, "key NAME" presses a key for a frame.
    /// Blank lines and comments (#) run nothing and give false.
    /// </summary>
    public static bool Play(string line)
    {
        // Everything from the first '#' is dropped and runs of spaces collapse, so "  50
        // Horizontal=1 # walk" gives the words 50 and Horizontal=1.
        string[] words = line.Split('#')[0].Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return false;
        Console.WriteLine("> " + string.Join(" ", words));
        int frames = 1;
        if (words[0] == "click")
        {
            Input.mouseButtonsDown.Add(0);
            // A click with fewer than two numbers throws here, and nothing above catches it, so
            // the program ends.
            Input.mousePosition = new Vector3(float.Parse(words[1]), float.Parse(words[2]), 0);
        }
        else if (words[0] == "key")
        {
            // Enum.Parse matches the name case-sensitively or takes a number; an unknown name
            // throws.
            Input.keysDown.Add(Enum.Parse<KeyCode>(words[1]));
        }
        else
        {
            // In this case the first word must be the frame count: "50 Horizontal=0.5" holds that
            // axis for 50 frames, which is one second of game time at the 0.02 s step.
            frames = int.Parse(words[0]);
            // Each further word is Name=value. A repeated name keeps its last value, and a word
            // without '=' throws.
            foreach (string[] axis in words.Skip(1).Select(w => w.Split('='))) Input.axes[axis[0]] = float.Parse(axis[1]);
        }
        for (int i = 0; i < frames && EngineLoop.Running; i++) EngineLoop.Step();
        // Clearing after the frames makes axes, clicks and keys last only for this line, so a
        // click or key is seen in exactly one Step.
        Input.axes.Clear();
        Input.mouseButtonsDown.Clear();
        Input.keysDown.Clear();
        return true;
    }

    /// <summary>The time, the game state, the active canvases' texts and the characters.</summary>
    public static string Screen()
    {
        // Time shows two decimals, so after 50 steps of 0.02 s a float sum just off 1 still prints
        // t=1.00.
        var screen = new StringBuilder($"t={Time.time:F2} {StartScreen.Instance.GetState()}{(EngineLoop.Running ? "" : " (quit)")}\n");
        foreach (string name in new[] { "GameStateCanvas_Start", "Canvas", "GameStateCanvas_End" })
        {
            // Find sees active objects only, so a hidden canvas gives no line.
            // GetComponentsInChildren also skips inactive children and lists a parent's texts
            // before its children's, as in "[GameStateCanvas_End] Time's up! | " and then the
            // score text.
            GameObject canvas = GameObject.Find(name);
            if (canvas != null) screen.AppendLine($"  [{name}] " + string.Join(" | ", canvas.GetComponentsInChildren<Text>().Select(t => t.text)));
        }
        foreach (var (body, pawn) in Characters)
        {
            var movement = body.GetComponent<CharacterMovement>();
            // Inactivity is checked first, so movement is not queried for a body that is off. Out
            // of control outranks grounded and falling.
            string mode = !body.activeInHierarchy ? "inactive" : movement.OutOfControl ? "out of control"
                : movement.isGrounded() ? "grounded" : "falling";
            screen.AppendLine($"  {body.name,-8} {body.transform.position} pawn {pawn.localPosition.y:F2} {mode}");
        }
        return screen.ToString();
    }

    /********************************************************************************************
    * The scene: a 64 m ground at the origin fenced by walls, the shepherd at z -10, the flock
    * around z -4 and the goal at z 8; the camera looks down the z axis from behind.
    ********************************************************************************************/
    public static void BuildScene()
    {
        // Layers are named before any character is built. Character looks its layer up by name and
        // throws for an unknown one, and LayerMask.GetMask silently leaves an unknown name out of
        // its mask.
        LayerMask.layers["Player"] = 8;
        LayerMask.layers["Sheep"] = 9;
        // The engine calls this again on every scene reload, so the list is emptied first or it
        // would keep the destroyed characters of the previous scene.
        Characters.Clear();

        // On an active object AddComponent wakes a script at once, so each script's Awake sees
        // only the objects and components made above it. Keep this order when moving lines.
        Make("WorldBootstrap", Vector3.zero).AddComponent<WorldBootstrap>().gameObject.AddComponent<InputTest>();

        GameObject camera = Make("Main Camera", new Vector3(0, 14, -26), tag: "MainCamera");
        // A 30° pitch from (0, 14, -26) aims nearly at the origin, which lies about 28° below the
        // horizontal from there (atan 14/26).
        camera.transform.localRotation = Quaternion.Euler(30, 0, 0);
        camera.AddComponent<Camera>();

        // A 1 m thick ground centred at y -0.5 has its top at y 0. The walls are centred 0.5 m
        // beyond its 32 m half-width, so their inner faces meet its edges. Being 66 m long, they
        // close the corners.
        GameObject ground = Make("Ground", new Vector3(0, -0.5f, 0), new Vector3(64, 1, 64));
        ground.AddComponent<RenderWaves>();
        foreach (var (position, scale) in new[] { (new Vector3(0, 1.5f, 32.5f), new Vector3(66, 4, 1)), (new Vector3(0, 1.5f, -32.5f), new Vector3(66, 4, 1)),
            (new Vector3(32.5f, 1.5f, 0), new Vector3(1, 4, 66)), (new Vector3(-32.5f, 1.5f, 0), new Vector3(1, 4, 66)) })
        {
            Make("Wall", position, scale).AddComponent<BoxCollider>();
        }

        Make("GameStuff", Vector3.zero);

        GameObject canvas = Make("Canvas", Vector3.zero, tag: "UI");
        GameObject counter = Make("SheepCounter", Vector3.zero, parent: canvas);
        counter.AddComponent<Text>();
        counter.AddComponent<AudioSource>();
        var sheepCounter = counter.AddComponent<UISheepCounter>();
        sheepCounter.scoreIncrease = Clip("score-up");
        sheepCounter.scoreDecrease = Clip("score-down");
        GameObject timer = Make("Timer", Vector3.zero, parent: canvas);
        timer.AddComponent<Text>();
        timer.AddComponent<UITimer>().SheepCounter = sheepCounter;

        Make("GameStateCanvas_Start", Vector3.zero).AddComponent<Text>().text = "Press A to start";
        GameObject end = Make("GameStateCanvas_End", Vector3.zero);
        Make("Title", Vector3.zero, parent: end).AddComponent<Text>().text = "Time's up!";
        Make("Score", Vector3.zero, parent: end).AddComponent<Text>();

        // Scaled 8 by 2 by 6 about (0, 1, 8), the trigger box spans x -4 to 4, y 0 to 2 and z 5 to
        // 11.
        GameObject goal = Make("FinishLocation", new Vector3(0, 1, 8), new Vector3(8, 2, 6));
        goal.AddComponent<BoxCollider>().isTrigger = true;
        var finish = goal.AddComponent<FinishLocation>();
        finish.timer = 30;
        // The local x values run from -0.3 to 0.3 (i = 1 gives 0.15 - 0.45) and are scaled by the
        // goal's width of 8, so the five lie at world x -2.4 to 2.4, y 1, z 8.
        finish._StaticSheep = Enumerable.Range(1, 5).Select(i => Make("StaticSheep" + i, new Vector3(i * 0.15f - 0.45f, 0, 0), parent: goal)).ToArray();
        // Hidden at once, so Find and the searches for active objects miss them until
        // SetActive(true).
        foreach (GameObject staticSheep in finish._StaticSheep) staticSheep.SetActive(false);

        GameObject startScreen = Make("StartScreen", Vector3.zero);
        startScreen.AddComponent<StartScreen>();
        startScreen.AddComponent<UIPlayerController>().ControllerIndex = 0;

        // At y 1.05 the bottom of the 2 m capsule sits 5 cm above the ground top at y 0.
        GameObject shepherd = Character("Shepherd", new Vector3(0, 1.05f, -10), "Player");
        var capsule = shepherd.AddComponent<CapsuleCollider>();
        capsule.radius = 0.5f;
        capsule.height = 2;
        shepherd.AddComponent<CharacterMovement>();
        shepherd.AddComponent<PlayerController>().ControllerIndex = 0;
        var player = shepherd.AddComponent<ShepherdPlayer>();
        // Set writes private fields by reflection. A misspelt name gives a null FieldInfo, and the
        // call then throws.
        Set(player, "ButtonActionX", ShepherdPlayer.EShepherdAction.Swoosh);
        Set(player, "ButtonActionY", ShepherdPlayer.EShepherdAction.Stomp);
        Set(player, "ButtonActionB", ShepherdPlayer.EShepherdAction.None);
        Set(player, "OnLandAction", ShepherdPlayer.EShepherdAction.Stomp);
        var audio = shepherd.AddComponent<ShepherdAudio>();
        audio.jumpSound = new[] { Clip("hup") };
        audio.landSound = new[] { Clip("thud"), Clip("grunt") };
        shepherd.AddComponent<ShepherdAnimationManager>();

        // Each sheep's 0.5 m sphere puts its bottom at y 1, so the flock starts 1 m up and falls.
        // The sheep stand 1.5 m apart in x, from -3 to 3.
        Vector3[] flock = { new Vector3(-3, 1.5f, -4), new Vector3(-1.5f, 1.5f, -2.5f), new Vector3(0, 1.5f, -4.5f), new Vector3(1.5f, 1.5f, -3), new Vector3(3, 1.5f, -4.5f) };
        for (int i = 0; i < flock.Length; i++)
        {
            GameObject sheep = Character("Sheep" + (i + 1), flock[i], "Sheep");
            sheep.AddComponent<SphereCollider>().radius = 0.5f;
            sheep.AddComponent<Sheep>().Name = "Sheep" + (i + 1);
            sheep.AddComponent<SheepController>();
            Set(sheep.AddComponent<CharacterMovement>(), "MaxSpeed", 4f);
            sheep.AddComponent<SheepAnimationManager>();
            var bleats = sheep.AddComponent<SheepAudioScript>();
            bleats.minBleatingTimer = 4;
            bleats.maxBleatingTimer = 9;
            bleats.bleating = new[] { Clip("baa"), Clip("meh") };
        }

        Make("Buoy", new Vector3(6, 0, -6)).AddComponent<FollowWave>();

        GameObject quad = Make("WavesQuad", new Vector3(0, 0.01f, 20), new Vector3(4, 1, 4));
        quad.AddComponent<MeshRenderer>();
        var shader = new ComputeShader { name = "Waves" };
        shader.kernels.Add("CSMain");
        quad.AddComponent<WavesGPU>().shader = shader;
    }

    // A character: tag and layer, a body that the stand-in does not move, a sound source and a
    // child pawn with an animator that rides the waves.
    static GameObject Character(string name, Vector3 position, string tagAndLayer)
    {
        GameObject body = Make(name, position, tag: tagAndLayer);
        body.layer = LayerMask.layers[tagAndLayer];
        body.AddComponent<Rigidbody>();
        body.AddComponent<AudioSource>();
        GameObject pawn = Make(name + "Pawn", Vector3.zero, parent: body);
        pawn.AddComponent<Animator>();
        pawn.AddComponent<PawnToWorld>();
        // Characters fill in build order, the shepherd first and then Sheep1 to Sheep5, and Screen
        // prints them in that order.
        Characters.Add((body, pawn.transform));
        return body;
    }

    static GameObject Make(string name, Vector3 position, Vector3? scale = null, GameObject parent = null, string tag = "Untagged")
    {
        var gameObject = new GameObject(name) { tag = tag };
        // The object is parented before its local values are set, so position and scale count in
        // the parent's space.
        gameObject.transform.SetParent(parent?.transform, false);
        gameObject.transform.localPosition = position;
        gameObject.transform.localScale = scale ?? new Vector3(1, 1, 1);
        return gameObject;
    }

    static AudioClip Clip(string name) => new AudioClip { name = name };

    // Sets a private [SerializeField] field, as the scene's saved inspector values would.
    static void Set(object component, string field, object value) =>
        component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(component, value);
}
