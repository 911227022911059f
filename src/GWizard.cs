/*
 * A spellcaster unit with a blast attack and a summon skill, both fired from the "Hit" animation
 * event; the current state 技能 decides which one runs. Summoned units are kept in sumList, capped
 * by maxSumCount, which EquipSkill raises per summon-skill level. CanCastSkillNoTarget prunes dead
 * or destroyed entries before comparing against the cap. Under user control, OpenUserInterface
 * wires the buttons to User_Atk and User_Skill, and UpdateUserSkill refreshes button state, the
 * current target and cooldown fills.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GWizard : GUnit
{
    public Image imgAtk;
    public Image imgSummon;
    string anim_Atk1 = "Magikill-Spell1";
    string anim_Atk2 = "Magikill-Spell2";
    string anim_Cheering1 = "Magikill-Cheering1";
    string anim_Cheering2 = "Magikill-Cheering2";
    string anim_Cheering3 = "Magikill-Cheering3";
    string anim_Stand1 = "Magikill-Stand1";
    string anim_Walk = "Magikill-Walk";
    /// <summary>
    /// Units summoned by this wizard; entries may be null or dead until CanCastSkillNoTarget prunes
    /// them.
    /// </summary>
    List<GUnit> sumList = new List<GUnit>();
    /// <summary>
    /// Default cap, replaced in EquipSkill by 2 plus the 技能.法师_召唤 level.
    /// </summary>
    int maxSumCount = 2;
    public override void InitData(WB01.GD.GD_Unit gd)
    {
        base.InitData(gd);
        var aiData = this.aiData;
        aiData.animStand = this.anim_Stand1;
        aiData.animRun = this.anim_Walk;
        aiData.animWalk = this.anim_Walk;
        aiData.animDeath = "Magikill-Death1";
        aiData.animStrikeFly = "Magikill-Fallback";
        aiData.animStandUp = "Magikill-Get-up";
        aiData.animDeath_ArrowL = "Magikill-Death-Headshot";
        aiData.animDeath_ArrowR = "Magikill-Death-HeadshotForward";
        aiData.animDeath_SpearL = "Magikill-Death-Headshot-Spear";
        aiData.animDeath_SpearR = "Magikill-Death-HeadshotForward-Spear";
        var r = UnityEngine.Random.Range(0, 100);
        if (r < 33) aiData.animWin = "Magikill-Cheering1";
        else if (r < 66) aiData.animWin = "Magikill-Cheering2";
        else aiData.animWin = "Magikill-Cheering3";
        this.aiData.canBlock = false;
        this.aiData.isCloser = false;
        // A fixed attack range of 5, with shootRangeY limiting vertical misalignment.
        this.atkRange = 5;
        this.shootRangeY = 0.2f;
        this.SetSlotBySkillLv(技能.法师_召唤, gd.sd.skinName, "头盔");
        this.SetSlotBySkillLv(技能.法师_杖, gd.sd.skinName, "武器");
    }
    public override void EquipSkill()
    {
        base.EquipSkill();
        var skllv = this.GetUnitLv(技能.法师_召唤);
        // Level 3 allows 5 live summons at once.
        this.maxSumCount = 2 + skllv;
        var skl2lv = this.GetUnitLv(技能.法师_杖);
        // 15% of base attack per 技能.法师_杖 level, truncated: atk 40 at level 2 gives 12.
        this.gd.atkPlus = (int)(this.gd.atk * skl2lv * 0.15f);
    }
    protected override bool CanCastSkillNoTarget()
    {
        // Iterating backwards keeps RemoveAt from skipping the entry that shifts into the removed
        // slot.
        for (int i = sumList.Count - 1; i >= 0; i--)
        {
            if (sumList[i] == null || sumList[i].IsDead())
            {
                this.sumList.RemoveAt(i);
            }
        }
        // Casting needs the skill cooldown finished and room under the summon cap.
        return this.aiData.sklCD <= 0 && this.sumList.Count < this.maxSumCount;
    }
    public override void AI_Enter_技能()
    {
        // The summon animation plays at fixed speed 1, while the attack uses atkSpd.
        PlayAnim(anim_Atk2, 1f, fadeTime: 0.2f);
    }
    public override void AI_Enter_攻击()
    {
        if (this.aiData.atkTarget != null)
        {
            // The wizard turns toward the target before the spell animation starts.
            this.LookUnit(this.aiData.atkTarget.gameObject);
        }
        PlayAnim(anim_Atk1, this.gd.atkSpd, fadeTime: 0.2f);
    }

    protected override void HandlerEvent(string type, DragonBones.EventObject eventObject)
    {
        base.HandlerEvent(type, eventObject);
        switch (eventObject.name)
        {
            case "Hit":
                if (this.sm.curState == GUnit.AIState.技能)
                {
                    // The Hit event sets the cooldown again; AI_思考 and User_Skill already set
                    // it when the skill state was entered.
                    this.aiData.sklCD = this.gd.sklCD;
                    // Spawns one summon 1.5 units in front (right for team 0, left otherwise),
                    // registers it in sumList, then plays an effect at its position.
                    var unitId = (int)单位.法师召唤物;
                    var sd = MainData.allSeeds.units[unitId];

                    var pl = GBattle.instance.CreateUnit(sd, this.gd.team, null);
                    pl.transform.localPosition = this.transform.localPosition + (this.gd.team == 0 ? Vector3.right * 1.5f : Vector3.left * 1.5f);
                    pl.SyncZ();
                    this.sumList.Add(pl);
                    GSpritesData.CreateEff(6, this.transform.parent, localPos: pl.transform.localPosition);
                }
                else
                {
                    if (this.gameObject.activeSelf)
                    {
                        // At most this many enemies take damage from one blast.
                        int maxHurt = 3;
                        // The default aim point is 5 units in the facing direction. It is replaced
                        // by the nearest living enemy closer than 5 world units.
                        var pos = this.transform.localPosition
                            + (this.IsFlipX() ? Vector3.left * 5f : Vector3.right * 5f);
                        var minDis = 5f;
                        for (int i = 0; i < GBattle.instance.units.Count; i++)
                        {
                            var unit = GBattle.instance.units[i];
                            if (unit.IsDead()) continue;
                            if (unit.gd.team == this.gd.team) continue;
                            var dis = (Vector3.Distance(this.transform.position, unit.transform.position));
                            if (dis < minDis)
                            {
                                minDis = dis;
                                pos = unit.transform.localPosition;
                            }
                            // When a GRoadblock is the nearest so far (or ties it), the aim point
                            // keeps the wizard's own y.
                            if (unit is GRoadblock && dis == minDis)
                            {
                                pos.y = this.transform.localPosition.y;
                            }
                        }
                        GSpritesData.CreateEff(4, this.transform.parent, localPos: pos);
                        // Enemies within 3 local units of the aim point are knocked back in list
                        // order. The push is along the direction from the wizard, normalised and
                        // scaled to 2. Damage stops after maxHurt hits.
                        for (int i = 0; i < GBattle.instance.units.Count; i++)
                        {
                            var unit = GBattle.instance.units[i];
                            if (unit.IsDead()) continue;
                            if (unit.gd.team == this.gd.team) continue;
                            if (Vector3.Distance(pos, unit.transform.localPosition) > 3) continue;
                            var dir = ((unit.transform.position - this.transform.position).normalized) * 2f;
                            unit.BeStrikeFly(dir, 0f);
                            unit.Behurt(this, gd.atk, this.transform.localPosition, this.IsFlipX(), true);
                            // A kill made while the user controls the wizard fires the
                            // achievement.
                            if (unit.IsDead() && IsControlByUser())
                                GAchievement.FireAchievement(GAchievement.成就.巫师首胜);
                            maxHurt -= 1;
                            if (maxHurt <= 0)
                                break;
                        }
                    }
                }
                break;
        }
    }

    public override void OpenUserInterface()
    {
        // The panel opens only when no unit is already under user control.
        if (GBattle.instance.userControlUnit != null) return;
        base.OpenUserInterface();
        userInterface.btnAtk.gameObject.SetActive(true);
        userInterface.btnSummon.gameObject.SetActive(true);
        userInterface.btnAtkOnClick = User_Atk;
        userInterface.btnSummonOnClick = User_Skill;
        userInterface.onUpdateInterface = UpdateUserSkill;
        // Caches the button images whose fillAmount shows remaining cooldown.
        imgAtk = userInterface.btnAtk.transform.FindEx("Image").GetComponent<Image>();
        imgSummon = userInterface.btnSummon.transform.FindEx("Image").GetComponent<Image>();
    }


    public void UpdateUserSkill()
    {
        var enableSummon = CanCastSkillNoTarget();
        userInterface.btnSummon.GetComponent<Button>().enabled = enableSummon;
        userInterface.btnSummon.GetComponent<Image>().color = enableSummon ? Color.white : Color.white * 0.5f;
        // The target is cleared and refilled each refresh with the first living unit not on team 0
        // that CanAttack accepts.
        aiData.atkTarget = null;
        for (int i = 0; i < GBattle.instance.units.Count; i++)
        {
            var u = GBattle.instance.units[i];
            if (u.gd.team == 0 || u.IsDead()) continue;
            if (this.CanAttack(u))
            {
                aiData.atkTarget = u;
                break;
            }
        }
        // Fill is remaining over total cooldown, clamped to 0..1: atkCD 2 with 0.5 left shows
        // 0.25.
        imgAtk.fillAmount = Mathf.Clamp01(aiData.atkCD / gd.atkCD);
        imgSummon.fillAmount = Mathf.Clamp01(aiData.sklCD / gd.sklCD);
    }
    public void User_Atk()
    {
        // Allowed only in a state that permits user control and with the attack cooldown at 0. It
        // then starts the cooldown, locks control, drops blocking and enters 攻击.
        if (!this.StateEnableUserControl())
            return;
        if (this.aiData.atkCD > 0)
            return;
        this.lockUserControl = true;
        this.aiData.isBlocking = false;
        this.aiData.atkCD = this.gd.atkCD;
        PlayAnim(anim_Atk1, this.gd.atkSpd, fadeTime: 0.2f);
        this.sm.ChangeState(GUnit.AIState.攻击);
    }
    public void User_Skill()
    {
        if (!this.StateEnableUserControl())
            return;
        // Requires room under the summon cap and the skill cooldown at 0. The cooldown is set
        // here, before the "Hit" event.
        if (!this.CanCastSkillNoTarget()) return;
        if (this.aiData.sklCD > 0)
            return;
        this.aiData.sklCD = this.gd.sklCD;
        this.lockUserControl = true;
        this.aiData.isBlocking = false;
        PlayAnim(anim_Atk2, 1f, fadeTime: 0.2f);
        this.sm.ChangeState(GUnit.AIState.技能);
    }
}
