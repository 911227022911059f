/*
 * Archer unit built on GUnit. InitData fills in the AI animation names and flags, derives attack
 * range from scan range, and caches the upper-body bone. Under AI, the draw animation's "Drawn"
 * frame event freezes the pull and marks the arrow ready; the hold state aims and fires through
 * Shoot; the "Hit" event fires and clears the ready flags. Under player control, UserShoot(arc,
 * power, isShoot) maps the aim to facing, bone rotation and draw progress. On release it stores
 * angle and power and enters the attack state, so the next "Hit" launches a free-flight arrow
 * through the parameterless UserShoot. A half-second cooldown, counted down in Update, limits
 * manual shots.
 */
using UnityEngine;
using System;
using DG.Tweening;
using DragonBones;
using WB01.GD;

public class GArcher : GUnit {
    /******************动画名字*******************/
    string anim_Death1 = "Archidon-Death1";
    string anim_Death2 = "Archidon-Death2";
    string anim_Draw = "Archidon-Draw";
    string anim_Draw_For_Intro = "Archidon-Draw-For-Intro";
    string anim_Hold = "Archidon-Hold";
    string anim_reload = "Archidon-Reload";
    string anim_Run = "Archidon-Run";
    string anim_Run_Intro = "Archidon-Run-Intro";
    string anim_Stand1 = "Archidon-Stand1";
    string anim_Walk = "Archidon-Walk";
    string anim_Walk2 = "Archidon-Walk2";

    public GArrow arrow;
    bool hasArrow;
    bool hasDrawn;

    Vector3 shootPos;
    Bone body;
    float _srcArc;

    override public void InitData(GD_Unit gd)
    {
        base.InitData(gd);

        // Attack range sits 3 under scan range, so a scan range of 12 gives 9 and targets are
        // noticed before they can be shot.
        atkRange = gd.scanRange - 3f;

        aiData.animStand = anim_Stand1;
        aiData.animRun = anim_Run;
        aiData.animWalk = anim_Walk;
        aiData.animDeath = anim_Death2;
        aiData.animCurDrawing = anim_Draw;

        aiData.animStrikeFly = "Archidon-Fallback";
        aiData.animStandUp = "Archidon-Get-up";

        aiData.animDeath_ArrowL = "Archidon-Death-Headshot";
        aiData.animDeath_ArrowR = "Archidon-Death-HeadshotForward";
        aiData.animDeath_SpearL = "Archidon-Death-Headshot-Spear";
        aiData.animDeath_SpearR = "Archidon-Death-HeadshotForward-Spear";

        // Random.Range with int arguments returns a whole number in 0..99, so each of the three
        // cheer animations gets about a third of the picks.
        float rand = UnityEngine.Random.Range(0, 100);
        if (rand < 33)
        {
            aiData.animWin = "Archidon-Cheering1";
        }
        else if (rand < 66)
        {
            aiData.animWin = "Archidon-Cheering2";
        }
        else
        {
            aiData.animWin = "Archidon-Cheering3";
        }

        aiData.canBlock = false;
        aiData.isCloser = false;
        aiData.canDrawing = true;
        // Vertical tolerance the hold state checks before shooting.
        shootRangeY = 1.0f;
        SetSlotBySkillLv(技能.弓手_弓, gd.sd.skinName, "箭袋");
        SetSlotBySkillLv(技能.弓手_弓, gd.sd.skinName, "武器");

        // The bone and its rest rotation are captured only once. A later InitData call, made after
        // aiming has rotated the bone, keeps the true rest value, which CloseUserInterface and the
        // user-controlled draw completion restore.
        if (body == null)
        {
            body = anim.armature.GetBone("上半身");
            _srcArc = body.offset.rotation;
        }
    }

    public override void UserControlMove(Vector3 dir, bool stand)
    {
        if (!StateEnableUserControl()) return;
        // Input is ignored in any state not listed here.
        switch (sm.curState)
        {
            case AIState.思考:
            case AIState.站立:
            case AIState.攻击:
            case AIState.移动:
            case AIState.拉弓:
            case AIState.拉弓_Hold:
            case AIState.装弹:
                if (!stand)
                {
                    // The destination is one input step from the current position. While drawing,
                    // the unit walks at half speed with the draw on top and the walk below, masked
                    // by GetBlockMark.
                    moveDest = transform.localPosition + dir;
                    if (aiData.isDrawing)
                    {
                        MoveTo(moveDest, gd.spd * 0.5f, aiData.animCurDrawing, aiData.animWalk, GetBlockMark());
                    }
                    else
                    {
                        MoveTo(moveDest, gd.spd, aiData.animRun);
                    }
                    // Keeps depth and scale in step with the current y.
                    SyncZ();
                    if (sm.curState != AIState.移动)
                    {
                        sm.ChangeState(AIState.移动);
                    }
                    break;
                }
                else
                {
                    sm.ChangeState(AIState.站立);
                }
                break;
        }
    }

