/*
 * Runs the tournament mode. Show drops an expired cooldown record and then opens a new match, the
 * cooldown view or the base view; NewMatch seeds a shuffled bracket of 16 slots in which 0 is the
 * player. StartBattle opens the upgrade view, whose close runs NextBattle, which hides this view
 * and clones a battle from gb. OnBattleEnd advances the bracket on a win or shows the fail view,
 * and WinMatch then shows the map or, after the final, sets a 24-hour cooldown and shows the end
 * view. MainData.role.match holds all state and is saved after each change.
 */
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using System;
using System.Collections.Generic;
using UnityEngine;
using WB01.GD;
using WB01.SD;

public class UIMatch : UIBase
{
    public GameObject diffView;
    public GameObject selectRoleView;
    public UIMatch_BaseView baseView;
    public UIMatch_MapView mapView;
    public UIMatch_VsView vsView;
    public UIMatch_WinView winView;
    public UIMatch_FailView failView;
    public UIMatch_CooldownView cooldownView;
    public UIMatch_EndView endView;

    public UIMatchMap uimap;
    public UIMatchMap_Cell vsL;
    public UIMatchMap_Cell vsR;
    /// <summary>
    /// Template cloned for each battle.
    /// </summary>
    public GBattle gb;

    /// <summary>
    /// Battle of the current round; OnBattleEnd reads its passTime and closes it.
    /// </summary>
    private GBattle battle;
    private int eid = -1;

    public override void Show()
    {
        base.Show();
        ClearView();
        SetMap(false);
        // The ad reward on the win view is given an empty callback.
        winView.GetComponentInChildren<UIBigADReward>(true).SetData(UIBigADReward.PayRole, () => { });

        //已经放弃当前赛使，并且cd已完，则移除数据
        if (MainData.role.match != null && MainData.role.match.cd != 0 && MainData.role.match.cd <= GameUtil.SystemTime())
            MainData.role.match = null;

        //如果为空，显示难度界面，开新赛事。
        if (MainData.role.match == null)
        {
            // cd is a time in GameUtil.SystemTime units: 0 means a match in play, and non-zero
            // means a match waiting out its cooldown. An expired cooldown has already been
            // cleared, so reaching this line starts a new match.
            NewMatch();
        }
        else
        {
            //如果在cd中 则显示cd界面
            if (MainData.role.match.cd != 0)
            {
                // The match is still cooling down, so the cooldown view counts down to cd.
                cooldownView.gameObject.SetActive(true);
                cooldownView.UpdateView(this);
            }
            else
            {
                uimap.UpdateView();
                this.ShowBaseView();
            }
        }

        GAudio.PlayBGM(GAudio.锦标赛);
    }

    public void ClearView()
    {
        diffView.SetActive(false);
        selectRoleView.SetActive(false);
        baseView.gameObject.SetActive(false);
        mapView.gameObject.SetActive(false);
        vsView.gameObject.SetActive(false);
        winView.gameObject.SetActive(false);
        failView.gameObject.SetActive(false);
        cooldownView.gameObject.SetActive(false);
        endView.gameObject.SetActive(false);
    }

    #region 大乱斗
    private void NewMatch()
    {
        GD_Match gd = new GD_Match();
        MainData.role.match = gd;

        //次数
        gd.sklP = 0;
        // The match starts with the six unit ids 1 to 6, no later rounds and no winner yet.
        gd.units = new List<int>();
        gd.units.Add(1);
        gd.units.Add(2);
        gd.units.Add(3);
        gd.units.Add(4);
        gd.units.Add(5);
        gd.units.Add(6);
        gd.JobLvUp = new Dictionary<int, int>();
        gd.startGold = 0;

        //洗牌
        gd.players16 = new List<int>();
        gd.players8 = null;
        gd.players4 = null;
        gd.players2 = null;
        gd.winer = -1;
        gd.currentStep = 0;
        // Drawing a random index and removing it yields each of 0 to 15 exactly once, so players16
        // is a random permutation with the player's 0 in a random slot.
        List<int> shuffle = new List<int>();
        for (int i = 0; i < 16; i++)
        {
            shuffle.Add(i);
        }
        while (shuffle.Count > 0)
        {
            int r = UnityEngine.Random.Range(0, shuffle.Count);
            gd.players16.Add(shuffle[r]);
            shuffle.RemoveAt(r);
        }

        //重置地图
        uimap.UpdateView();

        //难度界面
        this.ShowDiff();

        //随机地图
        gd.matchMode = UnityEngine.Random.Range(0, MainData.allSeeds.matchScenes.Count) + 1;
        // matchMode falls between 1 and matchScenes.Count and picks the opponent scene, whose
        // startBP replaces the sklP of 0 set above.
        MainData.role.match.sklP = MainData.allSeeds.matchScenes[gd.matchMode].startBP;
        MainData.role.match.JobLvUp = new Dictionary<int, int>();
    }

