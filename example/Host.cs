/*
 * Runs the game's scripts on the stub engine from typed text. Load stores a builder for each scene
 * name in Engine.Scenes and queues "Main"; when a queued load ends a frame, BuildMain or BuildWin
 * creates that scene's objects and fills their serialized fields. Play takes one line and either
 * presses a pause-panel button or runs a number of frames with the given keys and axes held,
 * clearing the held input before and after. Status reads the scene back as one line of parts
 * joined by " | ". All of these share the engine's static state, so Load must run before any Play
 * or Status.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// The engine's part for the game: the scenes' builders, typed lines played as frames and clicks,
/// and the status line that tells what the screen would show.
/// </summary>
public static class Host
{
    /// <summary>
    /// Each frame is 1/60 s, about 0.0167 s. Engine.Frame scales it by Time.timeScale for game time
    /// and also waits that long in real time.
    /// </summary>
    public const float FrameTime = 1 / 60f;
    /// <summary>
    /// Only these four names are accepted as "name=value" words in Play. Any other name makes the
    /// whole line fail.
    /// </summary>
    private static readonly string[] axes = { "Player1Horizontal", "Player1Vertical", "Player2Horizontal", "Player2Vertical" };

    /// <summary>Registers the scenes and loads "Main" afresh.</summary>
    public static void Load()
    {
        // Builders are only stored here. Engine runs the builder for a name at the end of the
        // frame in which that name's load was queued. Both win scenes share one builder.
        Engine.Scenes["Main"] = BuildMain;
        Engine.Scenes["Win Marshmallow"] = BuildWin;
        Engine.Scenes["Win Keks"] = BuildWin;
        // This is cleared so that a Load after a quit can run frames again. Play's frame loop
        // stops at this flag.
        Engine.QuitRequested = false;
        SceneManager.LoadScene("Main");
        // One frame loads the scene, the next starts its scripts.
        Engine.Frame(FrameTime);
        Engine.Frame(FrameTime);
    }

    /// <summary>Plays one typed line; returns what it reports, or null.</summary>
    public static string Play(string line)
    {
        // Empty entries are dropped, so a run of spaces counts as one, and a blank line returns
        // null without running a frame.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) { return null; }
        if (words[0] == "resume" || words[0] == "restart" || words[0] == "quit")
        {
            // Only the first UIManager found is used. BuildWin adds none, so in the win scenes
            // these three words are refused.
            var ui = Object.FindObjectsOfType<UIManager>().FirstOrDefault();
            if (ui == null) { return "there is no pause panel here"; }
            if (words[0] == "resume") { ui.ResumeGame(); }
            if (words[0] == "restart") { ui.RestartGame(); }
            if (words[0] == "quit") { ui.QuitGame(); }
            // The click's frame, and the next, where a scene it loaded has started.
            Engine.Frame(FrameTime);
            Engine.Frame(FrameTime);
            return null;
        }
        int frames;
        // The first word must be a frame count of zero or more. With "0" the remaining words are
        // still checked, but no frame runs.
        if (!int.TryParse(words[0], out frames) || frames < 0) { return "unknown word: " + words[0]; }
        // Held input is cleared before parsing, so keys from an earlier line never carry over into
        // this one.
        Engine.Keys.Clear();
        Engine.Axes.Clear();
        foreach (var word in words.Skip(1))
        {
            var axis = word.Split('=');
            KeyCode key;
            float value;
            int number;
            // A word such as "Player2Vertical=0.5" holds that axis at 0.5 for every frame of the
            // line. Any other word must name a single KeyCode. Digits are refused because
            // Enum.TryParse would accept "3" as the number of a member.
            if (axis.Length == 2 && axes.Contains(axis[0]) && float.TryParse(axis[1], out value)) { Engine.Axes[axis[0]] = value; }
            else if (axis.Length == 1 && Enum.TryParse(word, out key) && !int.TryParse(word, out number)) { Engine.Keys.Add(key); }
            else { return "unknown word: " + word; }
        }
        // For example, "120 Space" holds Space for 120 frames, which is two seconds at timeScale
        // 1. The loop stops early as soon as a script asks to quit.
        for (int i = 0; i < frames && !Engine.QuitRequested; i++) { Engine.Frame(FrameTime); }
        // Input is released after the run, so later frames, such as the two run by the button
        // path, see no keys held.
        Engine.Keys.Clear();
        Engine.Axes.Clear();
        return null;
    }

    /// <summary>
    /// Each part whose object isn't found prints "-" in place of its value.
    /// </summary>
    public static string Status()
    {
        var state = GameStateManager.instance == null ? "-" : GameStateManager.instance.GetState().ToString();
        // The water's part shows the highest y among its mesh's vertices, to two decimals.
        var water = GameObject.Find("Water");
        var mallows = Object.FindObjectsOfType<Marshmallow>().Length;
        return string.Join(" | ", SceneManager.GetActiveScene().name + " " + state,
            "marshmallow " + Text("Marshmallow Counter") + ", cookie " + Text("Cookie Counter"),
            "pause " + (GameObject.Find("Pause") == null ? "hidden" : "shown"), "timeScale " + Time.timeScale,
            Head(1), Head(2), "boat 1 " + Position("Boat 1"), "boat 2 " + Position("Boat 2"), "marshmallows " + mallows,
            "water " + (water == null ? "-" : water.GetComponent<MeshFilter>().sharedMesh.vertices.Max(v => v.y).ToString("F2")));
    }

    /// <summary>
    /// This returns a UI Text's string, or "-" when no active object has the given name.
    /// </summary>
    private static string Text(string name)
    {
        var label = GameObject.Find(name);
        return label == null ? "-" : label.GetComponent<Text>().text;
    }

    private static string Position(string name)
    {
        var found = GameObject.Find(name);
        return found == null ? "-" : found.transform.position.ToString();
    }

    /// <summary>
    /// This reports a foam head's position, its pressure pointer's z angle rounded to whole
    /// degrees, and whether the particle system on its "Steam n" child is playing. The head has no
    /// particle system of its own, so GetComponentInChildren finds the child's.
    /// </summary>
    private static string Head(int n)
    {
        var head = GameObject.Find("Foam Head " + n);
        if (head == null) { return "head " + n + " -"; }
        return "head " + n + " " + head.transform.position + " pointer " + GameObject.Find("Pressure Pointer " + n).transform.localEulerAngles.z.ToString("F0")
            + " steam " + (head.transform.GetComponentInChildren<ParticleSystem>().isPlaying ? "on" : "off");
    }

    /// <summary>"Main": the water, the managers, two foam heads, two boats and the two trombones.</summary>
    public static void BuildMain()
    {
        // The water's trigger box spans x and z from -100 to 100 and y from -30 to 30 around the
        // origin.
        var water = new GameObject("Water");
        water.AddComponent<MeshFilter>();
        water.AddComponent<MeshRenderer>();
        var surface = water.AddComponent<Collider>();
        surface.isTrigger = true;
        surface.size = new Vector3(200, 60, 200);
        var main = water.AddComponent<Main>();
        // The marshmallow is a template outside the scene. Copies made from it by Instantiate get
        // its Rigidbody, its 4-unit box and its Marshmallow script, and are woken at that point.
        var mallow = Engine.Template("Marshmallow");
        mallow.AddComponent<Rigidbody>();
        mallow.AddComponent<Collider>().size = new Vector3(4, 4, 4);
        mallow.AddComponent<Marshmallow>();
        Set(main, "MarshmallowTemplate", mallow);

        // Pause is an empty object. Status reports the panel as shown for as long as an active
        // object with this name exists.
        var pause = new GameObject("Pause");
        var managers = new GameObject("Managers");
        managers.AddComponent<GameStateManager>();
        // Each AddComponent in the scene runs the new script's Awake at once. So GameStateManager
        // wakes before GameManager, and the fields set by Set arrive after Awake but before Start.
        var game = managers.AddComponent<GameManager>();
        Set(game, "pause", pause);
        Set(game, "marshmallowCounterText", new GameObject("Marshmallow Counter").AddComponent<Text>());
        Set(game, "cookieCounterText", new GameObject("Cookie Counter").AddComponent<Text>());
        var input = managers.AddComponent<InputManager>();
        Set(input, "p1", FoamHead(1, new Vector3(-60, 0, 40)));
        Set(input, "p2", FoamHead(2, new Vector3(60, 0, -40)));
        managers.AddComponent<UIManager>();

        // The boats are 10-unit boxes, 20 units nearer the middle than their foam heads on x.
        Boat(1, new Vector3(-40, 0, 40));
        Boat(2, new Vector3(40, 0, -40));
        Trombone(Player.MARSHMALLOW, new Vector3(0, 0, 40));
        Trombone(Player.COOKIE, new Vector3(0, 0, -40));
    }

    /// <summary>"Win Marshmallow" and "Win Keks": back to "Main" on a click or Return.</summary>
    public static void BuildWin()
    {
        // If SwitchScene has an Awake, it runs inside AddComponent, before these four settings are
        // assigned.
        var switcher = new GameObject("Switch Scene").AddComponent<SwitchScene>();
        switcher.SceneName = "Main";
        switcher.Time = 10;
        switcher.OnClick = true;
        switcher.OnKey = KeyCode.Return;
    }

    private static FoamHead FoamHead(int n, Vector3 position)
    {
        var head = new GameObject("Foam Head " + n);
        head.transform.position = position;
        head.AddComponent<AudioSource>();
        var steam = new GameObject("Steam " + n);
        // Parenting makes the steam follow the head's position, and it lets Head find the particle
        // system.
        steam.transform.parent = head.transform;
        steam.AddComponent<ParticleSystem>();
        // FoamHead is added after the AudioSource and the steam child, so both already exist when
        // its Awake runs.
        var foam = head.AddComponent<FoamHead>();
        foam.speed = 20;
        Set(foam, "pressureDecrease", 0.15f);
        Set(foam, "pressurePointer", new GameObject("Pressure Pointer " + n));
        return foam;
    }

    private static void Boat(int n, Vector3 position)
    {
        // The tag is "Player1" or "Player2", taken from the number.
        var boat = new GameObject("Boat " + n) { tag = "Player" + n };
        boat.transform.position = position;
        boat.AddComponent<Collider>().size = new Vector3(10, 10, 10);
        // RequireComponent on BoatController makes AddComponent add a Rigidbody first, so the boat
        // moves and its box takes part in contacts.
        boat.AddComponent<BoatController>();
    }

    private static void Trombone(Player player, Vector3 position)
    {
        // The object is named after the enum member, for example "MARSHMALLOW".
        var trombone = new GameObject(player.ToString());
        trombone.transform.position = position;
        trombone.AddComponent<Collider>().size = new Vector3(20, 30, 50);
        Set(trombone.AddComponent<Trombone>(), "player", player);
    }

    // Sets a serialized field, as the engine does when it loads a scene.
    private static void Set(object target, string field, object value)
    {
        // Only non-public instance fields are matched. A public field or a wrong name makes
        // GetField return null, and SetValue then throws a NullReferenceException.
        target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);
    }
}
