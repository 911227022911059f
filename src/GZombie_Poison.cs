/*
 * Configures a ranged zombie with an attack range of 15 that does not close to melee. When its
 * attack animation raises "Hit", it instantiates the assigned arrow prefab under the same parent
 * and aims it at the current target. Shoot leads a moving target by aiming ahead along its last
 * movement, unless the target is already close.
 */
using BDTools;
using DragonBones;
using TMPro;
using UnityEngine;
using WB01.GD;

public class GZombie_Poison : GUnit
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

    public GArrow arrow;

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
        // isCloser is false here, unlike the melee zombies, which fits its long attack range.
        aiData.isCloser = false;

        atkRange = 15;

        SetSlot("武器", -1);
        SetSlot("副手", -1);
    }

    public override void AI_Enter_攻击()
    {
        LookUnit(aiData.atkTarget.gameObject);
        PlayAnim(anim_Atk1, gd.atkSpd, -1, 0.2f);
    }

    public const float 提前量 = 6;
    public void Shoot()
    {
        if (aiData.atkTarget == null)
        {
            return;
        }

        // The lead divisor is 3 when both units face the same way and 6 when they face opposite
        // ways, so same-facing targets get twice the lead.
        float spd = (IsFlipX() == aiData.atkTarget.IsFlipX()) ? 3 : 6;
        // prevPos minus the current position points against the target's motion, and the
        // Vector3.left term below flips it back to point ahead.
        Vector3 moveVec = (aiData.atkTarget.prevPos - aiData.atkTarget.transform.localPosition);
        // The lead grows with horizontal distance. A target 12 units away moving right, with
        // divisor 6, gives (-2, 0, 0).
        Vector3 addPosMax = moveVec.normalized * Mathf.Abs(transform.localPosition.x - aiData.atkTarget.transform.localPosition.x) / spd;

        float extX = addPosMax.x;
        // Within 5 units horizontally, the shot aims straight at the target with no lead.
        if (Mathf.Abs(transform.localPosition.x - aiData.atkTarget.transform.localPosition.x) < 5)
        {
            extX = 0;
        }

        Vector3 from = transform.localPosition + Vector3.up * 1.16f;
        // Vector3.left × -2 adds +2 on x, so the aim point sits 2 units ahead of the right-moving
        // target. Aim height is 1.7 units scaled by this unit's x scale.
        Vector3 to = aiData.atkTarget.transform.localPosition + Vector3.up * 1.7f * transform.localScale.x + Vector3.left * extX;
        GArrow arrowObj = GameObject.Instantiate(arrow, from, Quaternion.identity, transform.parent);
        // The projectile is given this unit's attack, team and status damage rate, plus the
        // target's current y.
        arrowObj.Setup(false, gd.atk, gd.team, aiData.atkTarget.transform.localPosition.y, from, to, gd.sd.dmgRateForStatus);
    }

    protected override void HandlerEvent(string type, EventObject eventObject)
    {
        base.HandlerEvent(type, eventObject);
        switch (eventObject.name)
        {
            case "Hit":
                // Damage comes only from the spawned projectile. This handler deals none directly.
                Shoot();
                break;

        }
    }
}
