// The host: does Unity's part and nothing else. Builds a scene from the prefab builders, runs the
// stand-in frame loop at a fixed step and takes a player's actions as typed lines on stdin, one per
// line; after each it prints the active screens and their visible texts. The log (Debug.Log) goes
// to the console. A line does only what a player can do; any other prints one "! ..." line. Lines:
//   Type.Method args...   the persistent call an active, interactable Button or Toggle holds: that
//                         public method of the first active component of that type, with those
//                         args (a toggle's call takes the toggle's value: true or false); a
//                         button's call presses the button, a held button's pointer call runs alone
//   Type#N.Method args... the same on the Nth (0-based) active one
//   click NAME[#N]        invoke onClick of the (Nth) active, interactable Button named NAME
//   toggle NAME[#N] [off] turn on (off) the (Nth) active, interactable Toggle named NAME
//   tap UNITNAME|INDEX    press and release (OnMouseDown/OnMouseUp) a unit of team 0
//   touch X Y             a tap of one finger (and the mouse) at screen point X Y
//   drag X1 Y1 X2 Y2 [N]  a one-finger drag over N frames (default 10)
//   wait SECONDS          let game time pass
//   quit                  Application.Quit (the save is written to ./PlayerPrefs.json)
//   # ...                 a comment
// Usage: dotnet run --project host [SCENE]   (SCENE: Main, the default, Loading, or a developer
// scene: TestBattle, AnimTest, DevTools)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

