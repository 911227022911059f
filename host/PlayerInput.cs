// The host's player input: a tap on a unit and a finger drag on the screen, sent over frames the way
// the engine would deliver them. The host's "tap", "touch" and "drag" lines and the tests use it.
using System;
using System.Reflection;
using UnityEngine;

public static class PlayerInput
{
    public const float Step = 1f / 30f;

    /// <summary>Mouse down over the unit (OnMouseDown), one frame, then up (OnMouseUp).</summary>
    public static void Tap(Component unit)
    {
        var pos = Camera.main.WorldToScreenPoint(unit.transform.position);
        Input.SetMouse(pos, true);
        Message(unit, "OnMouseDown");
        EngineLoop.Frame(Step);
        Input.SetMouse(pos, false);
        Message(unit, "OnMouseUp");
    }

    static void Message(Component c, string name)
    {
        for (var t = c.GetType(); t != null; t = t.BaseType)
        {
            var m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            if (m != null) { m.Invoke(c, null); return; }
        }
    }

    /// <summary>One finger (and the mouse) from p1 to p2 over frames frames, then lifted.</summary>
    public static void Drag(Vector2 p1, Vector2 p2, int frames)
    {
        for (int i = 0; i <= frames; i++)
        {
            var p = Vector2.Lerp(p1, p2, frames == 0 ? 1 : (float)i / frames);
            var phase = i == 0 ? TouchPhase.Began : TouchPhase.Moved;
            Input.SetTouches(new Touch { fingerId = 0, position = p, phase = phase });
            Input.SetMouse(p, true);
            EngineLoop.Frame(Step);
        }
        Input.SetTouches(new Touch { fingerId = 0, position = p2, phase = TouchPhase.Ended });
        Input.SetMouse(p2, false);
        EngineLoop.Frame(Step);
        Input.SetTouches();
    }
}
