/*
 * Drives the endless mode through the title screen's mode 3. Each test seeds a run with SavedRun,
 * presses the buttons a player would, then checks the live run in MainData.role.endless, the copy
 * written to PlayerPrefs, the active screens and GBattle.instance. Team and SurviveFloor read and
 * hit the running battle directly, so they only make sense between a floor's start and its end.
 * Every test ends by asserting EngineLoop.exceptions is empty, so an error thrown in any frame it
 * ran fails the test.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using WB01.GD;
using Xunit;

public class EndlessTests : GameTest
{
    // ---- helpers ----

    /// <summary>A run as a save holds it after floor - 1 floors were cleared.</summary>
    static GD_Endless SavedRun(int floor, bool roadblock, params int[] carried)
    {
        // passDay is floor - 1 because a run on floor N has cleared N - 1 floors. For floor 4 that
        // is 3, which the next-day view shows as ":3".
        var e = new GD_Endless { curSceneId = floor, passDay = floor - 1, startGold = 300,
            JobLvUp = new Dictionary<int, int>(), units = new List<GD_Unit>() };
        // A save marks the roadblock as bought by skill 0 at level 1. The next-floor test expects
        // it rebuilt from this.
        if (roadblock) e.SetSkillLv(0, 1);
        // Each carried id becomes one team-0 unit and repeats are kept, so 2, 2 gives two units of
        // type 2.
        foreach (var id in carried) e.units.Add(new GD_Unit { sdId = id, team = 0 });
        // Both the live role and the written save hold this run, so the mode opens on it and
        // SavedRole() reads the same floor.
        MainData.role.endless = e;
        MainData.SaveGame();
        return e;
    }

    /// <summary>
    /// Living units of one side. The tests use team 0 for the player, team 1 for the zombies and -1
    /// for the roadblock.
    /// </summary>
    static List<GUnit> Team(int team) => GBattle.instance.units.Where(u => u.gd.team == team && !u.IsDead()).ToList();

    /// <summary>Kills each zombie as it comes (the game's damage call) until the floor is over.</summary>
    static void SurviveFloor()
    {
        // The loop stops after 200 one-second steps, when the battle object is gone or when it
        // reports its end, so a floor that never ends cannot hang the test.
        for (int i = 0; i < 200 && GBattle.instance != null && !GBattle.instance.isBattleEnd; i++)
        {
            // Damage goes through Behurt, the game's damage call, so the kills are counted. The
            // won-floor test expects killCount to go from 0 to 9.
            foreach (var z in Team(1)) z.Behurt(null, 100000, z.transform.position, false, false);
            Run(1);
        }
        // Gives the floor's end handling time to run before the caller reads the run.
        Run(3);
    }

    // ---- J20 ----

    [Fact]
    public void J20_NoRun_NewRunIsSavedIntroPlaysThenFloorOne()
    {
        OpenMode(3);
        // With no saved run, opening the mode creates floor 1 with 300 start gold and writes it at
        // once, before any battle exists.
        Assert.Equal(1, SavedRole().endless.curSceneId);
        Assert.Equal(300, MainData.role.endless.startGold);
        Assert.True(Active<UIEndless>().storyView.gameObject.activeSelf);
        Assert.True(GBattle.instance == null);

        // The two presses of BtnNext step through the intro's two pictures; the second starts
        // floor 1's battle.
        Click("BtnNext"); Run(2);
        Click("BtnNext"); Run(2);

        var b = GBattle.instance;
        Assert.NotNull(b);
        Assert.Equal(MainData.GMode.无尽, b.mode);
        Assert.Equal(1, b.gd.sd.id);
        Assert.Null(Active<UIEndless>());
        // floor 1: the player's base comes from the timeline, no roster view
        Assert.Equal(new[] { (int)单位.玩家基地 }, Team(0).Select(u => u.gd.sdId));
        Assert.False(b.ui.viewEndless.gameObject.activeSelf);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void J20_SavedRun_OpensNextDayView()
    {
        // killCount is set after the save, so only the live run holds 37, and that is the value
        // the next-day view reads.
        SavedRun(4, false, 8).killCount = 37;
        OpenMode(3);
        var nd = Active<UIEndless_NextDay>();
        Assert.NotNull(nd);
        Assert.True(nd.viewLoad.activeSelf);
        Assert.False(nd.viewWin.activeSelf);
        // The texts end with the kill count and passDay (4 - 1 = 3), and the next-floor text
        // contains the floor number 4.
        Assert.EndsWith(":37", nd.txtKill.text);
        Assert.EndsWith(":3", nd.txtPassDay.text);
        Assert.Contains("4", nd.txtNextDay.text);
        Assert.False(Active<UIEndless>().storyView.gameObject.activeSelf);
        Assert.Equal(4, MainData.role.endless.curSceneId);
        Assert.True(GBattle.instance == null);
        Assert.Empty(EngineLoop.exceptions);
    }

    // ---- J21 ----

    [Fact]
    public void J21_NextFloor_RecreatesCarriedUnitsRoadblockAndRoster()
    {
        // Carries ids 8, 2, 2 and 3 plus a bought roadblock into floor 2, which uses seed 2.
        SavedRun(2, true, 8, 2, 2, 3);
        OpenMode(3);
        Click("BtnNextDay");

        var b = GBattle.instance;
        Assert.Equal(2, b.gd.sd.id);
        var ours = Team(0).Select(u => u.gd.sdId).OrderBy(x => x).ToArray();
        // Sorted ids show that every carried unit comes back, duplicates included.
        Assert.Equal(new[] { 2, 2, 3, 8 }, ours);
        Assert.True(b.TowerL.gameObject.activeSelf);
        Assert.Equal(b.TowerL.gd.hpMax, b.TowerL.gd.hp);
        Assert.True(b.roadBlock.gameObject.activeSelf);
        Assert.Contains(b.units, u => u.gd.sdId == (int)单位.路障 && u.gd.team == -1);
        // Three people are counted for four carried ids. The roster below likewise shows only the
        // counts for types 2 and 3, with the base hidden.
        Assert.Equal(3, b.gd.teamDict[0].curPeople);

        // roster view from floor 2: counts per type, base hidden; the battle waits for it
        var roster = b.ui.viewEndless;
        Assert.True(roster.gameObject.activeInHierarchy);
        // The texts are sorted so the check does not depend on roster order: two of type 2 and one
        // of type 3 give X2 and X1.
        var shown = roster.GetComponentsInChildren<Text>().Select(t => t.text).OrderBy(x => x).ToArray();
        Assert.Equal(new[] { "X1", "X2" }, shown);
        // The roster pauses the battle at timeScale 0 until CloseUI sets it back to 1.
        Assert.Equal(0, Time.timeScale);
        Active<UIBattle_ViewEndless>().CloseUI();
        Assert.Equal(1, Time.timeScale);
        Assert.Empty(EngineLoop.exceptions);
    }

    // ---- J22 ----

    [Fact]
    public void J22_FloorWon_NextFloorPointSurvivorsAchievementWinView()
    {
        SavedRun(2, true, 8, 2);
        // One of each battle item is given, so each can be used once on this floor.
        MainData.role.SetItemNum((int)物品.医疗兵, 1);
        MainData.role.SetItemNum((int)物品.斯巴达, 1);
        int rmb = MainData.role.rmb;
        OpenMode(3);
        Click("BtnNextDay");
        Active<UIBattle_ViewEndless>().CloseUI();
        Active<UIBattle>().UseItem((int)物品.医疗兵);
        Active<UIBattle>().UseItem((int)物品.斯巴达);
        // Using 医疗兵 adds a unit of type 7 and 斯巴达 one of type 13 to the player's side.
        Assert.Contains(Team(0), u => u.gd.sdId == 7);
        Assert.Contains(Team(0), u => u.gd.sdId == 13);

        SurviveFloor();

        var e = MainData.role.endless;
        // Clearing floor 2 moves the run to floor 3, sets passDay to 2 and grants one skill point.
        Assert.Equal(3, e.curSceneId);
        Assert.Equal(2, e.passDay);
        Assert.Equal(1, e.sklP);
        Assert.Equal(9, e.killCount);
        Assert.Equal(0, e.GetSkillLv(0));                        // the roadblock is bought per floor
        var kept = e.units.Where(u => u.team == 0).Select(u => u.sdId).OrderBy(x => x).ToArray();
        Assert.Equal(new[] { 2, 8 }, kept);                      // not the medic, not the elite
        Assert.Equal(3, SavedRole().endless.curSceneId);
        // Clearing this floor records the 撑过1个夜晚 achievement with a count of 1.
        Assert.Equal(1, MainData.role.achievements[(int)GAchievement.成就.撑过1个夜晚]);

        var ui = Active<UIEndless>();
        Assert.True(ui.winView.gameObject.activeSelf);
        // The win text comes from endlessScenes[2], the seed of the floor just cleared.
        Assert.Equal(MainData.allSeeds.endlessScenes[2].winString, ui.winView.txtWin.text);

        // WinEndless: paid, battle closed, next-day view (win side) under the upgrade screen
        Click("BtnOK");
        Run(1);
        // The payment is the cleared floor's rewardRMB added to the coins held before the mode
        // opened.
        Assert.Equal(rmb + MainData.allSeeds.endlessScenes[2].rewardRMB, MainData.role.rmb);
        Assert.True(GBattle.instance == null);
        Assert.True(ui.nextDayView.viewWin.activeSelf);
        Assert.Contains("3", ui.nextDayView.txtNextDay2.text);
        Assert.NotNull(Active<UIUpgrade>());
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void J22_FloorLost_FailViewWithDaysAndKillsRunCleared()
    {
        SavedRun(5, false, 8).killCount = 40;
        OpenMode(3);
        Click("BtnNextDay");
        Active<UIBattle_ViewEndless>().CloseUI();
        var b = GBattle.instance;
        // Killing the player's base (TowerL) loses the floor; the four seconds let the fail view
        // show.
        b.TowerL.Behurt(null, 100000, b.TowerL.transform.position, false, false);
        Run(4);

        var ui = Active<UIEndless>();
        Assert.True(ui.failView.activeSelf);
        Assert.False(ui.winView.gameObject.activeSelf);
        // The days shown are passDay (5 - 1 = 4), and the kills are the 40 set on the live run.
        Assert.EndsWith(":4", ui.failDay.text);
        Assert.EndsWith(":40", ui.failKill.text);
        // A lost run is cleared from both the live role and the save, which is why entering again
        // below starts at floor 1.
        Assert.Null(MainData.role.endless);
        Assert.Null(SavedRole().endless);
        Assert.True(GBattle.instance == null);

        // entering again starts a new run
        ui.BackToLoginUI();
        Run(1);
        OpenMode(3);
        Assert.Equal(1, MainData.role.endless.curSceneId);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact] // J20-J22
    public void J22_FloorLost_FailViewRestart_IntroPlaysAgainIntoFloorOne()
    {
        EndlessFloorOne();
        KillBase(enemy: false);
        var ui = Active<UIEndless>();
        // Press limits the search to the fail view because other screens also have a BtnRestart.
        Press(ui.failView.transform, "BtnRestart");
        Run(1);
        // Restarting shows the intro again from its first picture.
        Assert.Same(ui.storyView.pics[0], ui.storyView.img.sprite);
        Click("BtnNext"); Run(2);
        Click("BtnNext"); Run(2);
        Assert.Equal(1, GBattle.instance.gd.sd.id);
        Assert.Null(Active<UIEndless>());
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact] // J22 restart, and J46's OK/CANCEL dialog
    public void J22_Restart_AsksFirst_CancelKeepsRun_OkStartsAnew()
    {
        SavedRun(6, true, 8, 2);
        OpenMode(3);
        // Restart from the next-day view asks first. Cancel must leave both the live run and the
        // save at floor 6.
        Click("BtnRestart");
        var dlg = Dialog();
        Assert.Equal("Restart", dlg.title.text);
        Assert.Equal("Give up the current progress and restart the abyss?", dlg.context.text);
        // This dialog hides btnOK and shows btnOK2 and btnCANCEL instead.
        Assert.False(dlg.btnOK.activeSelf);
        Assert.Equal("OK", dlg.btnOK2.GetComponentInChildren<Text>().text);
        Assert.Equal("Cancel", dlg.btnCANCEL.GetComponentInChildren<Text>().text);
        Click("BtnCANCEL");
        Assert.Null(Dialog());
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(6, MainData.role.endless.curSceneId);
        Assert.Equal(6, SavedRole().endless.curSceneId);

        Click("BtnRestart");
        // OK2 replaces the run with a new floor-1 run that has no units and no roadblock, saves it
        // and shows the intro.
        Click("BtnOK2");
        Assert.Null(Dialog());
        Assert.Equal(1, MainData.role.endless.curSceneId);
        Assert.Empty(MainData.role.endless.units);
        Assert.Equal(0, MainData.role.endless.GetSkillLv(0));
        Assert.Equal(1, SavedRole().endless.curSceneId);
        Assert.True(Active<UIEndless>().storyView.gameObject.activeSelf);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void J22_ExitFromPause_BackToTitle_RunKept()
    {
        SavedRun(3, false, 8, 2);
        OpenMode(3);
        Click("BtnNextDay");
        Active<UIBattle_ViewEndless>().CloseUI();
        Active<UIBattle>().ShowViewPause();
        // The pause menu shows its endless buttons here. Exiting through them returns to the
        // title, keeps the run saved at floor 3 and restores timeScale.
        Assert.True(Active<UIBattle_ViewPause>().btnsEndless.activeSelf);
        Active<UIBattle_ViewPause>().ExitSaveGame();
        Run(2);

        Assert.NotNull(Active<UILogin>());
        Assert.Null(Active<UIEndless>());
        Assert.Null(Active<UIBattle>());
        Assert.True(GBattle.instance == null);
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(3, SavedRole().endless.curSceneId);
        Assert.Empty(EngineLoop.exceptions);
    }

    // ---- rules ----

    [Fact] // J21
    public void FloorsAboveTen_UseSeedsElevenToTwenty_RewardGrowsEveryFiveFloors()
    {
        // Floor 27 lies past floor ten: the battle uses seed 18, attack rate 1.05, and a reward 25
        // above seed 18's rewardRMB.
        SavedRun(27, false, 8);
        OpenMode(3);
        Click("BtnNextDay");
        Assert.Equal(18, GBattle.instance.gd.sd.id);
        Assert.Equal(1.05f, GBattle.instance.gd.atkRate, 3);   // floors 20 to 29: 5% harder
        // The reward is checked through the static UIMatch_WinView.rewardRMB.
        Assert.Equal(MainData.allSeeds.endlessScenes[18].rewardRMB + 25, UIMatch_WinView.rewardRMB);
        Assert.Empty(EngineLoop.exceptions);
    }
}
