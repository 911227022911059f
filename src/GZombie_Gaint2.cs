/*
 * Configures a second large melee zombie that works like GZombie_Gaint: standing animations,
 * attack range 3, five-fold friction, flattened knock-ups, no skills and no headshots. It adds one
 * thing: while blocking, some incoming hits are absorbed entirely. The attack animation's "Hit"
 * event deals attack-minus-defence damage to the stored target.
 */
using BDTools;
using DragonBones;
using TMPro;
using UnityEngine;
using WB01.GD;

public class GZombie_Gaint2 : GUnit
{
    string anim_Atk1 = "Zombie-Attack1";
    string anim_Atk2 = "Zombie-Attack2";
    string anim_Death1 = "Zombie-Death1";
    string anim_Death2 = "Zombie-Death2";
    string anim_Deathinto_Crawl = "Zombie-Deathinto-Crawl";
    string anim_Crawl = "Zombie-Crawl";
    string anim_Crawl_Death = "Zombie-Crawl-death";
    string anim_Crawl_Stand = "Zombie-Idle";
    string anim_Crawl_Atk1 = "Zombie-Crawler-Attack1";
    string anim_Crawl_Atk2 = "Zombie-Crawler-Attack2";
    string anim_Rise_Up_Crawl = "Zombie-Rise-Up";
    string anim_Fall = "Zombie-Generic-Fall";
    string anim_Fall_Flip = "Zombie-Generic-Fall-Flip";
    string anim_Kai_Stand = "Zombie-Kai-Stand";
    string anim_Kai_Summon = "Zombie-Kai-Summon";
    string anim_Kai_Walk2 = "Zombie-Kai-Walk2";
    string anim_Pounce = "Zombie-Pounce";
    string anim_Pounce_Walk = "Zombie-Pounce-Walk";
    string anim_Rise_Up_Stand = "Zombie-Rise-Up-Stand";
    string anim_Spearton_Atk1 = "Zombie-Spearton-Attack1";
    string anim_Spearton_Stand = "Zombie-Spearton-Stand";
    string anim_Stand = "Zombie-Stand";
    string anim_Walk = "Zombie-Walk";
    string anim_Walk2 = "Zombie-Walk2";

    public override void InitData(GD_Unit gd)
    {
        base.InitData(gd);

        aiData.animStand = anim_Stand;
        aiData.animRun = anim_Walk;
        aiData.animWalk = anim_Walk;
        aiData.animDeath = Random.Range(0, 100) < 50 ? anim_Death1 : anim_Death2;
        aiData.animStrikeFly = anim_Fall;
        aiData.animStandUp = anim_Stand;

        aiData.animDeath_ArrowL = "Zombie-Headshot";
        aiData.animDeath_ArrowR = "Zombie-Headshot-Forward";
        aiData.animDeath_SpearL = "Zombie-Headshot_Spearton";
        aiData.animDeath_SpearR = "Zombie-Headshot-Forward_Spearton";

        aiData.canBlock = false;
        aiData.isCloser = true;

        SetSlot("武器", -1);
        SetSlot("副手", -1);

        // These are set after base.InitData so they replace its range and scale its friction. With
        // a base friction of 0.2 the result is 1.0.
        atkRange = 3;
        摩擦力 *= 5;
    }

    /// <summary>
    /// Blocking state comes from IsBlocking, not from the canBlock flag set in InitData.
    /// </summary>
    public override void Behurt(GUnit atker, float dmg, Vector3 hitPos, bool isAtkerFlipX, bool isArrow, float arrowRateForStatus = 1)
    {
        if (IsBlocking())
        {
            // Random.Range with float bounds includes both ends, so roughly one blocked hit in
            // four is absorbed. The other three, and every hit while not blocking, go to
            // base.Behurt.
            if (Random.Range(0, 1f) <= 0.25f)
            {
                // The popup sits 1.5 units above the unit, and the return skips all damage
                // handling for that hit.
                GBattle.instance.PopText(Lng.GetText("格挡"), transform.localPosition + Vector3.up * 1.5f, Color.white * 0.9f);
                return;
            }
        }
        base.Behurt(atker, dmg, hitPos, isAtkerFlipX, isArrow, arrowRateForStatus);

    }

    /// <summary>
    /// Only the horizontal part of the knock-up is kept, so (3, 5, 0) becomes a flat push of (3, 0,
    /// 0).
    /// </summary>
    public override void BeStrikeFly(Vector3 power, float fixZ = 0)
    {
        power.y = 0;
        PushIt(power, fixZ);
    }


    /// <summary>
    /// Always false, so this giant never passes a skill-casting check.
    /// </summary>
    protected override bool CanCastSkill()
    {
        return false;
    }

    /// <summary>
    /// Reports no headshot wherever the hit lands.
    /// </summary>
    public override bool CheckHeadShot(Vector3 hitPos)
    {
        return false;
    }

    public override void AI_Enter_攻击()
    {
        LookUnit(aiData.atkTarget.gameObject);
        string anim = Random.Range(0, 100) < 50 ? anim_Atk1 : anim_Atk1;
        PlayAnim(anim, gd.atkSpd, -1, 0.2f);
    }

    protected override void HandlerEvent(string type, EventObject eventObject)
    {
        base.HandlerEvent(type, eventObject);
        switch (eventObject.name)
        {
            case "Hit":

                // The target is checked again at the Hit frame, since it may have died during the
                // swing.
                if (aiData.atkTarget != null && gameObject.activeSelf
                && CanAttack()
                && !aiData.atkTarget.IsDead())
                {

                    // A target with higher defence than this unit's attack receives a negative
                    // value, because nothing clamps it here.
                    int dmg = gd.atk - aiData.atkTarget.gd.def;
                    aiData.atkTarget.Behurt(this, dmg, transform.localPosition, IsFlipX());
                }
                break;

        }
    }
}