    public void ShowDiff()
    {
        ClearView();
        diffView.SetActive(true);
    }


    /// <summary>
    /// diff 1, 2 and 3 are the values that the views and rewards handle.
    /// </summary>
    public void SetDiff(int diff)
    {
        MainData.role.match.diff = diff;
        diffView.SetActive(false);
        selectRoleView.SetActive(true);
    }

    /// <summary>
    /// true shows the bracket map; false shows the base view, which is refreshed only when a match
    /// exists. The VS and difficulty views are hidden either way.
    /// </summary>
    public void SetMap(bool visible)
    {
        mapView.gameObject.SetActive(visible);
        if (visible)
        {
            mapView.UpdateView();
        }
        else
        {
            //隐藏地图时，设置头像显示
            if (MainData.role.match != null)
                baseView.UpdateView(this);
        }

        baseView.gameObject.SetActive(!visible);
        vsView.gameObject.SetActive(false);
        diffView.SetActive(false);
    }

    public void ShowVSView()
    {
        mapView.gameObject.SetActive(false);
        baseView.gameObject.SetActive(false);
        vsView.UpdateView();
        vsView.gameObject.SetActive(true);
        diffView.SetActive(false);
        // The map is refreshed although it stays hidden.
        mapView.UpdateView();
    }

    /// <summary>
    /// The upgrade view opens first, and NextBattle runs only when it closes.
    /// </summary>
    public void StartBattle()
    {
        GD_Match gd = MainData.role.match;
        SD_Scene sdScene = MainData.allSeeds.matchScenes[gd.matchMode];
        UIUpgrade ui = UIManager.instance.GetView<UIUpgrade>();
        ui.Show(MainData.GMode.锦标赛);
        ui.funcOnClose = NextBattle;
    }

    public void NextBattle()
    {
        this.gameObject.SetActive(false);

        GD_Battle gd = new GD_Battle();
        gd.InitWithMatch();

        // Harder difficulties raise the reward, truncated to int: 100 becomes 120 on diff 2 and
        // 150 on diff 3, and stays 100 on diff 1.
        int rewardRMB = gd.sd.rewardRMB;
        if (MainData.role.match.diff == 2)
            rewardRMB = (int)(rewardRMB * 1.2f);
        else if (MainData.role.match.diff == 3)
            rewardRMB = (int)(rewardRMB * 1.5f);
        //奖励金额
        UIMatch_WinView.rewardRMB = rewardRMB;
        // The same amount becomes both the win reward and the ad reward base.
        UIBigADReward.baseReward = rewardRMB;

        winView.UpdateView(this, gd.sd.winString);
        UIBattle ui = UIManager.instance.GetView<UIBattle>();
        battle = GameObject.Instantiate<GBattle>(gb, gb.transform.parent);
        battle.CreateNewBattle(gd, ui,
            MainData.GMode.锦标赛,
            1,
            进攻策略.超过敌人战斗人口进攻,
            撤退策略.五成撤退,
            0
            );

        battle.onBattleEnd = OnBattleEnd;

        // Counts an attempt against this opponent at this difficulty; OnBattleEnd records the same
        // key with 1 after a win and 2 after a loss.
        MainData.AddGatherData(MainData.role.match.matchMode + "号对手", 1, 0, MainData.role.match.diff);
    }

    /// <summary>
    /// Pairs neighbours (0,1), (2,3) and so on and adds one winner per pair, so from must have even
    /// length and to gains half as many entries. A pair holding the player's 0 always advances 0;
    /// the others are a coin flip on r below 50, for example r 37 sends atk and r 50 sends def.
    /// </summary>
    private void NextMatchTrun(List<int> from, List<int> to)
    {
        for (int i = 0; i < from.Count; i += 2)
        {
            int atk = from[i];
            int def = from[i + 1];
            if (atk == 0 || def == 0)
            {
                to.Add(0);
            }
            else
            {
                //50%概率取胜
                int r = UnityEngine.Random.Range(0, 100);
                to.Add((r < 50 ? atk : def));
            }
        }
    }

