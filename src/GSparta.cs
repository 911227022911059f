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
/// A spear-and-shield unit. InitData sets its animation names and AI flags, EquipSkill raises max
/// HP, attack and block chance from three skill levels, and Behurt can cancel a hit while the unit
/// blocks. The AI picks its attack animation from its formation column. GetAttackPos places the
/// unit behind the unit ahead of it in its row, or sends it toward the enemy tower. Damage lands on
/// the animation's "Hit" event: a melee blow in most states, or a thrown GArrow spear in the skill
/// state. Under user control, OpenUserInterface binds buttons to User_Atk, User_Block and
/// User_Throw, and UpdateUserSkill refreshes the target and the cooldown fill.
/// </summary>
public class GSparta : GUnit
{
    /// <summary>
    /// Prefab cloned under this unit's parent on every throw by ShootWithAim and ShootNoAim.
    /// </summary>
    public GArrow spear;
    /// <summary>
    /// Divisor for the aiming lead in ShootWithAim: the lead is the horizontal distance to the
    /// target divided by 4, so a target 8 units away is led by up to 2 units.
    /// </summary>
    public const float 提前量 = 4f;
    /// <summary>
    /// Fill overlay of the throw button, looked up in OpenUserInterface; UpdateUserSkill writes its
    /// fillAmount, so it must be found before that callback runs.
    /// </summary>
    public Image imgThrow;

    //===
    private string anim_Attack1 = "Spearton-Attack1";
    private string anim_Block = "Spearton-Block";
    private string anim_Block_Atk1 = "Spearton-Block-Attack1";
    private string anim_Block_Atk2 = "Spearton-Block-Attack2";
    private string anim_Block_Atk3 = "Spearton-Block-Attack3";
    private string anim_Block_Crouch = "Spearton-Block-Crouch";
    private string anim_Block_Walk = "Spearton-Block-Walk";
    private string anim_Block2 = "Spearton-Block2";
    private string anim_Block3 = "Spearton-Block3";
    private string anim_Jump = "Spearton-Jump";
    private string anim_Lifted = "Spearton-Lifted";
    private string anim_Overhead = "Spearton-Overhead";
    private string anim_Pushup = "Spearton-Pushup";
    private string anim_Run = "Spearton-Run";
    private string anim_Shield_Throw = "Spearton-Shield-Throw";
    private string anim_Stand1 = "Spearton-Stand1";
    private string anim_Throw = "Spearton-Throw";


    /// <summary>
    /// Chance that a hit is cancelled while blocking; EquipSkill adds 0.1 per shield level, so
    /// shield level 2 gives 0.3.
    /// </summary>
    float blockRate = 0.1f;
    public override void InitData(GD_Unit gd)
    {
        base.InitData(gd);
        this.aiData.animBlock = anim_Block;
        this.aiData.animStand = this.anim_Stand1;
        this.aiData.animRun = this.anim_Run;
        this.aiData.animWalk = anim_Block_Walk;
        this.aiData.animDeath = "Spearton-Death1";
        this.aiData.animStrikeFly = "Spearton-Fallback";
        this.aiData.animStandUp = "Spearton-Get-up";

        this.aiData.animDeath_ArrowL = "Spearton-Death-Headshot";
        this.aiData.animDeath_ArrowR = "Spearton-Death-HeadshotForward";
        this.aiData.animDeath_SpearL = "Spearton-Death-Headshot-Spear";
        this.aiData.animDeath_SpearR = "Spearton-Death-HeadshotForward-Spear";

        this.atkRange = 2.6f;

        // The int overload of Random.Range excludes 100: 0–32 picks Cheering1, 33–65 Cheering2 and
        // 66–99 Cheering3, a 33/33/34 split.
        var winIndex = Random.Range(0, 100);
        if (winIndex < 33)
        {
            this.aiData.animWin = "Spearton-Cheering1";
        }
        else if (winIndex < 66)
        {
            this.aiData.animWin = "Spearton-Cheering2";
        }
        else
        {
            this.aiData.animWin = "Spearton-Cheering3";
        }

        //===AI
        this.aiData.canBlock = true;
        this.aiData.isCloser = true;

        // Helmet, shield and weapon slots are shown according to the matching skill levels for
        // this skin.
        SetSlotBySkillLv(技能.矛兵_头盔, gd.sd.skinName, "头盔");
        SetSlotBySkillLv(技能.矛兵_盾, gd.sd.skinName, "盾");
        SetSlotBySkillLv(技能.矛兵_矛, gd.sd.skinName, "武器");

        this.sklRange = 15;
    }
    /// <summary>
    /// Both HP bonuses are percentages of hpMax as read before either is added. With hpMax 100,
    /// helmet level 2 and shield level 1, hpMaxPlus is 40 + 10 = 50. Each part is truncated to int
    /// on its own.
    /// </summary>
    public override void EquipSkill()
    {
        base.EquipSkill();
        var hpMaxNoSkill = this.gd.hpMax;
        var lv = GetUnitLv(技能.矛兵_头盔);
        // The helmet bonus is assigned with =, and the shield bonus below is added on top of it.
        this.gd.hpMaxPlus = (int)(hpMaxNoSkill * lv * 0.2f);

        lv = GetUnitLv(技能.矛兵_盾);
        this.gd.hpMaxPlus += (int)(hpMaxNoSkill * lv * 0.1f);
        this.blockRate += lv * 0.1f;

        lv = GetUnitLv(技能.矛兵_矛);
        // The spear gives 25% of atk per level, truncated: atk 30 at level 1 gives atkPlus 7.
        this.gd.atkPlus = (int)(this.gd.atk * lv * 0.25f);
    }