    public override void EquipSkill()
    {
        base.EquipSkill();
        var lv = GetUnitLv(技能.弓手_弓);
        // The bow level adds 20% of base attack per level, truncated: atk 50 at level 3 gives 30.
        gd.atkPlus = (int)(gd.atk * lv * 0.2f);
    }


    public override void AI_Enter_拉弓()
    {
        hasArrow = true;
        // An arrow is nocked, but hasDrawn stays false until the draw's "Drawn" frame event.
        hasDrawn = false;
        if (aiData.atkTarget != null)
        {
            LookUnit(aiData.atkTarget.gameObject);
        }
    }

    public override void AI_Enter_拉弓_Hold()
    {
        hasArrow = true;
        hasDrawn = true;

        if (aiData.atkTarget != null)
        {
            LookUnit(aiData.atkTarget.gameObject);
        }
    }

    /// <summary>
    /// Faces the target and shoots once if it is alive and within shootRangeY vertically and
    /// atkRange horizontally. It then always returns to 思考 in the same update, so each entry gives
    /// at most one shot.
    /// </summary>
    public override void AI_Update_拉弓_Hold()
    {
        base.AI_Update_拉弓_Hold();
        if (aiData.atkTarget != null)
        {
            LookUnit(aiData.atkTarget.gameObject);
        }
        if (aiData.disY < shootRangeY && aiData.disX <= atkRange)
        {
            if (aiData.atkTarget != null && !aiData.atkTarget.IsDead())
            {
                Shoot();
            }
        }

        sm.ChangeState(AIState.思考);
    }

    protected override bool CanAttack(GUnit target = null, float atkRangeScale = 1.0f, bool calcAtkCD = false)
    {
        var ret = base.CanAttack(target, atkRangeScale, calcAtkCD);
        // Beyond the base check, the arrow must be nocked and fully drawn, and the vertical gap
        // must be under 0.2, tighter than shootRangeY.
        return ret && hasArrow && hasDrawn && aiData.disY < 0.2f;
    }

    protected override Vector3 AI_计算远程攻击站位(GUnit target, float atkRange)
    {
        return base.AI_计算远程攻击站位(target, atkRange);
    }

    public override void AI_Enter_攻击()
    {
        // Undoes a time scale of 0, such as the freeze set by the "Drawn" event, so the layered
        // draw plays on to its "Hit" frame.
        if (prevState1 != null) prevState1.timeScale = 1.0f;
    }

    protected override void HandlerEvent(string type, EventObject eventObject)
    {
        base.HandlerEvent(type, eventObject);
        if (type == EventObject.COMPLETE || type == EventObject.LOOP_COMPLETE)
        {
            // When the draw ends or loops, it is rewound. Player-controlled archers restore the
            // bone and stand; AI archers return to 思考.
            if (eventObject.animationState.name == anim_Draw)
            {
                if (prevState1 != null)
                {
                    prevState1.currentTime = 0;
                }
                if (IsControlByUser())
                {
                    body.offset.rotation = _srcArc;
                    sm.ChangeState(AIState.站立);
                }
                else
                {
                    sm.ChangeState(AIState.思考);
                }
            }
        }
        // "Hit" sends a manual shot while userShoot is set, otherwise an aimed one. Clearing both
        // flags makes CanAttack fail until the next draw.
        switch (eventObject.name)
        {
            case "Hit":
                if (userShoot)
                {
                    UserShoot();
                }
                else
                {
                    Shoot();

                }
                hasArrow = false;
                hasDrawn = false;
                aiData.isDrawing = false;
                break;
            case "Drawn":
                hasArrow = true;
                hasDrawn = true;
                eventObject.animationState.timeScale = 0;
                break;
        }
    }

