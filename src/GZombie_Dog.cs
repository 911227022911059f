/*
 * Configures a dog-type zombie that moves with pounce animations and uses its own tiered melee
 * target search in place of the base one. The search first returns any roadblock in the battle
 * area. Otherwise it scores living enemy units in scan range, then falls back to enemy miners and
 * then to enemy towers. The attack animation's "Hit" event deals attack-minus-defence damage to
 * the chosen target.
 */
using BDTools;
using DragonBones;
using TMPro;
using UnityEngine;
using WB01.GD;

public class GZombie_Dog : GUnit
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

    /// <summary>
    /// Unlike the basic zombie's init, this one has no crawl variant, no speed penalty, and does
    /// not set aiData.isZombie.
    /// </summary>
    public override void InitData(GD_Unit gd)
    {
        base.InitData(gd);

        aiData.animStand = anim_Stand;
        // Running and walking use the pounce animations, so the dog moves with a leaping gait.
        aiData.animRun = anim_Pounce;
        aiData.animWalk = anim_Pounce_Walk;
        // The roll happens once per init, so each dog keeps one death animation for its life.
        aiData.animDeath = Random.Range(0, 100) < 50 ? anim_Death1 : anim_Death2;
        aiData.animStrikeFly = anim_Fall_Flip;
        aiData.animStandUp = anim_Stand;

        aiData.animDeath_ArrowL = "Zombie-Headshot";
        aiData.animDeath_ArrowR = "Zombie-Headshot-Forward";
        aiData.animDeath_SpearL = "Zombie-Headshot_Spearton";
        aiData.animDeath_SpearR = "Zombie-Headshot-Forward_Spearton";

        aiData.canBlock = false;
        aiData.isCloser = true;

        SetSlot("武器", -1);
        SetSlot("副手", -1);
    }

    protected override GUnit AI_近战搜索目标()
    {

        // A dog outside the battle area picks no target at all, and every pass below skips units
        // outside it as well.
        if (!IsInBattleArea(gameObject))
        {
            return null;
        }

        // 正则搜索
        GUnit result = null;
        Vector3 pos = transform.localPosition;
        // minDis holds the best score; result == null forces the first candidate in regardless of
        // minDis.
        float minDis = 0;
        for (int i = 0; i < GBattle.instance.units.Count; i++)
        {
            var unit = GBattle.instance.units[i];
            if (!IsInBattleArea(unit.gameObject))
            {
                continue;
            }
            // This check comes before the team and death filters. The first roadblock in list
            // order wins outright, whatever its team or state, and no scoring happens.
            if (unit is GRoadblock)
            {
                return unit;
            }
            if (unit is GMiner)
            {
                continue; // 矿工不用管
            }
            if (unit is GTower)
            {
                continue; // 基地后面在管
            }
            if (unit.gd.team == this.gd.team || unit.IsDead())
            {
                continue; // 自己的队伍不算
            }

            Vector3 pos2 = unit.transform.localPosition;
            // Only the horizontal gap is tested against scanRange, and the vertical gap is added
            // afterwards. A unit 9 units away horizontally with scanRange 10 still qualifies even
            // if it is 4 units off vertically, for a score of 13.
            float dis = Mathf.Abs(pos.x - pos2.x);
            if (dis > gd.scanRange)
            {
                continue; // 出搜索范围
            }
            dis += Mathf.Abs(pos2.y - pos.y);

            if (unit.formationPos.y == this.formationPos.y)
            {
                dis -= 5;// 与自己同一行的距离减少
            }

            if (unit is GArcher || unit is GWizard)
            {
                dis -= 20; // 优先寻找弓箭手和法师
            }


            // Lower score wins. For a dog at (0,0), a knight at (3,0) in the dog's formation row
            // scores 3 - 5 = -2, and an archer at (8,1) in another row scores 9 - 20 = -11. The
            // archer is chosen.
            if (dis < minDis || result == null)
            {
                result = unit;
                minDis = dis;
            }
        }

        // Miners are scored only when the first pass found nothing. minDis is left over from that
        // pass, but result == null still accepts the first miner.
        if (result == null)
        {
            for (int i = 0; i < GBattle.instance.units.Count; i++)
            {
                var unit = GBattle.instance.units[i];
                if (!IsInBattleArea(unit.gameObject))
                {
                    continue;
                }
                if (unit is GMiner)
                {
                    if (unit.gd.team == this.gd.team || unit.IsDead())
                    {
                        continue; // 自己的队伍不算
                    }

                    Vector3 pos2 = unit.transform.localPosition;
                    float dis = Mathf.Abs(pos.x - pos2.x);
                    if (dis > gd.scanRange)
                    {
                        continue; // 出搜索范围
                    }
                    dis += Mathf.Abs(pos2.y - pos.y);

                    // Fallback passes score by plain distance with no row or class bonuses.
                    if (dis < minDis || result == null)
                    {
                        result = unit;
                        minDis = dis;
                    }
                }
            }
        }

        // Towers are the last resort, reached only when neither earlier pass found an enemy within
        // range.
        if (result == null)
        {
            for (int i = 0; i < GBattle.instance.units.Count; i++)
            {
                var unit = GBattle.instance.units[i];
                if (!IsInBattleArea(unit.gameObject))
                {
                    continue;
                }
                if (unit is GTower)
                {
                    if (unit.gd.team == this.gd.team || unit.IsDead())
                    {
                        continue; // 自己的队伍不算
                    }

                    Vector3 pos2 = unit.transform.localPosition;
                    float dis = Mathf.Abs(pos.x - pos2.x);
                    if (dis > gd.scanRange)
                    {
                        continue; // 出搜索范围
                    }
                    dis += Mathf.Abs(pos2.y - pos.y);

                    if (dis < minDis || result == null)
                    {
                        result = unit;
                        minDis = dis;
                    }
                }
            }
        }

        // Returns null when nothing qualifies, including when all enemies are beyond scanRange.
        return result;
    }

    public override void AI_Enter_攻击()
    {
        // Turns toward the target before the swing starts. The Hit handler later passes this
        // unit's facing (IsFlipX) to Behurt.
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

                // The target is checked again at the Hit frame, since it may have died or been
                // cleared during the animation.
                if (aiData.atkTarget != null && gameObject.activeSelf
                && CanAttack()
                && !aiData.atkTarget.IsDead())
                {

                    // Damage is not clamped here, so a target whose defence exceeds this unit's
                    // attack receives a negative value.
                    int dmg = gd.atk - aiData.atkTarget.gd.def;
                    aiData.atkTarget.Behurt(this, dmg, transform.localPosition, IsFlipX());
                }
                break;

        }
    }
}