    /// <summary>
    /// While blocking, a roll in [0, 1] at or below blockRate drops the hit entirely: it shows the
    /// block text and returns before base.Behurt. With blockRate 0.1 about one hit in ten is
    /// stopped. Hits taken when not blocking always reach the base damage path.
    /// </summary>
    public override void Behurt(GUnit atker, float dmg, Vector3 hitPos, bool isAtkerFlipX, bool isArrow, float arrowRateForStatus = 1)
    {
        //格挡
        if (this.IsBlocking())
        {
            if (Random.Range(0f, 1f) <= this.blockRate)
            {

                GBattle.instance.PopText(Lng.GetText("格挡"), this.transform.localPosition + Vector3.up * 1.5f, Color.white * 0.9f);
                return;
            }
        }

        base.Behurt(atker, dmg, hitPos, isAtkerFlipX, isArrow, arrowRateForStatus);
    }

    /// <summary>
    /// Column 0 blocks with Block, column 1 with Block2, and every deeper column with Block3.
    /// </summary>
    public override string GetBlockAnim()
    {
        if (this.formationPos.x == 0)
        {
            return this.anim_Block;
        }
        else if (this.formationPos.x == 1)
        {
            return this.anim_Block2;
        }
        return this.anim_Block3;
    }
    public override string GetBlockMark()
    {
        return "左上臂";
    }

    /// <summary>
    /// The throw needs a finished cooldown, a target almost level with the unit (disY under 0.2)
    /// and a horizontal distance in (2, sklRange]. A target at disX 1.5 fails, which leaves it to
    /// the melee attack.
    /// </summary>
    protected override bool CanCastSkill()
    {
        return aiData.sklCD <= 0 && this.aiData.disY < 0.2f && this.aiData.disX <= this.aiData.sklRange && this.aiData.disX > 2.0f;
    }

    public override void AI_Enter_攻击()
    {
        // The blocking attack is used when the AI is already shielding, the plain thrust
        // otherwise.
        var anim = this.IsBlocking() ? this.anim_Block_Atk1 : this.anim_Attack1;
        var team = this.gd.team == 0 ? GBattle.instance.fTeam0 : GBattle.instance.fTeam1;
        // The x == 1 test comes first, so the && stops column 0 from reading map index -1. A
        // second-column unit whose front neighbour in the same row targets the same unit switches
        // to Block-Attack3.
        if (
          this.formationPos.x == 1 &&
          team.map[this.formationPos.y][this.formationPos.x - 1].aiData.atkTarget == this.aiData.atkTarget
        )
        {
            anim = this.anim_Block_Atk3;
        }

        // The attack animation plays at gd.atkSpd, so a faster unit swings sooner.
        this.PlayAnim(anim, this.gd.atkSpd, -1, 0.2f);
    }
    public override void AI_Enter_技能()
    {
        this.PlayAnim(this.anim_Throw, 1, -1, 0.2f);
    }

