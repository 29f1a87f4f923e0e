/*
 * Reads typed commands from standard input, one per line, and turns each into simulated input or a
 * reflective call on the game's components, with the engine advanced by frames between them. The
 * constructor builds the scene, starts it and runs one frame, so the first command meets a running
 * scene. Execute splits a line into words and dispatches it. Click and Set resolve "Type.member"
 * through Split and GameType and act on the active components found by reflection. State formats
 * one status line from the game manager and the market, using ActivePanels to list the panel
 * objects that show. Input errors of the caught kinds print a message instead of ending the loop.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Runs the scene and takes what a person does as typed commands, one a line:
/// wait S, tap, hold S, key K, click Type.method [n], set Type.member value, state.
/// </summary>
public class Host
{
    /// <summary>
    /// Built once in the constructor; Press reads its dragToStart.
    /// </summary>
    public readonly Scene scene;
    /// <summary>
    /// Type names are looked up here first, then in the Engine's assembly; ActivePanels scans only
    /// this assembly's MonoBehaviour types.
    /// </summary>
    static readonly Assembly gameAssembly = typeof(GameManager).Assembly;

    public Host(string dataFolder = null)
    {
        // The mouse is put at the screen centre before the scene is built, so anything that reads
        // it during build or start sees the centre, e.g. (960, 540, 0) on a 1920×1080 screen.
        Input.mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        scene = Scene.Build(dataFolder);
        Engine.StartScene();
        // One frame runs before the first command is read.
        Engine.Frame();
    }

    public static int Main(string[] args)
    {
        var host = new Host();
        string line;
        // The loop ends at end of input, and the exit code is 0 in every case.
        while ((line = Console.In.ReadLine()) != null)
        {
            string output = host.Execute(line);
            // Blank lines, comments and actions return null and print nothing; only state and
            // error text are written.
            if (output != null) Console.WriteLine(output);
        }
        return 0;
    }

    /// <summary>Runs one command; returns what it prints, if anything.</summary>
    public string Execute(string line)
    {
        // A null separator array splits on any whitespace, and empty entries are dropped, so runs
        // of spaces or tabs never produce empty words.
        string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        // Lines that are empty or start with # are ignored.
        if (words.Length == 0 || words[0].StartsWith("#")) return null;
        try
        {
            switch (words[0])
            {
                case "wait": Engine.Run(Seconds(words[1])); return null;
                // A tap spans two frames: one with the button held, then the frame that Release
                // runs after letting go.
                case "tap": Press(); Engine.Frame(); Release(); return null;
                case "hold": Press(); Engine.Run(Seconds(words[1])); Release(); return null;
                // Key names are matched case-insensitively, so "key space" and "key Space" both
                // press KeyCode.Space.
                case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true)); Engine.Frame(); return null;
                case "click": Click(words[1], words.Length > 2 ? words[2] : null); Engine.Frame(); return null;
                // The value is the rest of the words joined by single spaces, so "set T.f 1  0 0"
                // passes "1 0 0".
                case "set": Set(words[1], string.Join(" ", words.Skip(2))); Engine.Frame(); return null;
                case "state": return State();
                default: return "unknown command: " + words[0];
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException || e is MissingMemberException || e is TargetException || e is InvalidCastException || e is OverflowException)
        {
            // A missing word (words[1]) raises IndexOutOfRangeException and a bad number raises
            // FormatException, so "wait" alone prints a message rather than stopping the host;
            // exceptions of other types still propagate out of Main.
            return "cannot do '" + line.Trim() + "': " + e.Message;
        }
    }

    /// <summary>
    /// Invariant culture makes "0.5" parse the same on every locale; Set also uses this for slider
    /// values and colour channels.
    /// </summary>
    static float Seconds(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    /// <summary>A finger on the screen: the press reaches DragToStart, and Input sees the button held.</summary>
    public void Press()
    {
        Input.SetMouseButton(true);
        // The pointer-down is sent straight to DragToStart; the Unity boolean check skips it when
        // that component is null or destroyed.
        if (scene.dragToStart) scene.dragToStart.OnPointerDown(new PointerEventData(null));
    }

    public void Release()
    {
        Input.SetMouseButton(false);
        // Running a frame after release lets the game see the button up before the next command.
        Engine.Frame();
    }

    static Type GameType(string name)
    {
        // GetType needs the full type name, namespace included if the type has one.
        Type type = gameAssembly.GetType(name) ?? typeof(Engine).Assembly.GetType(name);
        if (type == null) throw new ArgumentException("no type " + name);
        return type;
    }

    static void Split(string path, out Type type, out string member)
    {
        // Splitting at the last dot keeps a namespaced type whole: "A.B.member" gives type "A.B"
        // and member "member".
        int dot = path.LastIndexOf('.');
        if (dot < 0) throw new FormatException("expected Type.member");
        type = GameType(path.Substring(0, dot));
        member = path.Substring(dot + 1);
    }

    /// <summary>
    /// Presses a button wired to a handler of the scene's component: n is the handler's int
    /// argument, or for a handler with none the n-th active component of the type (as made).
    /// </summary>
    public void Click(string path, string argument = null)
    {
        Split(path, out Type type, out string member);
        MethodInfo method = type.GetMethod(member, BindingFlags.Instance | BindingFlags.Public);
        if (method == null) throw new MissingMemberException(path);
        // With no number given, n is 0, so the handler gets 0 or the first component is used.
        int n = int.Parse(argument ?? "0", CultureInfo.InvariantCulture);
        bool takesArgument = method.GetParameters().Length > 0;
        UnityEngine.Object[] targets = UnityEngine.Object.FindObjectsOfType(type);
        // For a handler that takes an argument, the first component found is always the target and
        // n is passed to it; otherwise n picks the target. For example, "click T.m 2" on a
        // parameterless m invokes it on the third component found.
        int index = takesArgument ? 0 : n;
        if (index < 0 || index >= targets.Length) throw new ArgumentException("no active " + type.Name + " " + index + " in the scene");
        object[] args = takesArgument ? new object[] { n } : null;
        Engine.Guard(() => method.Invoke(targets[index], args));
    }

    /// <summary>Types into or sets the UI control held in a field (a colour picker takes R G B [A]), or sets a static value (the remote settings).</summary>
    public void Set(string path, string value)
    {
        Split(path, out Type type, out string member);
        // Fields of any visibility, instance or static, are searched; a property is tried only
        // when no field matches.
        FieldInfo field = type.GetField(member, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
        string word = value.ToLowerInvariant();
        // Only "on", "true" or "1", in any case, count as true; every other value is false.
        bool on = word == "on" || word == "true" || word == "1";
        if (field == null)
        {
            PropertyInfo property = type.GetProperty(member, BindingFlags.Static | BindingFlags.Public);
            if (property == null) throw new MissingMemberException(path);
            // A static property is set with a null target.
            property.SetValue(null, Parse(property.PropertyType, value, on));
            return;
        }
        // An instance field is read from the first active object of the type; when there is none,
        // GetValue on a null owner throws TargetException, which Execute reports.
        object owner = field.IsStatic ? null : UnityEngine.Object.FindObjectOfType(type);
        object current = field.GetValue(owner);
        // When the field holds a UI control, the control's own value is changed and the field is
        // left as it is; any other field is assigned directly.
        switch (current)
        {
            case InputField input: input.text = value; break;
            case Toggle toggle: toggle.isOn = on; break;
            case Slider slider: slider.value = Seconds(value); break;
            case Dropdown dropdown: dropdown.value = int.Parse(value, CultureInfo.InvariantCulture); break;
            case ColorPicker picker:
                // Channels are split on single spaces: "1 0.5 0" gives alpha 1, "1 0.5 0 0.8"
                // gives alpha 0.8, and fewer than three values throw IndexOutOfRangeException.
                float[] c = value.Split(' ').Select(Seconds).ToArray();
                picker.CurrentColor = new Color(c[0], c[1], c[2], c.Length > 3 ? c[3] : 1f);
                break;
            default: field.SetValue(owner, Parse(field.FieldType, value, on)); break;
        }
    }

    static object Parse(Type t, string value, bool on)
    {
        // Bools use the on flag, enums parse by exact case-sensitive name, and anything else goes
        // through Convert.ChangeType, so "3" for an int field becomes 3.
        return t == typeof(bool) ? on : t.IsEnum ? Enum.Parse(t, value) : Convert.ChangeType(value, t, CultureInfo.InvariantCulture);
    }

    /// <summary>One line: LEVEL, score, best, coins, game state, mode, stage, inner-ring lives, active panels.</summary>
    public string State()
    {
        GameManager gm = GameManager.instance;
        BlockController bc = gm.getCurrentBlockController();
        LevelInfo info = gm.getCurrentLevelInfo();
        // Bonus mode counts as a single stage; with no level info the count is 0.
        int stages = gm.isInBonusMode() ? 1 : info != null ? info.stages.Count : 0;
        // The remaining lives shown come from the bonus ring in bonus mode, otherwise from the
        // inner ring.
        Blocks ring = bc == null ? null : gm.isInBonusMode() ? bc.bonusCircle : bc.innerCircle;
        string kind = gm.gameMode == GameMode.SPECIAL_MODE ? "mission " + SpecialModeManager.instance.LAST_COMPLETED_SPECIAL_MODE_LEVEL_INDEX
            : gm.isInBonusMode() ? "bonus" : gm.isInMapMode() ? "map" : "normal";
        // The shown stage is currentStage + 1, capped at the stage count but never below 1:
        // currentStage 3 with 3 stages shows 3/3, and with 0 stages it shows 1/0.
        return string.Format(CultureInfo.InvariantCulture, "{0} | score {1} | best {2} | coins {3} | {4} | {5} {6} {7} | stage {8}/{9} | lives {10} | panels: {11}",
            gm.levelText.text, gm.score, gm.BEST_SCORE, MarketManager.instance.userCoinCount, gm.gameState, gm.gameMode,
            kind, GameManager.PaintMode ? "paint" : "classic", Math.Min(gm.currentStage + 1, Math.Max(stages, 1)), stages,
            ring == null ? 0 : ring.remainingLife, string.Join(" ", ActivePanels()));
    }

    /// <summary>The panels (fields named …Panel, marketPanel…, …PopUp, …Canvas) of the scene's components that show.</summary>
    public static IEnumerable<string> ActivePanels()
    {
        var loading = UnityEngine.Object.FindObjectOfType<LoadingPanel>();
        // The loading panel is listed first, with its current text.
        if (loading) yield return "LoadingPanel(" + loading.loadingText.text + ")";
        // A GameObject that several fields refer to is listed only once, under the first field
        // name reached.
        var seen = new HashSet<GameObject>();
        // Types are sorted by name so the panel list comes out in the same order each time.
        foreach (Type type in gameAssembly.GetTypes().Where(t => typeof(MonoBehaviour).IsAssignableFrom(t)).OrderBy(t => t.Name))
        {
            // Only the first active instance of each type is inspected.
            var owner = UnityEngine.Object.FindObjectOfType(type);
            if (!owner) continue;
            foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                bool named = f.Name.EndsWith("Panel") || f.Name.StartsWith("marketPanel") || f.Name.EndsWith("PopUp") || f.Name.EndsWith("Canvas");
                if (!named || !(f.FieldType == typeof(GameObject) || f.FieldType == typeof(Transform))) continue;
                object value = f.GetValue(owner);
                // A Transform field is resolved to its GameObject; a null or destroyed Transform
                // gives null and is skipped.
                GameObject go = value is Transform t ? (t ? t.gameObject : null) : (GameObject)value;
                // activeInHierarchy is false when any parent is inactive, so a panel under a
                // hidden parent is left out.
                if (go && go.activeInHierarchy && seen.Add(go)) yield return f.Name;
            }
        }
    }
}
