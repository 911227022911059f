//===================================================== 
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Random = UnityEngine.Random;
using WB01.GD;
using DragonBones;
using J.UI;

/// <summary>
/// A sword unit whose skill is a forward leap. EquipSkill turns helmet and sword levels into HP,
/// speed and attack bonuses. The AI defence check drops the guard whenever there is something to
/// fight. The leap starts in AI_Enter_技能 or User_Jump, AI_Update_技能 moves the unit each frame, and
/// a Hit during the leap deals fixed damage and a push. Under user control a jump button is added,
/// and UpdateUserSkill also drives the leap movement.
/// </summary>
public class GSwordman : GUnit
{
    private string anim_Atk1 = "Swordwrath-Attack1";
    private string anim_Atk2 = "Swordwrath-Attack2";
    private string anim_Block = "Swordwrath-Block";
    private string anim_Checksword = "Swordwrath-Checksword";
    private string anim_Cleansword = "Swordwrath-Cleansword";
    private string anim_Jump1 = "Swordwrath-Jump1";
    private string anim_Jump2 = "Swordwrath-Jump2";
    private string anim_Leader = "Swordwrath-Leader";
    private string anim_Neutral_Arms = "Swordwrath-Neutral-Arms";
    private string anim_Pushup = "Swordwrath-Pushup";
    private string anim_Run = "Swordwrath-Run";
    private string anim_Stand1 = "Swordwrath-Stand1";
    private string anim_Stand2 = "Swordwrath-Stand2";
    private string anim_Walk = "Swordwrath-Walk";

    /// <summary>
    /// Forward speed of the leap, set by User_Jump and AI_Enter_技能 and read every frame by
    /// AI_Update_技能.
    /// </summary>
    float jumpSpd;
    /// <summary>
    /// Fill overlay of the jump button, found in OpenUserInterface and written by UpdateUserSkill.
    /// </summary>
    public Image imgJump;

    public override void InitData(GD_Unit gd)
    {
        base.InitData(gd);
        this.aiData.animBlock = anim_Block;

        this.aiData.animStand = this.anim_Stand1;
        this.aiData.animRun = this.anim_Run;
        this.aiData.animWalk = this.anim_Walk;
        this.aiData.animDeath = "Swordwrath-Death1";
        this.aiData.animStrikeFly = "Swordwrath-Fallback";
        this.aiData.animStandUp = "Swordwrath-Get-up";

        this.aiData.animDeath_ArrowL = "Swordwrath-Death-Headshot";
        this.aiData.animDeath_ArrowR = "Swordwrath-Death-HeadshotForward";
        this.aiData.animDeath_SpearL = "Swordwrath-Death-Headshot-Spear";
        this.aiData.animDeath_SpearR = "Swordwrath-Death-HeadshotForward-Spear";

        var winIndex = Random.Range(0, 100);
        if (winIndex < 33)
        {
            this.aiData.animWin = "Swordwrath-Cheering1";
        }
        else if (winIndex < 66)
        {
            this.aiData.animWin = "Swordwrath-Cheering2";
        }
        else
        {
            this.aiData.animWin = "Swordwrath-Cheering3";
        }

        //===AI
        this.aiData.canBlock = true;
        this.aiData.isCloser = true;

        SetSlotBySkillLv(技能.剑士_剑, gd.sd.skinName, "武器");
        SetSlotBySkillLv(技能.剑士_头盔, gd.sd.skinName, "头盔");

        // With sklRange 5 the leap is chosen only for targets more than 2 and at most 5 units away
        // horizontally.
        this.sklRange = 5;
        this.atkRange = 3;
    }
    /// <summary>
    /// The helmet adds 20% max HP and 10% speed per level, and the sword adds 20% attack per level,
    /// each truncated to int. Small bases can truncate to nothing: spd 4 at helmet level 1 gives
    /// 0.4, so spdPlus is 0.
    /// </summary>
    public override void EquipSkill()
    {
        base.EquipSkill();
        var lv = GetUnitLv(技能.剑士_头盔);
        this.gd.hpMaxPlus = (int)(this.gd.hpMax * lv * 0.2f);
        this.gd.spdPlus = (int)(this.gd.spd * lv * 0.1f);

        lv = GetUnitLv(技能.剑士_剑);
        this.gd.atkPlus = (int)(this.gd.atk * lv * 0.2f);
    }


