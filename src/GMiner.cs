/*
 * Makes a miner unit that shuttles gold. Each think step it either walks home to cash in, looks
 * for the nearest deposit with a free slot, or mines at its reserved deposit. Every "Mine"
 * animation event moves gold from the deposit into the miner's load. The end of each mining loop
 * sends an AI miner back to thinking. PutMine banks the load whenever the miner stands past its
 * team's tower, and it runs after each AI think and each user move. A user-controlled miner gives
 * up its slot and can mine only when it stands close to a deposit that still has gold.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using WB01.GD;
using DragonBones;
using WB01.Logic;

public class GMiner : GUnit
{
    string anim_Walk = "Miner-Walk";
    string anim_Stand = "Miner-Stand1";
    string anim_Mine = "Miner-Mine";


    string anim_Atk = "Miner-Attack1";

    /// <summary>
    /// Carry capacity; EquipSkill raises it, and AI_Mine clamps the load to it before heading home.
    /// </summary>
    int maxMine = 100;
    float mineSpd = 1.0f;

    public int curMines = 0;
    GMine onMine;

    public bool OnGuide = false;
    bool onMining = false;

    public bool isUserNearMine = false;

    public override void InitData(GD_Unit gd)
    {
        base.InitData(gd);
        aiData.animBlock = string.Empty;
        aiData.animStand = anim_Stand;
        aiData.animRun = anim_Walk;
        aiData.animWalk = anim_Walk;
        aiData.animDeath = "Miner-Death2";
        aiData.animStrikeFly = "Miner-Fallback"; 
        aiData.animStandUp = "Miner-Get-up";

        aiData.animDeath_ArrowL = "Miner-Death-Headshot";
        aiData.animDeath_ArrowR = "Miner-Death-HeadshotForward";
        aiData.animDeath_SpearL = "Miner-Death-Headshot-Spear";
        aiData.animDeath_SpearR = "Miner-Death-HeadshotForward-Spear";

        // Picks one of three cheering animations with roughly equal odds for the win pose.
        float rate = UnityEngine.Random.Range(0, 100);
        if (rate < 33)
        {
            aiData.animWin = "Miner-Cheering1";
        }
        else if (rate < 66)
        {
            aiData.animWin = "Miner-Cheering2";
        }
        else
        {
            aiData.animWin = "Miner-Cheering3";
        }

        aiData.canBlock = false;
        aiData.isCloser = false;

        SetSlotBySkillLv(技能.矿工_搞, gd.sd.skinName, "武器");
        SetSlotBySkillLv(技能.矿工_包, gd.sd.skinName, "布袋");
    }
    
    public override void EquipSkill()
    {
        base.EquipSkill();
        // Capacity grows 20% per bag level; level 2 gives 100 × 1.4 = 140.
        maxMine = (int)(100 * (1 + GetUnitLv(技能.矿工_包) * 0.2f));
        if (gd.team == 0)
        {
            // Only team 0 gets the pick-level speed bonus; other teams keep the default speed of
            // 1.
            mineSpd = 1 + GetUnitLv(技能.矿工_搞) * 0.2f;
        }
    }
    public override void AI_思考()
    {
        #region 玩家控制逻辑
        // The player drives user-controlled miners, so the AI does nothing here.
        if (IsControlByUser())
        {
            return;
        }
        #endregion

        aiData.nextState = AIState.站立;

        // In guide mode the miner only walks to just below the left tower and stands there; no
        // mining logic runs.
        if (OnGuide)
        {
            moveDest = GBattle.instance.TowerL.transform.localPosition + Vector3.down;
            if (moveDest.x != this.transform.localPosition.x || moveDest.y != transform.localPosition.y)
            {
                aiData.nextState = AIState.移动;
            }
            if (sm.curState != aiData.nextState)
            {
                sm.ChangeState(aiData.nextState);
            }
            return;
        }

        // A miner on an emptied deposit frees its slot so the next search picks another deposit.
        if (onMine != null && onMine.mineCount <= 0)
        {
            onMine.RemoveMiner(this);
            onMine = null;
        }
        
        // In defence mode the miner gives up its deposit and walks to the defence position. In
        // standby and attack modes it mines.
        switch (GBattle.aiMode[gd.team])
        {
            case GBattle.AIMode.待命:
            case GBattle.AIMode.进攻:
                AI_Mine();

                break;
            case GBattle.AIMode.防守:
                if (onMine != null)
                {
                    onMine.RemoveMiner(this);
                    onMine = null;
                }
                moveDest = GetDefPos();
                break;
        }

        // Any difference from the current position means movement, but an ongoing mining loop
        // overrides that with the 技能 state.
        if (moveDest != this.transform.localPosition)
        {
            aiData.nextState = AIState.移动;
        }
        if (onMining)
        {
            aiData.nextState = AIState.技能;
        }

        if (sm.curState != aiData.nextState)
        {
            sm.ChangeState(aiData.nextState);
        }

        // Runs on every think step, so a miner banks its gold as soon as it reaches the safe zone.
        PutMine();
    }
    public void PutMine()
    {
        bool isSafePos = false;
        if (gd.team == 0)
        {
            // Team 0 is safe only more than 5.375 left of the left tower, and team 1 only more
            // than 5.375 right of the right tower. GetHomePos's offset of 7 lies inside this zone,
            // so reaching home always banks the gold.
            if (transform.localPosition.x < GBattle.instance.TowerL.transform.localPosition.x - 5.375f)
            {
                isSafePos = true;
            }
        }
        if (gd.team == 1)
        {
            if (transform.localPosition.x > GBattle.instance.TowerR.transform.localPosition.x + 5.375f)
            {
                isSafePos = true;
            }
        }

        // The load is added to the team's gold with a popup and an effect, then zeroed and the
        // load bar hidden; an empty load banks nothing.
        if (isSafePos && curMines > 0)
        {
            GBattle.instance.PopText("+" + curMines, transform.localPosition + Vector3.up * 1.5f, Color.yellow);
            GBattle.instance.gd.teamDict[gd.team].gold += curMines;

            curMines = 0;
            title.wk.gameObject.SetActive(false);

            GSpritesData.CreateEff((int)GEff.EffSpeType.金钱落地, transform.parent, transform.localPosition);
        }
    }

    void AI_Mine()
    {
        Vector3 moveDest = transform.localPosition;
        List<GActor> mines = GBattle.instance.mineList;

        int state = -1;                         // 0搬运金币  1待找矿  2挖矿
        // A full miner goes home unless it is in the middle of a mining loop; the load can
        // overshoot during the loop, and that excess is cut back to maxMine here.
        if (curMines >= maxMine && !onMining)  // 如果这个矿工有太多金子了
        {
            curMines = maxMine;
            state = 0;
        }
        else if (onMine != null)            // 如果这个矿工已经找到了矿
        {
            state = 2;
        }
        else                                // 寻找一个矿
        {
            state = 1;
        }

        switch (state)              
        {
            case 0:
                if (onMine != null)
                {
                    onMine.RemoveMiner(this);
                    onMine = null;
                }
                this.moveDest = GetHomePos();
                break;
            case 1:
                GMine nearMine = null;
                float mineDis = 999999;
                // A deposit where this miner already holds a slot wins at once. Otherwise the
                // closest deposit with a free slot is chosen.
                for (int i = 0; i < mines.Count; i++)
                {
                    GMine mine = mines[i] as GMine;
                    if (mine.IsInThisMine(this))
                    {
                        nearMine = mine;
                        break;
                    }
                    else
                    {
                        if (!mine.HasSlotFree())
                        {
                            continue;
                        }
                        float dis = Vector3.Distance(transform.localPosition, mines[i].transform.localPosition);
                        if (mineDis > dis || nearMine == null)
                        {
                            nearMine = mine;
                            mineDis = dis;
                        }
                    }
                }
                if (nearMine != null)
                {
                    // The slot is reserved before the miner arrives, but onMine is set only when
                    // its x and y exactly match the slot position; until then the miner keeps
                    // walking there.
                    nearMine.SetMinerInSlot(this);
                    moveDest = nearMine.GetMinerPos(this);
                    if (moveDest.x == transform.localPosition.x && moveDest.y == transform.localPosition.y)
                    {
                        onMine = nearMine;
                    }
                    else
                    {
                        this.moveDest = moveDest;
                    }
                }
                break;
            case 2:
                // The miner faces the deposit and starts a mining loop, which sets onMining.
                LookUnit((onMine.gameObject));
                DO_Mine();
                break;
        }
    }

    public void DO_Mine()
    {
        sm.ChangeState(AIState.技能);

        float si = mineSpd;
        this.onMining = true;

        // An active mining-speed item doubles the animation rate; for example, speed 1.4 becomes
        // 2.8.
        if (GBattle.instance.GetItemDuration((int)物品.矿加速)>0)
        {
            si *= 2;
        }
        PlayAnim(anim_Mine, si);
    }

    public Vector3 GetHomePos()
    {
        // Home lies 7 behind the team's own tower on x, at the miner's current y.
        float offX = (gd.team == 0 ? (GBattle.instance.TowerL.transform.localPosition.x - 7) : (GBattle.instance.TowerR.transform.localPosition.x + 7));
        Vector3 dest = new Vector3(offX, transform.localPosition.y, 0);
        dest.z = dest.y;
        return dest;
    }

    protected override void HandlerEvent(string type, EventObject eventObject)
    {
        base.HandlerEvent(type, eventObject);

        switch (eventObject.name)
        {
            case "Mine":
                // Each strike yields 20 gold, or 22 in the 锦标赛 mode when the player's match role
                // is 1. The same amount is taken from the deposit, which may go negative.
                int getGold = 20;
                if (GBattle.instance.mode == MainData.GMode.锦标赛 && MainData.role.match.playerRole == 1)
                {
                    getGold = 22;
                }

                if (onMine != null)
                {
                    onMine.mineCount -= getGold;
                }

                curMines += getGold;

                // 挖矿动画显示黄金
                this.title.gameObject.SetActive(true);
                title.wk.gameObject.SetActive(true);
                // The load bar shows the current load against capacity.
                title.wk.maxValue = maxMine;
                title.wk.value = curMines;

                GSpritesData.CreateEff((int)GEff.EffSpeType.金钱飞出, transform.parent, transform.localPosition + Vector3.up * 0.3f * transform.localScale.y + (!IsFlipX() ? Vector3.right : Vector3.left) * 1.2f * transform.localScale.x);

                // 成就 掉落黄金
                if (IsControlByUser() && curMines >= maxMine)
                {
                    GAchievement.FireAchievement(GAchievement.成就.掉落黄金);
                }
                break;
        }
        // 如果挖矿结束 判断继续挖还是去走。
        if (type == DragonBones.EventObject.LOOP_COMPLETE)
        {
            // When a mining loop finishes, an AI miner clears onMining and returns to thinking,
            // which decides whether to mine again or go home. A user-controlled miner skips this.
            if (!IsControlByUser())
            {
                onMining = false;
                sm.ChangeState(AIState.思考);
            }
        }
    }

    #region 玩家控制
    public override void OpenUserInterface()
    {
        if(GBattle.instance.userControlUnit != null)
        {
            return;
        }
        base.OpenUserInterface();

        userInterface.btnMine.gameObject.SetActive(true);
        userInterface.btnMineOnClick = User_Mine;
        userInterface.onUpdateInterface = Check_User_Mine;

        // 重新开始矿工的时候，要把他离开矿脉。

        if (onMine != null)
        {
            // Taking control frees any reserved slot, so the AI search starts afresh if control is
            // later released.
            onMine.RemoveMiner(this);
            onMine = null;
        }
    }
    public void Check_User_Mine()
    {
        // The flag and button start disabled on every refresh and are enabled only by a qualifying
        // deposit.
        isUserNearMine = false;
        userInterface.btnMine.GetComponent<Button>().interactable = false;
        for (int i = 0; i < GBattle.instance.mineList.Count; i++)
        {
            GActor actor = GBattle.instance.mineList[i];
            float yDis = Mathf.Abs(transform.localPosition.y - actor.transform.localPosition.y);
            float xDis = Mathf.Abs(transform.localPosition.x - actor.transform.localPosition.x);
            // The mine button is enabled only within 1 on x and 0.2 on y of a deposit that has gold
            // left.
            if (yDis < 0.2f && xDis < 1.0f && ((GMine)actor).mineCount > 0)
            {
                userInterface.btnMine.GetComponent<Button>().interactable = true;
                isUserNearMine = true;
                break;
            }
        }
    }
    public void User_Mine()
    {
        if (!userInterface.btnMine.GetComponent<Button>().interactable)
        {
            return;
        }

        if (!StateEnableUserControl())
        {
            return;
        }
        // Mining starts only from the standing state.
        if (sm.curState == GUnit.AIState.站立)
        {
            DO_Mine();
        }
    }
    public override void UserControlMove(Vector3 dir, bool stand)
    {
        base.UserControlMove(dir, stand);
        // A user-driven miner banks its gold by walking into the safe zone, just as the AI does in
        // its think step.
        PutMine();
    }
    #endregion
}
