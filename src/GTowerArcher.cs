/*
 * A tower-side archer that stays beside its team's tower (TowerL for team 0, TowerR otherwise),
 * picks targets only while defending, and fires arrows timed by DragonBones animation events.
 * InitByTeam builds fresh unit data and passes it to InitData. InitData sets animation names, skin
 * slots and the starting position. The hasArrow and hasDrawn flags are set when the draw states
 * are entered or the "Drawn" event fires, and cleared by the "Hit" event. Together with vertical
 * alignment, those flags gate CanAttack. Shoot aims ahead of a moving target using an estimated
 * flight time.
 */
using DragonBones;
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 塔守族-弓箭手
/// </summary>
public class GTowerArcher : GUnit
{
    /// <summary>
    /// Prefab cloned for every arrow fired, both by Shoot and by the hold-state update.
    /// </summary>
    public GArrow arrow;
    private bool hasArrow = false;
    private bool hasDrawn = false;
    private string anim_Death1 = "Archidon-Death1";
    private string anim_Death2 = "Archidon-Death2";
    private string anim_Draw = "Archidon-Draw";
    private string anim_Draw_For_Intro = "Archidon-Draw-For-Intro";
    private string anim_Hold = "Archidon-Hold";
    private string anim_reload = "Archidon-Reload";
    private string anim_Run = "Archidon-Run";
    private string anim_Run_Intro = "Archidon-Run-Intro";
    private string anim_Stand1 = "Archidon-Stand1";
    private string anim_Walk = "Archidon-Walk";
    private string anim_Walk2 = "Archidon-Walk2";
    /// <summary>
    /// When false, UpdateAIModeChange skips the base logic and keeps the unit in 待命 with no target.
    /// </summary>
    public bool isOn = true;
    public void InitByTeam(int team)
    {
        // A new GD_Unit gets its team and sdId before InitData, which reads gd.sd for the skin.
        gd = new WB01.GD.GD_Unit();
        gd.team = team;
        gd.sdId = (int)单位.城堡弓手;
        InitData(gd);
    }
    public override void InitData(WB01.GD.GD_Unit gd)
    {
        base.InitData(gd);
        // The scan range doubles as the attack range used by the hold-state and Shoot distance
        // checks.
        this.atkRange = gd.scanRange;
        this.aiData.animStand = anim_Stand1;
        this.aiData.animRun = anim_Run;
        this.aiData.animWalk = anim_Walk;
        this.aiData.animDeath = anim_Death2;
        this.aiData.animCurDrawing = anim_Draw;
        this.aiData.canBlock = false;
        this.aiData.isCloser = false;
        this.aiData.canDrawing = true;
        // Range(0, 100) yields 0..99, so 0–32 picks Cheering1, 33–65 Cheering2 and 66–99
        // Cheering3.
        var r = UnityEngine.Random.Range(0, 100);
        if (r < 33) this.aiData.animWin = "Archidon-Cheering1";
        else if (r < 66) this.aiData.animWin = "Archidon-Cheering2";
        else this.aiData.animWin = "Archidon-Cheering3";
        this.SetSlotBySkillLv(技能.基地_射手, gd.sd.skinName, "箭袋");
        this.SetSlotBySkillLv(技能.基地_射手, gd.sd.skinName, "头盔");
        // The start position is the idle position; SyncZ follows so depth matches the new y.
        this.transform.localPosition = this.GetStartPos();
        this.SyncZ();
    }
    public override void EquipSkill()
    {
        base.EquipSkill();
        var skllv = this.GetUnitLv(技能.基地_射手);
        // The bonus is 25% of base attack per skill level, truncated: atk 40 at level 2 gives
        // atkPlus 20.
        this.gd.atkPlus = (int)(this.gd.atk * skllv * 0.25f);
    }
    protected override Vector3 AI_计算远程攻击站位(GUnit target, float atkRange)
    {
        var atkPos = base.AI_计算远程攻击站位(target, atkRange);
        // Only y and z come from the base calculation; x is pinned to the defend position, so the
        // archer never advances to shoot.
        atkPos.x = GetDefPos().x;
        return atkPos;
    }
    protected override GUnit AI_远程搜索目标()
    {
        // Looks for targets only while its side defends.
        if (this.aiData.aiMode != GBattle.AIMode.防守)
            return null;
        return base.AI_远程搜索目标();
    }
    public override void UpdateAIModeChange()
    {
        if (this.isOn)
            base.UpdateAIModeChange();
        else
        {
            this.aiData.aiMode = GBattle.AIMode.待命;
            this.aiData.atkTarget = null;
        }
    }
    public override Vector3 GetDefPos()
    {
        // The defend position is 6 units outward from the own tower, the idle position 10. In
        // both, y is fixed at 0.3, offsetPos is added, and z copies y for depth ordering.
        var pos = this.gd.team == 0 ? GBattle.instance.TowerL.transform.localPosition + Vector3.left * 6 : GBattle.instance.TowerR.transform.localPosition + Vector3.right * 6;
        pos.y = 0.3f;
        pos += this.offsetPos;
        pos.z = pos.y;
        return pos;
    }
    public override Vector3 GetIdlePos()
    {
        // Falls back to the origin when the battle or either tower is not yet available.
        if (GBattle.instance == null || GBattle.instance.TowerL == null || GBattle.instance.TowerR == null)
            return Vector3.zero;
        var pos = this.gd.team == 0 ? GBattle.instance.TowerL.transform.localPosition + Vector3.left * 10 : GBattle.instance.TowerR.transform.localPosition + Vector3.right * 10;
        pos.y = 0.3f;
        pos += this.offsetPos;
        pos.z = pos.y;
        return pos;
    }
    public override Vector3 GetStartPos()
    {
        return GetIdlePos();
    }
    public override Vector3 GetAttackPos()
    {
        return GetIdlePos();
    }
    public override void InitTitle(Transform titleRoot)
    {
        // The title object is hidden rather than built.
        if (this.title != null)
        {
            this.title.gameObject.SetActive(false);
        }
    }
    public override void AI_Enter_拉弓()
    {
        // Entering the draw state means an arrow is nocked but not yet drawn.
        this.hasArrow = true;
        this.hasDrawn = false;
    }
    public override void AI_Enter_拉弓_Hold()
    {
        this.hasArrow = true;
        this.hasDrawn = true;
    }
    public override void AI_Update_拉弓_Hold()
    {
        base.AI_Update_拉弓_Hold();
        // Requires vertical alignment within 0.1, horizontal distance within atkRange and a living
        // target. The arrow deals double attack. The state returns to 思考 whether or not it fired.
        if (this.aiData.disY < 0.1f && this.aiData.disX <= this.atkRange && this.aiData.atkTarget != null && !this.aiData.atkTarget.IsDead())
        {
            var ar = GameObject.Instantiate<GArrow>(this.arrow, this.transform.parent);
            ar.Setup(isUserControl: false, gd.atk * 2, this.gd.team, this.transform.localPosition.y, 10f, 10f, this.transform.localPosition, gd.sd.dmgRateForStatus);
        }
        this.sm.ChangeState(GUnit.AIState.思考);
    }
    protected override bool CanAttack(GUnit target = null, float atkRangeScale = 1, bool calcAtkCD = false)
    {
        var r = base.CanAttack(target, atkRangeScale, calcAtkCD);
        // Attacking needs both flags and a tighter 0.05 vertical alignment than the hold state's
        // 0.1.
        return r && this.hasArrow && this.hasDrawn && this.aiData.disY < 0.05f;
    }

