/*
 * Makes a healer unit. Its ranged target search looks for damaged allies instead of enemies,
 * favouring closer and more hurt ones. The "Hit" event of its spell heals the chosen unit by the
 * unit's attack value. It moves to stay within range on x of that ally and matches the ally's row
 * when already in reach. Skills are not cast without a target.
 */
using System;
using UnityEngine;
using WB01.GD;
using DragonBones;
using WB01.Logic;

public class GPastor : GUnit
{
    string anim_Atk1 = "Magikill-Spell1";
    string anim_Atk2 = "Magikill-Spell2";
    string anim_Cheering1 = "Magikill-Cheering1";
    string anim_Cheering2 = "Magikill-Cheering2";
    string anim_Cheering3 = "Magikill-Cheering3";
    string anim_Stand1 = "Magikill-Stand1";
    string anim_Walk = "Magikill-Walk";

    public override void InitData(GD_Unit gd)
    {
        base.InitData(gd);

        aiData.animStand = anim_Stand1;
        aiData.animRun = anim_Walk;
        aiData.animWalk = anim_Walk;
        aiData.animDeath = "Magikill-Death1";
        aiData.animStrikeFly = "Magikill-Fallback";
        aiData.animStandUp = "Magikill-Get-up";

        aiData.animDeath_ArrowL = "Magikill-Death-Headshot";
        aiData.animDeath_ArrowR = "Magikill-Death-HeadshotForward";
        aiData.animDeath_SpearL = "Magikill-Death-Headshot-Spear";
        aiData.animDeath_SpearR = "Magikill-Death-HeadshotForward-Spear";

        float rate = UnityEngine.Random.Range(0, 100);
        if (rate < 33)
        {
            aiData.animWin = "Magikill-Cheering1";
        }
        else if (rate < 66)
        {
            aiData.animWin = "Magikill-Cheering2";
        }
        else
        {
            aiData.animWin = "Magikill-Cheering3";
        }


        aiData.canBlock = false;
        aiData.isCloser = false;
        // Healing reach on x is 10.
        atkRange = 10;
    }

    protected override bool CanCastSkillNoTarget()
    {
        return false;
    }
    public override void AI_Enter_技能()
    {
        PlayAnim(anim_Atk2);
    }
    public override void AI_Enter_攻击()
    {
        // This state expects atkTarget to be set by the target search before it is entered.
        base.LookUnit(aiData.atkTarget.gameObject);
        base.PlayAnim(anim_Atk1, gd.atkSpd);
    }

    protected override GUnit AI_远程搜索目标()
    {
        // A healer outside the battle area picks no target.
        if (!IsInBattleArea(this.gameObject))
        {
            return null;
        }
        GUnit nearestFriend = null;

        Vector3 myPos = transform.localPosition;
        float nearestFriendDis = 0;

        for (int i = 0; i < GBattle.instance.units.Count; i++)
        {
            GUnit unit = GBattle.instance.units[i];
            if (!IsInBattleArea(unit.gameObject))
            {
                continue;
            }
            if (unit is GRoadblock || unit is GTower)
            {
                continue;
            }
            if (unit.gd.team != gd.team)
            {
                continue;
            }
            // Dead allies and allies at full health are skipped, so only units with 0 < hp < hpMax
            // can be chosen.
            if (unit.gd.hp <= 0 || unit.gd.hp >= unit.gd.hpMax)
            {
                continue;
            }
            Vector3 aiPos = unit.transform.localPosition;
            float disX = Mathf.Abs(myPos.x - aiPos.x);
            if (disX > gd.scanRange)
            {
                continue;
            }
            // Missing health lowers the score by up to 10. An ally 4 away at 20/100 HP scores 4 −
            // 8 = −4 and beats an ally 1 away at 90/100 (1 − 1 = 0); the lowest score wins.
            disX -= (1-(float)unit.gd.hp / (float)unit.gd.hpMax)*10;
            if (disX < nearestFriendDis || nearestFriend == null)
            {
                nearestFriend = unit;
                nearestFriendDis = disX;
            }
        }
        return nearestFriend;
    }


    protected override Vector3 AI_计算远程攻击站位(GUnit target, float atkRange)
    {
        Vector3 dest = Vector3.zero;
        Vector3 myPos = transform.localPosition;
        Vector3 enemyPos = target.transform.localPosition;
        // Within range on x the healer keeps its x and moves onto the target's row.
        if (Mathf.Abs(myPos.x - enemyPos.x) < atkRange)
        {
            dest = transform.localPosition;
            dest.y = target.transform.localPosition.y;
            return dest;
        }

        // 知道对方方位
        Vector3 dir = enemyPos - myPos;
        dir.y = 0;
        dir.Normalize();

        dest = enemyPos - dir * atkRange;

        // Outside range, the final result stands atkRange short of the target on the healer's
        // side, on the healer's own row. For example, with the healer at x 0, the target at x 15
        // and a range of 10, it moves to x 5.
        enemyPos.y = myPos.y;
        dir = (enemyPos - myPos).normalized;
        dest = enemyPos - dir * atkRange;
        dest.y = myPos.y;

        return dest;
    }

    protected override void HandlerEvent(string type, EventObject eventObject)
    {
        base.HandlerEvent(type, eventObject);
        switch (eventObject.name)
        {
            case "Hit":
                if (aiData.atkTarget != null && !aiData.atkTarget.IsDead())
                {
                    // Heals the current target by gd.atk, unless the target has died before the
                    // spell lands.
                    aiData.atkTarget.BeHealth(this,gd.atk);
                }
                break;
        }
    }
}
