// Prefab builders: what the Unity scene and prefab files would hold, written as code (the engine's
// scene files are not rebuilt). Art is blank placeholder objects with names.
using UnityEngine;
using UnityEngine.UI;

public static class PrefabUtil
{
    /// <summary>A plain object under parent (world objects).</summary>
    public static GameObject Go(string name, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    /// <summary>A UI object (RectTransform) under parent.</summary>
    public static GameObject UI(string name, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    /// <summary>A new object under parent holding component T (UI objects when T lives in UnityEngine.UI).</summary>
    public static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component
    {
        var go = typeof(T).Namespace == "UnityEngine.UI" || typeof(UIBase).IsAssignableFrom(typeof(T))
            ? UI(name, parent, active) : Go(name, parent, active);
        return go.AddComponent<T>();
    }

    public static Text Label(string name, Transform parent, string text = "")
    {
        var t = Add<Text>(name, parent);
        t.text = text;
        return t;
    }

    public static Image Img(string name, Transform parent, bool active = true)
    {
        var img = Add<Image>(name, parent, active);
        img.sprite = Blank(name);
        return img;
    }

    /// <summary>An Image with a Button and a child Text, as Unity's default button.</summary>
    public static Button Btn(string name, Transform parent, string text = null, bool active = true)
    {
        var img = Img(name, parent, active);
        var b = img.gameObject.AddComponent<Button>();
        if (text != null) Label("Text", img.transform, text);
        return b;
    }

    public static Sprite Blank(string name)
    {
        var s = new Sprite();
        s.name = name;
        return s;
    }

    public static Sprite[] Blanks(string prefix, int count)
    {
        var a = new Sprite[count];
        for (int i = 0; i < count; i++) a[i] = Blank(prefix + i);
        return a;
    }
}