    public override void AI_Enter_攻击()
    {
        if (prevState1 != null)
        {
            // Restores the animation that the "Drawn" event froze at timeScale 0.
            prevState1.timeScale = 1;
        }
    }
    protected override void HandlerEvent(string type, EventObject eventObject)
    {
        base.HandlerEvent(type, eventObject);
        if (type == EventObject.COMPLETE || type == EventObject.LOOP_COMPLETE)
        {
            // When the draw animation completes or loops, the AI rethinks and prevState1 is
            // rewound to its start.
            if (eventObject.animationState.name == this.anim_Draw)
            {
                this.sm.ChangeState(GUnit.AIState.思考);
                if (prevState1 != null)
                {
                    prevState1.currentTime = 0;
                }
            }
        }
        switch (eventObject.name)
        {
            // Flags are cleared after Shoot, so CanAttack fails until the next draw. They are
            // cleared even if Shoot returned early for lack of a target.
            case "Hit":
                this.Shoot();
                this.hasArrow = false;
                this.hasDrawn = false;
                break;
            case "Drawn":
                this.hasArrow = true;
                this.hasDrawn = true;
                // Freezes the draw animation at the drawn pose until AI_Enter_攻击 resumes it.
                eventObject.animationState.timeScale = 0;
                break;
            default:
                break;
        }
    }
    public void Shoot()
    {
        if (this.aiData.atkTarget == null) return;
        // Closing speed is 20 plus the target's speed; when both face the same way, the target's
        // speed is subtracted instead.
        float spd = 20.0f + aiData.atkTarget.gd.spd;
        if (this.IsFlipX() == aiData.atkTarget.IsFlipX())
        {
            spd = 20.0f - aiData.atkTarget.gd.spd;
        }
        // Flight time is the horizontal gap over that speed. For a gap of 10 and target spd 2
        // facing the other way: 10 / 22 ≈ 0.45.
        float dis = Mathf.Abs(this.transform.position.x - this.aiData.atkTarget.transform.position.x);
        float t = dis / spd;
        float dir = 0;
        // The target's movement direction comes from comparing its position with prevPos; if it is
        // unchanged, dir stays 0 and there is no lead.
        if (aiData.atkTarget.transform.position.x < aiData.atkTarget.prevPos.x)
        {
            dir = -1;
        }
        else if (aiData.atkTarget.transform.position.x > aiData.atkTarget.prevPos.x)
        {
            dir = 1;
        }
        // Lead distance: with dir 1, t ≈ 0.45 and spd 2, the aim moves about 0.91 ahead.
        var dis2 = dir * t * aiData.atkTarget.gd.spd;

        // The arrow leaves at 1.16 above the archer and aims 1.5 above the target, scaled by the
        // archer's y scale.
        var startPos = this.transform.localPosition + Vector3.up * 1.16f;
        var targetPos = this.aiData.atkTarget.transform.localPosition + Vector3.up * 1.5F * this.transform.localScale.y;
        targetPos.x += dis2;
        dis = Mathf.Abs(startPos.x - targetPos.x);
        var ar = GameObject.Instantiate<GArrow>(this.arrow, startPos, Quaternion.identity, this.transform.parent);
        // The target's own y is passed so the arrow knows which depth row it is hitting.
        ar.Setup(isUserControl: false, gd.atk, this.gd.team, this.aiData.atkTarget.transform.localPosition.y, startPos, targetPos, gd.sd.dmgRateForStatus, 0.1f);
    }
}
