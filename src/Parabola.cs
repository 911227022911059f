using UnityEngine;

/// <summary>
/// 抛物线（斜抛运动）计算。角度 arc 以度为单位，从 +x 方向逆时针量（小于 90 或大于 270 朝右）；
/// power 是初速度。Setup 设定重力和落地平面的高度 y，之后的 CalcDownPoint 都按这两个值计算。
/// </summary>
public static class Parabola
{
    static float gravity = 9.8f;
    static float groundY = 0;

    public static void Setup(float gravity, float y)
    {
        Parabola.gravity = gravity;
        Parabola.groundY = y;
    }

    /// <summary>
    /// 从 start 以 power、arc 抛出，t 秒后的位置；落地（回到高度 y）之后停在落点。
    /// t 为 -1 时直接返回落点；永远到不了高度 y 时返回最高点。z 保持 start.z。
    /// </summary>
    public static Vector3 CalcDownPoint(float power, float arc, Vector3 start, float t)
    {
        return CalcPoint(power, arc, start, t, groundY);
    }

    /// <summary>
    /// 在 [min, max] 度之间找一个角度，使以 power 从 from 抛出后落在 to 的高度时最接近 to 的 x。
    /// 目标在左边时角度按左右镜像（180 - 角度）返回。steps 是每轮的细分数和细化的轮数。
    /// </summary>
    public static float CalcArcByTargetPos(float min, float max, float power, Vector3 from, Vector3 to, int steps)
    {
        bool left = to.x < from.x;
        float dx = Mathf.Abs(to.x - from.x);
        float lo = min;
        float hi = max;
        float best = min;
        float bestErr = float.MaxValue;
        for (int round = 0; round < steps; round++)
        {
            float step = (hi - lo) / steps;
            for (int i = 0; i <= steps; i++)
            {
                float a = lo + step * i;
                // 统一按朝右计算，左边的目标用镜像距离，左右结果对称
                var p = CalcPoint(power, a, from, -1, to.y);
                float err = Mathf.Abs(p.x - from.x - dx);
                if (err < bestErr)
                {
                    bestErr = err;
                    best = a;
                }
            }
            // 在最好的角度附近再细分一轮
            lo = Mathf.Max(min, best - step);
            hi = Mathf.Min(max, best + step);
        }
        return left ? 180 - best : best;
    }

    static Vector3 CalcPoint(float power, float arc, Vector3 start, float t, float y)
    {
        float rad = arc * Mathf.Deg2Rad;
        float vx = power * Mathf.Cos(rad);
        float vy = power * Mathf.Sin(rad);

        // 落地时间：start.y + vy*t - g*t*t/2 = y 的较大根
        float landTime = -1;
        if (gravity > 0)
        {
            float d = vy * vy + 2 * gravity * (start.y - y);
            if (d >= 0)
                landTime = (vy + Mathf.Sqrt(d)) / gravity;
            else if (t < 0)
                t = vy / gravity;   // 到不了落地高度，取最高点
        }
        if (t < 0 || (landTime >= 0 && t > landTime))
            t = landTime;
        if (t < 0)
            t = 0;

        var pos = start;
        pos.x += vx * t;
        pos.y += vy * t - 0.5f * gravity * t * t;
        if (t == landTime)
            pos.y = y;
        return pos;
    }
}
