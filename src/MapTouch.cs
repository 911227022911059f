/*
 * Turns each frame's input state into press, drag and release events. Poll compares this frame's
 * down flag with pressed to find the edge. It keeps one TouchData per press, which the drag and
 * release events then update and reuse. Whether a press is ignored is decided once, at the press,
 * and holds until the release.
 */
using System;
using UnityEngine;

/// <summary>
/// 地图触摸：每帧读取第一个手指（没有触摸时用鼠标左键），发出按下、拖动、抬起事件。
/// 第一个参数总是 null（不找手指下的物体）。
/// 从 UI 上开始的触摸（摇杆、按钮）整个被忽略，直到抬起。
/// 第一次订阅事件时自动创建读取输入的物体（切场景不销毁）。
/// </summary>
public static class MapTouch
{
    static Action<ISCO_MouseDown, TouchData> _onMouseDown;
    static Action<ISCO_MouseDrag, TouchData> _onMouseDrag;
    static Action<ISCO_MouseUp, TouchData> _onMouseUp;

    public static event Action<ISCO_MouseDown, TouchData> onMouseDown
    {
        add { CheckPoller(); _onMouseDown += value; }
        remove { _onMouseDown -= value; }
    }

    public static event Action<ISCO_MouseDrag, TouchData> onMouseDrag
    {
        add { CheckPoller(); _onMouseDrag += value; }
        remove { _onMouseDrag -= value; }
    }

    public static event Action<ISCO_MouseUp, TouchData> onMouseUp
    {
        add { CheckPoller(); _onMouseUp += value; }
        remove { _onMouseUp -= value; }
    }

    static MapTouchPoller poller;

    static void CheckPoller()
    {
        if (poller == null)
        {
            var go = new GameObject("MapTouch");
            UnityEngine.Object.DontDestroyOnLoad(go);
            poller = go.AddComponent<MapTouchPoller>();
            // A destroyed poller also compares equal to null, so a new one is built. Clearing
            // pressed keeps a press cut off by that gap from later firing a release with no
            // matching press.
            pressed = false;
        }
    }

    static TouchData touch;
    static bool pressed;
    static bool ignored;

    /// <summary>
    /// 由 MapTouchPoller 每帧调用
    /// </summary>
    public static void Poll()
    {
        bool down;
        int fingerId;
        Vector3 raw;
        if (Input.touchCount > 0)
        {
            var t = Input.GetTouch(0);
            // Stationary and Moved count as held, while Ended and Canceled count as up in that
            // same frame.
            down = t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled;
            fingerId = t.fingerId;
            raw = t.position;
        }
        else
        {
            down = Input.GetMouseButton(0);
            fingerId = -1;
            raw = Input.mousePosition;
        }

        if (down && !pressed)
        {
            //按下
            pressed = true;
            ignored = GameUtil.IsTouchOnUI(fingerId, "UI");
            // A new object is made for each press, so a handler that kept the previous press's
            // TouchData does not see it change.
            touch = new TouchData();
            touch.rawPos = raw;
            touch.pos = TouchData.TransRawToPos(raw);
            touch.lastPos = touch.pos;
            if (!ignored && _onMouseDown != null)
                _onMouseDown(null, touch);
        }
        else if (down && pressed)
        {
            //拖动，位置没变时不发
            if (raw != touch.rawPos)
            {
                // On the first drag, lastPos still equals the press position, so pos minus lastPos
                // is always the movement since the previous event.
                touch.lastPos = touch.pos;
                touch.rawPos = raw;
                touch.pos = TouchData.TransRawToPos(raw);
                if (!ignored && _onMouseDrag != null)
                    _onMouseDrag(null, touch);
            }
        }
        else if (!down && pressed)
        {
            //抬起
            pressed = false;
            if (!ignored && _onMouseUp != null)
                _onMouseUp(null, touch);
        }
    }
}

/// <summary>
/// 每帧驱动 MapTouch 读取输入
/// </summary>
public class MapTouchPoller : MonoBehaviour
{
    void Update()
    {
        MapTouch.Poll();
    }
}
