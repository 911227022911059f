/*
 * Tests the tournament mode through the title's mode 2. Entering draws a shuffled bracket of
 * sixteen; the player picks a difficulty and an unlocked head, then fights rounds whose results
 * move them up the bracket or into the fail and cooldown views. Fight chains the shared helpers in
 * the order a round needs: start through the upgrade screen, close the opening dialog, kill one
 * base, close the closing dialog. Tests check both the live bracket in MainData.role.match and the
 * written one read back through Saved.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using WB01.GD;
using Xunit;

public class MatchTests : GameTest
{
    /// <summary>
    /// Reads the save from PlayerPrefs on every access, so it shows what was last written rather
    /// than the live match.
    /// </summary>
    static GD_Match Saved => SavedRole().match;

    static UIMatch Enter()
    {
        OpenMode(2);
        return Active<UIMatch>();
    }

    static void TurnOn(string name)
    {
        // Sets a toggle on by its object name, as tapping a head does; the half second lets the
        // view react.
        UnityEngine.Object.FindObjectsOfType<Toggle>().First(t => t.gameObject.activeInHierarchy && t.name == name).isOn = true;
        Run(0.5f);
    }

    /// <summary>A whole round: the losing side's base dies through the game's own Die, the closing dialog is confirmed.</summary>
    static void Fight(bool win)
    {
        StartMatchBattle();
        CloseBattleDialog();
        // A win kills the enemy base (TowerR); a loss kills the player's own.
        KillBase(enemy: win);
        CloseBattleDialog();
    }

    [Fact] // J12
    public void EnterStartsShuffledBracketOfSixteen()
    {
        var m = Enter();
        var gd = MainData.role.match;
        Assert.True(m.diffView.activeInHierarchy);
        // The bracket holds each id from 0 to 15 exactly once, and not in order.
        Assert.Equal(Enumerable.Range(0, 16), gd.players16.OrderBy(x => x));
        Assert.NotEqual(Enumerable.Range(0, 16), gd.players16);
        Assert.Equal(0, gd.currentStep);
        Assert.Contains(gd.matchMode, MainData.allSeeds.matchScenes.Keys);
        // A new bracket starts with its scene's startBP as skill points.
        Assert.Equal(MainData.allSeeds.matchScenes[gd.matchMode].startBP, gd.sklP);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact] // J13
    public void DifficultyThenAvatarLockedUntilEnoughWins()
    {
        var m = Enter();
        m.SetDiff(3);
        Run(0.5f);
        var sr = Active<UIMatch_SelectRoleView>();
        Assert.NotNull(sr);
        Assert.False(m.diffView.activeSelf);

        // Head3 needs two match wins. With none, OK is hidden and the unlock text reads 0/2.
        TurnOn("Head3"); // needs 2 wins, none yet
        Assert.False(sr.btnOK.activeSelf);
        Assert.Contains("0/2", sr.txtUnlock.text);
        TurnOn("Head0");
        Assert.True(sr.btnOK.activeSelf);
        Assert.StartsWith(MainData.allSeeds.matchheads[0].name, sr.txtRoleDesc.text);

        sr.ChooseRole();
        Run(0.5f);
        Assert.True(m.mapView.gameObject.activeInHierarchy);
        Assert.Equal(3, Saved.diff);
        Assert.Equal(0, Saved.playerRole);
        // Choosing head 0 grants no achievement.
        Assert.Empty(MainData.role.achievements);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact] // J13 rules: the heads reached by the win count fire their unlock achievements, no others
    public void UnlockAchievementsFollowTheWinCount()
    {
        MainData.role.AddMatchWin(0);
        MainData.role.AddMatchWin(2); // 2 wins: heads 2 (1 win) and 3 (2 wins) unlock, 4 and 5 don't
        Enter().SetDiff(1);
        Run(0.5f);
        var got = MainData.role.achievements.Keys.Select(k => (GAchievement.成就)k).ToList();
        // Exactly two achievements are granted, compared in enum order, one for each head the two
        // wins reach.
        Assert.Equal(new[] { GAchievement.成就.解锁弓箭手头像, GAchievement.成就.解锁矛士头像 }, got.OrderBy(x => x));
        TurnOn("Head3");
        Assert.True(Active<UIMatch_SelectRoleView>().btnOK.activeSelf);
        TurnOn("Head4");
        Assert.False(Active<UIMatch_SelectRoleView>().btnOK.activeSelf);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact] // J14
    public void BracketMapAndVsShowThePlayerAndTheOpponent()
    {
        var m = EnterMatch(1);
        var gd = MainData.role.match;
        // me is the slot of player id 0. me ^ 1 flips the lowest bit to the other slot of the same
        // pair, so slot 5 faces slot 4 and slot 4 faces slot 5.
        int me = gd.players16.IndexOf(0);
        var cell = m.uimap.C16in8[me];
        Assert.Equal(16, m.uimap.C16in8.Count);
        Assert.Equal("你", cell.name.text);
        Assert.True(cell.eff.activeSelf);
        int foe = gd.players16[me ^ 1];
        // Opponent ids start at 1 while matchroles is indexed from 0, hence foe - 1.
        Assert.Equal(MainData.allSeeds.matchroles[foe - 1].name, m.uimap.C16in8[me ^ 1].name.text);

        m.ShowVSView();
        Run(0.5f);
        Assert.True(m.vsView.gameObject.activeInHierarchy);
        Assert.False(m.mapView.gameObject.activeSelf);
        Assert.Equal("你", m.vsL.name.text);
        Assert.Equal(MainData.allSeeds.matchroles[foe - 1].name, m.vsR.name.text);
        // The VS title is the name of the current match scene.
        Assert.Equal(MainData.allSeeds.matchScenes[gd.matchMode].name, m.vsView.txtTitle.text);

        // SetMap(false) leaves the VS view for the base view.
        m.SetMap(false);
        Run(0.5f);
        Assert.True(m.baseView.gameObject.activeInHierarchy);
        Assert.False(m.vsView.gameObject.activeSelf);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact] // J15
    public void FightGoesThroughUpgradeToBattleWithOpeningDialog()
    {
        var m = EnterMatch(1);
        m.ShowVSView();
        m.StartBattle();
        Run(0.5f);
        Assert.NotNull(Active<UIUpgrade>());
        Assert.Null(GBattle.instance);
        Active<UIUpgrade>().BtnReady(); // points left: the alert asks first
        Run(0.5f);
        Click("BtnGo");
        Run(0.5f);

        var enemy = MainData.role.match.GetEnemy();
        Assert.NotNull(GBattle.instance);
        Assert.Equal(MainData.GMode.锦标赛, GBattle.instance.mode);
        Assert.False(m.gameObject.activeSelf);
        // The enemy's startTxt opens the battle and holds it at timeScale 0 until BtnOK.
        Assert.Equal(enemy.startTxt, Active<UIBattle_ViewPopDialog>().popText.text);
        Assert.Equal(0f, Time.timeScale);
        Active<UIBattle_ViewPopDialog>().BtnOK();
        Run(0.5f);
        Assert.Equal(1f, Time.timeScale);
        Assert.Null(Active<UIBattle_ViewPopDialog>());
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact] // J16
    public void WinFillsTheNextRoundAndShowsTheWinView()
    {
        var m = EnterMatch(1);
        // A copy of the first-round bracket, kept so later checks compare against it.
        var p16 = MainData.role.match.players16.ToList();
        Fight(true);
        var gd = MainData.role.match;
        Assert.True(m.winView.gameObject.activeInHierarchy);
        Assert.Null(GBattle.instance);
        Assert.Equal(1, gd.currentStep);
        Assert.Equal(8, gd.players8.Count);
        // Each of the 8 winners comes from its own pair: slot i of players8 holds p16[2i] or
        // p16[2i+1], so slot 3 holds 6 or 7.
        for (int i = 0; i < 8; i++)
            Assert.Contains(gd.players8[i], new[] { p16[2 * i], p16[2 * i + 1] });
        // The player's slot halves, for example from 16-slot index 5 to 8-slot index 2.
        Assert.Equal(p16.IndexOf(0) / 2, gd.players8.IndexOf(0));
        // The new round is written to the save as soon as the battle is won.
        Assert.Equal(gd.players8, Saved.players8);
        Assert.Equal(1, Saved.currentStep);

        // Left for the title and entered again, the run goes on with its bracket drawn.
        Active<UIMatch_WinView>().BtnOKClicked();
        Run(0.5f);
        // Leaving for the title and entering again must restore the round, the same players16, and
        // the player's place on the quarter-final map.
        m.BackToLoginUI();
        Run(0.5f);
        m = Enter();
        Assert.True(m.baseView.gameObject.activeInHierarchy);
        Assert.Equal(1, MainData.role.match.currentStep);
        Assert.Equal(p16, MainData.role.match.players16);
        Assert.Equal("你", m.uimap.C8in4[gd.players8.IndexOf(0)].name.text);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact] // J17
    public void WinViewPaysAndTheFinalWinsTheCrown()
    {
        var m = EnterMatch(2);
        // Difficulty 2 pays 1.2 times the scene's rewardRMB, cut to an int; a reward of 250 would
        // pay 300.
        int pay = (int)(MainData.allSeeds.matchScenes[MainData.role.match.matchMode].rewardRMB * 1.2f);
        Fight(true);
        int rmb = MainData.role.rmb;
        Active<UIMatch_WinView>().BtnOKClicked();
        Run(0.5f);
        Assert.Equal(rmb + pay, MainData.role.rmb);
        Assert.True(m.mapView.gameObject.activeInHierarchy);

        // Rounds 2 to 4 win the rest of the bracket; after the fourth, currentStep is 4.
        for (int round = 2; round <= 4; round++)
        {
            Fight(true);
            Active<UIMatch_WinView>().BtnOKClicked();
            Run(0.5f);
        }
        var gd = MainData.role.match;
        Assert.Equal(4, gd.currentStep);
        // The cooldown is set about one day (86400 s) ahead; the 10 s range absorbs the time the
        // test itself takes.
        Assert.InRange(gd.cd - GameUtil.SystemTime(), 86390, 86400);
        // The crown win shows in matchHistory[1], live and saved, and grants 赢取困难皇冠.
        Assert.Equal(1, MainData.role.matchHistory[1]);
        Assert.True(MainData.role.achievements.ContainsKey((int)GAchievement.成就.赢取困难皇冠));
        Assert.True(m.endView.gameObject.activeInHierarchy);
        Assert.EndsWith(":1", m.endView.txtWinCount.text);
        Assert.Equal(1, SavedRole().matchHistory[1]);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact] // J18
    public void AfterALossContinueCostsCoinsAndReturnsToTheMap()
    {
        var m = EnterMatch(1);
        var p16 = MainData.role.match.players16.ToList();
        Fight(false);
        Assert.True(m.failView.gameObject.activeInHierarchy);
        // A loss leaves the saved step at 0.
        Assert.Equal(0, Saved.currentStep);
        MainData.role.rmb = 1000;
        // Continuing costs 150 coins, so 1000 becomes 850, and the same bracket is shown again.
        Active<UIMatch_FailView>().ContinueGame();
        Run(0.5f);
        Assert.Equal(850, MainData.role.rmb);
        Assert.False(m.failView.gameObject.activeSelf);
        Assert.True(m.mapView.gameObject.activeInHierarchy);
        Assert.Equal(p16, MainData.role.match.players16);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact] // J18, J19 rules: with fewer than 150 coins neither continuing nor skipping the wait does anything
    public void NotEnoughCoinsContinueAndPassTimeDoNothing()
    {
        var m = EnterMatch(1);
        Fight(false);
        // 149 coins is one short of the 150 cost.
        MainData.role.rmb = 149;
        Active<UIMatch_FailView>().ContinueGame();
        Run(0.5f);
        Assert.True(m.failView.gameObject.activeInHierarchy);
        Assert.Equal(149, MainData.role.rmb);

        // Giving up opens the cooldown view. PassTime with too few coins leaves both cd and the
        // coins unchanged.
        Active<UIMatch_FailView>().DeleteData();
        Run(0.5f);
        double cd = MainData.role.match.cd;
        Active<UIMatch_CooldownView>().PassTime();
        Run(0.5f);
        Assert.True(m.cooldownView.gameObject.activeInHierarchy);
        Assert.Equal(149, MainData.role.rmb);
        Assert.Equal(cd, MainData.role.match.cd);
    }

    [Fact] // J19 (and J12's cooldown branch)
    public void GiveUpStartsCooldownThatOutlastsReentryAndPassTimeEnds()
    {
        var m = EnterMatch(1);
        Fight(false);
        var p16 = MainData.role.match.players16.ToList();
        Active<UIMatch_FailView>().DeleteData();
        Run(0.5f);
        var view = m.cooldownView;
        Assert.True(view.gameObject.activeInHierarchy);
        Assert.InRange(Saved.cd - GameUtil.SystemTime(), 86390, 86400);
        // A fresh 86400 s wait reads 23h59m once any time has passed, and the slider holds the
        // remaining seconds.
        Assert.StartsWith("23h59m", view.txtCD.text);
        Assert.InRange(view.slider.value, 86390, 86400);

        m.BackToLoginUI();
        Run(0.5f);
        Assert.NotNull(Active<UILogin>());
        Assert.Null(Active<UIMatch>());
        // Entering during the cooldown shows it instead of the difficulty view and keeps the old
        // bracket.
        m = Enter();
        view = m.cooldownView;
        Assert.True(view.gameObject.activeInHierarchy);
        Assert.False(m.diffView.activeSelf);
        Assert.Equal(p16, MainData.role.match.players16);

        int rmb = MainData.role.rmb;
        // With enough coins, PassTime takes 150, ends the wait (cd 0) and offers a new bracket
        // through the difficulty view.
        view.PassTime();
        Run(0.5f);
        Assert.Equal(rmb - 150, MainData.role.rmb);
        Assert.False(view.gameObject.activeSelf);
        Assert.True(m.diffView.activeInHierarchy); // a new bracket
        Assert.Equal(0, MainData.role.match.cd);
        Assert.Empty(EngineLoop.exceptions);
    }
}
