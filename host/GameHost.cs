/*
 * Drives the game from a text script. The constructor resets static state, registers the scene
 * builders and starts at Logo. Execute then takes one command line at a time, splits it into
 * words, and Run dispatches it to one of these: frame steps, simulated mouse and touch input,
 * reflective method calls, trigger and collision messages, or text dumps of the screen or of one
 * object. Every frame advance goes through Step, which first resends OnTriggerStay for each pair
 * held in _touching, so that list outlives single commands and is cleared only when a new host is
 * built. Failures come back as an error line rather than an exception, and Finished tells the
 * caller when to stop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The engine's part around the frame loop: registers the scenes, starts the game and
/// turns a player's commands into calls, input and frames.
/// </summary>
public class GameHost
{
    // Pairs that touch since `enter` until `exit`: the physics engine reports them every frame.
    static readonly List<KeyValuePair<GameObject, Collider>> _touching = new List<KeyValuePair<GameObject, Collider>>();
    /// <summary>
    /// Set only by the quit command; Finished also reports the engine's own quit request.
    /// </summary>
    bool _quit;

    public GameHost(string dataDir = null)
    {
        // The argument wins over the GAME_DATA_DIR variable; with neither, persistentDataPath
        // keeps its value.
        dataDir = dataDir ?? Environment.GetEnvironmentVariable("GAME_DATA_DIR");
        if (dataDir != null)
        {
            Application.persistentDataPath = dataDir;
        }
        // A new host is a new launch of the app: the game's static store connection starts afresh.
        foreach (var (type, name) in new[] { (typeof(Purchaser), "m_StoreController"), (typeof(Purchaser), "m_StoreExtensionProvider"), (typeof(CloudSavedGameManager), "declinedToCreateASavedGame") })
        {
            // The lookup is static and non-public, and SetValue with a null target writes the
            // static field itself.
            FieldInfo f = type.GetField(name, BindingFlags.Static | BindingFlags.NonPublic);
            // Default gives null for reference types and a zeroed value for value types, false for
            // a bool.
            f.SetValue(null, Default(f.FieldType));
        }
        PhotonNetwork.Reset();
        // _touching is static and outlives the previous host; without clearing, its pairs would
        // get OnTriggerStay in this host's first frames.
        _touching.Clear();
        // Each scene name is paired with the Scenes method that builds its objects; Start then
        // opens Logo, so every host begins from the same first scene.
        Engine.RegisterScene("Logo", Scenes.BuildLogo);
        Engine.RegisterScene("Menu", Scenes.BuildMenu);
        Engine.RegisterScene("SinglePlayerScene", Scenes.BuildSinglePlayer);
        Engine.RegisterScene("SplitScreenScene", Scenes.BuildSplitScreen);
        Engine.RegisterScene("MultiplayerScene", Scenes.BuildMultiplayer);
        Engine.Start("Logo");
    }

    /// <summary>
    /// True once `quit` was given or the game called Application.Quit.
    /// </summary>
    public bool Finished
    {
        get { return _quit || Engine.QuitRequested; }
    }

    /// <summary>
    /// Runs one script line and returns its output, which is empty for commands that print nothing.
    /// Blank lines and lines starting with # are skipped before anything is cleared. Failures never
    /// escape: any exception becomes a one-line "error: message" result, so a script can continue
    /// after a bad command.
    /// </summary>
    public string Execute(string line)
    {
        line = line.Trim();
        if (line.Length == 0 || line.StartsWith("#"))
        {
            return "";
        }
        // Cleared per command so Call reports only the log lines written while this command ran.
        Debug.Lines.Clear();
        List<string> a = Split(line);
        try
        {
            // Only the command word is lower-cased; names and values keep their case. A line
            // holding just an unclosed quote splits into no words, and a[0] then throws into the
            // catch below.
            return Run(a[0].ToLowerInvariant(), a.Skip(1).ToArray());
        }
        catch (Exception e)
        {
            // Call goes through MethodInfo.Invoke, which wraps a script's own exception;
            // unwrapping reports the script's message instead of the wrapper's.
            if (e is TargetInvocationException && e.InnerException != null)
            {
                e = e.InnerException;
            }
            // For a NullReferenceException the first stack frame is appended, cut before " in " so
            // only the method remains: "at Foo.Bar () in x.cs:12" becomes " (at Foo.Bar ())".
            string at = (e.StackTrace ?? "").Split('\n')[0].Trim();
            at = at.StartsWith("at ") ? " (" + at.Split(" in ")[0] + ")" : "";
            return "error: " + e.Message.Replace("\n", " ") + (e is NullReferenceException ? at : "");
        }
    }

    /// <summary>
    /// Dispatches one command; every branch returns its output text or throws, and Execute turns
    /// the throw into an error line.
    /// </summary>
    string Run(string cmd, string[] a)
    {
        switch (cmd)
        {
            case "wait":
                Need(a, 1);
                // Seconds become whole frames via Math.Round, which rounds halves to even. With a
                // frame time of 0.02, wait 0.5 runs 25 frames and wait 0.05 (2.5 frames) runs 2.
                // Zero or negative waits run none.
                for (int i = (int)Math.Round(float.Parse(a[0], CultureInfo.InvariantCulture) / Engine.FrameTime); i > 0; i--)
                {
                    Step();
                }
                return "";
            case "call":
                Need(a, 2);
                // activeOnly is true, as a click can only reach active objects. Words after the
                // method are joined with single spaces into one argument, so "call Label SetText a
                // b" passes "a b"; quote the words to keep extra blanks.
                return Call(Find(a[0], true), a[1], a.Length > 2 ? string.Join(" ", a.Skip(2)) : null);
            case "toggle":
                Need(a, 1);
                Toggle toggle = Find(a[0], true).GetComponent<Toggle>();
                if (toggle == null)
                {
                    throw new Exception(a[0] + " has no Toggle");
                }
                // Setting isOn fires the Toggle's onValueChanged when the value changes, which is
                // how the listener added in SettingsCheckBox runs; no frame is stepped.
                toggle.isOn = !toggle.isOn;
                return a[0] + ": " + (toggle.isOn ? "on" : "off");
            case "tap":
                // Without two coordinates the tap lands on the screen centre, with halves taken by
                // integer division. A tap is a drag of zero seconds: press in one frame, release
                // in the next.
                Vector2 p = a.Length >= 2 ? Point(a, 0) : new Vector2(Screen.width / 2, Screen.height / 2);
                Drag(p, p, 0f);
                return "";
            case "drag":
                Need(a, 4);
                // With five words or more the fifth is the duration; without it the drag takes
                // 0.25 seconds.
                Drag(Point(a, 0), Point(a, 2), a.Length > 4 ? float.Parse(a[4], CultureInfo.InvariantCulture) : 0.25f);
                return "";
            case "key":
                Need(a, 1);
                // Key names parse case-insensitively, so "key escape" works; one frame follows so
                // the press is processed before the next command.
                Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), a[0], true));
                Step();
                return "";
            case "enter":
            case "stay":
            case "exit":
                Need(a, 2);
                // The usage is "enter Trigger Other": the second name must carry a Collider, which
                // is passed to the first object's handler. Both lookups include inactive objects.
                Collider other = Find(a[1], false).GetComponent<Collider>();
                if (other == null)
                {
                    throw new Exception(a[1] + " has no Collider");
                }
                GameObject trigger = Find(a[0], false);
                // Only enter leaves the pair in the list, so repeated enters keep a single entry
                // and exit removes it; Step then resends each entered pair every frame.
                _touching.RemoveAll(t => t.Key == trigger && t.Value == other);
                if (cmd == "enter")
                {
                    _touching.Add(new KeyValuePair<GameObject, Collider>(trigger, other));
                }
                // Builds the Unity message name from the command: enter gives OnTriggerEnter, exit
                // gives OnTriggerExit.
                trigger.SendMessage("OnTrigger" + char.ToUpper(cmd[0]) + cmd.Substring(1), other);
                return "";
            case "collide":
                Need(a, 2);
                // The second object is wrapped in a Collision and sent at once; nothing is
                // remembered and no frame is stepped.
                Find(a[0], false).SendMessage("OnCollisionEnter", new Collision(Find(a[1], false)));
                return "";
            case "opponent":
                return Scenes.Opponent(a);
            case "show":
                // Without a name the whole screen is listed; a named object may be inactive, since
                // ShowObject reports its state.
                return a.Length == 0 ? ShowScreen() : ShowObject(Find(a[0], false));
            case "quit":
                _quit = true;
                return "";
        }
        throw new Exception("unknown command '" + cmd + "' (wait, call, toggle, tap, drag, key, enter, stay, exit, collide, opponent, show, quit)");
    }

    /// <summary>
    /// Checks only a minimum; extra words are ignored unless the command reads them.
    /// </summary>
    static void Need(string[] a, int count)
    {
        if (a.Length < count)
        {
            throw new Exception("needs " + count + " argument(s)");
        }
    }

    static Vector2 Point(string[] a, int i)
    {
        // Parses a[i] and a[i+1] with the invariant culture, so 1.5 is read the same under any
        // system locale.
        return new Vector2(float.Parse(a[i], CultureInfo.InvariantCulture), float.Parse(a[i + 1], CultureInfo.InvariantCulture));
    }

    // Words split on blanks; "double quotes" keep a name with blanks together.
    static List<string> Split(string line)
    {
        var words = new List<string>();
        var word = new StringBuilder();
        bool quoted = false;
        bool any = false;
        // The appended blank flushes the last word without a separate check after the loop.
        foreach (char c in line + " ")
        {
            if (c == '"')
            {
                // Quotes are dropped and may sit mid-word: a"b c"d yields the single word "ab cd".
                // A quote sets any, so "" yields an empty word. An unclosed quote swallows the
                // appended blank, and its last word is lost.
                quoted = !quoted;
                any = true;
            }
            else if (char.IsWhiteSpace(c) && !quoted)
            {
                if (any)
                {
                    words.Add(word.ToString());
                }
                word.Clear();
                any = false;
            }
            else
            {
                word.Append(c);
                any = true;
            }
        }
        return words;
    }

    /// <summary>
    /// Scene objects in hierarchy order: each root in creation order, then its children.
    /// </summary>
    static List<GameObject> Hierarchy()
    {
        var list = new List<GameObject>();
        // Only roots start a walk; children are reached through their parents, so each object
        // appears once.
        foreach (GameObject go in Engine.SceneObjects)
        {
            if (go.transform.parent == null)
            {
                Walk(go.transform, list);
            }
        }
        return list;
    }

    static void Walk(Transform t, List<GameObject> list)
    {
        // Depth first: a parent precedes its children, which follow in the Transform's child
        // order.
        list.Add(t.gameObject);
        foreach (Transform child in t)
        {
            Walk(child, list);
        }
    }

    /// <summary>
    /// The object with that name, active ones first; `Name#N` picks the Nth of that name.
    /// </summary>
    static GameObject Find(string name, bool activeOnly)
    {
        int index = 1;
        int hash = name.LastIndexOf('#');
        // hash > 0 keeps a name that starts with # literal. Ball#2 looks up Ball with index 2; a
        // name without # uses index 1.
        if (hash > 0 && int.TryParse(name.Substring(hash + 1), out index))
        {
            name = name.Substring(0, hash);
        }
        var named = Hierarchy().Where(go => go.name == name).ToList();
        // Active matches come first, and inactive ones follow only when allowed, so with one
        // inactive and one active Label, Label#1 is always the active one.
        var ordered = named.Where(go => go.activeInHierarchy).ToList();
        if (!activeOnly)
        {
            ordered.AddRange(named.Where(go => !go.activeInHierarchy));
        }
        if (index < 1 || index > ordered.Count)
        {
            // The inactive hint appears whenever the name exists but the index ran past the active
            // matches.
            throw new Exception("no " + (activeOnly ? "active " : "") + "object '" + name + "'" + (named.Count > 0 && activeOnly ? " (it is inactive)" : ""));
        }
        return ordered[index - 1];
    }

    // What a button's click does: the method on the object's components, its argument converted to the parameter's type.
    static string Call(GameObject go, string method, string arg)
    {
        // Invokes the method on every MonoBehaviour on the object that declares it, in component
        // order, so two scripts with the same method both run. The output is each non-void,
        // non-coroutine result, then the log lines written during the call.
        var output = new List<string>();
        bool found = false;
        foreach (Component c in go.GetComponents<Component>())
        {
            if (!(c is MonoBehaviour))
            {
                continue;
            }
            MethodInfo m = FindMethod(c.GetType(), method, arg != null);
            if (m == null)
            {
                continue;
            }
            found = true;
            ParameterInfo[] ps = m.GetParameters();
            object[] args = null;
            if (ps.Length == 1)
            {
                // With one parameter, the argument is the given text converted to the parameter's
                // type; failing that, the parameter's default; failing that, a zero or null.
                // Parameterless methods get a null argument array.
                args = new[] { arg != null ? Convert(arg, ps[0].ParameterType) : ps[0].HasDefaultValue ? ps[0].DefaultValue : Default(ps[0].ParameterType) };
            }
            object result = m.Invoke(c, args);
            // A returned IEnumerator is started as a coroutine on the same component, so it runs
            // over later frames and prints nothing now.
            if (result is IEnumerator routine)
            {
                ((MonoBehaviour)c).StartCoroutine(routine);
            }
            else if (m.ReturnType != typeof(void))
            {
                output.Add(Format(result));
            }
        }
        if (!found)
        {
            throw new Exception("no method " + method + (arg != null ? "(arg)" : "()") + " on " + go.name);
        }
        // Log lines come after the return values and include everything logged since Execute
        // cleared them.
        output.AddRange(Debug.Lines);
        return string.Join("\n", output);
    }

    static MethodInfo FindMethod(Type type, string name, bool withArg)
    {
        var candidates = new List<MethodInfo>();
        // Walks from the component's own type up to, but not including, MonoBehaviour, so a
        // derived class's method is found before an inherited one of the same name, and engine
        // methods are never candidates.
        for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
        {
            candidates.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod));
        }
        // With an argument, only one-parameter methods qualify. Without one, a parameterless
        // overload wins; otherwise a one-parameter method is called with its default.
        return withArg
            ? candidates.FirstOrDefault(m => m.GetParameters().Length == 1)
            : candidates.FirstOrDefault(m => m.GetParameters().Length == 0) ?? candidates.FirstOrDefault();
    }

    static object Default(Type t)
    {
        // Activator yields the zeroed struct, such as 0 for int or false for bool.
        return t.IsValueType ? Activator.CreateInstance(t) : null;
    }

    static object Convert(string s, Type t)
    {
        // An object parameter takes the raw text.
        if (t == typeof(string) || t == typeof(object))
        {
            return s;
        }
        if (t.IsEnum)
        {
            // Enum names match case-insensitively.
            return Enum.Parse(t, s, true);
        }
        if (t == typeof(bool))
        {
            return bool.Parse(s);
        }
        // Everything else goes through ChangeType with the invariant culture: "3" to int, "0.5" to
        // float. A type that cannot be converted throws into Execute's error line.
        return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
    }

    // One frame, with the touching pairs reported to their triggers first.
    static void Step()
    {
        // Unity objects compare equal to null once destroyed, so pairs whose trigger or collider
        // is gone are dropped before they are messaged.
        _touching.RemoveAll(t => t.Key == null || t.Value == null);
        foreach (var t in _touching.ToArray())
        {
            t.Key.SendMessage("OnTriggerStay", t.Value);
        }
        Engine.Step();
    }

    // A person's press, move and release over frames: the mouse, and one finger for code that reads touches.
    static void Drag(Vector2 from, Vector2 to, float seconds)
    {
        // Gives the number of movement frames from the duration, at least one. With a frame time
        // of 0.05, 0.25 seconds gives 5 moves; from (0,0) to (100,0) they land at x 20, 40, 60, 80
        // and 100, each with a delta of 20, and the release adds a delta of 0.
        int steps = Math.Max(1, (int)Math.Round(seconds / Engine.FrameTime));
        Input.SetMouse(from, true);
        Input.SetTouches(new Touch { fingerId = 0, position = from, phase = TouchPhase.Began });
        Step();
        Vector2 last = from;
        // seconds > 0 skips all moves for a tap, so the release follows the press directly and its
        // delta is the whole distance, to minus from.
        for (int i = 1; i <= steps && seconds > 0f; i++)
        {
            Vector2 p = from + (to - from) * ((float)i / steps);
            Input.SetMouse(p, true);
            Input.SetTouches(new Touch { fingerId = 0, position = p, deltaPosition = p - last, phase = TouchPhase.Moved });
            last = p;
            Step();
        }
        Input.SetMouse(to, false);
        Input.SetTouches(new Touch { fingerId = 0, position = to, deltaPosition = to - last, phase = TouchPhase.Ended });
        Step();
    }

    // The screen as text: the scene, then `Name: text` for every active object with a visible text
    // (not faded out to a transparent colour), in hierarchy order.
    static string ShowScreen()
    {
        // The first line names the active scene; objects follow in Hierarchy order.
        var lines = new List<string> { "Scene: " + SceneManager.GetActiveScene().name };
        foreach (GameObject go in Hierarchy())
        {
            Text text = go.GetComponent<Text>();
            if (go.activeInHierarchy && text != null && text.enabled && text.color.a > 0f && !string.IsNullOrEmpty(text.text))
            {
                // Line breaks become " | " so each object stays on one output line.
                lines.Add(go.name + ": " + text.text.Replace("\r", "").Replace("\n", " | "));
            }
        }
        return string.Join("\n", lines);
    }

    // One object: its active state and each component's public fields and properties of simple types.
    static string ShowObject(GameObject go)
    {
        // Distinguishes an object turned off itself from one hidden only by an inactive parent.
        var lines = new List<string> { go.name + (go.activeInHierarchy ? " (active)" : go.activeSelf ? " (active, parent inactive)" : " (inactive)") };
        foreach (Component c in go.GetComponents<Component>())
        {
            var values = new List<string>();
            if (c is Transform tr)
            {
                // A Transform prints its world position and rotation, then skips the member walk.
                lines.Add("  Transform: position=" + tr.position + ", eulerAngles=" + tr.eulerAngles + ", localScale=" + tr.localScale);
                continue;
            }
            if (c is Behaviour b)
            {
                values.Add("enabled=" + b.enabled);
            }
            // Stops at the engine base classes, so their own members are not listed, while the
            // classes between the component and them still are.
            for (Type t = c.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
            {
                // DeclaredOnly at each level lists every member once, the most derived first.
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly;
                foreach (FieldInfo f in t.GetFields(flags))
                {
                    Add(values, f.Name, f.FieldType, () => f.GetValue(c));
                }
                foreach (PropertyInfo p in t.GetProperties(flags))
                {
                    // Indexers are skipped because they need an index to be read.
                    if (p.CanRead && p.GetIndexParameters().Length == 0)
                    {
                        Add(values, p.Name, p.PropertyType, () => p.GetValue(c));
                    }
                }
            }
            lines.Add("  " + c.GetType().Name + ": " + string.Join(", ", values));
        }
        return string.Join("\n", lines);
    }

    static void Add(List<string> values, string name, Type type, Func<object> get)
    {
        // Accepted are simple types and List<T> of a simple T; anything else is left out.
        bool list = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && Simple(type.GetGenericArguments()[0]);
        if (!Simple(type) && !list)
        {
            return;
        }
        try
        {
            // A getter that throws leaves only its own entry out, and the rest of the dump
            // continues.
            values.Add(name + "=" + Format(get()));
        }
        catch (Exception)
        {
        }
    }

    static bool Simple(Type t)
    {
        // The UnityEngine value-type check admits structs such as Vector3 and Color.
        return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime)
            || (t.IsValueType && t.Namespace == "UnityEngine");
    }

    static string Format(object v)
    {
        if (v == null)
        {
            return "null";
        }
        // Strings are tested before IEnumerable because a string is itself enumerable and would
        // otherwise print as a list of characters.
        if (v is string s)
        {
            return "\"" + s.Replace("\n", "\\n") + "\"";
        }
        if (v is IEnumerable e)
        {
            // Collections print recursively; a List<int> of 1 and 2 prints as [1, 2].
            return "[" + string.Join(", ", e.Cast<object>().Select(Format)) + "]";
        }
        // Uses the invariant culture, so a float prints with a point under any locale.
        return System.Convert.ToString(v, CultureInfo.InvariantCulture);
    }
}
