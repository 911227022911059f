/*
 * Makes a giant unit that never blocks, defends, casts skills or takes headshots. Each attack
 * picks one of two swings at random. The swing's "Hit" animation event damages and knocks back
 * enemies in a box in front of the giant and starts a ground-wave effect. A skill level scales its
 * size and bonus hit points. When the player takes control, it exposes an attack button, and each
 * interface refresh picks the first attackable enemy as the target.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using WB01.GD;
using DragonBones;

public class GGaint : GUnit
{
    string anim_Atk1 = "Giant-Attack";
    string anim_Atk2 = "Giant-Stomp";
    string anim_Walk = "Giant-Walk";
    string anim_Stand = "Giant-Stand";
    string anim_Stunned = "Giant-Stunned";

    /// <summary>
    /// Distance ahead of the giant where the "Hit" event centres its damage box; AI_Enter_攻击 sets
    /// it for each swing.
    /// </summary>
    float atkDis = 2;

    public override void InitData(GD_Unit gd)
    {
        base.InitData(gd);

        aiData.animStand = anim_Stand;
        aiData.animRun = anim_Walk;
        aiData.animWalk = anim_Walk;
        aiData.animDeath = "Giant-Death";
        aiData.animWin = "Giant-Stand";

        aiData.canBlock = false;
        aiData.isCloser = true;
        atkRange = 3;

        // Friction is raised fivefold so pushes move the heavy giant less far.
        摩擦力 *= 5;
    }
    public override void BeStrikeFly(Vector3 power, float fixZ = 0)
    {
        // Vertical force is dropped, so the giant is only pushed along the ground and is never
        // launched into the air.
        power.y = 0;
        PushIt(power, fixZ);
    }
    public override void EquipSkill()
    {
        base.EquipSkill();
        int lv = GetUnitLv(技能.巨人_体型);
        // Size and bonus HP both grow 30% per level; at level 2 with hpMax 1000 the scale is 1.6
        // and hpMaxPlus is 600.
        transform.localScale = Vector3.one * (1 + lv * 0.3f);
        gd.hpMaxPlus = (int)(gd.hpMax * lv * 0.3f);
    }
    protected override bool CanCastSkill()
    {
        return false;
    }
    public override bool CheckHeadShot(Vector3 hitPos)
    {
        return false;
    }
    public override void UpdateAIModeChange()
    {
        base.UpdateAIModeChange();
        // The giant never defends; that mode is turned into standby.
        if (aiData.aiMode == GBattle.AIMode.防守)
        {
            aiData.aiMode = GBattle.AIMode.待命;
        }
    }
    public override void AI_Enter_攻击()
    {
        // Range(0, 100) on ints returns 0 to 99, so values below 50 give an even split between the
        // attack and the stomp.
        bool fire = UnityEngine.Random.Range(0, 100) < 50;
        string anim = fire ? anim_Atk1 : anim_Atk2;
        // Reach is 2.0 for the attack and 1.5 for the stomp.
        atkDis = fire ? 2.0f : 1.5f;
        base.PlayAnim(anim, gd.atkSpd);
        if (aiData.atkTarget != null)
        {
            base.LookUnit(aiData.atkTarget.gameObject);
        }
    }
    protected override void HandlerEvent(string type, EventObject eventObject)
    {
        base.HandlerEvent(type, eventObject);

        switch (eventObject.name)
        {
            case "Hit":
                float atkRange = (sm.curState == GUnit.AIState.技能 ? sklRange : this.atkRange);
                // The counter drops after each enemy is hit and the loop breaks once it goes below
                // zero, so one hit reaches at most six enemies.
                int enemyCount = 5;
                Vector2 power = new Vector2(IsFrontRight() ? 5 : -5, 3);
                // The damage centre lies atkDis to the side the giant faces, at its own height.
                Vector3 attackPosition = transform.localPosition + (IsFrontRight() ? Vector3.right * atkDis : Vector3.right * -atkDis);

                GameObject eff13 = GSpritesData.CreateEff((int)GEff.EffSpeType.震地波, transform.parent, attackPosition + Vector3.up * 100 + Vector3.forward * 10);
                // Moving the effect to the first child of the parent puts it before the units in
                // sibling order.
                eff13.transform.SetAsFirstSibling();

                for (int i = 0; i < GBattle.instance.units.Count; i++)
                {
                    GUnit unit = GBattle.instance.units[i];
                    if(unit.IsDead()||unit.gd.team==gd.team)
                    {
                        continue;
                    }
                    // Only enemies within 2 on x and 1 on y of the attack centre are hit.
                    if (Mathf.Abs(unit.transform.localPosition.x - attackPosition.x) > 2 || Mathf.Abs(unit.transform.localPosition.y - attackPosition.y) > 1)
                    {
                        continue;
                    }
                    // Damage is the giant's attack minus the target's defence; each victim is then
                    // knocked back with (±5, 3), signed by facing, plus a small random z jitter.
                    float dmg = gd.atk - unit.gd.def;
                    {
                        unit.Behurt(this, dmg, transform.localPosition, IsFlipX(), true);
                        unit.BeStrikeFly(power, UnityEngine.Random.Range(-0.1f, 0.1f));

                        // 成就 巨人首胜
                        if (unit.IsDead() && IsControlByUser())
                        {
                            GAchievement.FireAchievement(GAchievement.成就.巨人首胜);
                        }

                    }

                    enemyCount--;
                    if (enemyCount < 0)
                    {
                        break;
                    }
                }
                // The target is cleared after each hit, so the next attack has to find a new one.
                aiData.atkTarget = null;

                break;
        }
    }
    
    #region 玩家控制
    public override void OpenUserInterface()
    {
        // Only one unit can be user-controlled at a time; the call does nothing while another unit
        // holds control.
        if (GBattle.instance.userControlUnit != null)
        {
            return;
        }
        base.OpenUserInterface();
        userInterface.btnAtk.gameObject.SetActive(true);
        userInterface.btnAtkOnClick = User_Atk;
        userInterface.onUpdateInterface = UpdateUserSkill;
    }
    public void UpdateUserSkill()
    {
        userInterface.btnBlock.GetComponent<Button>().enabled = (aiData.sklCD <= 0);
        userInterface.btnBlock.GetComponent<Image>().color = (aiData.sklCD <= 0) ? Color.white : Color.white * 0.5f;

        // Each interface refresh resets the target and takes the first living unit not on team 0
        // that CanAttack accepts, in list order.
        aiData.atkTarget = null;
        for (int i = 0; i < GBattle.instance.units.Count; i++)
        {
            GUnit unit = GBattle.instance.units[i];
            if (unit.gd.team == 0 || unit.IsDead())
            {
                continue;
            }
            if (CanAttack(unit))
            {
                aiData.atkTarget = unit;
                break;
            }
        }
    }
    public void User_Atk()
    {
        if (!StateEnableUserControl())
        {
            return;
        }
        // The attack is refused while the cooldown runs. Otherwise control is locked, the cooldown
        // is reset to gd.atkCD and the unit enters the 攻击 state.
        if (aiData.atkCD > 0)
        {
            return;
        }

        lockUserControl = true;
        aiData.isBlocking = false;

        string anim = anim_Atk1;


        // 计算攻击CD
        aiData.atkCD = gd.atkCD;

        // 播放动作
        base.PlayAnim(anim, gd.atkSpd);

        sm.ChangeState(GUnit.AIState.攻击);
    }
    public void User_Skill()
    {
        if (!StateEnableUserControl())
        {
            return;
        }

        lockUserControl = true;
        aiData.isBlocking = false;
        
        // 播放动作
        base.PlayAnim(anim_Atk2, 1);

        sm.ChangeState(GUnit.AIState.技能);
    }

    #endregion
}