    /// <summary>
    /// Column 0 heads to the enemy tower's x at ground level: TowerR for team 0, TowerL otherwise.
    /// Deeper columns are placed relative to the unit one column ahead in the same row. Example for
    /// column 2, team 0, front unit at x 10, scale 1 and offsetPos (0.2, 0.5): x0 = 8.8, pos =
    /// (8.6, 0), then y becomes 0.3 and adding the offset gives (8.8, 0.8).
    /// </summary>
    public override Vector3 GetAttackPos()
    {

        var pos = Vector3.zero;
        if (this.formationPos.x == 0)
        {
            if (this.gd.team == 0)
            {
                pos = new Vector3(GBattle.instance.TowerR.transform.localPosition.x, 0, 0);
            }
            else
            {
                pos = new Vector3(GBattle.instance.TowerL.transform.localPosition.x, 0, 0);
            }
        }
        else
        {
            var team = this.gd.team == 0 ? GBattle.instance.fTeam0 : GBattle.instance.fTeam1;
            var x0 = team.map[this.formationPos.y][this.formationPos.x - 1].transform.localPosition.x; //原点
            var y0 = this.offsetPos.y;
            if (this.formationPos.x == 1)
            {
                // Second column stands 0.4 behind the front unit, scaled by own size, level with
                // it: the 0.3 taken off y0 here is added back below.
                x0 += (this.gd.team == 0 ? (-0.4f) : 0.4f) * transform.localScale.x;
                y0 = team.map[this.formationPos.y][this.formationPos.x - 1].transform.localPosition.y - 0.3f;
            }
            else
            {
                x0 += (this.gd.team == 0 ? (-1.2f) : 1.2f) * transform.localScale.x;
            }
            pos = new Vector3(x0 - this.offsetPos.x, y0 - this.offsetPos.y, 0);

        }
        pos.y += 0.3f;
        pos += this.offsetPos;
        // Sets z equal to y, the same depth rule that GTower's OnceSyncZ applies.
        pos.z = pos.y;

        return pos;
    }

    /// <summary>
    /// diff points from the target's current position back to its previous one, and Vector3.left *
    /// offsetX reverses it again, so the aim point moves ahead along the target's motion. For a
    /// target 8 units away moving right, offsetX is -2 and posTo lands 2 units right of it. A
    /// target that has not moved gives a zero diff and no lead. Because diff is normalized with its
    /// y part included, diagonal motion shortens the horizontal lead.
    /// </summary>
    public void ShootWithAim()
    {
        //预判
        var diff = this.aiData.atkTarget.prevPos - this.aiData.atkTarget.transform.localPosition; //目标的移动
        var offsetPT = diff.normalized * Mathf.Abs(this.transform.localPosition.x - this.aiData.atkTarget.transform.localPosition.x) / 提前量;
        var offsetX = offsetPT.x;

        var posFrom = this.transform.localPosition + Vector3.up * 1.16f;
        var posTo = this.aiData.atkTarget.transform.localPosition + Vector3.up * 1.7f * this.transform.localScale.x + Vector3.left * offsetX;
        GArrow m = Instantiate(this.spear, posFrom, Quaternion.identity, this.transform.parent);
        // This call passes the target's ground y, while ShootNoAim passes the thrower's own y.
        m.Setup(this.IsControlByUser(), 40f, this.gd.team, this.aiData.atkTarget.transform.localPosition.y, posFrom, posTo, this.gd.sd.dmgRateForStatus, 0.1f);
    }


    /// <summary>
    /// Throws 10 units straight ahead in the facing direction, dropping 0.5, with no target
    /// involved. The Hit event calls it when the unit is in the skill state.
    /// </summary>
    public void ShootNoAim()
    {
        var posFrom = this.transform.localPosition + Vector3.up * 1.16f;
        var posTo = posFrom + (this.IsFlipX() ? Vector3.left * 10 : Vector3.right * 10) + Vector3.down * 0.5f;
        GArrow m = Instantiate(this.spear, posFrom, Quaternion.identity, this.transform.parent);
        m.Setup(this.IsControlByUser(), 40f, this.gd.team, this.transform.localPosition.y, posFrom, posTo, this.gd.sd.dmgRateForStatus, 0.05f);
    }

