// The host's part: loads the first scene, runs frames of 1/60 s and reads typed commands.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Program
{
    const string Help = "commands: key K | hold K S | click NAME [N] | enter NAME [N] | tap X Y | wait S | show NAME [N] | list [PART]";

    public static int Main(string[] args)
    {
        // The invariant culture makes every printed number, including vectors formatted inside
        // interpolated strings, use a dot as the decimal separator on any machine.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        // ACTIVATION_URL points the activation client at the stand-in server on this machine.
        NetWorkManager.baseUrl = Environment.GetEnvironmentVariable("ACTIVATION_URL") ?? "http://127.0.0.1:5080";
        // Scenes are registered before the first load because LoadScene looks them up by name;
        // with no argument the session starts in "GameMenu".
        Scenes.RegisterAll();
        Engine.LoadScene(args.Length > 0 ? args[0] : "GameMenu");
        Console.WriteLine(Help);
        string line;
        // The loop stops at end of input or as soon as the engine flags a quit.
        while (!Engine.quitRequested && (line = Console.ReadLine()) != null)
        {
            // Echoing each command keeps a transcript readable, since every command's output
            // follows its own line.
            Console.WriteLine("> " + line);
            // A missing word raises IndexOutOfRangeException, a bad number FormatException, and an
            // unknown key name ArgumentException from Enum.Parse. Each of these only reprints the
            // help; any other exception leaves Main.
            try { Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries)); }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException) { Console.WriteLine(Help); }
        }
        return 0;
    }

    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    public static void Run(string[] w)
    {
        if (w.Length == 0) return;
        switch (w[0])
        {
            case "key":
                // The key is pressed, held for exactly one Step and then released, so the step
                // sees a single fresh press.
                var k = Enum.Parse<KeyCode>(w[1]);
                Input.PressKey(k);
                Engine.Step();
                Input.ReleaseKey(k);
                break;
            case "hold":
                var h = Enum.Parse<KeyCode>(w[1]);
                Input.PressKey(h);
                // The key stays down for S seconds of engine time, for example "hold LeftArrow
                // 0.5", and is released only afterwards.
                Engine.Run(F(w[2]));
                Input.ReleaseKey(h);
                break;
            case "click":
            case "enter":
                // click and enter share the lookup; when nothing matches, Find has already printed
                // a message and no frame is run.
                var go = Find(w);
                if (go == null) return;
                if (w[0] == "click") Engine.Click(go); else Engine.Enter(go);
                Engine.Step();
                break;
            case "tap":
                // The tap position goes to Input.Touch as a Vector2, and one step lets scripts
                // react to it.
                Input.Touch(new Vector2(F(w[1]), F(w[2])));
                Engine.Step();
                break;
            case "wait":
                Engine.Run(F(w[1]));
                break;
            case "show":
                var obj = Find(w);
                if (obj != null) Show(obj);
                break;
            case "list":
                // Without PART every active name is printed; with PART the match is a
                // case-sensitive substring test, so "list tab" matches "tab0" to "tab2".
                foreach (var g in Engine.ActiveObjects().Where(g => w.Length < 2 || g.name.Contains(w[1])))
                    Console.WriteLine(g.name);
                break;
            default:
                Console.WriteLine(Help);
                break;
        }
    }

    /// <summary>The N-th (from 1) active object of that name.</summary>
    static GameObject Find(string[] w)
    {
        // For "click ok 2", n is 2 and Skip(1) returns the second active "ok". An n of 0 or less
        // skips nothing and returns the first match.
        int n = w.Length > 2 ? int.Parse(w[2]) : 1;
        var go = Engine.ActiveObjects().Where(g => g.name == w[1]).Skip(n - 1).FirstOrDefault();
        // The "(#n)" suffix appears only when a later match was requested.
        if (go == null) Console.WriteLine($"no active object named {w[1]}" + (n > 1 ? $" (#{n})" : ""));
        return go;
    }

    static void Show(GameObject go)
    {
        var t = go.transform;
        Console.WriteLine($"{go.name} active={go.activeInHierarchy} position={t.position} scale={t.localScale}" +
                          (t.parent != null ? $" parent={t.parent.gameObject.name}" : ""));
        foreach (var c in go.GetComponents<Component>())
        {
            // Transform is skipped because its position, scale and parent are already on the
            // header line.
            if (c.GetType() == typeof(Transform)) continue;
            var parts = new System.Collections.Generic.List<string>();
            // The walk goes from the concrete type up through its bases and stops before
            // Transform, Behaviour or Component, so their members are never listed.
            for (Type type = c.GetType(); type != typeof(Transform) && type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType)
            {
                // For types from the engine's assembly only public fields and properties are
                // listed; for game types every declared field is listed, private ones included, so
                // their inspector state shows.
                bool engine = type.Assembly == typeof(Component).Assembly;
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || !engine) && !f.Name.Contains('<')) parts.Add($"{f.Name}={Value(f.GetValue(c))}");
                if (engine)
                    foreach (var p in type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                        if (p.GetIndexParameters().Length == 0) parts.Add($"{p.Name}={Value(p.GetValue(c))}");
            }
            // enabled is listed only when false, so most lines stay short.
            if (c is Behaviour b && !b.enabled) parts.Add("enabled=False");
            // A LineRenderer's positions are read one by one through GetPosition, and Value shows
            // at most 8 of them.
            if (c is LineRenderer line) parts.Add("points=" + Value(Enumerable.Range(0, line.positionCount).Select(line.GetPosition).ToList()));
            Console.WriteLine($"  {c.GetType().Name}: {string.Join(", ", parts)}");
        }
        if (t.childCount > 0)
            Console.WriteLine("  children: " + string.Join(", ", Enumerable.Range(0, t.childCount).Select(i => t.GetChild(i).gameObject.name)));
    }

    /// <summary>
    /// Case order matters. SpriteRenderer and LineRenderer come before the general Object case.
    /// string comes before IEnumerable so text is not split into characters. The Object case tests
    /// o == null, which uses Unity's overloaded equality, so a destroyed object prints as "null".
    /// Floats keep up to three decimals (1.23456 gives "1.235"). A list of 10 items prints its
    /// first 8 and then ", ...".
    /// </summary>
    static string Value(object v) => v switch
    {
        null => "null",
        SpriteRenderer sr => $"{sr.gameObject.name}(sprite={Value(sr.sprite)}, color={sr.color})",
        Rect r => $"{r.width:0.##}x{r.height:0.##}",
        Bounds b => $"center {b.center} size {b.size}",
        LineRenderer lr => $"{lr.gameObject.name}(LineRenderer, {lr.positionCount} points)",
        UnityEngine.Object o => o == null ? "null" : o is Component c ? $"{c.gameObject.name}({c.GetType().Name})" : o.name,
        string s => s,
        float f => f.ToString("0.###", CultureInfo.InvariantCulture),
        IEnumerable e => "[" + string.Join(", ", e.Cast<object>().Take(8).Select(Value)) + (e.Cast<object>().Count() > 8 ? ", ..." : "") + "]",
        _ => Convert.ToString(v, CultureInfo.InvariantCulture),
    };
}
