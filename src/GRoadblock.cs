/*
 * Makes a static roadblock unit with fresh data on the roadblock team. It cannot be pushed, shows
 * no health or load bars, and takes no back-hit or headshot bonuses. Arrows hit it only within its
 * scaled width. On death it leaves the battle's unit list, plays its death animation and disables
 * itself.
 */
using DragonBones;
using UnityEngine;
using WB01.GD;

public class GRoadblock : GUnit
{
    public override void InitData(GD_Unit gd)
    {
        // The passed data is replaced with a new GD_Unit, so hp comes from that fresh object's
        // hpMax and not from the caller's data.
        this.gd = gd = new GD_Unit();
        aiData = new AIData();
        gd.sdId = (int)单位.路障;
        gd.hp = gd.hpMax;
        gd.team = (int)阵营.路障;

        title.hp.gameObject.SetActive(false);
        title.wk.gameObject.SetActive(false);
        canBePush = false;

        aiData.animDeath = "death";
    }
    public override void SetOnPosion(bool val)
    {

    }
    public void InitRoadblock()
    {
        this.gd = new GD_Unit();
        aiData = new AIData();
        this.gd.sdId = (int)单位.路障;
        this.gd.hp = gd.hpMax;
        this.gd.team = (int)阵营.路障;

        title.hp.gameObject.SetActive(false);
        title.wk.gameObject.SetActive(false);
        canBePush = false;

        aiData.animDeath = "death";
    }
    
    public override void Die()
    {
        {
            if (title != null)
            {
                title.gameObject.SetActive(false);
            }
            gd.hp = 0;
            // Removal happens before the death animation, so the unit loops and searches no longer
            // see the block; disabling the component stops its updates.
            GBattle.instance.RemoveUnit(this);
            PlayAnim(aiData.animDeath, 1, 1);
            base.enabled = false;
        }
    }

    public override void Behurt(GUnit atker, float dmg, Vector3 hitPos, bool isAtkerFlipX, bool isArrow, float arrowRateForStatus = 1.0f)
    {
        // Hits on a block that IsDead already reports as dead are ignored before they reach the
        // base damage handling.
        if (IsDead())
        {
            return;
        }
        base.Behurt(atker, dmg, hitPos, isAtkerFlipX, isArrow, arrowRateForStatus);
    }
    public override bool CheckBackHit(bool targetFlipX)
    {
        return false;
    }
    public override bool CheckHeadShot(Vector3 hitPos)
    {
        return false;
    }

    public override void UpdateAIModeChange()
    {

    }

    public override bool IsArrowHurtMe(GArrow arrow)
    {
        // An arrow counts as a hit when its x is within size.x × scale.x of the block's centre;
        // with size.x 0.5 and scale 2, it must be within 1. The arrow's y is not checked.
        float myX = size.x * transform.localScale.x;
        float disX = Mathf.Abs(arrow.transform.localPosition.x - transform.localPosition.x);
        if (disX < myX)
        {
            return true;
        }
        return false;
    }
}
