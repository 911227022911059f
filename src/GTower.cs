//===================================================== 
using DG.Tweening;
using DragonBones;
using UnityEngine;
using UnityEngine.UI;
using WB01.GD;
using Random = UnityEngine.Random;
using J.UI;

/// <summary>
/// The team's base tower. InitData sets up its own AIData without calling the base, makes the tower
/// unpushable, applies the gold and HP skill levels, and places its walls. Update pays gold to the
/// team on a 10-second timer until the battle ends. While the 基地 item lasts, Behurt ignores all
/// damage and AI_思考 heals the tower. SyncZ also re-layers the walls, and Die takes the tower out of
/// the battle.
/// </summary>
public class GTower : GUnit
{
    public SyncZ[] walls;

    /// <summary>
    /// Fractional healing carried between frames until a whole HP point is ready.
    /// </summary>
    float healCarry;
    /// <summary>
    /// Gold per payout: 20 plus 20 per 产出 level, so level 2 pays 60.
    /// </summary>
    int goldPre10 = 20;
    /// <summary>
    /// Seconds left until the next payout; starting at 10 makes the first payout arrive after about
    /// 10 seconds.
    /// </summary>
    float dt = 10;
    public override void InitData(GD_Unit gd)
    {
        this.gd = gd;

        aiData = new AIData();


        this.canBePush = false;

        var skillLv = GetUnitLv(技能.基地_产出);
        goldPre10 += skillLv * 20;

        var skillLvH = GetUnitLv(技能.基地_生命);
        var hpRate = 1 + skillLvH * 0.1f;
        // The hp skill enlarges the tower and adds 10% max HP per level.
        this.transform.localScale = transform.localScale * hpRate;
        gd.hpMaxPlus = (int)(gd.hpMax * skillLvH * 0.1f);

        aiData.animDeath = "death";

        for (int i = 0; i < walls.Length; i++)
        {
            var pos = this.walls[i].transform.localPosition;
            // Walls go to x -5.5 for team 0 and 5.5 for the other team; their y and z are kept.
            pos.x = this.gd.team == 0 ? -5.5f : 5.5f;
            this.walls[i].transform.localPosition = pos;
        }

        SetSlotBySkillLv(技能.基地_产出, this.gd.sd.skinName, "皇冠");//皇冠
    }
    public override void SetOnPosion(bool val)
    {
        //不设置中毒
    }

    /// <summary>
    /// Sets world z to world y, then scales by height: y 0 gives 1.0, y 1.5 gives 0.85 and y 3
    /// gives 0.7. Dividing by the parent's lossy x scale cancels the parent's scaling, and x is
    /// mirrored for the team other than 0.
    /// </summary>
    void OnceSyncZ(Transform trs)
    {
        var pos = trs.position;
        pos.z = pos.y;
        trs.position = pos;

        var scale = (3 - pos.y) * 0.3f / 3 + 0.7f;
        var parentScaleX = trs.parent == null ? 1 : trs.parent.lossyScale.x;
        var p = 1 / parentScaleX;
        var val = Vector3.one * p * scale;
        val.x = gd.team == 0 ? val.x : -val.x;
        trs.localScale = val;
    }
    public override void SyncZ()
    {
        base.SyncZ();
        for (int i = 0; i < walls.Length; i++)
        {
            OnceSyncZ(walls[i].transform);
        }

    }
    /// <summary>
    /// HP is zeroed and the tower leaves GBattle's unit list before the death animation plays.
    /// Disabling the component stops Update and its payouts.
    /// </summary>
    public override void Die()
    {
        if (this.title != null)
        {
            this.title.gameObject.SetActive(false);
        }


        gd.hp = 0;
        GBattle.instance.RemoveUnit(this);
        PlayAnim(aiData.animDeath, 1, 1, 0.2f);
        this.enabled = false;
        GSpritesData.CreateEff(3, transform.parent, transform.localPosition);
    }
    public override void Update()
    {
        if (GBattle.IsBattleEnd())
        {
            return;
        }

        base.Update();


        // The timer counts down and, once it reaches zero, pays out and resets to 10.
        if (dt > 0)
        {
            dt -= Time.deltaTime;
        }
        else
        {
            dt = 10;
            GBattle.instance.PopText("+" + goldPre10, transform.localPosition + Vector3.up * 3.75f * transform.localScale.y, Color.yellow);
            GBattle.instance.gd.teamDict[gd.team].gold += goldPre10;
        }
    }

    public override bool CheckHeadShot(Vector3 hitPos)
    {
        return false;
    }

    public override bool CheckBackHit(bool isTargetFlipX)
    {
        return false;//基地无背击
    }

    /// <summary>
    /// A dead tower, or one covered by the 基地 item, ignores the hit entirely.
    /// </summary>
    public override void Behurt(GUnit atker, float dmg, Vector3 hitPos, bool isAtkerFlipX, bool isArrow, float arrowRateForStatus = 1)
    {
        if (this.IsDead())
        {
            return;
        }

        if (GBattle.instance.GetItemDuration((int)物品.基地) > 0)
        {
            return;
        }

        base.Behurt(atker, dmg, hitPos, isAtkerFlipX, isArrow, arrowRateForStatus);
    }

    public override void AI_思考()
    {
        if (this.IsDead())
        {
            return;
        }
        // Healing happens only while the 基地 item lasts, never past hpMax, and at most one point
        // per frame.
        if (GBattle.instance.GetItemDuration((int)物品.基地) > 0)
        {
            // Heals 1% of current hp per second, carried in healCarry until a whole point builds
            // up; at hp 500 that is 5 hp per second.
            healCarry += Time.deltaTime * this.gd.hp * 0.01f;
            if (healCarry > 1)
            {
                healCarry--;
                if (this.gd.hp < this.gd.hpMax)
                    this.gd.hp += 1;

            }
        }
    }
}
