/*
 * Runs a battle unit: a per-frame AI state machine, movement toward a destination, damage and
 * healing, clicks that hand the unit to the player, and knock-back physics. InitData must run
 * first, because it assigns gd and aiData and registers the state handlers that sm.Update later
 * calls. Each Update ticks poison and cooldowns. For units the player does not control, it then
 * runs the mode, block and draw checks and AI_思考, which picks a destination and target and writes
 * aiData.nextState. Animation completion events in HandlerEvent end the attack, skill and recovery
 * states and delete dead units, while FixedUpdate moves the unit along pushPower independently of
 * the AI. Shared battle state comes from the GBattle.instance singleton: its units and arrows
 * lists, the two towers and the single userControlUnit.
 */
using DragonBones;
using UnityEngine;
using UnityEngine.SceneManagement;
using WB01.GD;

public class GUnit : GActor
{
    /// <summary>
    /// Per-unit game data, assigned in InitData and read almost everywhere: team (the code tests 0
    /// and 1), hp, hpMax, spd, cooldowns, scanRange and the static record sd.
    /// </summary>
    public GD_Unit gd;

    /// <summary>
    /// States with handlers are registered in InitData; 思考 has no handler, so entering it only lets
    /// Update's AI_思考 run again next frame.
    /// </summary>
    public enum AIState
    {
        思考 = 0,
        站立 = 1,
        攻击 = 2,
        移动 = 3,
        技能 = 4,
        死亡 = 5,

        拉弓 = 6,
        拉弓_Hold = 7,
        装弹 = 8,
        击飞 = 9,
        爬起来 = 10,
        从地下爬出来 = 11,
    }

    /// <summary>
    /// Driven once per frame by the sm.Update call at the end of Update, after the AI has chosen
    /// aiData.nextState.
    /// </summary>
    [HideInInspector]
    public SimpleStateMachine<AIState> sm = new SimpleStateMachine<AIState>();

    /// <summary>
    /// Formation slot. x == 0 sends a melee unit straight at the enemy tower in GetAttackPos, and
    /// larger x follows map[y][x - 1]. y is compared between units to find enemies in the same row.
    /// </summary>
    [HideInInspector] public Vector2Int formationPos = Vector2Int.zero;

    /// <summary>
    /// Added to every position from GetAttackPos, GetDefPos and GetIdlePos, so units of one
    /// formation spread around the shared target point.
    /// </summary>
    [HideInInspector] public Vector3 offsetPos;
    [HideInInspector] public AIData aiData;
    /// <summary>
    /// AI-level destination, written by AI_思考 and UserControlMove and passed to MoveTo each frame;
    /// _moveDest below is the copy UpdateMove steps toward.
    /// </summary>
    [HideInInspector] public Vector3 moveDest = Vector3.zero;
    [HideInInspector] public UIBattle_UserInterface userInterface;
    /// <summary>
    /// Always has z = 0, because both MoveTo overloads copy only x and y; UpdateMove compares
    /// against a position with z zeroed for that reason.
    /// </summary>
    private Vector3 _moveDest = Vector3.zero;
    private float _moveSpd;
    /// <summary>
    /// Only the six-argument MoveTo writes this, so the three-argument overload keeps whatever
    /// facing rule was last set.
    /// </summary>
    private bool _lookAtDest = true;
    private string _anim2;
    private string _markname;
    private bool _dontStand;
    public UITitle title;
    /// <summary>
    /// True from mouse-down until the pointer moves or the button is released; OnMouseUp treats the
    /// gesture as a click only while it is still true.
    /// </summary>
    private bool clickMe;
    private Vector2 mouseDownPos;
    /// <summary>
    /// Makes StateEnableUserControl refuse input. It is set when a knock-back ends and in
    /// DeleteObject, and cleared by HandlerEvent when a state animation completes for the player's
    /// unit.
    /// </summary>
    protected bool lockUserControl = false;
    public Vector3 offsetTitlePos;
    public Vector3 baseTitleScale;

    public bool onPoison = false;
    /// <summary>
    /// Countdown to the next poison tick. At 0 the tick fires at once and the counter resets to 1
    /// second.
    /// </summary>
    private float _prevPoisonTime = 0;
    public GameObject effOnPosion;

    /// <summary>
    /// Reset at the start of every Behurt, so only the most recent hit decides which death
    /// animation AI_Enter_死亡 plays.
    /// </summary>
    protected bool isHeadShot_ArrowL = false;
    protected bool isHeadShot_SpearL = false;
    protected bool isHeadShot_ArrowR = false;
    protected bool isHeadShot_SpearR = false;
    /// <summary>
    /// How far past its own tower a unit may walk before UpdateMove zeroes its x step;
    /// IsInBattleArea widens it by 0.5.
    /// </summary>
    private float safeDistance = 3f;
    public Vector2 halfSize = Vector2.one;

    /// <summary>
    /// Base reach before scaling: melee units multiply it by localScale.x in AI_思考, and ranged
    /// units use it unscaled.
    /// </summary>
    protected float atkRange = 2f;
    protected float sklRange = 5f;
    /// <summary>
    /// Vertical band: CanAttack and GetClosestTarget accept only targets whose y differs by less
    /// than this, so units hit only along their own lane.
    /// </summary>
    protected float shootRangeY = 0.2f;
    public Vector3 prevPos = Vector3.zero;

    /// <summary>
    /// Stagger timer for applying a new team AI mode; see UpdateAIModeChange.
    /// </summary>
    private float _delayChangeMode = 0;

    /// <summary>
    /// InitData skins these slot names with errors logged when a slot is missing; partList2 is
    /// applied with logging off for missing slots.
    /// </summary>
    private string[] partList = { "头", "左上臂", "左下臂", "右上臂", "右下臂", "上半身", "左大腿", "下半身", "左小腿", "右大腿", "右小腿", "左脚", "右脚", };
    private string[] partList2 = { "胸甲", "头盔", "左肩胛", "左护腕", "右肩胛", "右护腕", "武器", "箭袋", "裙摆", "斗篷", "披风", "盾", "布袋", };
    /// <summary>
    /// Set by HandlerEvent when the 击飞 animation completes; AI_Update_击飞 also waits for isFlying to
    /// clear before leaving the state.
    /// </summary>
    private bool 击飞结束 = false;

    /// <summary>
    /// 击飞系统
    /// </summary>
    public bool canBePush = true;
    /// <summary>
    /// True while FixedUpdate is still applying pushPower; cleared when the push decays to rest.
    /// </summary>
    public bool isFlying = false;
    /// <summary>
    /// Knock-back velocity in local units per second; FixedUpdate adds gravity to y and friction to
    /// x.
    /// </summary>
    public Vector2 pushPower = Vector2.zero;
    /// <summary>
    /// Horizontal deceleration per second applied once the unit is back on its launch height.
    /// </summary>
    protected float 摩擦力 = 20f;
    /// <summary>
    /// Floor height for the current flight, recorded by PushIt only when a push starts from rest.
    /// </summary>
    private float launchY;

    /// <summary>
    /// Hides both bars until needed, then records the title's local offset and scale before
    /// reparenting it under titleRoot. Reading them after the reparent would give values relative
    /// to titleRoot, and SyncZ needs them relative to the unit.
    /// </summary>
    public virtual void InitTitle(Transform titleRoot)
    {
        if (title != null)
        {
            title.hp.gameObject.SetActive(false);
            title.wk.gameObject.SetActive(false);
            offsetTitlePos = title.transform.localPosition;
            baseTitleScale = title.transform.localScale;
            title.transform.parent = titleRoot;
        }
    }

    public virtual void EquipSkill() { }

    /// <summary>
    /// Keeps the detached title following the unit after any move or scale change.
    /// </summary>
    public override void SyncZ()
    {
        base.SyncZ();
        if (title != null)
        {
            title.transform.localScale = this.transform.localScale.x * baseTitleScale;
            // Vector3 converts to Vector4 with w = 0 here, so the matrix applies only rotation and
            // scale to the offset; the unit's position is added on the next line.
            Vector3 offset = (this.transform.localToWorldMatrix * offsetTitlePos);
            offset += this.transform.position;
            // The title gets a fixed z of -1500, independent of the depth SyncZ gives the unit.
            offset.z = -1500;
            title.transform.position = offset;
        }
    }

