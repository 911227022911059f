/*
 * Drives the endless mode screen. Show starts a new run when MainData.role.endless is null and
 * otherwise opens the next-day panel. NewEndless writes fresh run data, saves, fades, plays the
 * story and then calls NextDay, which hides this view and clones a battle from the gb template
 * with OnBattleEnd and OnBattleExit as its callbacks. A win advances the run, keeps eligible
 * survivors and opens the win view, while the battle stays open until WinEndless closes it; a loss
 * closes the battle, clears the run and shows the fail view. All run state lives in
 * MainData.role.endless and is saved after each change.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using WB01.GD;
using WB01.SD;

public class UIEndless : UIBase
{
    public GameObject failView;
    public UIEndless_NextDay nextDayView;
    public UIStory_StoryView storyView;
    public UIMatch_WinView winView;
    /// <summary>
    /// Template that NextDay clones for each level; the clone, not this object, is the one that
    /// fights.
    /// </summary>
    public GBattle gb;
    public Text failDay;
    public Text failKill;

    /// <summary>
    /// Battle of the current level: OnBattleEnd reads its passTime, and OnBattleExit, the loss path
    /// or WinEndless closes it.
    /// </summary>
    private GBattle battle;

    public override void Show()
    {
        base.Show();
        if (MainData.role.endless == null)
            NewEndless();
        else
            ShowNextDay(true);
    }

    /// <summary>
    /// loadView true shows the panel's load sub-view and false its win sub-view; every other
    /// sub-view of this screen is hidden first.
    /// </summary>
    public void ShowNextDay(bool loadView)
    {
        ClearView();
        nextDayView.UpdateView(this, loadView);
        nextDayView.gameObject.SetActive(true);
    }

    public void NewEndless()
    {
        // A fresh run starts at scene 1 with 300 gold, no skill points, no job level-ups and no
        // carried units.
        GD_Endless gd = new GD_Endless();
        gd.sklP = 0;
        gd.JobLvUp = new Dictionary<int, int>();
        gd.startGold = 300;
        gd.curSceneId = 1;
        gd.units = new List<GD_Unit>();

        // The new run replaces any previous one on disk before the fade and the story begin.
        MainData.role.endless = gd;
        MainData.SaveGame();

        // Fade out over 0.5 s, fade back in and play the story; when the story ends, fade in again
        // and start the first level.
        UIManager.instance.FadeOut(() =>
        {
            UIManager.instance.FadeIn();
            //播放剧情
            storyView.Play(() =>
            {
                UIManager.instance.FadeIn();
                NextDay();
            });
        }, 0.5f);
    }

    public void RestartEndless()
    {
        // Only the OK callback starts a new run; cancel passes null, so the current run is kept.
        UIPopDialog.PopOKCANCEL(Lng.GetText("重新开始"), Lng.GetText("确定要放弃当前进度重新攻略深渊？"), () =>
        {
            NewEndless();
        }, null, "确定", "取消");
    }

    private void ClearView()
    {
        winView.gameObject.SetActive(false);
        storyView.gameObject.SetActive(false);
        failView.SetActive(false);
        nextDayView.gameObject.SetActive(false);
    }

    public void NextDay()
    {
        // The screen stays hidden during the battle; OnBattleEnd and OnBattleExit turn it back on.
        this.gameObject.SetActive(false);
        GD_Battle gd = new GD_Battle();
        // The win reward is the scene's rewardRMB plus 5 for each full 5 levels, by integer
        // division: curSceneId 4 adds 0, 7 adds 7 / 5 * 5 = 5, and 12 adds 10.
        gd.InitWithEndless();

        //奖励金额
        UIMatch_WinView.rewardRMB = gd.sd.rewardRMB + MainData.role.endless.curSceneId / 5 * 5;

        winView.UpdateView(this, gd.sd.winString);
        UIBattle ui = UIManager.instance.GetView<UIBattle>();
        // The clone is parented next to the template and started with the fixed mode, strategies
        // and settings below.
        battle = GameObject.Instantiate<GBattle>(gb, gb.transform.parent);
        battle.CreateNewBattle(gd, ui,
            MainData.GMode.无尽,
            1,
            进攻策略.无脑进攻,
            撤退策略.永不撤退,
            0
            );
        battle.onBattleEnd = OnBattleEnd;
        battle.onExitBattle = OnBattleExit;

        MainData.AddGatherData("深渊第" + MainData.role.endless.curSceneId + "关", 1, 0, -1);
    }

    public void NextDayWithUpgrade()
    {
        ShowNextDay(false);
        UIUpgrade ui = UIManager.instance.GetView<UIUpgrade>();
        ui.Show(MainData.GMode.无尽);
    }

    public void OnBattleExit()
    {
        gameObject.SetActive(true);
        battle.CloseBattle();
        this.ClearView();
        BackToLoginUI();
    }

    /// <summary>
    /// 战斗结束，0赢，非0输。
    /// </summary>
    public void OnBattleEnd(int winTeam)
    {
        gameObject.SetActive(true);
        ClearView();
        //成就
        if (winTeam == 0)
        {
            MainData.AddGatherData("僵尸第" + MainData.role.endless.curSceneId + "关",1,1,-1);
            MainData.AddGatherData("僵尸第" + MainData.role.endless.curSceneId + "关时间", (int)battle.passTime, 1,-1);

            // Progress counters advance before survivors are collected, so the achievement checks
            // below see the next level's number.
            MainData.role.endless.curSceneId++;
            MainData.role.endless.passDay++;
            MainData.role.endless.sklP++;
            MainData.role.endless.units.Clear();
            MainData.role.endless.SetSkillLv(0, 0);

            // Survivors are rebuilt from scratch: only living units not on team 1 and not of the
            // listed kinds are kept, and includeA records whether a 但丁 unit is among them.
            bool includeA = false;
            for (int i = 0; i < GBattle.instance.units.Count; i++)
            {
                GUnit unit = GBattle.instance.units[i];
                if (unit == null
                    || unit.IsDead()
                    || unit.gd.team == 1
                    || unit.gd.sdId == (int)单位.精英矛兵
                    || unit.gd.sdId == (int)单位.精英射手
                    || unit.gd.sdId == (int)单位.精英斯巴达
                    || unit.gd.sdId == (int)单位.精英巨人
                    || unit.gd.sdId == (int)单位.法师召唤物
                    || unit.gd.sdId == (int)单位.医生
                    )
                    continue;

                if (unit.gd.sdId == (int)单位.但丁)
                    includeA = true;

                MainData.role.endless.units.Add(unit.gd);
            }

            // After clearing level 1 curSceneId is 2, which passes the first check; clearing level
            // 5 makes it 6 and passes the second.
            if (MainData.role.endless.curSceneId > 1)
                GAchievement.FireAchievement(GAchievement.成就.撑过1个夜晚);
            if (MainData.role.endless.curSceneId > 5)
                GAchievement.FireAchievement(GAchievement.成就.撑过5个夜晚);
            if (MainData.role.endless.curSceneId > 10)
                GAchievement.FireAchievement(GAchievement.成就.撑过10个夜晚);
            if (MainData.role.endless.curSceneId > 20)
                GAchievement.FireAchievement(GAchievement.成就.撑过20个夜晚);
            if (MainData.role.endless.killCount > 100)
                GAchievement.FireAchievement(GAchievement.成就.击败100个敌人);
            if (MainData.role.endless.killCount > 1000)
                GAchievement.FireAchievement(GAchievement.成就.击败1000个敌人);
            if (MainData.role.endless.curSceneId > 10 && includeA)
                GAchievement.FireAchievement(GAchievement.成就.阿特尤斯活下来);


            // The rate grows by 0.2 per win and is capped at 1: 0.9 becomes 1.1 and is clamped to
            // 1.
            MainData.role.bigRewardRate += 0.2f;
            if (MainData.role.bigRewardRate > 1)
                MainData.role.bigRewardRate = 1;
            winView.UpdateTime(battle.passTime);
            winView.gameObject.SetActive(true);
            // A first sibling is drawn before its siblings, so the battle UI ends up behind the
            // win view.
            battle.ui.transform.SetAsFirstSibling();
        }
        else
        {
            MainData.AddGatherData("僵尸第" + MainData.role.endless.curSceneId + "关", 1, 2, -1);
            // endless must be read before it is cleared below, because the fail texts show its
            // final passDay and killCount.
            battle.CloseBattle();
            failDay.text = Lng.GetText("抵达层数") + ":" + MainData.role.endless.passDay;
            failKill.text = Lng.GetText("消灭丧尸") + ":" + MainData.role.endless.killCount;

            // With the run cleared, the next Show starts a new run instead of resuming.
            MainData.role.endless = null;
            failView.SetActive(true);
        }
        // Both outcomes are saved here: the win with its advanced counters and kept units, the
        // loss with the run removed.
        MainData.SaveGame();
    }
    //无尽
    public void WinEndless()
    {
        // The win path leaves the battle open; it is closed here before the next-day panel and the
        // upgrade view are shown.
        battle.CloseBattle();
        ShowNextDay(false);
        UIUpgrade ui = UIManager.instance.GetView<UIUpgrade>();
        ui.Show(MainData.GMode.无尽);
    }

    public void BackToLoginUI()
    {
        // GetView creates a new login view instance on each call.
        CloseUI();
        UILogin ui = UIManager.instance.GetView<UILogin>();
        ui.Show();
    }
}
