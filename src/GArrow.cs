/*
 * Projectile with two flight modes, chosen by which Setup overload runs. Mode 0 follows a gravity
 * arc from a launch angle and power through Parabola. Mode 1 travels along a quadratic through
 * three points at a fixed horizontal speed. After Setup, each Update advances the flight, turns
 * the sprite along its motion and calls CheckHit, which damages the nearest unit that accepts the
 * arrow, attaches the arrow to it and schedules removal. Each Setup registers the arrow in the
 * battle's arrow list, and RemoveMe takes it out.
 */
using DG.Tweening;
using DragonBones;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class GArrow : GActor {
    public float dmg;
    public int team;
    public float launchY;

    public float arc;
    public float power;

    public int mode;
    public Vector3 startPos;
    public Vector3 endPos;
    public TrailRenderer eff;

    /// <summary>
    /// -1 before Setup and after RemoveMe. Update does nothing while it holds that value.
    /// </summary>
    float _dt = -1;
    /// <summary>
    /// Passed to Behurt and used to choose which achievement a player-controlled kill fires.
    /// </summary>
    public bool isArrow;

    public float dmgForStatus;

    bool isUserControl;
    public bool hasPoison;
    public void Setup(bool isUserControl, float dmg, int team, float launchY, float arc, float power, Vector3 startPos, float dmgForStatus)
    {
        this.dmg = dmg;
        this.team = team;
        this.launchY = launchY;
        this.arc = arc;
        this.power = power;
        this.startPos = startPos;
        this.dmgForStatus = dmgForStatus;
        mode = 0;
        _dt = 0;
        this.isUserControl = isUserControl;
        GBattle.instance.arrows.Add(this);
    }

    /// <summary>
    /// Mode 1 peak lift per unit of horizontal distance on long shots: 10 units apart with 0.1
    /// raises the middle point by 1.
    /// </summary>
    float maxH = 0.1f;
    public void Setup(bool isUserControl, float dmg, int team, float launchY, Vector3 startPos, Vector3 endPos, float dmgForStatus, float maxH = 0.1f)
    {
        this.dmg = dmg;
        this.team = team;
        this.launchY = launchY;
        this.startPos = startPos;
        this.endPos = endPos;
        this.dmgForStatus = dmgForStatus;
        this.maxH = maxH;
        // The end point is kept no higher than the start point.
        if(endPos.y > startPos.y)this.endPos.y = startPos.y;
        mode = 1;
        _dt = 0;
        this.isUserControl = isUserControl;
        GBattle.instance.arrows.Add(this);
    }
    public override void Update()
    {
        if (_dt == -1) return;
        switch (mode)
        {
            case 0:
                Update0();
                break;
            case 1:
                Update1();
                break;
        }
    }

    public void Update0()
    {
        Parabola.Setup(9.8f, launchY);
        // Position is computed from elapsed time before and after advancing _dt, and the
        // difference between the two orients the arrow.
        Vector3 prev = Parabola.CalcDownPoint(power, arc, startPos, _dt);
        _dt += Time.deltaTime;
        Vector3 cur = Parabola.CalcDownPoint(power, arc, startPos, _dt);
        // z is pinned to the launch line for the whole flight, unlike SyncZ, which follows y.
        prev.z = launchY;
        cur.z = launchY;
        transform.localPosition = cur;
        transform.right = (cur - prev).normalized;
        CheckHit();
    }

    public void Update1()
    {
        Vector3 p1 = startPos;
        Vector3 p2 = Vector3.zero;
        Vector3 p3 = endPos;
        // Over 5 units, the curve ends at the target and its middle point sits halfway back,
        // lifted by deltaX*maxH. Under 1.5, it dips from 1 unit past the start to the ground 6
        // units away. Otherwise it passes through the target and lands 10 units from the start.
        float deltaX = Mathf.Abs(endPos.x - startPos.x);
        if (deltaX > 5)
        {
            p2 = p3 - (p3 - p1).normalized * deltaX * 0.5f;
            p2.y += deltaX * maxH;
            p3 = endPos;
        }
        else if (deltaX < 1.5f)
        {
            p2 = startPos + (endPos.x < startPos.x ? Vector3.left : Vector3.right);
            p3 = startPos + (endPos.x < startPos.x ? Vector3.left * 6 : Vector3.right * 6);
            p3.y = 0;
        }
        else
        {
            p2 = endPos;
            p3 = startPos + (endPos.x < startPos.x ? Vector3.left * 10 : Vector3.right * 10);
            p3.y = 0;
        }
        // Solves y = aa*x² + bb*x + cc through the three points. This is recomputed every frame
        // from the same fixed points.
        float aa = -((p1.x - p2.x) * (p3.y - p1.y) - (p3.x - p1.x) * (p1.y - p2.y)) / ((p1.x - p2.x) * (p2.x - p3.x) * (p3.x - p1.x));
        float bb = (p1.y - p2.y - aa * (p1.x * p1.x - p2.x * p2.x)) / (p1.x - p2.x);
        float cc = p1.y - aa * p1.x * p1.x - bb * p1.x;

        _dt += Time.deltaTime;
        // x advances 20 units per second whatever the curve's shape, which is the speed
        // GArcher.Shoot assumes when leading a target.
        float lenX = _dt * 20;
        int sign = p3.x > p1.x ? 1 : -1;
        float x = p1.x + sign * lenX;
        float y = aa * x * x + bb * x + cc;

        Vector3 srcPos = transform.localPosition;
        Vector3 dstPos = new Vector3(x, y, y);
        transform.localPosition = dstPos;
        Vector3 dir = dstPos - srcPos;
        dir.z = 0;
        // Turns the arrow along this frame's motion, ignoring depth.
        transform.right = dir;

        CheckHit();
    }

    public bool IsFlipX()
    {
        // True when the flight runs leftward.
        return startPos.x > endPos.x;
    }

    public void CheckHit()
    {
        float minDis = 9999;
        GUnit closer = null;
        for (int i = 0; i < GBattle.instance.units.Count; i++)
        {
            GUnit unit = GBattle.instance.units[i];
            if (unit.IsArrowHurtMe(this))
            {
                float dis = Vector3.Distance(unit.transform.localPosition, transform.localPosition);
                // The null check makes the first candidate win regardless of the 9999 start, and
                // later ones replace it only when nearer.
                if (closer == null || dis < minDis)
                {
                    closer = unit;
                    minDis = dis;
                }
            }
        }
        if (closer != null)
        {
            closer.Behurt(null, dmg, transform.localPosition, IsFlipX(), isArrow, dmgForStatus);
            if (hasPoison)
            {
                closer.SetOnPosion(true);
            }
            //箭命中后短暂休息再消失，有碰撞效果
            enabled = false;
            eff.enabled = false;
            // The arrow is reparented under the hit unit's "上半身" child, so it moves with that unit
            // until removed.
            transform.parent = closer.transform.FindEx("上半身");
            if (closer.IsDead())
            {
                if (isUserControl)
                {
                    if (isArrow)
                    {
                        GAchievement.FireAchievement(GAchievement.成就.弓箭手首胜);
                    }
                    else
                    {
                        GAchievement.FireAchievement(GAchievement.成就.矛士首胜);
                    }
                }
                // A killed unit loses the arrow at once; on a live unit it stays 0.5 s.
                RemoveMe(0);
            }
            else
            {
                RemoveMe(0.5f);
            }
        }
        //重力导致回下掉，如果到X方向中间位置就掉下来，当作没有命中
        double mid = Mathf.Abs(endPos.x - startPos.x) * 0.5f;
        double cur = Mathf.Abs(endPos.x - transform.localPosition.x);
        if (cur < mid)
        {
            if (transform.localPosition.y <= launchY)
            {
                RemoveMe(2);
            }
        }
        else if (mode == 0)
        {
            if (transform.localPosition.y <= launchY)
            {
                RemoveMe(2);
            }
        }
    }
    void RemoveMe(float delay)
    {
        // The object is destroyed after the delay so the arrow stays visible a moment, while _dt
        // -1 and the list removal stop its flight and hit checks at once.
        enabled = false;
        _dt = -1;
        GBattle.instance.arrows.Remove(this);
        Destroy(gameObject, delay);
    }
}