    public void OnBattleEnd(int winner)
    {
        gameObject.SetActive(true);

        // passTime is copied before the battle is closed and is later shown by the win view.
        float passTime = battle.passTime;
        battle.CloseBattle();
        ClearView();
        GD_Match gd = MainData.role.match;
        if (winner == 0)
        {
            MainData.AddGatherData(MainData.role.match.matchMode + "号对手", 1, 1, MainData.role.match.diff);
            // currentStep counts rounds won. After wins 1, 2 and 3 the 16-, 8- and 4-slot rounds
            // are resolved into players8, players4 and players2; after the fourth win it is 4, no
            // list is built, and WinMatch takes its else branch.
            gd.currentStep++;
            switch (gd.currentStep)
            {
                case 1:
                    gd.players8 = new List<int>();
                    NextMatchTrun(gd.players16, gd.players8);
                    break;
                case 2:
                    gd.players4 = new List<int>();
                    NextMatchTrun(gd.players8, gd.players4);
                    break;
                case 3:
                    gd.players2 = new List<int>();
                    NextMatchTrun(gd.players4, gd.players2);
                    break;
            }
            // The same 0.2 increase capped at 1 as in endless mode.
            MainData.role.bigRewardRate += 0.2f;
            if (MainData.role.bigRewardRate > 1)
                MainData.role.bigRewardRate = 1;
            // A new opponent scene is drawn for the next round, with fresh skill points and no job
            // level-ups.
            gd.matchMode = UnityEngine.Random.Range(0, MainData.allSeeds.matchScenes.Count) + 1;
            MainData.role.match.sklP = MainData.allSeeds.matchScenes[gd.matchMode].startBP;
            MainData.role.match.JobLvUp = new Dictionary<int, int>();
            winView.UpdateTime(passTime);
            winView.gameObject.SetActive(true);
        }
        else
        {
            MainData.AddGatherData(MainData.role.match.matchMode + "号对手", 1, 2, MainData.role.match.diff);
            // failView needs its owner set so that it can forward the delete and continue buttons.
            failView.gameObject.SetActive(true);

            failView.UpdateView(this);
        }
        MainData.SaveGame();
    }

    public void WinMatch()
    {
        ClearView();
        GD_Match gd = MainData.role.match;
        // A value below 4 means rounds remain, so the map is shown; 4 means the final was won.
        if (gd.currentStep < 4)
        {
            uimap.UpdateView();
            SetMap(true);
        }
        else
        {
            // The cooldown ends 24 hours after now: 60 * 60 * 24 = 86400.
            gd.cd = GameUtil.SystemTime() + 60 * 60 * 24;
            MainData.AddGatherData("比赛冠军", 1, 1, gd.diff);
            switch (gd.diff)
            {
                case 1:
                    GAchievement.FireAchievement(GAchievement.成就.赢取简单皇冠);
                    break;
                case 2:
                    GAchievement.FireAchievement(GAchievement.成就.赢取困难皇冠);
                    break;
                case 3:
                    GAchievement.FireAchievement(GAchievement.成就.赢取疯狂皇冠);
                    break;
            }
            // diff 1 to 3 maps to history slot 0 to 2, the slot that UIMatch_EndView reads.
            MainData.role.AddMatchWin(gd.diff - 1);
            endView.Show(gd);
        }
        MainData.SaveGame();
    }

    //继续比赛
    public void RMBForContinue()
    {
        // Continuing after a loss costs 150; with less, nothing happens and the fail view stays
        // open.
        if (MainData.role.rmb >= 150)
        {
            MainData.role.rmb -= 150;
            MainData.SaveGame();
            ClearView();
            SetMap(true);
        }
    }

    public void DeleteDataOK()
    {
        ClearView();
        //将数据设置为24小时cd，cd结束后再移除。
        MainData.role.match.cd = GameUtil.SystemTime() + 60 * 60 * 24;
        MainData.SaveGame();
        cooldownView.gameObject.SetActive(true);
        cooldownView.UpdateView(this);
    }

    #endregion
    public void ShowBaseView()
    {
        ClearView();
        uimap.UpdateView();
        baseView.UpdateView(this);
        baseView.gameObject.SetActive(true);
    }

    /// <summary>
    /// Like UIEndless, this closes the view and opens a new login view instance.
    /// </summary>
    public void BackToLoginUI()
    {
        CloseUI();
        UILogin ui = UIManager.instance.GetView<UILogin>();
        ui.Show();
    }
}