    /// <summary>
    /// The base check runs first. Its blocking result survives only if no melee target is found,
    /// the AI is not in attack mode and no attack target is set; any one of these forces isBlocking
    /// to false.
    /// </summary>
    protected override void AI_防御检测()
    {
        base.AI_防御检测();

        var target = this.AI_近战搜索目标();
        if (target != null)
        {
            this.aiData.isBlocking = false;
        }

        if (this.aiData.aiMode == GBattle.AIMode.进攻 || this.aiData.atkTarget != null)
        {
            this.aiData.isBlocking = false;
        }
    }
    /// <summary>
    /// Same conditions as GSparta's throw, plus the unit must stand in the front column.
    /// </summary>
    protected override bool CanCastSkill()
    {
        return aiData.sklCD <= 0 && this.aiData.disY < 0.2f && this.aiData.disX <= aiData.sklRange && this.aiData.disX > 2.0f
            && this.formationPos.x == 0
        ;
    }



    public override void AI_Enter_攻击()
    {
        if (!IsControlByUser())
        {//手动控制，不去改变方向
            // atkTarget is dereferenced without a null check on this AI path, while the user path
            // skips the turn.
            this.LookUnit(this.aiData.atkTarget.gameObject);
        }



        // While the 狂热 item lasts the swing plays at double speed: atkSpd 1.2 becomes 2.4.
        var atkSpd = GBattle.instance.GetItemDuration((int)物品.狂热) > 0 ? 2 : 1;
        string anim = Random.Range(0, 100) < 50 ? this.anim_Atk1 : this.anim_Atk2;
        this.PlayAnim(anim, this.gd.atkSpd * atkSpd, -1, 0.2f);
    }

    public override void AI_Enter_技能()
    {
        // jumpSpd is sklRange minus 0.5 (4.5 with sklRange 5); the leap itself moves no faster
        // than gd.spd per second, since AI_Update_技能 passes gd.spd to MoveTo.
        jumpSpd = sklRange - 0.5f;
        // Either jump animation is equally likely, played at speed 2 with a 0.1 fade.
        string anim = Random.Range(0, 100) < 50 ? this.anim_Jump1 : this.anim_Jump2;
        this.PlayAnim(anim, 2, -1, 0.1f);//飞起来
    }
    public override void AI_Update_技能()
    {
        var faceDir = this.IsFlipX() ? Vector3.left : Vector3.right;
        // Each frame's step is jumpSpd times the frame time: 4.5 × 0.02 is 0.09 units.
        var dis = faceDir * jumpSpd * Time.deltaTime;
        var pos = this.transform.localPosition + dis;



        // MoveTo is given a point only one frame ahead and steps at gd.spd, so the leap covers
        // the smaller of jumpSpd and gd.spd per second.
        this.MoveTo(pos, gd.spd, null);

        // Depth is updated after the move so that z follows the new y.
        this.SyncZ();
    }

