/*
 * Configures a melee zombie that picks a standing or a crawling animation set at random when it
 * starts. A knock-up moves it to the crawling set for good. The current set, read back from
 * aiData.animStand, decides which attack animations play. The attack animation's "Hit" event then
 * deals damage to the stored target.
 */
using BDTools;
using DragonBones;
using TMPro;
using UnityEngine;
using WB01.GD;

public class GZombie : GUnit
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

        // This is a 50/50 roll, and the standing branch rolls 50/50 again between the two death
        // animations.
        if (Random.Range(0, 100) < 50)
        {
            aiData.animStand = anim_Stand;
            aiData.animRun = anim_Walk;
            aiData.animWalk = anim_Walk;
            aiData.animDeath = Random.Range(0, 100) < 50 ? anim_Death1 : anim_Death2;
            aiData.animStrikeFly = anim_Fall;
            aiData.animStandUp = anim_Stand;
        }
        else
        {
            aiData.animStand = anim_Crawl_Stand;
            aiData.animRun = anim_Crawl;
            aiData.animWalk = anim_Crawl;
            aiData.animDeath = anim_Crawl_Death;
            aiData.animStrikeFly = anim_Fall;
            aiData.animStandUp = anim_Crawl_Stand;

            // Crawlers get spdPlus set to minus half of sd.spd, for example -2 for a base of 4. It
            // is assigned, not added, so it does not grow.
            gd.spdPlus = -gd.sd.spd * 0.5f;
        }

        aiData.animDeath_ArrowL = "Zombie-Headshot";
        aiData.animDeath_ArrowR = "Zombie-Headshot-Forward";
        aiData.animDeath_SpearL = "Zombie-Headshot_Spearton";
        aiData.animDeath_SpearR = "Zombie-Headshot-Forward_Spearton";

        aiData.canBlock = false;
        aiData.isCloser = true;
        aiData.isZombie = true;

        SetSlot("武器", -1);
        SetSlot("副手", -1);
    }

    /// <summary>
    /// Base knock-up handling runs first, then the unit takes the crawl set and the speed penalty.
    /// Entering again writes the same values, so nothing stacks.
    /// </summary>
    public override void AI_Enter_击飞()
    {
        base.AI_Enter_击飞();
        aiData.animStand = anim_Crawl_Stand;
        aiData.animRun = anim_Crawl;
        aiData.animWalk = anim_Crawl;
        aiData.animDeath = anim_Crawl_Death;
        aiData.animStrikeFly = anim_Fall;
        aiData.animStandUp = anim_Crawl_Stand;

        gd.spdPlus = -gd.sd.spd * 0.5f;
    }

    public override void AI_Enter_攻击()
    {
        string anim = string.Empty;
        // Standing is inferred from animStand, so the stand set's animStand must stay different
        // from the crawl set's.
        if (aiData.animStand == anim_Stand)
        {
            anim = Random.Range(0, 100) < 50 ? anim_Atk1 : anim_Atk2;
        }
        else
        {
            anim = Random.Range(0, 100) < 50 ? anim_Crawl_Atk1 : anim_Crawl_Atk2;
        }
        // Needs atkTarget set before this state is entered, because its gameObject is read
        // straight away.
        LookUnit(aiData.atkTarget.gameObject);
        PlayAnim(anim, gd.atkSpd, -1, 0.2f);
    }

    protected override void HandlerEvent(string type, EventObject eventObject)
    {
        base.HandlerEvent(type, eventObject);
        switch (eventObject.name)
        {
            case "Hit":

                // The target is checked again when the Hit frame fires, because it may have died
                // or gone between the start of the swing and the hit.
                if (aiData.atkTarget != null && gameObject.activeSelf
                && CanAttack()
                && !aiData.atkTarget.IsDead())
                {

                    // Damage is attack minus target defence with no clamp in this code. For
                    // example, atk 10 against def 12 passes -2 to Behurt.
                    int dmg = gd.atk - aiData.atkTarget.gd.def;
                    aiData.atkTarget.Behurt(this, dmg, transform.localPosition, IsFlipX());
                }
                break;

        }
    }
}