    /// <summary>
    /// In the skill state a Hit event throws the spear. In any other state it is a melee blow: a
    /// user-controlled unit first picks the closest target, and damage is atk minus the target's
    /// def, passed on through Behurt.
    /// </summary>
    protected override void HandlerEvent(string type, EventObject eventObject)
    {
        base.HandlerEvent(type, eventObject);
        switch (eventObject.name)
        {
            case "Hit":
                if (this.sm.curState == AIState.技能)
                {
                    this.ShootNoAim();
                }
                else
                {
                    if (IsControlByUser())
                    {
                        this.GetClosestTarget();
                    }

                    if (this.aiData.atkTarget != null && this.gameObject.activeSelf && this.CanAttack())
                    {
                        var realdmg = gd.atk - this.aiData.atkTarget.gd.def;
                        this.aiData.atkTarget.Behurt(this, realdmg, this.transform.localPosition, this.IsFlipX(), true, 1);
                        // The achievement fires only when a user-controlled spearman's melee hit
                        // leaves the target dead.
                        if (this.aiData.atkTarget.IsDead())
                        {
                            if (IsControlByUser())
                            {
                                GAchievement.FireAchievement(GAchievement.成就.矛士首胜);
                            }
                        }

                    }
                }
                break;
        }
    }

    /// <summary>
    /// Returns at once if some unit is already under user control. Otherwise it shows the attack,
    /// block and throw buttons, binds them to this unit's handlers, and sets UpdateUserSkill as the
    /// per-update UI callback.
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

        this.userInterface.btnThrowSpear.gameObject.SetActive(true);

        this.userInterface.btnAtkOnClick = User_Atk;
        this.userInterface.btnBlockTouch = User_Block;

        this.userInterface.btnThrowSpearOnClick = User_Throw;

        this.userInterface.onUpdateInterface = this.UpdateUserSkill;

        this.imgThrow = this.userInterface.btnThrowSpear.transform.FindEx("Image").GetComponent<Image>();
    }

    public void UpdateUserSkill()
    {
        // The block button is clickable and fully bright only while sklCD is at or below zero;
        // otherwise it is greyed to half brightness.
        this.userInterface.btnBlock.GetComponent<Button>().enabled = this.aiData.sklCD <= 0;
        this.userInterface.btnBlock.GetComponent<Image>().color = this.aiData.sklCD <= 0 ? Color.white : Color.white * 0.5f;

        // The target is cleared and rebuilt on each call: it becomes the first living, non-team-0
        // unit in GBattle's list that CanAttack accepts, or stays null if none qualifies.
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

        // Cooldown shown as the share remaining: 2 of 8 seconds left gives a fill of 0.25.
        imgThrow.fillAmount = Mathf.Clamp01(aiData.sklCD / gd.sklCD);
    }
    /// <summary>
    /// Ignored while the current state bars user input or the attack is cooling down. Otherwise it
    /// locks user control, drops the block, restarts atkCD, plays Attack1 and enters the attack
    /// state.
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


        this.PlayAnim(anim_Attack1, this.gd.atkSpd, -1, 0.2f);
        this.sm.ChangeState(AIState.攻击);


    }
    /// <summary>
    /// The held flag is always stored. The animation changes only in the standing state: holding
    /// plays the block on the "上半身" layer over the stand pose, and releasing returns to the full
    /// stand.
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
    /// Gated like User_Atk but on sklCD. The cooldown is set before the skill state is entered, and
    /// the achievement fires on every throw that passes the gates.
    /// </summary>
    public void User_Throw()
    {
        if (!StateEnableUserControl())
        {
            return;
        }
        if (this.aiData.sklCD > 0)
        {
            return;
        }
        this.aiData.sklCD = gd.sklCD;
        this.lockUserControl = true;
        this.aiData.isBlocking = false;

        this.PlayAnim(this.anim_Throw, 1, -1, 0.2f);
        this.sm.ChangeState(AIState.技能);

        GAchievement.FireAchievement(GAchievement.成就.投掷长矛);
    }
}