    public void Shoot()
    {
        if (aiData.atkTarget == null) return;
        // The arrow moves 20 units per second horizontally, matching GArrow's mode 1. The target's
        // speed adds to the closing speed when the two face each other and subtracts when they
        // face the same way.
        float closingSpeed = 20f + aiData.atkTarget.gd.spd;
        if (IsFlipX() == aiData.atkTarget.IsFlipX()) //我和敌人方向一致
        {
            closingSpeed = 20f - aiData.atkTarget.gd.spd;
        }
        float shootDist = Mathf.Abs(transform.position.x - aiData.atkTarget.transform.position.x);
        float shootTime = shootDist / closingSpeed;

        float dir = 0;
        // Lead direction comes from the target's movement since prevPos. A target that has not
        // moved gets no lead. Example: gap 10, target speed 2, facing each other: time 10/22 ≈
        // 0.45 s, so a target moving right is aimed about 0.91 further right.
        if (aiData.atkTarget.transform.position.x < aiData.atkTarget.prevPos.x)//左
        {
            dir = -1;
        }
        else if (aiData.atkTarget.transform.position.x > aiData.atkTarget.prevPos.x)//右
        {
            dir = 1;
        };
        float offset = dir * shootTime * aiData.atkTarget.gd.spd;


        var shootPoint = transform.localPosition + Vector3.up * 1.16f;

        // Aims 1.5 units up the target, scaled by this archer's localScale.y.
        Vector3 targetPoint = aiData.atkTarget.transform.localPosition + Vector3.up * 1.5f * transform.localScale.y;
        targetPoint.x += offset;
        shootDist = Mathf.Abs(shootPoint.x - targetPoint.x);

        GArrow arr = Instantiate<GArrow>(arrow, shootPoint, Quaternion.identity, transform.parent);
        // The target's y is passed as the arrow's ground line, below which the arrow is removed as
        // a miss.
        arr.Setup(false, gd.atk, gd.team, aiData.atkTarget.transform.localPosition.y, shootPoint, targetPoint, gd.sd.dmgRateForStatus);

        // Kept only so OnDrawGizmos can draw the last aim point in the editor.
        shootPos = targetPoint;
    }
    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawLine(transform.position, shootPos);
        Gizmos.DrawSphere(shootPos, 0.1f);
    }

    public override void OpenUserInterface()
    {
        // Does nothing while some unit already holds the user control slot.
        if (GBattle.instance.userControlUnit != null) return;

        base.OpenUserInterface();
        userInterface.btnShootArrow.SetActive(true);
        userInterface.onUpdateInterface = UpdateShoot;
        userInterface.shootFunc = UserShoot;
        aiData.isDrawing = false;
    }

    bool userShoot;
    float _arc;
    float _power;
    public void UserShoot(float arc, float power, bool isShoot)
    {
        if (!StateEnableUserControl()) return;
        // The incoming angle is turned by 180 degrees: an input of 200 becomes 20 and faces right,
        // an input of 0 becomes 180 and faces left.
        arc = (arc + 180) % 360;
        if (arc < 90 || arc > 270)  //往右看
        {
            SetFlipX(false);
        }
        else
        {
            SetFlipX(true);
        }
        // Scales raw input power: 500 becomes 20.
        power *= 0.04f;
        if (!isShoot)
        {
            // While aiming, the draw plays with time scale 0 and is scrubbed by power: power 20
            // sets time 0.25 s. PlayAnim does not restart an unchanged animation, so repeated aim
            // calls just move the pose.
            PlayAnim(anim_Draw, 0, -1);
            prevState0.currentTime = (power / 40f) * 0.5f;

            body.offset.rotation = (360 - arc * Mathf.Deg2Rad - 90);
            if (IsFlipX())
            {
                body.offset.rotation = arc * Mathf.Deg2Rad + 135;
            }
        }
        else
        {
            // On release, if the cooldown has run out, the draw resumes from 0.52 s at normal
            // speed. The "Hit" frame then calls the parameterless UserShoot with the stored angle
            // and power.
            if (_shootCD <= 0)
            {
                userShoot = true;
                _arc = arc;
                _power = power;
                prevState0.timeScale = 1;
                prevState0.currentTime = 0.52f;
                sm.ChangeState(AIState.攻击);
                _shootCD = 0.5f;
            }
        }
    }

    public override void CloseUserInterface()
    {
        base.CloseUserInterface();
        body.offset.rotation = _srcArc;
        CheckFront();
        // Clearing userShoot sends later "Hit" events back to the aimed Shoot.
        userShoot = false;
        sm.ChangeState(AIState.站立);
    }

    float _shootCD;
    public override void Update()
    {
        base.Update();
        // Counts down without a floor; any value at or below zero means a manual shot is allowed.
        _shootCD -= Time.deltaTime;
    }

    public void UserShoot()
    {
        // Also runs in the attack state, which is where the "Hit" event of a manual release
        // arrives.
        if (!StateEnableUserControl() && sm.curState != AIState.攻击) return;

        Vector3 shootPoint = transform.localPosition + Vector3.up * 1.16f;
        GArrow arr = Instantiate<GArrow>(arrow, shootPoint, Quaternion.identity, transform.parent);
        // Fires a free-flight arrow with the stored angle and power, team 0 and a status damage
        // rate of 0.3.
        arr.Setup(true, gd.atk, 0, transform.localPosition.y, _arc, _power, shootPoint, 0.3f);
    }

    public void UpdateShoot()
    {

    }
}
