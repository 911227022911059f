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
/// A summoned sword unit that reuses the Swordwrath animations and has no skill bonuses, skin slots
/// or special skill. InitData fills the animation names and marks the unit as a non-blocking melee
/// unit. The AI attack turns toward the target and picks one of two swings. Damage lands on the
/// animation's "Hit" event. Under user control, only the attack and block buttons are wired.
/// </summary>
public class GSummon_man : GUnit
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
    /// Unlike GSwordman, this sets no skin slots, ranges or skill levels, so those values are
    /// whatever base.InitData leaves.
    /// </summary>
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

        // Values 0–32, 33–65 and 66–99 pick Cheering1, 2 and 3.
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
        this.aiData.canBlock = false;
        // canBlock is false here, while GSparta and GSwordman set it to true.
        this.aiData.isCloser = true;
    }
    public override void AI_Enter_攻击()
    {
        // Turns to face the target before the swing, when there is one.
        if (this.aiData.atkTarget != null)
        {
            this.LookUnit(this.aiData.atkTarget.gameObject);
        }

        // 0–49 picks Attack1 and 50–99 Attack2, an even split.
        string anim = Random.Range(0, 100) < 50 ? this.anim_Atk1 : this.anim_Atk2;
        this.PlayAnim(anim, this.gd.atkSpd, -1, 0.2f);
    }
    protected override void HandlerEvent(string type, EventObject eventObject)
    {
        // The base handler runs first; this class then acts only on the "Hit" event and has no
        // skill branch and no achievement.
        base.HandlerEvent(type, eventObject);
        switch (eventObject.name)
        {
            case "Hit":
                if (IsControlByUser())
                {
                    this.GetClosestTarget();
                }

                // Unlike GSwordman and GSparta, this skips dead targets so a corpse is never hit
                // again.
                if (this.aiData.atkTarget != null && this.gameObject.activeSelf && this.CanAttack() && !this.aiData.atkTarget.IsDead())
                {

                    // Damage is atk minus the target's def, with no multiplier: atk 20 against def
                    // 5 deals 15.
                    var realdmg = gd.atk - this.aiData.atkTarget.gd.def;
                    this.aiData.atkTarget.Behurt(this, realdmg, this.transform.localPosition, this.IsFlipX(), true, 1);

                }
                break;
        }
    }

    /// <summary>
    /// Returns at once if another unit is already under user control; otherwise it shows and binds
    /// only the attack and block buttons.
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

        this.userInterface.btnAtkOnClick = User_Atk;
        this.userInterface.btnBlockTouch = User_Block;

        this.userInterface.onUpdateInterface = this.UpdateUserSkill;
    }

    public void UpdateUserSkill()
    {
        // The block button is gated on sklCD as in GSparta.
        this.userInterface.btnBlock.GetComponent<Button>().enabled = this.aiData.sklCD <= 0;
        this.userInterface.btnBlock.GetComponent<Image>().color = this.aiData.sklCD <= 0 ? Color.white : Color.white * 0.5f;

        // The target is rebuilt on each call as the first living, non-team-0 unit in GBattle's
        // list that CanAttack accepts, or null if none qualifies.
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
    }
    /// <summary>
    /// Ignored while input is barred or atkCD is running. Otherwise it locks control, drops the
    /// block, restarts the cooldown and enters the attack state with a random swing.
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


        string anim = Random.Range(0, 100) < 50 ? this.anim_Atk1 : this.anim_Atk2;

        this.PlayAnim(anim, this.gd.atkSpd, -1, 0.2f);
        this.sm.ChangeState(AIState.攻击);


    }
    /// <summary>
    /// The block flag is always stored, but the animation changes only in the standing state.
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
}
