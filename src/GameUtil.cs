/*
 * Static helpers shared across the game. Delayed and frame-deferred callbacks run as coroutines
 * started on Updater.Instance.proxy, and RunInMainThread queues actions on
 * Updater.Instance.actions. The UI checks test whether a pointer is over a Graphic on given canvas
 * layers, using a non-public PointerInputModule method reached through a delegate built once by
 * reflection. The rest cover weighted random picks, ray-plane intersection, layer setting on whole
 * hierarchies, and language-aware text for numbers, levels, rarity colours and times. The system
 * language is read once and cached in lang.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using System.IO;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

public class GameUtil
{
    public static Coroutine RunDelay(float delay, UnityAction action)
    {
        return Updater.Instance.proxy.StartCoroutine(_RunDelay(delay, action));
    }

    /// <summary>
    /// Waits frameNum end-of-frame points before calling action. With frameNum 0 or less the action
    /// runs on the coroutine's first step, which Unity performs inside StartCoroutine, so it runs
    /// before this call returns.
    /// </summary>
    public static Coroutine RunNextFrame(int frameNum, UnityAction action)
    {
        return Updater.Instance.proxy.StartCoroutine(_RunNextFrame(frameNum, action));
    }

    static IEnumerator _RunNextFrame(int frameNum, UnityAction action)
    {
        while (frameNum > 0)
        {
            frameNum--;
            yield return new WaitForEndOfFrame();
        }
        action();
    }

    //系统时间，秒
    public static double SystemTime()
    {
        // Seconds since the Unix epoch in UTC, including the fraction.
        TimeSpan ts = DateTime.UtcNow - (new DateTime(1970, 1, 1, 0, 0, 0, 0));
        return ts.TotalSeconds;
    }

    public static int SystemDay()
    {
        var timeStamp = SystemTime();
        // Whole UTC days since the epoch, so the count changes at UTC midnight and not at local
        // midnight.
        return (int)(timeStamp / 86400);
    }

    public static void CancelRunDelay(Coroutine c)
    {
        // Stops coroutines from both RunDelay and RunNextFrame, because both are started on the
        // same proxy.
        Updater.Instance.proxy.StopCoroutine(c);
    }

    static IEnumerator _RunDelay(float delay, UnityAction action)
    {
        yield return new WaitForSeconds(delay);
        action();
    }

    public static void RunInMainThread(UnityAction action)
    {
        // Only enqueues the action; nothing in this method runs it.
        Updater.Instance.actions.Enqueue(action);
    }

    /// <summary>
    /// Bound once, when GameUtil is first used, to PointerInputModule's non-public
    /// GetLastPointerEventData(int) as an open-instance delegate whose first argument is the
    /// module. If that method cannot be found, building the delegate throws at that point.
    /// </summary>
    static Func < PointerInputModule, int, PointerEventData > GetLastPointerEventData = (Func < PointerInputModule, int, PointerEventData >)System.Delegate.CreateDelegate (
            typeof(Func < PointerInputModule, int, PointerEventData >),
            typeof(PointerInputModule).GetMethod (
                "GetLastPointerEventData", 
                BindingFlags.NonPublic | BindingFlags.Instance));

    //是否碰到UI上了
    public static bool IsTouchOnUI(params string[] layers)
    {
        // Uses the first touch's finger when any touch exists; otherwise it passes -1, the id the
        // event system gives the left mouse button.
        if (Input.touchCount > 0)
            return IsTouchOnUI(Input.GetTouch(0).fingerId, layers);
        return IsTouchOnUI(-1, layers);
    }

    public static bool IsTouchOnUI(int fingerId, params string[] layers)
    {
        EventSystem eventSystem = EventSystem.current;
        if (eventSystem == null)
        {
            return false;
        }
        var isOver = false;
        if (fingerId >= 0)
            isOver = eventSystem.IsPointerOverGameObject(fingerId);
        else
            isOver = eventSystem.IsPointerOverGameObject();
        // Being over any UI is not enough: the hovered object's Graphic must sit on a canvas whose
        // GameObject layer is in layers. E.g. a canvas on layer 5 with layers {"UI"}: 1<<5 is 32,
        // GetMask gives 32, and the AND is nonzero. With no layers the mask is 0 and the result is
        // false.
        if (isOver && eventSystem.currentInputModule is PointerInputModule)
        {
            PointerEventData lastPointerEventData = GetLastPointerEventData ((PointerInputModule)eventSystem.currentInputModule, fingerId);
            if(lastPointerEventData!=null && lastPointerEventData.pointerEnter != null)
            {
                Graphic component = lastPointerEventData.pointerEnter.GetComponent<Graphic>();
                if (component != null && ((1 << component.canvas.gameObject.layer) & LayerMask.GetMask(layers)) != 0)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Applies the same test as IsTouchOnUI but returns the matching Graphic, or null; the caller
    /// gives the finger id, -1 meaning the mouse.
    /// </summary>
    public static Graphic GetTouchOnUI(int fingerId, params string[] layers)
    {
        EventSystem eventSystem = EventSystem.current;
        if (eventSystem == null)
        {
            return null;
        }
        var isOver = false;
        if (fingerId >= 0)
            isOver = eventSystem.IsPointerOverGameObject(fingerId);
        else
            isOver = eventSystem.IsPointerOverGameObject();
        if (isOver && eventSystem.currentInputModule is PointerInputModule)
        {
            PointerEventData lastPointerEventData = GetLastPointerEventData((PointerInputModule)eventSystem.currentInputModule, fingerId);
            if (lastPointerEventData != null && lastPointerEventData.pointerEnter != null)
            {
                Graphic component = lastPointerEventData.pointerEnter.GetComponent<Graphic>();
                if (component != null && ((1 << component.canvas.gameObject.layer) & LayerMask.GetMask(layers)) != 0)
                {
                    return component;
                }
            }
        }

        return null;
    }

    //看看那个点,半径radius的球体可以走吗?
    public static bool PointCanStand(Vector3 pos, float radius, int layerMask)
    {
        var b = true;
        // True only when no collider in layerMask overlaps the sphere.
        if (Physics.CheckSphere(pos, radius, layerMask))
        {
            b = false;
            return b;
        }
        return b;
    }

    //各个概率的命中几率
    public static int HitRates(IEnumerable<float> rates)
    {
        // Roulette pick: with rates {1,3} the sum is 4, and a roll of 2.5 passes the running total
        // 1, then falls under 4, so index 1 is returned. Random.value can be exactly 1, making the
        // roll equal the sum; then no test passes and the last index is returned. An empty
        // sequence returns -1.
        var sum = rates.Sum();
        var rnd = UnityEngine.Random.value * sum;
        var cur = 0f;
        var i = 0;
        foreach (var r in rates)
        {
            cur += r;
            if (rnd < cur)
                return i;
            i++;
        }
        return i - 1;
    }

    public static T HitRates<T>(IDictionary<T, float> rates)
    {
        var sum = rates.Values.Sum();
        var ks = rates.Keys.ToList();
        // Sorting fixes the key order, so a given roll always maps to the same key whatever the
        // dictionary's order; T needs a default comparer or Sort throws. An empty dictionary
        // returns default(T).
        ks.Sort();
        var rnd = UnityEngine.Random.value * sum;
        var cur = 0f;
        foreach (var k in ks)
        {
            cur += rates[k];
            if (rnd < cur)
                return k;
        }
        return ks.LastOrDefault();
    }

    //屏幕射线和一个垂直于屏幕的,过原点的平面的交点
    public static Vector3 RayPlaneIntersection(Ray ray, Vector3 plantP0, Vector3 plantNormal)
    {
        //求直线与平面的相交点：射线是连续两个点形成的直线
        Vector3 p0 = plantP0;
        Vector3 normal = plantNormal;
        //射线平面相交公式：
        //d=(p0-origin)·n/(u·n)  (·是点乘的意思,n是法线向量,u是方向向量)
        float D = Vector3.Dot(normal, p0);
        float up = Vector3.Dot(normal, ray.origin);
        float down = Vector3.Dot(normal, ray.direction);
        // d is the distance along the ray to the plane n·x = n·p0. E.g. origin (0,0,-10),
        // direction (0,0,1), plane through the origin with normal forward: D=0, up=-10, down=1,
        // d=10, point (0,0,0). A ray parallel to the plane has down 0, and the float division then
        // gives infinite or NaN components.
        float d = (D - up) / down;
        return ray.origin + d * ray.direction;
    }

    public static string currentSceneName
    {
        get
        {
            // Null while currentSceneFullPath is null.
            return System.IO.Path.GetFileNameWithoutExtension(currentSceneFullPath);
        }
    }

    public static void SetLayer(GameObject obj, string layer)
    {
        SetLayer(obj, LayerMask.NameToLayer(layer));
    }

    public static void SetLayer(GameObject obj, int layer)
    {
        // The search includes inactive children and obj itself.
        var arrs = obj.GetComponentsInChildren<Transform>(true);
        for (int i = arrs.Length - 1; i >= 0; --i)
        {
            arrs[i].gameObject.layer = layer;
        }
    }

    public static string currentSceneFullPath = null;

    public static bool 中国内地()
    {
        // Only Chinese and ChineseSimplified count here; ChineseTraditional does not, unlike in
        // BigNumberToString.
        switch (GetSystemLanguage())
        {
            case SystemLanguage.ChineseSimplified:
            case SystemLanguage.Chinese:
                return true;
            default:
                return false;
        }
    }

    //把一个大数字拆分成带逗号分隔的数字
    public static string BigNumberToCommaSeparated(int number)
    {
        //转换成字符串类型
        string numberStr = number.ToString();
        //取得字符串的长度
        int numberStrLength = numberStr.Length;
        //计算这个字符串一共有多少组是三位，也就是一共需要多少个逗号
        int splitCount = (numberStrLength - 1) / 3;
        // Inserts from the right, counting commas already placed: 1234567 has length 7 and needs
        // two commas; i=1 inserts at 7-3-1+1=4, giving 1234,567, then i=2 inserts at 8-6-2+1=1,
        // giving 1,234,567.
        for (int i = 1; i <= splitCount; i++)
        {
            //从倒数第一位加i个逗号位开始插入逗号
            numberStr = numberStr.Insert(numberStr.Length - i * 3 - i + 1, ",");
        }
        return numberStr;
    }

    public static string BigNumberToString(int number)
    {
        switch (GetSystemLanguage())
        {
            case SystemLanguage.Chinese:
            case SystemLanguage.ChineseSimplified:
            case SystemLanguage.ChineseTraditional:
                // Chinese languages switch to ten-thousand units from 100000 and to
                // hundred-million units from 100000000, with truncating division: 123456 becomes
                // 12 plus the UI.万 text.
                if (number < 100000)
                    return number.ToString();
                if (number < 100000000)
                {
                    number /= 10000;
                    return number + Lng.GetText("UI.万");
                }
                else
                {
                    number /= 100000000;
                    return number + Lng.GetText("UI.亿");
                }
            default:
                // Other languages use K from 10000 and M from 10000000: 15600 gives 15K and
                // 25000000 gives 25M.
                if (number < 10000)
                    return number.ToString();
                if (number < 10000000)
                {
                    number /= 1000;
                    return number + "K";
                }
                else
                {
                    number /= 1000000;
                    return number + "M";
                }
        }
    }

    public static T Str2Enum<T>(string str)
    {
        // Enum.Parse is case-sensitive here and throws when the string matches neither a name nor
        // a number.
        return (T)Enum.Parse(typeof(T), str);
    }

    /// <summary>
    /// -1 is no SystemLanguage value, so it marks the cache as empty; the first call stores
    /// Application.systemLanguage and every later call returns that value.
    /// </summary>
    static SystemLanguage lang = (SystemLanguage)(-1);
    public static SystemLanguage GetSystemLanguage()
    {
        if (lang != (SystemLanguage)(-1))
            return lang;

        lang = Application.systemLanguage;
        return lang;
    }

    static public string 多语言替换X个(string num)
    {
        // Chinese languages fill the localised template UI.$0个; others get "x" and num, e.g. "x5".
        if (中国内地())
            return Lng.GetText("UI.$0个").Replace("$0", num);
        else
            return "x$0".Replace("$0", num);
    }

    public static string 多语言替换X级(string msg)
    {
        if (中国内地())
            return Lng.GetText("UI.$0级").Replace("$0", msg);
        else
            return "L$0".Replace("$0", msg);
    }

    public static string 多语言替换级别X(string msg)
    {
        // Unlike 多语言替换X级, this always uses the localised template, whatever the language.
        return Lng.GetText("UI.$0级").Replace("$0", msg);
    }

    public static readonly string rare0_无 = "8A8A8AFF";
    public static readonly string rare1_白 = "FFFFFFFF";
    public static readonly string rare2_绿 = "00FF00FF";
    public static readonly string rare3_蓝 = "00C1FFFF";
    public static readonly string rare4_紫 = "FF49FFFF";
    public static readonly string rare5_橙 = "FF912DFF";
    public static readonly string rare6_红 = "FF4F4FFF";
    public static readonly string rare7_黄 = "FFFF00FF";

    /// <summary>
    /// Indexed by rarity 0 to 7; each entry is RRGGBBAA hex without the leading #.
    /// </summary>
    public static readonly string[] rareColors = new string[]
    {
        rare0_无,
        rare1_白,
        rare2_绿,
        rare3_蓝,
        rare4_紫,
        rare5_橙,
        rare6_红,
        rare7_黄
    };

    public static readonly string rareA0_无 = "8A8A8AFF";
    public static readonly string rareA1_白 = "FFFFFFFF";
    public static readonly string rareA2_绿 = "00FF00FF";
    public static readonly string rareA3_蓝 = "00C1FFFF";
    public static readonly string rareA4_紫 = "FF49FFFF";
    public static readonly string rareA5_橙 = "FF912DFF";
    public static readonly string rareA6_红 = "FF4F4FFF";
    public static readonly string rareA7_黄 = "FFFF00FF";

    //亮
    public static readonly string[] rareAColors = new string[]
    {
        rareA0_无,
        rareA1_白,
        rareA2_绿,
        rareA3_蓝,
        rareA4_紫,
        rareA5_橙,
        rareA6_红,
        rareA7_黄
    };

    public static string GetStringWithColor(string msg, int rare)
    {
        return "<color=#" + GameUtil.rareColors[rare] + ">" + msg + "</color>";
    }

    public static string GetStringWithColor亮(string msg, int rare)
    {
        return "<color=#" + GameUtil.rareAColors[rare] + ">" + msg + "</color>";
    }

    public static Color GetRareColor(int rare)
    {
        string colorStr = GameUtil.rareColors[rare];
        // Reads the first six hex digits as red, green and blue and ignores the alpha pair; e.g.
        // 00C1FF gives r 0, g 193/255≈0.757, b 1. A rarity outside 0 to 7 throws on the array
        // index.
        float r = Convert.ToInt32(colorStr.Substring(0, 2), 16) / 255f;
        float g = Convert.ToInt32(colorStr.Substring(2, 2), 16) / 255f;
        float b = Convert.ToInt32(colorStr.Substring(4, 2), 16) / 255f;
        return new Color(r, g, b);
    }

    public static float LinearEquations(float x, float x1, float y1, float x2, float y2)
    {
        // Value at x on the line through (x1,y1) and (x2,y2); e.g. x=5 with (0,0) and (10,20)
        // gives 5·(-20)/(-10)+0 = 10. Equal x1 and x2 divide by zero.
        return (x - x1) * (y1 - y2) / (x1 - x2) + y1;
    }

    public static void AddEvent(RoleStatic<Action<GameObject>> srcEvent, Func<GameObject, bool> comparator, Action<GameObject> action)
    {
        // One-shot handler: on the first event whose argument passes comparator, or on any event
        // if comparator is null, it removes itself and then runs action. act is declared before
        // the lambda so the lambda can refer to its own delegate when removing it.
        Action<GameObject> act = null;
        act = a => {
            if (comparator == null || comparator(a))
            {
                srcEvent.value -= act;
                action(a);
            }
        };
        srcEvent.value += act;
    }

    public static string GetColorNum(int num)
    {
        return string.Format("<color=#00FF00FF>{0}</color>", num);
    }

    public static string GetProgressText(int curValue, int baseValue)
    {
        // The current value is green once it reaches baseValue and red below it; the "/ base" part
        // is always green.
        if (curValue >= baseValue)
            return string.Format("<color=#00FF00FF>{0}</color><color=#00FF00FF> / {1}</color>", curValue, baseValue);
        else
            return string.Format("<color=#FF0000FF>{0}</color><color=#00FF00FF> / {1}</color>", curValue, baseValue);
    }

    public static string FormatTimeHHMMSS(int second)
    {
        // Hours show only when nonzero and are neither padded nor wrapped: 3725 gives 1:02:05, and
        // 125 gives 02:05.
        int _sSS = second % 60;
        int _mMM = (second / 60) % 60;
        int _hHH = second / 3600;

        string _resultTime = string.Empty;
        if (_hHH > 0)
        {
            _resultTime += _hHH.ToString();
            _resultTime += ":";
        }
        _resultTime += _mMM >= 10 ? _mMM.ToString() : "0" + _mMM;
        _resultTime += ":";
        _resultTime += _sSS >= 10 ? _sSS.ToString() : "0" + _sSS;
        return _resultTime;
    }

    public static string FormatTime时分秒(int second)
    {
        int _sSS = second % 60;
        int _mMM = (second / 60) % 60;
        int _hHH = second / 3600;

        string _resultTime = string.Empty;
        if (_hHH > 0)
        {
            _resultTime = _hHH + Lng.GetText("小时");
        }
        // Minutes show when nonzero or when hours were shown, so 3605 gives 1 hour, 0 minutes, 5
        // seconds; seconds always show, even when 0.
        if (_mMM > 0 || _resultTime != string.Empty)
        {
            _resultTime = _resultTime + _mMM + Lng.GetText("分");
        }
        _resultTime = _resultTime + _sSS + Lng.GetText("秒");
        return _resultTime;
    }
}
