/*
 * Moves a projectile toward a followed unit at a fixed speed each frame. On arrival it switches
 * that unit's team to the one given in Setup, spawns an effect and destroys itself. Setup must run
 * first, and a missing or dead target destroys the projectile instead.
 */
using DragonBones;
using UnityEngine;

public class GEnchantment_Arrow : GActor
{
    public GUnit target;
    int team;

    float spd = 10;

    public void Setup(GUnit followTarget, int team)
    {
        target = followTarget;
        this.team = team;
    }

    public override void Update()
    {
        base.Update();

        if (target == null || target.IsDead())
        {
            RemoveMe();
            return;
        }

        float m = spd * Time.deltaTime;
        Vector3 pos = transform.position;
        Vector3 tPos = target.transform.position;
        // Depth is zeroed on both points so travel and arrival are measured in the XY plane only.
        pos.z = 0;
        tPos.z = 0;
        // Arrival is declared when the gap is under this frame's step (10 × 0.02 s = 0.2 units),
        // so the projectile never overshoots.
        if(Vector3.Distance(pos, tPos) < m)
        {
            target.gd.team = team;
            transform.position = target.transform.position;
            RemoveMe();
            GSpritesData.CreateEff(11, target.transform.parent, target.transform.localPosition);
        }
        else
        {
            Vector3 dir = tPos - pos;
            dir.Normalize();
            pos = pos + dir * m;
            transform.position = pos;
        }
    }

    void RemoveMe()
    {
        this.enabled = false;
        Destroy(gameObject);
    }
}