    /// <summary>
    /// Moves one frame's step toward _moveDest. Example: spd 3, deltaTime 0.02 and a direction of
    /// (0.6, 0.8) give a step of (0.036, 0.048), and halving y makes it (0.036, 0.024). If the step
    /// would reach or pass the destination, the unit snaps onto it, which is why callers can test
    /// arrival with exact equality.
    /// </summary>
    protected virtual void UpdateMove()
    {
        Vector3 myPos = this.transform.localPosition;
        myPos.z = 0;
        // Already standing on the destination, so no facing change or tower limit is applied.
        if (myPos == _moveDest)
        {
            return;
        }

        Vector3 moveBasedir = _moveDest - myPos;
        moveBasedir.Normalize();
        moveBasedir = moveBasedir * _moveSpd * Time.deltaTime;
        // Vertical motion runs at half speed, so diagonal walks cover less height than width per
        // frame.
        moveBasedir.y *= 0.5f;
        if (moveBasedir.x != 0 && _lookAtDest)
        {
            SetFlipX(moveBasedir.x < 0);
        }

        float moveDis = Vector3.Distance(Vector3.zero, moveBasedir);
        float destDis = Vector3.Distance(myPos, _moveDest);

        Vector3 destPos = this.transform.localPosition;
        // The player's unit is stopped at both outer edges: x below TowerL.x - safeDistance going
        // left, or above TowerR.x + safeDistance going right. AI units are stopped only beyond the
        // enemy's tower. Example: with TowerL at -30, a team-1 AI unit at x -33.1 moving left gets
        // its x step set to 0.
        if (IsControlByUser())
        {
            if (destPos.x < GBattle.instance.TowerL.transform.localPosition.x - safeDistance && moveBasedir.x < 0)
            {
                moveBasedir.x = 0;
            }
            else if (destPos.x > GBattle.instance.TowerR.transform.localPosition.x + safeDistance && moveBasedir.x > 0)
            {
                moveBasedir.x = 0;
            }
        }
        else
        {
            // Team 1 is held at the left tower and team 0 at the right one, so each AI side can
            // still retreat behind its own tower.
            if (destPos.x < GBattle.instance.TowerL.transform.localPosition.x - safeDistance && moveBasedir.x < 0 && this.gd.team == 1)
            {
                moveBasedir.x = 0;
            }
            else if (destPos.x > GBattle.instance.TowerR.transform.localPosition.x + safeDistance && moveBasedir.x > 0 && this.gd.team == 0)
            {
                moveBasedir.x = 0;
            }
        }

        // moveDis is measured after the y halving and any x zeroing, so the snap decision uses the
        // step actually taken.
        if (moveDis < destDis)
        {
            destPos += moveBasedir;
        }
        else
        {
            destPos = _moveDest;
        }
        // Keeps units inside the walkable band whatever the destination; y outside 0.2 to 4 is
        // clamped after the step.
        destPos.y = Mathf.Clamp(destPos.y, 0.2f, 4f);
        this.transform.localPosition = destPos;
    }

    /// <summary>
    /// Maps walking speed to animation play scale: spd 3 plays at 1x and spd 6 at 2x.
    /// </summary>
    private float MovePlayScale(float spd)
    {
        return spd / 3;
    }

    public virtual void SetOnPosion(bool val)
    {
        if (val)
        {
            onPoison = true;
            // The effect is created only once, so repeated true calls do not stack effects.
            if (effOnPosion == null)
            {
                effOnPosion = GSpritesData.CreateEff(9, transform, Vector3.zero);
            }
        }
        else
        {
            onPoison = false;
            if (effOnPosion != null)
            {
                Destroy(effOnPosion);
                effOnPosion = null;
            }
        }
    }

    public void MoveTo(Vector3 pos, float spd, string animName)
    {
        // A null animation name leaves the current animation playing.
        _dontStand = animName == null;
        _moveDest.x = pos.x;
        _moveDest.y = pos.y;
        _moveDest.z = 0;
        _moveSpd = spd;
        _anim2 = null;
        _markname = null;
        if (animName != null)
        {
            PlayAnim(animName, MovePlayScale(spd));
        }
        // Both overloads take one step at once, so a caller that invokes MoveTo every frame (as
        // AI_Update_移动 does) moves exactly once per frame.
        UpdateMove();
    }

    /// <summary>
    /// Plays anim1 and anim2 together, keyed by markname (GetBlockMark's part name in the block
    /// case). Facing follows movement only when lookAtDest is true.
    /// </summary>
    public void MoveTo(Vector3 pos, float spd, string anim1, string anim2, string markname, bool lookAtDest = true)
    {
        _dontStand = false;
        _moveDest.x = pos.x;
        _moveDest.y = pos.y;
        _moveDest.z = 0;
        _moveSpd = spd;
        _lookAtDest = lookAtDest;
        _anim2 = anim2;
        _markname = markname;
        PlayAnim(anim1, anim2, markname, 0.2f, 1, MovePlayScale(spd));
        UpdateMove();
    }