    protected override void HandlerEvent(string type, EventObject eventObject)
    {
        // The base handler runs first; the "Hit" case then picks the closest target for a
        // user-controlled unit and applies damage.
        base.HandlerEvent(type, eventObject);
        switch (eventObject.name)
        {
            case "Hit":
                if (IsControlByUser())
                {
                    this.GetClosestTarget();
                }

                if (this.aiData.atkTarget != null && this.gameObject.activeSelf && this.CanAttack())
                {
                    var realdmg = gd.atk - this.aiData.atkTarget.gd.def;
                    // A hit during the leap deals a fixed 30 damage instead of atk minus def and
                    // pushes the target away from the swordsman with push power 5.
                    if (this.sm.curState == AIState.技能)
                    {
                        realdmg = 30;
                        // The push goes right when the target is to the right and left otherwise,
                        // including when both share the same x.
                        var dir = new Vector2(this.aiData.atkTarget.transform.localPosition.x > this.transform.localPosition.x ? 1 : -1, 0);
                        this.aiData.atkTarget.PushIt(dir * 5, 0);
                    }
                    this.aiData.atkTarget.Behurt(this, realdmg, this.transform.localPosition, this.IsFlipX(), true, 1);
                    // The achievement fires only when a user-controlled swordsman's hit leaves the
                    // target dead.
                    if (this.aiData.atkTarget.IsDead())
                    {
                        if (IsControlByUser())
                        {
                            GAchievement.FireAchievement(GAchievement.成就.剑士首胜);
                        }
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Returns if another unit is already user-controlled. Otherwise it shows attack, block and
    /// jump buttons, binds them, and sets UpdateUserSkill as the UI callback.
    /// </summary>
    public override void OpenUserInterface()
    {
        if (GBattle.instance.userControlUnit != null)
        {
            return;
        }

        base.OpenUserInterface();

        this.userInterface.btnAtk.gameObject.SetActive(true);

        this.userInterface.btnBlock.gameObject.SetActive(true);

        this.userInterface.btnJump.gameObject.SetActive(true);

        this.userInterface.btnAtkOnClick = User_Atk;
        this.userInterface.btnBlockTouch = User_Block;

        this.userInterface.btnJumpOnClick = User_Jump;

        this.userInterface.onUpdateInterface = this.UpdateUserSkill;

        this.imgJump = this.userInterface.btnJump.transform.FindEx("Image").GetComponent<Image>();
    }

    /// <summary>
    /// Unlike GSparta, the block button is not gated on the cooldown here.
    /// </summary>
    public void UpdateUserSkill()
    {

        // The target is rebuilt as the first living, non-team-0 unit in GBattle's list that
        // CanAttack accepts, or null.
        this.aiData.atkTarget = null;
        for (int i = 0; i < GBattle.instance.units.Count; i++)
        {
            var unit = GBattle.instance.units[i];
            if (unit.gd.team == 0 || unit.IsDead()) continue;
            if (this.CanAttack(unit))
            {
                this.aiData.atkTarget = unit;
                break;
            }
        }

        // 2 of 8 seconds of cooldown left gives a fill of 0.25.
        imgJump.fillAmount = Mathf.Clamp01(aiData.sklCD / gd.sklCD);
        // Under manual control this runs on top of sm.Update, which GUnit.Update calls for every
        // unit, so AI_Update_技能 runs twice per frame.
        if (sm.curState == AIState.技能)
        {
            AI_Update_技能();
        }
    }
    /// <summary>
    /// Same gates and sequence as the AI attack, including the 狂热 double speed.
    /// </summary>
    public void User_Atk()
    {
        if (!StateEnableUserControl())
        {
            return;
        }
        if (this.aiData.atkCD > 0)
        {
            return;
        }
        this.lockUserControl = true;
        this.aiData.isBlocking = false;
        this.aiData.atkCD = gd.atkCD;


        var atkSpd = GBattle.instance.GetItemDuration((int)物品.狂热) > 0 ? 2 : 1;
        string anim = Random.Range(0, 100) < 50 ? this.anim_Atk1 : this.anim_Atk2;

        this.PlayAnim(anim, this.gd.atkSpd * atkSpd, -1, 0.2f);
        this.sm.ChangeState(AIState.攻击);


    }
    /// <summary>
    /// The held flag is always stored, but the animation switches only in the standing state.
    /// </summary>
    public void User_Block(bool touchDown)
    {
        this.aiData.isBlocking = touchDown;
        if (this.sm.curState == AIState.站立)
        {
            if (this.aiData.isBlocking)
            {
                this.PlayAnim(this.aiData.animBlock, this.aiData.animStand, "上半身", 0.2f);
            }
            else
            {
                this.PlayAnim(this.aiData.animStand, 1, -1, 0.2f);
            }
        }
    }
    /// <summary>
    /// Ignored while input is barred or the skill is cooling down. The achievement fires on every
    /// leap that passes both gates.
    /// </summary>
    public void User_Jump()
    {
        if (!StateEnableUserControl())
        {
            return;
        }
        if (this.aiData.sklCD > 0)
        {
            return;
        }
        // AI_Enter_技能, called by the ChangeState below, sets jumpSpd again.
        jumpSpd = sklRange - 0.5f;
        this.aiData.sklCD = gd.sklCD;
        this.lockUserControl = true;
        this.aiData.isBlocking = false;
        string anim = Random.Range(0, 100) < 50 ? this.anim_Jump1 : this.anim_Jump2;

        this.PlayAnim(anim, 1f, -1, 0.2f);
        this.sm.ChangeState(AIState.技能);

        GAchievement.FireAchievement(GAchievement.成就.利剑之跃);
    }
}
