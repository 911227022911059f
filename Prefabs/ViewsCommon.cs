// Prefab builders for the UI screens (what the Unity prefabs hold): shared helpers, and the
// stand-in for the persistent calls that prefab buttons and toggles hold.
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// A button's or toggle's persistent call as a prefab stores it: target, method and arguments are
/// serialised, so a clone of the prefab calls the clone of its target. A toggle passes its value to
/// a method taking one bool when no argument is given.
/// </summary>
public class PersistentCall : MonoBehaviour
{
    public Object target;
    public string method;
    public string[] args = new string[0];

    void Awake()
    {
        var b = GetComponent<Button>();
        if (b != null) b.onClick.AddListener(() => Invoke(target, method, args));
        var t = GetComponent<Toggle>();
        if (t != null) t.onValueChanged.AddListener(v => Invoke(target, method, args, v));
    }

    /// <summary>Adds a call of kind T to a button or toggle object: target.method(args).</summary>
    public static void Add<T>(GameObject go, Object target, string method, params string[] args) where T : PersistentCall
    {
        var c = go.AddComponent<T>();
        c.target = target;
        c.method = method;
        c.args = args;
    }

    /// <summary>Calls target's public method of that name whose parameters fit args (parsed to their types).</summary>
    public static object Invoke(object target, string method, string[] args, object value = null)
    {
        foreach (var m in target.GetType().GetMethods())
        {
            var ps = m.GetParameters();
            bool takesValue = value != null && args.Length == 0 && ps.Length == 1;
            if (m.Name != method || (ps.Length != args.Length && !takesValue)) continue;
            var vals = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++)
                vals[i] = i < args.Length ? Parse(args[i], ps[i].ParameterType) : value;
            return m.Invoke(target, vals);
        }
        throw new MissingMethodException(target.GetType().Name, method + "/" + args.Length);
    }

    public static object Parse(string s, Type t)
    {
        if (t.IsEnum) return Enum.Parse(t, s);
        if (t == typeof(bool)) return s == "1" || s.ToLowerInvariant() == "true";
        return Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
    }
}

/// <summary>A held button's pointer-down or pointer-up call (what an EventTrigger entry holds): a click does not run it.</summary>
public class PointerCall : PersistentCall
{
    void Awake() { }
}

public static partial class Views
{
    /// <summary>A caption translated by Lng: its text is the Chinese source key.</summary>
    static Text Cap(string name, Transform parent, string key)
    {
        var t = PrefabUtil.Add<TextMultiLang>(name, parent);
        t.text = key;
        return t;
    }

    /// <summary>A text the scripts write.</summary>
    static Text Txt(string name, Transform parent, string text = "")
    {
        return PrefabUtil.Label(name, parent, text);
    }

    static GameObject Panel(string name, Transform parent, bool active = true)
    {
        return PrefabUtil.Img(name, parent, active).gameObject;
    }

    static Image Img(string name, Transform parent, bool active = true)
    {
        return PrefabUtil.Img(name, parent, active);
    }

    /// <summary>A button with a translated caption and its persistent call (target.method(args)).</summary>
    static Button Btn(string name, Transform parent, string key, Object target, string method, params string[] args)
    {
        var b = PrefabUtil.Btn(name, parent);
        if (key != null) Cap("Text", b.transform, key);
        if (target != null) Call(b.gameObject, target, method, args);
        return b;
    }

    /// <summary>Adds a persistent call to a button or toggle object.</summary>
    static void Call(GameObject go, Object target, string method, params string[] args)
    {
        PersistentCall.Add<PersistentCall>(go, target, method, args);
    }

    /// <summary>A close button that hides panel (GameObject.SetActive(false)).</summary>
    static Button BtnHide(string name, Transform parent, GameObject panel, string key = "关闭")
    {
        return Btn(name, parent, key, panel, "SetActive", "false");
    }

    /// <summary>A toggle (off) with its Checkmark image and a caption, in the ToggleGroup of its parent.</summary>
    static Toggle Tgl(string name, Transform parent, string key = null)
    {
        var img = Img(name, parent);
        var t = img.gameObject.AddComponent<Toggle>();
        Img("Checkmark", img.transform);
        var g = parent.GetComponent<ToggleGroup>();
        if (g == null)
        {
            g = parent.gameObject.AddComponent<ToggleGroup>();
            g.allowSwitchOff = true;
        }
        t.group = g;
        if (key != null) Cap("Label", img.transform, key);
        return t;
    }

    /// <summary>A screen template: inactive and parentless, as a prefab asset.</summary>
    static T Screen<T>() where T : UIBase
    {
        var s = PrefabUtil.Add<T>(typeof(T).Name, null, false);
        Img("BG", s.transform);
        return s;
    }

    /// <summary>A UI object under parent holding component T (a sub-view).</summary>
    static T Sub<T>(string name, Transform parent, bool active = true) where T : Component
    {
        var go = PrefabUtil.UI(name, parent, active);
        go.AddComponent<Image>().sprite = PrefabUtil.Blank(name);
        return go.AddComponent<T>();
    }

    static Slider NewSlider(string name, Transform parent)
    {
        var s = PrefabUtil.Add<Slider>(name, parent);
        Img("Fill", s.transform);
        return s;
    }
}
