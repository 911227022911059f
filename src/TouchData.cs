using UnityEngine;

/// <summary>
/// 一次按下到抬起的触摸数据。pos、lastPos 是换算到设计分辨率（高 designHeight）下的坐标，
/// 不受屏幕大小影响；rawPos 是本帧的原始屏幕坐标（像素）。
/// </summary>
public class TouchData
{
    /// <summary>
    /// 设计分辨率的高度
    /// </summary>
    public const float designHeight = 720f;

    public Vector3 pos;
    /// <summary>
    /// 上一次事件时的 pos
    /// </summary>
    public Vector3 lastPos;
    public Vector3 rawPos;

    /// <summary>
    /// 设计分辨率坐标 → 屏幕像素坐标
    /// </summary>
    public static Vector3 TransPosToRaw(Vector3 pos)
    {
        return pos * (Screen.height / designHeight);
    }

    /// <summary>
    /// 屏幕像素坐标 → 设计分辨率坐标
    /// </summary>
    public static Vector3 TransRawToPos(Vector3 raw)
    {
        return raw * (designHeight / Screen.height);
    }
}