static class Program
{
    const float Step = PlayerInput.Step;
    const float Settle = 0.5f;
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    static void Main(string[] args)
    {
        Console.OutputEncoding = Encoding.UTF8;
        PlayerPrefs.filePath = Path.GetFullPath("PlayerPrefs.json");
        MainScene.Register();
        SceneManager.LoadScene(args.Length > 0 ? args[0] : MainScene.Name);
        EngineLoop.Run(2 * Step, Step); // the scene is built at the end of the first frame, started in the next
        PrintScreen();
        EngineLoop.Run(1f - 2 * Step, Step);
        PrintScreen();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            if (line == "quit") break;
            var a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            try { Do(a); }
            catch (TargetInvocationException e) { Console.WriteLine("! " + e.InnerException); }
            catch (Exception e) { Console.WriteLine("! " + e.Message); }
            if (a[0] != "wait") EngineLoop.Run(Settle, Step);
            PrintScreen();
        }
        Application.Quit();
    }

    static void Do(string[] a)
    {
        switch (a[0])
        {
            case "wait": EngineLoop.Run(F(a[1]), Step); break;
            case "click": Find<Button>(a[1]).onClick.Invoke(); break;
            case "toggle": Find<Toggle>(a[1]).isOn = a.Length < 3 || a[2] != "off"; break;
            case "tap": Tap(a[1]); break;
            case "touch": PlayerInput.Drag(new Vector2(F(a[1]), F(a[2])), new Vector2(F(a[1]), F(a[2])), 1); break;
            case "drag": PlayerInput.Drag(new Vector2(F(a[1]), F(a[2])), new Vector2(F(a[3]), F(a[4])), a.Length > 5 ? int.Parse(a[5]) : 10); break;
            default: CallMethod(a); break;
        }
    }

    static float F(string s) { return float.Parse(s, Inv); }

    /// <summary>Every live object of type T, in creation order; active ones only when activeOnly.</summary>
    static List<T> All<T>(bool activeOnly = true) where T : Component
    {
        return All(typeof(T), activeOnly).Cast<T>().ToList();
    }

    static List<Component> All(Type t, bool activeOnly = true)
    {
        return Resources.FindObjectsOfTypeAll(t).Cast<Component>()
            .Where(c => c != null && (!activeOnly || c.gameObject.activeInHierarchy)).ToList();
    }

    /// <summary>The (Nth) active Button or Toggle named NAME[#N]; one a player cannot press is refused.</summary>
    static T Find<T>(string name) where T : Selectable
    {
        int n = 0, hash = name.IndexOf('#');
        if (hash >= 0) { n = int.Parse(name.Substring(hash + 1)); name = name.Substring(0, hash); }
        var c = All<T>().Where(x => x.gameObject.name == name).ElementAtOrDefault(n);
        if (c == null) throw new Exception("no active " + typeof(T).Name + " named " + name + (n > 0 ? "#" + n : ""));
        if (!Pressable(c)) throw new Exception(name + " is not interactable");
        return c;
    }

    static bool Pressable(Selectable c) { return c.enabled && c.interactable; }

    /// <summary>Type[#N].Method args: the persistent call a button would make.</summary>
    static void CallMethod(string[] a)
    {
        int dot = a[0].LastIndexOf('.');
        if (dot < 0) throw new Exception("unknown line: " + string.Join(" ", a));
        string typeName = a[0].Substring(0, dot), method = a[0].Substring(dot + 1);
        int n = 0, hash = typeName.IndexOf('#');
        if (hash >= 0) { n = int.Parse(typeName.Substring(hash + 1)); typeName = typeName.Substring(0, hash); }
        var type = typeof(UIManager).Assembly.GetTypes().FirstOrDefault(t => t.Name == typeName && typeof(Component).IsAssignableFrom(t));
        if (type == null) throw new Exception("no component type " + typeName);
        var list = All(type);
        if (list.Count <= n) throw new Exception("no active " + typeName + "#" + n);
        var args = a.Skip(1).ToArray();
        var holder = All<PersistentCall>().FirstOrDefault(c => c.target == list[n] && c.method == method && Holds(c, args));
        if (holder == null) throw new Exception("no active, interactable button or toggle holds " + string.Join(" ", a));
        // A button's call is made by pressing it: all the calls it holds run, as a click runs them.
        var button = holder is PointerCall ? null : holder.GetComponent<Button>();
        if (button != null) { button.onClick.Invoke(); return; }
        var result = PersistentCall.Invoke(list[n], method, args);
        if (result != null) Console.WriteLine("= " + result);
    }

    /// <summary>A pressable button holding exactly these args, or a toggle whose call takes its value.</summary>
    static bool Holds(PersistentCall c, string[] args)
    {
        var b = c.GetComponent<Button>();
        if (b != null && Pressable(b) && c.args.SequenceEqual(args)) return true;
        var t = c.GetComponent<Toggle>();
        return t != null && Pressable(t) && args.Length == c.args.Length + 1 && c.args.SequenceEqual(args.Take(c.args.Length))
            && (bool)PersistentCall.Parse(args[args.Length - 1], typeof(bool)) == t.isOn;
    }

    /// <summary>A tap on a unit of team 0 (by object name or by index among them).</summary>
    static void Tap(string who)
    {
        var units = All<GUnit>().Where(u => u.gd != null && u.gd.team == 0).ToList();
        int idx;
        var unit = int.TryParse(who, out idx) ? units.ElementAtOrDefault(idx) : units.FirstOrDefault(u => u.gameObject.name == who);
        if (unit == null) throw new Exception("no team 0 unit " + who + " (" + string.Join(", ", units.Select(u => u.gameObject.name)) + ")");
        PlayerInput.Tap(unit);
    }

    /// <summary>The active screens under UIManager's layers: their visible texts, buttons and toggles.</summary>
    static void PrintScreen()
    {
        var screens = UIManager.instance != null
            ? new[] { UIManager.instance.UILayer, UIManager.instance.TOPLayer }.SelectMany(l => l.GetComponentsInChildren<UIBase>()).Cast<Component>()
            : All<Canvas>().Where(c => c.transform.parent == null).Cast<Component>();
        var sb = new StringBuilder();
        var music = All<GAudio>().Select(g => g.audioSource).FirstOrDefault(a => a.isPlaying);
        sb.AppendFormat(Inv, "-- t={0:0.0}s timeScale={1} music={2} camera.x={3:0.00}\n", Time.unscaledTime, Time.timeScale,
            music != null ? music.clip.name : "-", Camera.main != null ? Camera.main.transform.position.x : 0);
        foreach (var s in screens)
        {
            if (s.transform.parent != null && s.transform.parent.GetComponentInParent<UIBase>() != null) continue;
            var texts = s.GetComponentsInChildren<Text>().Where(t => !string.IsNullOrEmpty(t.text) && t.GetComponentInParent<Button>() == null)
                .Select(t => " " + t.gameObject.name + "=" + Quote(t.text)).ToList();
            var controls = s.GetComponentsInChildren<Selectable>().Where(c => c is Button || c is Toggle).Select(c =>
            {
                var cap = c is Button ? c.GetComponentInChildren<Text>() : null;
                var label = cap != null && !string.IsNullOrEmpty(cap.text) ? Quote(cap.text) : "";
                return c.gameObject.name + label + (c is Toggle && ((Toggle)c).isOn ? "[on]" : "");
            }).ToList();
            if (texts.Count == 0 && controls.Count == 0) continue;
            sb.Append("[" + s.GetType().Name + "]" + string.Concat(texts));
            sb.Append("\n   " + string.Join(" ", controls) + "\n");
        }
        Console.Write(sb.ToString());
    }

    static string Quote(string s) { return "\"" + s.Replace("\n", "\\n") + "\""; }
}