    /// <summary>
    /// An arrow hits only if it is from the other team, was launched within 0.5 of this unit's
    /// ground y, and is inside the unit's box.
    /// </summary>
    public virtual bool IsArrowHurtMe(GArrow arrow)
    {
        if (arrow.team == this.gd.team)
        {
            return false;
        }

        // Lanes are separated by launch height, not the arrow's current height, so an arrow fired
        // from another lane never hits, whatever its current height.
        if (Mathf.Abs(arrow.launchY - transform.localPosition.y) > 0.5f)
        {

            return false;
        }


        // Half the scaled width horizontally and the full scaled height vertically. Example: size
        // (1, 2) at scale 1 accepts |dx| < 0.5 and a height above the unit's feet under 2.
        float disX = size.x * this.transform.localScale.x * 0.5f;
        float disY = size.y * this.transform.localScale.y;

        float ddisx = Mathf.Abs(arrow.transform.localPosition.x - this.transform.localPosition.x);
        if (ddisx < disX)
        {
            float ddisy = arrow.transform.localPosition.y - this.transform.localPosition.y;
            if (ddisy < disY)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// A head hit lands between 1.4 and 1.8 times the x scale above the unit's feet. Example: at
    /// scale 1 a hit 1.5 above counts, and at scale 0.5 the band becomes 0.7 to 0.9.
    /// </summary>
    public virtual bool CheckHeadShot(Vector3 hitPos)
    {
        float posY = hitPos.y - this.transform.localPosition.y;

        float s = 1.4f * transform.localScale.x;
        float e = 1.8f * transform.localScale.x;

        if (posY >= s && posY <= e)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Returns true when the attacker's flipX matches this unit's, so both face the same way.
    /// </summary>
    public virtual bool CheckBackHit(bool targetFlipX)
    {
        if (targetFlipX == this.IsFlipX())
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Damage runs through a fixed chain, then is truncated to int once. The steps are: +22 for a
    /// headshot, enemyDiffRate for team-0 victims, x2 from the player's unit, dmgRateForStatus and
    /// arrowRateForStatus against towers and roadblocks, x2 from behind and x0.3 while blocking.
    /// Example: 10 damage, a headshot from behind by an AI attacker on an unblocking team-1 unit
    /// gives (10 + 22) * 2 = 64; blocking would give 19.2, applied as 19.
    /// </summary>
    public virtual void Behurt(GUnit atker, float dmg, Vector3 hitPos, bool isAtkerFlipX, bool isArrow = true, float arrowRateForStatus = 1f)
    {
        // A hit credited to an attacker that has already died is dropped.
        if (atker != null && atker.IsDead()) return;

        if (this.gameObject == null || IsDead())
        {
            return;
        }

        // Cleared on every hit, so a body shot after an earlier headshot plays the plain death
        // animation.
        isHeadShot_ArrowL = false;
        isHeadShot_SpearL = false;
        isHeadShot_ArrowR = false;
        isHeadShot_SpearR = false;

        bool isHeadShot = false;
        // The headshot flags record the hit type and whether it came from behind, which
        // AI_Enter_死亡 maps to a death animation.
        if (CheckHeadShot(hitPos))
        {
            dmg += 22;
            if (isArrow)
            {
                if (this.CheckBackHit(isAtkerFlipX) == false)
                {
                    isHeadShot_ArrowL = true;
                }
                else
                {
                    isHeadShot_ArrowR = true;
                }
            }
            else
            {
                if (this.CheckBackHit(isAtkerFlipX) == false)
                {
                    isHeadShot_SpearL = true;
                }
                else
                {
                    isHeadShot_SpearR = true;
                }
            }

            isHeadShot = true;
            GSpritesData.CreateEff(7, transform.parent, transform.localPosition);
        }

        // Only team-0 victims are scaled by enemyDiffRate.
        if (gd.team == 0)
        {
            dmg *= GBattle.instance.enemyDiffRate;
        }

        if (atker != null)
        {
            if (atker.IsControlByUser())
            {
                dmg *= 2f;
            }
        }

        if (atker != null)
        {
            // This multiplier and the arrowRateForStatus one below apply only when the victim is a
            // GTower or GRoadblock.
            if (this is GTower || this is GRoadblock)
            {
                dmg *= atker.gd.sd.dmgRateForStatus;
            }
        }

        if (this is GTower || this is GRoadblock)
        {
            dmg *= arrowRateForStatus;
        }

        // The back-hit check runs again here, independent of whether the hit was a headshot, and
        // doubles the damage.
        bool isBack = false;
        if (this.CheckBackHit(isAtkerFlipX))
        {
            dmg *= 2f;
            isBack = true;
        }

        if (isHeadShot && isBack)
        {
            GBattle.instance.PopTextHurt("背后爆头", this.transform.localPosition + Vector3.up * 1.5f + Vector3.left);
        }
        else if (isHeadShot)
        {
            GBattle.instance.PopTextHurt("爆头", this.transform.localPosition + Vector3.up * 1.5f + Vector3.left);
        }
        else if (isBack)
        {
            GBattle.instance.PopTextHurt("背击", this.transform.localPosition + Vector3.up * 1.5f + Vector3.left);
        }

        if (atker != null)
        {
            if (atker.IsControlByUser())
            {
                if (isBack)
                {
                    GAchievement.FireAchievement(GAchievement.成就.背后伤害);
                }
            }
        }

        // Blocking is applied last among the multipliers, so it also reduces the headshot bonus
        // and the back-hit doubling.
        if (IsBlocking())
        {
            dmg *= 0.3f;
        }

        // The same truncated value is subtracted and shown, so the popup matches the hp lost.
        gd.hp -= (int)dmg;
        GBattle.instance.PopTextHurt("-" + (int)dmg, this.transform.localPosition + Vector3.up * 1.5f);
        title.hp.gameObject.SetActive(true);
        title.hp.value = (float)gd.hp / gd.hpMax;
        // Die runs once from here, because the IsDead check at the top rejects later hits once hp
        // is 0 or lower.
        if (gd.hp <= 0)
        {
            Die();
        }
    }

    /// <summary>
    /// Heals by dmg and shows a green popup.
    /// </summary>
    public virtual void BeHealth(GUnit who, int dmg)
    {
        gd.hp += dmg;
        title.hp.value = (float)gd.hp / gd.hpMax;
        // Healing past the maximum clamps hp and hides the bar. Example: 95/100 healed by 10 ends
        // at 100 with the bar hidden.
        if (gd.hp > gd.hpMax)
        {
            gd.hp = gd.hpMax;
            title.hp.gameObject.SetActive(false);
        }
        GBattle.instance.PopText("+" + dmg, this.transform.localPosition + Vector3.up * 1.5f, Color.green);
        GSpritesData.CreateEff(8, transform.parent, transform.localPosition);
    }

    /// <summary>
    /// The state changes to 击飞 even when canBePush stops PushIt; AI_Update_击飞 then waits only for
    /// the animation, since isFlying stays false.
    /// </summary>
    public virtual void BeStrikeFly(Vector3 power, float fixZ = 0)
    {
        PushIt(power, fixZ);
        this.sm.ChangeState(AIState.击飞);
    }

    /// <summary>
    /// Counts a team-1 kill in 无尽 mode, forces hp to 0 and releases the player's interface. It then
    /// removes the unit from the battle and reflows the formation.
    /// </summary>
    public virtual void Die()
    {
        if (title != null)
        {
            title.gameObject.SetActive(false);
        }
        if (GBattle.instance.mode == MainData.GMode.无尽)
        {
            if (gd.team == 1)
            {
                if (MainData.role != null)
                {
                    if (MainData.role.endless != null)
                    {
                        MainData.role.endless.killCount++;
                    }
                }
            }
        }

        // sdId 82 fires this specific achievement; no other id is checked here.
        if (gd.sdId == 82)
        {
            GAchievement.FireAchievement(GAchievement.成就.击败卡伊);
        }


        gd.hp = 0;
        if (IsControlByUser())
        {
            GBattle.instance.ui.userInterface.CloseUserInterface();
        }
        GBattle.instance.RemoveUnit(this);
        GBattle.instance.UpdateFormation();
        // A unit dying mid-knock-back is removed at once. One already in 死亡 is left alone. Any
        // other unit enters 死亡, and HandlerEvent deletes it when that animation completes.
        switch (sm.curState)
        {
            case AIState.击飞:
                DeleteObject();
                break;
            case AIState.死亡:
                // NoThing
                break;
            default:
                sm.ChangeState(AIState.死亡);
                break;
        }
    }

    public bool IsInEnemyPart()
    {
        if (gd.team == 0)
        {
            // 右侧
            return transform.localPosition.x > 0;
        }
        else
        {
            // 左侧
            return transform.localPosition.x < 0;
        }
    }

    /// <summary>
    /// hp 0 or below counts as dead; Die also forces hp to exactly 0.
    /// </summary>
    public bool IsDead()
    {
        return gd.hp <= 0;
    }

    /// <summary>
    /// Picks a skin for one slot from the team's job level. Example: with no JobLvUp entry lv stays
    /// 0 and becomes "01"; a stored 9 becomes "10". For job "Job" on team 1 at level "03" it tries
    /// "JobD_slot_03", "JobD_slot_01", "Job_slot_03", then "Job_slot_01". If nothing matches, the
    /// slot keeps its display.
    /// </summary>
    public void SetSlotBySkillLv(技能 skl, string jobName, string slotName)
    {
        int lv = 0;
        GBattle.instance.gd.teamDict[gd.team].JobLvUp.TryGetValue((int)skl, out lv);
        lv += 1;
        // Pads single digits to two characters, so levels 1 to 9 become "01" to "09".
        string skinNameLv = lv < 10 ? "0" + lv : lv.ToString();
        // Team 1 uses the "D" variant of the skin names; team 0 adds nothing.
        string skinNameCamp = gd.team == 0 ? string.Empty : "D";
        Slot s = anim.armature.GetSlot(slotName);
        if (s == null)
        {
            Debug.LogError("找不到slot: " + slotName);
            return;
        }

        int idx = -1;

        string skName = jobName + skinNameCamp + "_" + slotName + "_" + skinNameLv;
        idx = FindSkinIdxByName(s, skName);

        if (idx == -1)
        {
            string skName2 = jobName + skinNameCamp + "_" + slotName + "_01";
            idx = FindSkinIdxByName(s, skName2);
        }

        if (idx == -1)
        {
            string skName3 = jobName + "_" + slotName + "_" + skinNameLv;
            idx = FindSkinIdxByName(s, skName3);
        }

        if (idx == -1)
        {
            string skName4 = jobName + "_" + slotName + "_01";
            idx = FindSkinIdxByName(s, skName4);
        }

        if (idx != -1)
        {
            s.displayIndex = idx;
        }
    }

    /// <summary>
    /// Linear search over the slot's display data; returns the first index whose name matches
    /// exactly, or -1.
    /// </summary>
    public int FindSkinIdxByName(Slot slot, string skinName)
    {
        for (int i = 0; i < slot._displayDatas.Count; i++)
        {
            if (slot._displayDatas[i].name == skinName)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// 获取升级等级
    /// </summary>
    /// <param name="skl"></param>
    /// <returns></returns>
    public int GetUnitLv(技能 skl)
    {
        // Returns the raw stored level, 0 when the team has no entry; SetSlotBySkillLv adds 1 to
        // the same value.
        int lv = 0;
        GBattle.instance.gd.teamDict[gd.team].JobLvUp.TryGetValue((int)skl, out lv);
        return lv;
    }

    /// <summary>
    /// Faces toward the unit's x, leaving facing unchanged when both x values are equal.
    /// </summary>
    public void LookUnit(GameObject unit)
    {
        if (unit != null)
        {
            if (this.transform.localPosition.x > unit.transform.localPosition.x)
            {
                SetFlipX(true);
            }
            else if (this.transform.localPosition.x < unit.transform.localPosition.x)
            {
                SetFlipX(false);
            }
        }
        else
        {
            // With no target, team 0 faces unflipped and every other team flipped.
            SetFlipX(gd.team != 0);
        }
    }


    public void SetFlipX(bool flipX)
    {
        if (anim != null)
        {
            anim.armature.flipX = flipX;
        }
    }

    /// <summary>
    /// Returns false when the unit has no anim, so such a unit counts as facing right.
    /// </summary>
    public bool IsFlipX()
    {
        if (anim != null)
        {
            return anim.armature.flipX;
        }
        return false;
    }

    /// <summary>
    /// UpdateMove flips the armature when moving toward negative x, so unflipped means facing
    /// positive x.
    /// </summary>
    public bool IsFrontRight()
    {
        return !IsFlipX();
    }

    public bool IsFrontLeft()
    {
        return IsFlipX();
    }

    /// <summary>
    /// rate is converted to money with truncation: 0.5 gives 50 and 0.999 gives 99.
    /// </summary>
    public void SubmitMine(float rate)
    {
        GBattle.instance.UpdatePlayerMoney(gd.team, (int)(rate * 100));
        title.wk.value = 0;
        title.wk.gameObject.SetActive(false);
    }

    public void ArrowShot(GUnit target)
    {
    }

    /// <summary>
    /// Draws the AI destination in the editor for every unit except towers.
    /// </summary>
    void OnDrawGizmos()
    {
        if (this is GTower)
        {
            return;
        }
        if (transform.localPosition != moveDest)
        {
            Gizmos.DrawLine(transform.position, moveDest);
            Gizmos.DrawSphere(moveDest, 0.1f);
        }
    }

    /// <summary>
    /// Must run before the first Update, because Update reads aiData and calls sm.Update.
    /// </summary>
    public virtual void InitData(GD_Unit gd)
    {
        this.gd = gd;
        this.aiData = new AIData();
        sm.Register(AIState.站立, AI_Enter_站立);
        sm.Register(AIState.攻击, AI_Enter_攻击);
        // The fourth Register argument is the per-frame handler, used by 技能, 移动, 拉弓_Hold and 击飞.
        sm.Register(AIState.技能, AI_Enter_技能, null, AI_Update_技能);
        sm.Register(AIState.移动, null, null, AI_Update_移动);
        sm.Register(AIState.死亡, AI_Enter_死亡);
        sm.Register(AIState.拉弓, AI_Enter_拉弓);
        sm.Register(AIState.装弹, AI_Enter_装弹);
        sm.Register(AIState.拉弓_Hold, AI_Enter_拉弓_Hold, null, AI_Update_拉弓_Hold);
        sm.Register(AIState.击飞, AI_Enter_击飞, null, AI_Update_击飞);
        sm.Register(AIState.爬起来, AI_Enter_爬起来);


        // Starts in 思考, which has no handler, so the first AI_思考 call in Update picks the real
        // state.
        sm.ChangeState(AIState.思考);
        if (gd.sd.equipSklLvUp == 1)
        {
            EquipSkill();
        }

        // Both skin passes read anim.armature, so the armature must exist before InitData runs.
        InitSlotByList(partList);
        InitSlotByList(partList2, false);
    }

    /// <summary>
    /// 关闭每个实例自己的UI
    /// </summary>
    public virtual void CloseUserInterface()
    {

    }

    /// <summary>
    /// Applies the job's skin to each listed slot in turn.
    /// </summary>
    public void InitSlotByList(string[] list, bool showError = true)
    {
        for (int i = 0; i < list.Length; i++)
        {
            SetSlotByJob(gd.sd.skinName, list[i], this.gd.team, showError);
        }
    }

    /// <summary>
    /// Tries four names in order: camp suffix with "_01", camp suffix alone, then both forms
    /// without the camp suffix. Example for team 1, skin "Job", slot "头": "JobD_头_01", "JobD_头",
    /// "Job_头_01", "Job_头". The error log names only the first candidate.
    /// </summary>
    public void SetSlotByJob(string jobName, string slotName, int team, bool showError = true)
    {
        // Team 0 gets an empty camp suffix, so its third and fourth candidates repeat the first
        // two.
        string skinNameCamp = gd.team == 0 ? string.Empty : "D";
        Slot s = anim.armature.GetSlot(slotName);
        if (s == null)
        {
            if (showError)
            {
                Debug.LogError("找不到slot: " + slotName);
            }
            return;
        }


        int idx = -1;
        string skName = jobName + skinNameCamp + "_" + slotName + "_01";

        idx = FindSkinIdxByName(s, skName);
        if (idx == -1)
        {
            string skName2 = jobName + skinNameCamp + "_" + slotName;
            idx = FindSkinIdxByName(s, skName2);
        }

        if (idx == -1)
        {
            string skName3 = jobName + "_" + slotName + "_01";
            idx = FindSkinIdxByName(s, skName3);
        }

        if (idx == -1)
        {
            string skName4 = jobName + "_" + slotName;
            idx = FindSkinIdxByName(s, skName4);
        }
        if (idx == -1)
        {
            Debug.LogError("Slot" + slotName + "找不到换装: " + skName);
        }
        else
        {
            s.displayIndex = idx;
        }
    }

    /// <summary>
    /// Remembers the press position so OnMouseDrag can tell a click from a drag.
    /// </summary>
    private void OnMouseDown()
    {
        clickMe = true;
        mouseDownPos = Input.mousePosition;
    }

    /// <summary>
    /// Only a team-0 unit inside the battle area can be taken over by a click, and only when it is
    /// not already the player's unit.
    /// </summary>
    private void OnMouseUp()
    {
        if (clickMe && !IsControlByUser() && gd.team == 0 && IsInBattleArea(gameObject))
        {
            // A unit that is knocked back or getting up keeps its state; any other is put into 站立
            // before the interface opens.
            switch (sm.curState)
            {
                case AIState.爬起来:
                case AIState.击飞:
                    // No Thing
                    break;
                default:
                    sm.ChangeState(AIState.站立);
                    break;
            }
            OpenUserInterface();
        }
        clickMe = false;
    }

    /// <summary>
    /// mousePosition is in pixels, so moving more than 0.1 pixel cancels the click.
    /// </summary>
    void OnMouseDrag()
    {
        float mouseMoveDis = Vector2.Distance(mouseDownPos, Input.mousePosition);
        if (mouseMoveDis > 0.1f)
        {
            clickMe = false;
        }
    }

    /// <summary>
    /// Only one unit can be player-controlled at a time; a second click is ignored until
    /// userControlUnit is cleared.
    /// </summary>
    public virtual void OpenUserInterface()
    {
        if (GBattle.instance.userControlUnit != null)
        {
            return;
        }

        userInterface = GBattle.instance.ui.userInterface;
        userInterface.InitUserInterface(this, UserControlMove);
        GBattle.instance.userControlUnit = this;
    }

    /// <summary>
    /// 检查当前状态是否允许用户控制
    /// </summary>
    /// <returns></returns>
    public virtual bool StateEnableUserControl()
    {
        // A lock from a knock-back or deletion overrides the state check.
        if (lockUserControl)
        {
            return false;
        }

        switch (this.sm.curState)
        {
            case AIState.思考:
            case AIState.移动:
            case AIState.站立:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// 用户控制移动
    /// </summary>
    /// <param name="dir"></param>
    public virtual void UserControlMove(Vector3 dir, bool stand)
    {
        // Input in a committed state such as 攻击, 技能 or 击飞 is dropped instead of being queued.
        if (!StateEnableUserControl())
        {
            return;
        }

        if (!stand)
        {
            // The step is relative: dir is added to the current position, so repeated input keeps
            // pushing the destination ahead.
            moveDest = transform.localPosition + dir;
            if (this.aiData.isBlocking)
            {
                MoveTo(moveDest, gd.spd * 0.5f, aiData.animBlock, aiData.animWalk, GetBlockMark(), true);
            }
            else
            {
                MoveTo(moveDest, gd.spd, aiData.animRun);
            }
            this.SyncZ();
            // The state changes only on the first move input, so continuous input does not
            // re-enter 移动 each call.
            if (sm.curState != AIState.移动)
            {
                sm.ChangeState(AIState.移动);
            }
        }
        else
        {
            sm.ChangeState(AIState.站立);
        }
    }

    /// <summary>
    /// Order per frame: poison, prevPos, cooldowns, then the AI checks for non-player units, then
    /// the state handler. AI_拉弓检测 therefore reads the atkTarget chosen by AI_思考 on the previous
    /// frame.
    /// </summary>
    public override void Update()
    {
        base.Update();

        if (GBattle.IsBattleEnd())
        {
            return;
        }
        // The first tick fires immediately, then one per second.
        if (onPoison)
        {
            if (_prevPoisonTime <= 0)
            {
                // With no attacker and isAtkerFlipX set to this unit's own facing, CheckBackHit is
                // true, so each tick deals 2, scaled by enemyDiffRate for team 0 before
                // truncation. hitPos is zero, and y is clamped to at least 0.2, so a tick never
                // counts as a headshot.
                Behurt(null, 1f, Vector3.zero, IsFlipX());
                _prevPoisonTime = 1f;
            }
            else
            {
                _prevPoisonTime -= Time.deltaTime;
            }
        }

        // Recorded before this frame's movement, so it holds the position from the previous
        // frame's end.
        prevPos = transform.localPosition;

        if (aiData.sklCD > 0)
        {
            aiData.sklCD -= Time.deltaTime;
        }

        if (aiData.atkCD > 0)
        {
            aiData.atkCD -= Time.deltaTime;
        }

        // The player's unit skips all AI; only its state handler runs below.
        if (!IsControlByUser())
        {
            // Defaults to 站立 each frame; AI_思考 must explicitly choose another state.
            aiData.nextState = AIState.站立;

            UpdateAIModeChange();

            if (aiData.canBlock)
            {
                AI_防御检测();
            }

            if (aiData.canDrawing)
            {
                AI_拉弓检测();
            }

            if (Can思考())
            {
                AI_思考();
            }
        }
        // Runs for AI and player units alike, after any state change above.
        sm.Update();
    }

    /// <summary>
    /// Clears the landing flag so only this knock-back's animation completion counts.
    /// </summary>
    public virtual void AI_Enter_击飞()
    {
        击飞结束 = false;
        PlayAnim(this.aiData.animStrikeFly, 1, 1);
    }

    /// <summary>
    /// Leaves the state only when the push has decayed (FixedUpdate clears isFlying) and the
    /// animation has completed (HandlerEvent sets 击飞结束). Control stays locked until HandlerEvent
    /// finishes 爬起来 for the player's unit; a dead unit goes through Die, which deletes it because
    /// the state is still 击飞.
    /// </summary>
    public virtual void AI_Update_击飞()
    {
        if (!this.isFlying && 击飞结束)
        {
            // Locks player control before getting up; HandlerEvent clears the lock when 爬起来
            // completes.
            lockUserControl = true;
            if (IsDead())
            {
                Die();
            }
            else
            {
                sm.ChangeState(AIState.爬起来);
            }
        }
    }

    public virtual void AI_Enter_爬起来()
    {
        PlayAnim(this.aiData.animStandUp, 1, 1);
    }

    public virtual void AI_Enter_攻击()
    {
    }

    public virtual void AI_Enter_技能()
    {
    }

    public virtual void AI_Update_技能()
    {
    }

    public virtual void AI_Enter_拉弓()
    {
    }

    public virtual void AI_Enter_拉弓_Hold()
    {
    }

    public virtual void AI_Update_拉弓_Hold()
    {
    }

    public virtual void AI_Enter_装弹()
    {
    }

    /// <summary>
    /// Applies a team-wide mode change after a per-unit delay. The countdown runs only while the
    /// modes differ. When it reaches 0 the mode is applied and the delay for the next change is
    /// set. Example: formationPos (2, 3) gives |2 + 1 + 3| * 0.01..0.1, so 0.06 to 0.6 seconds. The
    /// first change, with the delay still 0, applies at once.
    /// </summary>
    public virtual void UpdateAIModeChange()
    {
        if (aiData.aiMode != GBattle.aiMode[this.gd.team])
        {
            _delayChangeMode -= Time.deltaTime;
            if (_delayChangeMode <= 0)
            {
                aiData.aiMode = GBattle.aiMode[this.gd.team];
                _delayChangeMode = Mathf.Abs(formationPos.x + 1 + formationPos.y) * Random.Range(0.01f, 0.1f); // 根据序列号和随机数得到一个延迟
            }
        }
    }

    /// <summary>
    /// Only in 待命 mode: no target counts as out of range, as does one beyond 25 from the unit's own
    /// tower toward the enemy. Example: with TowerL at -30, a team-0 unit ignores targets at x
    /// above -5.
    /// </summary>
    public bool IsOutIdleSize(GUnit target)
    {
        if (aiData.aiMode != GBattle.AIMode.待命)
        {
            return false;
        }

        if (target == null)
        {
            return true;
        }

        if (gd.team == 0 && target.transform.localPosition.x > GBattle.instance.TowerL.transform.localPosition.x + 25 ||
            gd.team == 1 && target.transform.localPosition.x < GBattle.instance.TowerR.transform.localPosition.x - 25)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Each call picks a destination from the mode, then a target. It then walks a priority ladder
    /// (untargeted skill, skill, attack, approach, reposition), writes aiData.nextState and changes
    /// state when needed. It runs only in states that Can思考 allows.
    /// </summary>
    public virtual void AI_思考()
    {
        switch (aiData.aiMode)
        {
            case GBattle.AIMode.待命:
                moveDest = GetIdlePos();
                break;
            case GBattle.AIMode.进攻:
                moveDest = GetAttackPos();
                break;
            case GBattle.AIMode.防守:
                moveDest = GetDefPos();
                break;
        }

        // Moving is the default whenever the unit is away from its mode's destination; later
        // branches may override it.
        if (transform.localPosition != moveDest)
        {
            aiData.nextState = AIState.移动;
        }

        GUnit findTarget = null;
        aiData.atkTarget = null;

        switch (aiData.aiMode)
        {
            case GBattle.AIMode.进攻:
                if (aiData.isCloser)
                {
                    findTarget = AI_近战搜索目标();
                }
                else
                {
                    findTarget = AI_远程搜索目标();
                }
                break;
            case GBattle.AIMode.待命:
                // A unit more than 21 from its own tower in 待命 falls back and does not search for
                // targets until it arrives or enters 站立.
                GUnit myTower = gd.team == 0 ? GBattle.instance.TowerL : GBattle.instance.TowerR;
                if (gd.team == 0)
                {
                    if (transform.localPosition.x > myTower.transform.localPosition.x + 21)
                    {
                        aiData.fallBack = true;
                    }
                }
                if (gd.team == 1)
                {
                    if (transform.localPosition.x < myTower.transform.localPosition.x - 21)
                    {
                        aiData.fallBack = true;
                    }
                }

                if (!aiData.fallBack)
                {
                    if (aiData.isCloser)
                    {
                        findTarget = AI_近战搜索目标();
                    }
                    else
                    {
                        findTarget = AI_远程搜索目标();
                    }
                }

                // This discards targets past the idle leash as well as null ones.
                if (IsOutIdleSize(findTarget))
                {
                    findTarget = null;
                }

                break;
            case GBattle.AIMode.防守:
                // In 防守 only GTowerArcher units look for targets; others just walk to the
                // defensive position.
                if (this is GTowerArcher)
                {
                    findTarget = AI_远程搜索目标();
                }
                break;
        }


        // An untargeted skill outranks everything, including attacking a found target, and
        // restarts the skill cooldown.
        if (CanCastSkillNoTarget())
        {
            aiData.isBlocking = false;
            aiData.sklCD = gd.sklCD;
            aiData.nextState = AIState.技能;
        }
        else if (findTarget != null)
        {
            if (CanCloseToTarget(findTarget) == false && aiData.isCloser)
            {
                // A melee unit that may not close in switches to an enemy tower within scanRange;
                // the last qualifying tower in the units list wins, not the nearest.
                for (int i = 0; i < GBattle.instance.units.Count; i++)
                {
                    GUnit findTarget2 = GBattle.instance.units[i];
                    if (findTarget2.IsDead())
                    {
                        continue;
                    }
                    if (findTarget2.gd.team == this.gd.team)
                    {
                        continue;
                    }
                    if (!(findTarget2 is GTower))
                    {
                        continue;
                    }
                    float distanceX2 = Mathf.Abs(findTarget2.transform.position.x - transform.localPosition.x);
                    if (distanceX2 < gd.scanRange)
                    {
                        findTarget = findTarget2;
                    }
                }
            }
            aiData.disX = Mathf.Abs(findTarget.transform.localPosition.x - transform.localPosition.x);
            aiData.disY = Mathf.Abs(findTarget.transform.localPosition.y - transform.localPosition.y);
            // Roadblocks ignore the vertical gap, so any lane can reach them.
            if (findTarget is GRoadblock)
            {
                aiData.disY = 0;
            }
            // Melee reach grows with the unit's scale; ranged reach stays at the base value.
            if (IsCloser(this))
            {
                aiData.atkRange = atkRange * transform.localScale.x;
            }
            else
            {
                aiData.atkRange = atkRange;
            }
            aiData.sklRange = sklRange * transform.localScale.x;

            if (CanCastSkill())
            {
                aiData.isBlocking = false;
                aiData.atkTarget = findTarget;
                aiData.sklCD = gd.sklCD;
                aiData.nextState = AIState.技能;
            }
            else if (CanAttack(findTarget, 0.8f, true) && EnoughClose(findTarget))
            {
                // The attack branch needs CanAttack at 0.8 of the range with the attack cooldown
                // checked, and EnoughClose for miners.
                aiData.atkCD = gd.atkCD;
                aiData.isBlocking = false; // 攻击时不能防御
                aiData.atkTarget = findTarget;
                aiData.nextState = AIState.攻击;
            }
            else if (CanCloseToTarget(findTarget) && aiData.isCloser)
            {
                // The approach branch sets a stand point beside the target instead of the mode
                // destination.
                moveDest = AI_计算近战攻击站位(findTarget, aiData.atkRange);
                if (transform.localPosition != moveDest)
                {
                    aiData.nextState = AIState.移动;
                }
            }
            else if (!aiData.isCloser)
            {
                // Ranged units face and keep their target while walking to a point exactly
                // atkRange away.
                LookUnit(findTarget.gameObject);
                aiData.atkTarget = findTarget;
                moveDest = AI_计算远程攻击站位(findTarget, aiData.atkRange);
                if (transform.localPosition != moveDest)
                {
                    aiData.nextState = AIState.移动;
                }
            }
            else
            {
                moveDest = GetAttackPos();
                if (transform.localPosition != moveDest)
                {
                    aiData.nextState = AIState.移动;
                }
            }
        }

        // Already on the destination: stand instead of moving, and end any fall-back.
        if (transform.localPosition == moveDest && aiData.nextState == AIState.移动)
        {
            aiData.nextState = AIState.站立;
            aiData.fallBack = false;
        }

        // After an arrival, AI_Update_移动 sets moveCD to 0.3. It counts down only on frames that
        // want to move, so the unit stands and turns toward the enemy for that time before walking
        // again.
        if (aiData.nextState == AIState.移动 && aiData.moveCD > 0)
        {
            aiData.moveCD -= Time.deltaTime;
            aiData.nextState = AIState.站立;
            CheckFront();
        }

        // A toggled block or draw state forces the change even into the same state, so its enter
        // handler replays the matching animation.
        if (aiData.nextState != sm.curState || aiData.needBlockAction || aiData.needDrawAction)
        {
            sm.ChangeState(aiData.nextState);
        }
    }

    /// <summary>
    /// While in 待命, team 0 turns to face right and team 1 to face left.
    /// </summary>
    public void CheckFront()
    {
        if (aiData.aiMode == GBattle.AIMode.待命)
        {
            if (gd.team == 0 && IsFrontLeft() || gd.team == 1 && IsFrontRight())
            {
                SetFlipX(!IsFlipX());
            }
        }
    }

    /// <summary>
    /// Miners must be within 0.5 horizontally and 0.12 vertically; any other non-null target is
    /// close enough.
    /// </summary>
    public virtual bool EnoughClose(GUnit target)
    {
        if (target == null)
        {
            return false;
        }

        // Miners need a much tighter check than the general range test in CanAttack.
        if (target is GMiner)
        {
            float disX = Mathf.Abs(transform.localPosition.x - target.transform.localPosition.x);
            float disY = Mathf.Abs(transform.localPosition.y - target.transform.localPosition.y);
            if (disX <= 0.50f && disY <= 0.12f)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Finds the nearest enemy in the same lane within the scaled reach and writes it to aiData.
    /// When none qualifies, atkTarget is null and disX keeps the 9999 starting value.
    /// </summary>
    public virtual void GetClosestTarget()
    {
        float disx = 9999f;
        GUnit target = null;
        float myAtkRange = atkRange * this.transform.localScale.x;
        for (int i = 0; i < GBattle.instance.units.Count; i++)
        {
            GUnit findTarget = GBattle.instance.units[i];
            if (findTarget.gd.team == this.gd.team)
            {
                continue;
            }
            // Same lane only: a vertical gap of shootRangeY or more skips the unit.
            if (Mathf.Abs(findTarget.transform.localPosition.y - transform.localPosition.y) > shootRangeY)
            {
                continue;
            }

            float thatDis = Mathf.Abs(findTarget.transform.localPosition.x - transform.localPosition.x);
            if (thatDis > myAtkRange)
            {
                continue;
            }
            if (thatDis < disx)
            {
                disx = thatDis;
                target = findTarget;
            }
        }
        aiData.atkRange = myAtkRange;
        aiData.disY = 0;
        aiData.disX = disx;
        aiData.atkTarget = target;
    }

    /// <summary>
    /// A blocking or drawing unit layers that animation over the standing one; otherwise it plays
    /// the plain stand.
    /// </summary>
    public virtual void AI_Enter_站立()
    {
        if (IsBlocking())
        {
            PlayAnim(GetBlockAnim(), aiData.animStand, GetBlockMark());
        }
        else if (IsDrawing())
        {
            PlayAnim(aiData.animCurDrawing, aiData.animStand, "上半身", 0.2f);
        }
        else
        {
            PlayAnim(aiData.animStand);
        }

        // Entering 站立 ends any fall-back, so searching resumes on the next think.
        aiData.fallBack = false;
    }

    /// <summary>
    /// Part name passed with block animations; subclasses can return another part.
    /// </summary>
    public virtual string GetBlockMark()
    {
        return "上半身";
    }

    /// <summary>
    /// Re-issues MoveTo every frame, so speed and animation follow the current block or draw state:
    /// half speed while blocking, three quarters while drawing.
    /// </summary>
    public virtual void AI_Update_移动()
    {
        if (IsBlocking())
        {
            MoveTo(moveDest, gd.spd * 0.5f, GetBlockAnim(), aiData.animWalk, GetBlockMark(), true);
        }
        else if (IsDrawing())
        {
            MoveTo(moveDest, gd.spd * 0.75f, aiData.animCurDrawing, aiData.animWalk, "上半身", true);
        }
        else
        {
            MoveTo(moveDest, gd.spd, aiData.animRun);
        }

        this.SyncZ();

        // Exact comparison works because UpdateMove snaps onto _moveDest when the last step would
        // overshoot.
        if (transform.localPosition.x == moveDest.x)
        {
            if (transform.localPosition.y == moveDest.y)
            {
                aiData.moveCD = 0.3f;
                LookUnit(null);
                sm.ChangeState(AIState.思考);
            }
        }
    }

    /// <summary>
    /// Arrow flags are checked before spear flags; Behurt sets at most one flag per hit, so the
    /// order only matters if flags were set elsewhere.
    /// </summary>
    public virtual void AI_Enter_死亡()
    {
        if (isHeadShot_ArrowL)
        {
            PlayAnim(aiData.animDeath_ArrowL, 1f, 1);
        }
        else if (isHeadShot_ArrowR)
        {
            PlayAnim(aiData.animDeath_ArrowR, 1f, 1);
        }
        else if (isHeadShot_SpearL)
        {
            PlayAnim(aiData.animDeath_SpearL, 1f, 1);
        }
        else if (isHeadShot_SpearR)
        {
            PlayAnim(aiData.animDeath_SpearR, 1f, 1);
        }
        else
        {
            PlayAnim(aiData.animDeath, 1f, 1);
        }
    }

    /// <summary>
    /// Melee is decided by concrete type: only these three classes count.
    /// </summary>
    protected bool IsCloser(GUnit unit)
    {
        return unit is GSwordman || unit is GSparta || unit is GSummon_man;
    }

    /// <summary>
    /// Returns false before a battle exists, so AI code paths run by default.
    /// </summary>
    public bool IsControlByUser()
    {
        if (GBattle.instance == null)
        {
            return false;
        }
        return GBattle.instance.userControlUnit == this;
    }

    /// <summary>
    /// Uses aiData.atkTarget when no target is passed and refreshes disX and disY as a side effect.
    /// The gap must be under shootRangeY vertically and within atkRange * scale horizontally.
    /// Example: melee atkRange 2 with scale 0.8 allows 1.6; ranged units always use scale 1.
    /// </summary>
    protected virtual bool CanAttack(GUnit target = null, float atkRangeScale = 1, bool calcAtkCD = false)
    {
        if (target == null)
        {
            target = aiData.atkTarget;
        }

        if (target == null)
        {
            return false;
        }

        // The cooldown blocks only callers that ask for it, as AI_思考's attack branch does.
        if (calcAtkCD)
        {
            if (aiData.atkCD > 0)
            {
                return false;
            }
        }

        aiData.disX = Mathf.Abs(this.transform.localPosition.x - target.transform.localPosition.x);
        aiData.disY = Mathf.Abs(this.transform.localPosition.y - target.transform.localPosition.y);

        // Towers get 0.5 extra reach and roadblocks 1 extra with the vertical gap ignored; both
        // adjustments add to aiData.atkRange itself.
        if (target is GTower)
        {
            aiData.atkRange += 0.5f;
        }
        else if (target is GRoadblock)
        {
            aiData.disY = 0;
            aiData.atkRange += 1f;
        }

        // The shortening scale applies only to melee units.
        if (!IsCloser(this))
        {
            atkRangeScale = 1f;
        }

        float range = aiData.atkRange * atkRangeScale;

        if (aiData.disY < shootRangeY && aiData.disX <= range)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Base units have no skill; subclasses override both skill checks.
    /// </summary>
    protected virtual bool CanCastSkill()
    {
        return false;
    }

    protected virtual bool CanCastSkillNoTarget()
    {
        return false;
    }

    /// <summary>
    /// Blocks thinking in states that end by animation or knock-back, so AI_思考 cannot interrupt
    /// them.
    /// </summary>
    protected bool Can思考()
    {
        switch (this.sm.curState)
        {
            case AIState.攻击:
            case AIState.技能:
            case AIState.死亡:
            case AIState.击飞:
            case AIState.爬起来:
            case AIState.从地下爬出来:
                return false;
        }
        return true;
    }

    /// <summary>
    /// Roadblocks and towers can always be approached; other targets only by formation rows below
    /// the setup limit.
    /// </summary>
    protected virtual bool CanCloseToTarget(GUnit target)
    {
        if (target is GRoadblock)
        {
            return true;
        }

        if (target is GTower)
        {
            return true;
        }


        // Giants use their own row limit, which can admit rows that the general limit below would
        // reject.
        if (target is GGaint)
        {
            if (formationPos.x < GBattle_Setup.instance.近战行数_目标巨人)
            {
                // 近战接触区域内
                return true;
            }
        }
        if (formationPos.x < GBattle_Setup.instance.近战行数)
        {
            return true;
        }

        return false;
    }

    public virtual bool IsBlocking()
    {
        return this.aiData.isBlocking;
    }

    public virtual bool IsDrawing()
    {
        return this.aiData.isDrawing;
    }

    /// <summary>
    /// A unit blocks when any living, non-idle enemy or enemy arrow is within 15 horizontally. It
    /// never blocks in 待命 mode, while attacking or while falling back. needBlockAction records
    /// whether this changed since the last frame.
    /// </summary>
    protected virtual void AI_防御检测()
    {
        bool oldBlockState = aiData.isBlocking;
        aiData.isBlocking = false;
        // Both of these cases keep blocking off.
        if (this.aiData.aiMode == GBattle.AIMode.待命 || sm.curState == AIState.攻击)
        {
            aiData.isBlocking = false;
        }
        else if (!aiData.fallBack)
        {
            for (int i = 0; i < GBattle.instance.units.Count; i++)
            {
                GUnit findTarget = GBattle.instance.units[i];
                if (findTarget.gd.team == this.gd.team || findTarget.IsDead())
                {
                    continue;
                }
                if (findTarget.aiData.aiMode == GBattle.AIMode.待命)
                {
                    continue;
                }
                if (findTarget.aiData.aiMode == GBattle.AIMode.待命 && findTarget.aiData.fallBack)
                {
                    continue;
                }
                float distanceX = Mathf.Abs(this.transform.localPosition.x - findTarget.transform.localPosition.x);
                // Any single threat inside 15 is enough, so the loop stops at the first one.
                if (distanceX < 15)
                {
                    aiData.isBlocking = true;
                    break;
                }
            }

            // Enemy arrows are checked only when no unit triggered blocking.
            if (!aiData.isBlocking)
            {
                for (int i = 0; i < GBattle.instance.arrows.Count; i++)
                {
                    GArrow arrow = GBattle.instance.arrows[i];
                    if (arrow.team == this.gd.team)
                    {
                        continue;
                    }
                    float distanceX = Mathf.Abs(this.transform.localPosition.x - arrow.transform.localPosition.x);
                    if (distanceX < 15)
                    {
                        aiData.isBlocking = true;
                        break;
                    }
                }
            }
        }

        // The player's unit never blocks automatically.
        if (IsControlByUser())
        {
            aiData.isBlocking = false;
        }

        // Only a change from last frame raises needBlockAction, which makes AI_思考 re-enter its
        // state.
        aiData.needBlockAction = oldBlockState != aiData.isBlocking;
    }

    /// <summary>
    /// Draws whenever the remembered target is alive, except while falling back.
    /// </summary>
    protected void AI_拉弓检测()
    {
        bool oldDrawState = aiData.isDrawing;
        if (!aiData.fallBack)
        {
            // atkTarget here is whatever AI_思考 chose on the previous frame, because this check
            // runs before it in Update.
            aiData.isDrawing = aiData.atkTarget != null && !aiData.atkTarget.IsDead();
        }
        else
        {
            aiData.isDrawing = false;
        }
        aiData.needDrawAction = oldDrawState != aiData.isDrawing;
    }

    /// <summary>
    /// Strict bounds: inside the towers' x range, widened by safeDistance + 0.5 (3.5) on each side.
    /// </summary>
    protected bool IsInBattleArea(GameObject obj)
    {
        float safe = safeDistance + 0.5f;
        return obj.transform.localPosition.x > GBattle.instance.TowerL.transform.localPosition.x - safe &&
                obj.transform.localPosition.x < GBattle.instance.TowerR.transform.localPosition.x + safe;
    }

    /// <summary>
    /// Searches in three passes of falling priority: enemies other than towers, then miners, then
    /// towers. Each later pass runs only if the earlier ones found nothing. Example score: an enemy
    /// at dx 4, dy 0.5 in the same row scores -0.5 and beats one at dx 2, dy 0.2 in another row,
    /// which scores 2.2.
    /// </summary>
    protected virtual GUnit AI_近战搜索目标()
    {
        // A unit outside the battle area finds nothing, unless it is a GTowerArcher.
        if (!IsInBattleArea(gameObject) && !(this is GTowerArcher))
        {
            return null;
        }

        GUnit find = null;
        Vector3 myPos = transform.localPosition;

        float myDis = 0;

        // Every candidate must pass the idle leash and the battle-area check, and must lie within
        // scanRange horizontally.
        for (int i = 0; i < GBattle.instance.units.Count; i++)
        {
            GUnit findTarget = GBattle.instance.units[i];

            if (IsOutIdleSize(findTarget))
            {
                continue;
            }

            if (!IsInBattleArea(findTarget.gameObject))
            {
                continue;
            }

            if (findTarget is GTower)
            {
                continue;
            }

            if (findTarget.gd.team == this.gd.team)
            {
                continue;
            }
            if (findTarget.IsDead())
            {
                continue;
            }
            Vector3 unitPos = findTarget.transform.localPosition;
            float distanceX = Mathf.Abs(myPos.x - unitPos.x);
            if (distanceX > gd.scanRange)
            {
                continue;
            }
            // The vertical gap is added at full weight; the ranged search weighs it three times.
            distanceX += Mathf.Abs(unitPos.y - myPos.y);

            if (findTarget.formationPos.y == formationPos.y)
            {
                distanceX -= 5;
            }

            // Distance is x plus y, with a 5-unit bonus for an enemy in the same formation row. A
            // negative score can therefore win. The first candidate is always taken because find
            // is still null.
            if (distanceX < myDis || find == null)
            {
                find = findTarget;
                myDis = distanceX;
            }
        }

        // The miner pass uses the same score but no row bonus.
        if (find == null)
        {
            for (int i = 0; i < GBattle.instance.units.Count; i++)
            {
                GUnit findTarget = GBattle.instance.units[i];

                if (IsOutIdleSize(findTarget))
                {
                    continue;
                }

                if (!IsInBattleArea(findTarget.gameObject))
                {
                    continue;
                }

                if (findTarget is GMiner)
                {
                    if (findTarget.gd.team == this.gd.team)
                    {
                        continue;
                    }
                    if (findTarget.IsDead())
                    {
                        continue;
                    }
                    Vector3 unitPos = findTarget.transform.localPosition;
                    float distanceX = Mathf.Abs(myPos.x - unitPos.x);
                    if (distanceX > gd.scanRange)
                    {
                        continue;
                    }
                    distanceX += Mathf.Abs(unitPos.y - myPos.y);
                    if (distanceX < myDis || find == null)
                    {
                        find = findTarget;
                        myDis = distanceX;
                    }
                }
            }
        }


        // Towers come last, so a melee unit attacks a tower only when no other enemy qualifies.
        if (find == null)
        {
            for (int i = 0; i < GBattle.instance.units.Count; i++)
            {
                GUnit findTarget = GBattle.instance.units[i];
                if (IsOutIdleSize(findTarget))
                {
                    continue;
                }
                if (!IsInBattleArea(findTarget.gameObject))
                {
                    continue;
                }
                if (findTarget is GTower)
                {
                    if (findTarget.gd.team == this.gd.team)
                    {
                        continue;
                    }
                    if (findTarget.IsDead())
                    {
                        continue;
                    }
                    Vector3 unitPos = findTarget.transform.localPosition;
                    float distanceX = Mathf.Abs(myPos.x - unitPos.x);
                    if (distanceX > gd.scanRange)
                    {
                        continue;
                    }
                    distanceX += Mathf.Abs(unitPos.y - myPos.y);
                    if (distanceX < myDis || find == null)
                    {
                        find = findTarget;
                        myDis = distanceX;
                    }
                }
            }
        }

        return find;
    }

    /// <summary>
    /// Scores every living enemy in range, towers included, and keeps the lowest score. The
    /// vertical gap counts three times, and the current target gets 1 off. Example: the current
    /// target at dx 6, dy 0.1 scores 5.3 and stays ahead of a new one at dx 5, dy 0.3, which scores
    /// 5.9.
    /// </summary>
    protected virtual GUnit AI_远程搜索目标()
    {
        if (!IsInBattleArea(gameObject) && !(this is GTowerArcher))
        {
            return null;
        }


        GUnit find = null;
        Vector3 myPos = transform.localPosition;

        float myDis = 0;

        for (int i = 0; i < GBattle.instance.units.Count; i++)
        {
            GUnit findTarget = GBattle.instance.units[i];

            if (IsOutIdleSize(findTarget))
            {
                continue;
            }

            if (!IsInBattleArea(findTarget.gameObject))
            {
                continue;
            }


            if (findTarget.gd.team == this.gd.team)
            {
                continue;
            }

            if (findTarget.gd.hp <= 0)
            {
                continue;
            }

            Vector3 unitPos = findTarget.transform.localPosition;
            float distanceX = Mathf.Abs(myPos.x - unitPos.x);
            if (distanceX > gd.scanRange)
            {
                continue;
            }
            // Tripling the vertical gap favours targets in the unit's own lane.
            distanceX += Mathf.Abs(unitPos.y - myPos.y) * 3;
            // The 1-point bonus keeps the current target until another is clearly closer.
            if (findTarget == aiData.atkTarget)
            {
                distanceX -= 1;
            }

            if (distanceX < myDis || find == null)
            {
                find = findTarget;
                myDis = distanceX;
            }
        }

        return find;
    }

    /// <summary>
    /// Melee units in row 0, and zombies, head for the enemy tower. Other melee units line up one
    /// scale-width behind the slot ahead of them. Ranged units follow their side's foremost row-0
    /// melee unit. The result sits at y 0.3 plus offsetPos, with z copied from y.
    /// </summary>
    public virtual Vector3 GetAttackPos()
    {
        Vector3 curPos = Vector3.zero;
        // && binds tighter than ||, so zombies take this branch whatever their type or row.
        if (IsCloser(this) && formationPos.x == 0 || aiData.isZombie)
        {
            curPos = this.gd.team == 0
            ? new Vector3(GBattle.instance.TowerR.transform.localPosition.x, 0, 0)
            : new Vector3(GBattle.instance.TowerL.transform.localPosition.x, 0, 0);
        }
        else if (IsCloser(this))
        {
            GFormation fTeam = this.gd.team == 0 ? GBattle.instance.fTeam0 : GBattle.instance.fTeam1;

            // Requires formationPos.x >= 1 here, since row 0 took the branch above.
            float x = fTeam.map[formationPos.y][formationPos.x - 1].transform.localPosition.x;
            // Team 0 stands behind (lower x) and team 1 ahead (higher x) of that slot. Example:
            // team 0, slot at x 10, scale 1 gives 9. Subtracting offsetPos.x now cancels the later
            // addition, so only the y offset remains.
            x += (this.gd.team == 0 ? -1 : 1) * transform.localScale.x;

            curPos = new Vector3(x - offsetPos.x, 0, 0);
        }
        else
        {
            // Ranged units follow their own front melee line. Units in front-row slot 0 are the
            // ones tracked. If there is none, the sentinel
            // values remain and the unit heads to one unit short of the enemy tower.
            float maxFront0 = -9999;
            // The foremost row-0 melee unit is the largest x for team 0 and the smallest x for
            // team 1.
            float minFront1 = 9999;
            for (int i = 0; i < GBattle.instance.units.Count; i++)
            {
                GUnit u = GBattle.instance.units[i];
                if (u.IsDead() || u is GMiner)
                {
                    continue;
                }
                if (!u.IsCloser(u))
                {
                    continue;
                }
                if (u.gd.team == 0)
                {
                    if (u.transform.localPosition.x > maxFront0 && u.formationPos.x == 0)
                    {
                        maxFront0 = u.transform.localPosition.x;
                    }
                }
                else if (u.gd.team == 1)
                {
                    if (u.transform.localPosition.x < minFront1 && u.formationPos.x == 0)
                    {
                        minFront1 = u.transform.localPosition.x;
                    }
                }
            }



            curPos = this.gd.team == 0
            ? new Vector3(maxFront0, 0, 0)
            : new Vector3(minFront1, 0, 0);
            // No front-line melee unit exists on this unit's side, so the target becomes one unit
            // short of the enemy tower.
            if (curPos.x == 9999 || curPos.x == -9999)
            {
                GUnit enemyTower = this.gd.team == 0 ? GBattle.instance.TowerR : GBattle.instance.TowerL;


                float x = enemyTower.transform.localPosition.x;
                x += (this.gd.team == 0 ? -1 : 1);

                curPos = new Vector3(x - offsetPos.x, 0, 0);
            }
            // For ranged units the chosen x is multiplied by the unit's x scale.
            curPos.x *= transform.localScale.x;
        }

        // z copies the final y.
        curPos.y = 0.3f;
        curPos += offsetPos;
        curPos.z = curPos.y;
        return curPos;
    }

    /// <summary>
    /// Places the unit 10 behind its own tower (left for team 0, right for team 1) at y 0.3 plus
    /// offsetPos.
    /// </summary>
    public virtual Vector3 GetDefPos()
    {
        Vector3 curPos = this.gd.team == 0
           ? GBattle.instance.TowerL.transform.localPosition + Vector3.left * 10
           : GBattle.instance.TowerR.transform.localPosition + Vector3.right * 10;

        curPos.y = 0.3f;
        curPos += offsetPos;

        // Miners keep their current lane height instead of the shared 0.3.
        if (this is GMiner)
        {
            curPos.y = this.transform.localPosition.y;
        }

        curPos.z = curPos.y;
        return curPos;
    }

    /// <summary>
    /// Places the unit 8 in front of its own tower, toward the enemy.
    /// </summary>
    public virtual Vector3 GetIdlePos()
    {
        Vector3 curPos = this.gd.team == 0
            ? GBattle.instance.TowerL.transform.localPosition + Vector3.right * 8
            : GBattle.instance.TowerR.transform.localPosition + Vector3.left * 8;
        curPos.y = 0.3f;
        curPos += offsetPos;
        curPos.z = curPos.y;
        return curPos;
    }

    /// <summary>
    /// Starts from the defensive spot, sets y to 0, then adds offsetPos and copies y into z.
    /// </summary>
    public virtual Vector3 GetStartPos()
    {
        Vector3 curPos = GetDefPos();
        curPos.y = 0;
        curPos += offsetPos;
        curPos.z = curPos.y;
        return curPos;
    }

    /// <summary>
    /// A ranged unit already within range stays put. Otherwise it goes to the point exactly
    /// atkRange from the target along x. Example: me at x 0, target at x 10, range 6 gives x 4. y
    /// always stays the unit's own.
    /// </summary>
    protected virtual Vector3 AI_计算远程攻击站位(GUnit target, float atkRange)
    {
        Vector3 pos = Vector3.zero;
        Vector3 myPos = transform.localPosition;
        Vector3 targetPos = target.transform.localPosition;

        // Within range, the current position is returned, so AI_思考 sees no move.
        if (Mathf.Abs(myPos.x - targetPos.x) < atkRange)
        {
            pos = transform.localPosition;
        }
        else
        {
            Vector3 dir = targetPos - myPos;
            dir.y = 0;
            dir.Normalize();
            // dir has y zeroed, so the step back is horizontal only.
            pos = targetPos - dir * atkRange;
        }
        pos.y = transform.localPosition.y;
        return pos;
    }

    /// <summary>
    /// Stands half the scaled reach short of the target on the approach side. aiData.atkRange is
    /// already scaled for melee units and is scaled again here. Example: base 2 at scale 1 gives
    /// range 1, so a target at x 10 approached from the left gives x 9.
    /// </summary>
    protected Vector3 AI_计算近战攻击站位(GUnit target, float atkRange)
    {
        Vector3 pos = Vector3.zero;
        Vector3 myPos = transform.localPosition;
        Vector3 targetPos = target.transform.localPosition;

        // Half the reach, so the unit ends well inside the 0.8 range that AI_思考 uses for
        // attacking.
        float range = atkRange * transform.localScale.x * 0.5f;
        Vector3 dir = targetPos - myPos;
        dir.y = 0;
        dir.z = 0;
        dir.Normalize();

        pos = targetPos - dir * range;
        pos.y = targetPos.y;
        // Roadblocks are approached on the unit's own lane, so the unit walks straight at them
        // without changing height.
        if (target is GRoadblock)
        {
            targetPos.y = myPos.y;
            dir = (targetPos - myPos).normalized;
            pos = targetPos - dir * range;
            pos.y = myPos.y;
        }
        else if (target is GMiner)
        {
            // Miners are approached to within 0.1, which satisfies EnoughClose's 0.5 horizontal
            // limit.
            pos = targetPos - dir * 0.1f;
        }
        else if (formationPos.y > target.formationPos.y)
        {
            // Units from different formation rows end up 0.1 apart vertically on the target; the
            // same row uses the target's exact height.
            pos.y += 0.1f;
        }
        else if (formationPos.y < target.formationPos.y)
        {
            pos.y -= 0.1f;
        }

        return pos;
    }

    /// <summary>
    /// Default block animation; subclasses can override it.
    /// </summary>
    public virtual string GetBlockAnim()
    {
        return aiData.animBlock;
    }

    /// <summary>
    /// Hides the unit and locks its control at once, then destroys the object one second later.
    /// </summary>
    public void DeleteObject()
    {
        this.gameObject.SetActive(false);
        lockUserControl = true;
        if (IsControlByUser())
        {
            userInterface.CloseUserInterface();
        }

        // The title was reparented under titleRoot in InitTitle, so destroying the unit alone
        // would leave the title behind.
        if (title != null)
        {
            Destroy(title.gameObject);
        }
        Destroy(this.gameObject, 1);
    }

    /// <summary>
    /// Both completion kinds end the same states, so looping animations also hand control back.
    /// </summary>
    protected override void HandlerEvent(string type, EventObject eventObject)
    {
        base.HandlerEvent(type, eventObject);
        // The player's unit returns to 站立 with control unlocked and its stand or block animation
        // replayed. AI units return to 思考 and pick their next action on the following frame.
        if (type == "complete" || type == "loopComplete")
        {
            switch (sm.curState)
            {
                case AIState.攻击:
                case AIState.技能:
                case AIState.爬起来:
                case AIState.从地下爬出来:
                    if (IsControlByUser())
                    {
                        lockUserControl = false;
                        sm.ChangeState(AIState.站立);
                        if (this.aiData.isBlocking)
                        {
                            PlayAnim(GetBlockAnim(), aiData.animStand, "上半身");
                        }
                        else
                        {
                            PlayAnim(aiData.animStand);
                        }
                    }
                    else
                    {
                        sm.ChangeState(AIState.思考);
                    }
                    break;
                case AIState.死亡:
                    DeleteObject();
                    break;
                // Only flags the animation as done; AI_Update_击飞 also waits for the flight to end.
                case AIState.击飞:
                    击飞结束 = true;
                    break;
            }
        }
    }

    /// <summary>
    /// Does nothing for units with canBePush false.
    /// </summary>
    public void PushIt(Vector2 power, float fixZ = 0)
    {
        if (!canBePush)
            return;
        // The floor is recorded only when the unit is at rest, so a hit landing mid-air does not
        // raise it. Example: a unit at y 1 pushed with fixZ 0 lands back at 1.
        if (pushPower == Vector2.zero)
        {
            launchY = this.transform.localPosition.y + fixZ;
        }
        pushPower = power;
        if (pushPower != Vector2.zero)
        {
            isFlying = true;
        }
    }

    /// <summary>
    /// Moves the unit by pushPower each physics step, independent of the AI state. Example: (10, 5)
    /// with a 0.02 step moves (0.2, 0.1) at first, and y velocity drops 0.196 per step while above
    /// 0.
    /// </summary>
    private void FixedUpdate()
    {
        if (!canBePush)
            return;
        if (pushPower == Vector2.zero)
        {
            return;
        }
        Vector2 delta = pushPower * Time.fixedDeltaTime;

        Vector3 targetPosition = this.transform.localPosition;
        targetPosition.x += delta.x;
        targetPosition.y += delta.y;
        // The floor stops descent at launchY; touching it ends vertical motion that step.
        targetPosition.y = Mathf.Max(launchY, targetPosition.y);
        // On the floor, friction takes 20 * step off x toward 0 without crossing it. Example: x 10
        // at 0.02 per step loses 0.4 a step and falls under 1 after 23 steps.
        if (targetPosition.y == launchY)
        {
            pushPower.y = 0;
            if (pushPower.x > 0)
            {
                pushPower.x = Mathf.Max(0, pushPower.x - Time.fixedDeltaTime * 摩擦力);
            }
            else
            {
                pushPower.x = Mathf.Min(0, pushPower.x + Time.fixedDeltaTime * 摩擦力);
            }
        }
        else if (targetPosition.y > 0)
        {
            // Gravity applies only while in the air above y 0.
            pushPower.y -= 9.8f * Time.fixedDeltaTime;
        }
        // Below 1 horizontally with no vertical speed, the push stops entirely and isFlying
        // clears, which lets AI_Update_击飞 finish.
        if (Mathf.Abs(pushPower.x) < 1 && pushPower.y == 0)
        {
            pushPower = Vector2.zero;
            isFlying = false;
        }

        this.transform.localPosition = targetPosition;
        this.SyncZ();
    }
}
