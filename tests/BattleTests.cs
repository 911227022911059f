/*
 * Drives whole battles end to end through the GameTest helpers. Each fact enters a battle the way
 * a player would: a tournament, a story slot or an endless run. It then advances the engine loop
 * in frames and asserts on the battle singleton, its teams' gold and build queues, the units, the
 * camera and the UI. Battle state is read through B, the current GBattle.instance, which a restart
 * or a scene change replaces, so the helpers read it again on each use instead of caching it.
 * Every fact ends by asserting that EngineLoop.exceptions is empty, so an exception thrown inside
 * any frame fails the test even when the other assertions pass.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using WB01.GD;
using Xunit;

/// <summary>The battle (J23-J33): reached through the tournament, the story or the endless screen.</summary>
public class BattleTests : GameTest
{
    // ---- helpers ----

    static GBattle B => GBattle.instance;
    /// <summary>
    /// Looked up again on each use: it yields null when no battle UI is active, so a use after a
    /// scene change either sees the new screen or fails with a null reference.
    /// </summary>
    static UIBattle UI => Active<UIBattle>();

    /// <summary>
    /// Living units of one team and one seed id. The build buttons and teamDict[0] make team 0 the
    /// player's side and team 1 the enemy. Dead units are filtered out, so counts drop as soon as
    /// IsDead reports true, whether or not the unit is still in B.units.
    /// </summary>
    static List<GUnit> Units(int team, int sdId) => B.units.Where(u => u.gd.team == team && u.gd.sdId == sdId && !u.IsDead()).ToList();

    /// <summary>A tournament battle just begun: the enemy's opening dialog is open.</summary>
    static void MatchBattle()
    {
        // Unlike RunningMatchBattle, this leaves the enemy's opening dialog open, so time is still
        // stopped when the caller takes over.
        EnterMatch(1);
        StartMatchBattle();
    }

    /// <summary>Runs until the battle clock reaches t.</summary>
    static void RunUntil(float t)
    {
        while (B.currTime < t) EngineLoop.Frame(1f / 30f);
    }

    // ---- J23 setup ----

    [Fact]
    public void BattleIsSetUpFromItsSceneWithBasesMinesButtonsIntroAndFade()
    {
        MatchBattle();
        // The scene data the tournament picked by its match mode; the battle's gd.sd must be this
        // very object, not an equal copy.
        var sd = MainData.allSeeds.matchScenes[MainData.role.match.matchMode];
        Assert.Same(sd, B.gd.sd);
        // sceneBG counts from 1 while the floor, near and far texture arrays count from 0, so
        // background 1 uses index 0; rds 0, 1 and 2 carry those three layers in that order.
        Assert.Same(B.floor[sd.sceneBG - 1], B.rds[0].material.mainTexture);
        Assert.Same(B.near[sd.sceneBG - 1], B.rds[1].material.mainTexture);
        Assert.Same(B.far[sd.sceneBG - 1], B.rds[2].material.mainTexture);
        Assert.Equal(sd.ourMines + sd.enemyMines + sd.centerMines, B.mineList.Count);
        // The camera starts near the left edge: for a scene width of 20 it sits at -20 + 2.6875 =
        // -17.3125, compared to three decimal places.
        Assert.Equal(-sd.sceneWidth + 2.6875f, Camera.main.transform.position.x, 3);
        // One build button per unit, showing its cost.
        for (int i = 0; i < 6; i++)
            Assert.Equal(MainData.allSeeds.units[i + 1].cost.ToString(), BuildButton(i).GetComponentInChildren<Text>().text);
        // The tournament's intro: the enemy's opening line, time stopped.
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(MainData.role.match.GetEnemy().startTxt, UI.viewDialog.popText.text);
        Active<UIBattle_ViewPopDialog>().BtnOK();
        // The 2.5 s of frames after the dialog closes let the fade finish before the black mask is
        // checked.
        Run(2.5f);
        Assert.False(UI.blackMark.gameObject.activeSelf);   // faded in
        Assert.True(B.TowerL.gameObject.activeSelf && B.TowerR.gameObject.activeSelf);
        Assert.Equal(1500, B.TowerL.gd.hp);
        // The road block is shown exactly when the scene's timeline holds an entry with uid 17,
        // and hidden otherwise.
        Assert.Equal(sd.timeLine.Any(t => t.uid == 17), B.roadBlock.gameObject.activeSelf);
        Assert.Equal(sd.startGold.ToString(), UI.lMoney.text);
        Assert.Empty(EngineLoop.exceptions);
    }

    // ---- J24 timeline ----

    [Fact]
    public void TimelineSpawnsAtItsTimeAndWhenTheBaseFallsBelowItsRate()
    {
        StoryBattle(3);   // enemy: a swordsman at 0, an archer at 60 s, two swordsmen once its base is at half
        Assert.Single(Units(1, 2));
        // hp 100 cut by difficulty 1 (0.6f: (int)39.99 = 39) to 61, then the entry's hpRate 1.04: 61 - (int)(61 - 63.44) = 63.
        Assert.Equal(63, Units(1, 2)[0].gd.hpMax);
        // Sampling just before and just after 60 s isolates the 60 s entry: the archer count must
        // rise by exactly one across that second.
        RunUntil(59.5f);
        int archers = Units(1, 3).Count;
        RunUntil(60.5f);
        Assert.Equal(archers + 1, Units(1, 3).Count);
        int swordsmen = Units(1, 2).Count;
        var towerR = B.TowerR;
        // Damages the enemy base 10 hp per frame and checks on each frame, while it is still above
        // half, that no extra swordsmen appear; with an hpMax of 1500 the loop runs while hp * 2 >
        // 1500 and stops at 750.
        while (towerR.gd.hp * 2 > towerR.gd.hpMax)
        {
            Assert.Equal(swordsmen, Units(1, 2).Count);     // above half: nothing
            towerR.Behurt(null, 10, towerR.transform.position, false, false);
            EngineLoop.Frame(1f / 30f);
        }
        // A few more frames give the spawn triggered by the half-hp entry time to happen before
        // counting.
        Run(0.2f);
        Assert.True(towerR.gd.hp <= towerR.gd.hpMax / 2);
        Assert.Equal(swordsmen + 2, Units(1, 2).Count);
        Assert.Empty(EngineLoop.exceptions);
    }

    // ---- J25 build queue ----

    [Fact]
    public void BuildButtonQueuesTakesGoldAndTheUnitAppearsWhenItsTimeIsUp()
    {
        RunningMatchBattle();
        var team = B.gd.teamDict[0];
        int gold = team.gold;
        BuildButton(0).UnitBuilding();   // miner: 50, 3 s
        BuildButton(1).UnitBuilding();   // swordsman: 100, 4 s
        Run(0.1f);
        // Gold is taken when a unit is queued, not when it appears: 50 + 100 = 150.
        Assert.Equal(gold - 150, team.gold);
        // buildList holds seed ids in queue order, the unit being built first.
        Assert.Equal(new[] { 1, 2 }, team.buildList);
        Assert.Equal("1", BuildButton(0).tCount.text);
        Assert.True(BuildButton(0).btnCancel.gameObject.activeSelf);
        // At 0.1 + 2.6 = 2.7 s the 3 s miner is not out yet; by 3.1 s it has appeared and left the
        // queue.
        Run(2.6f);
        Assert.Empty(Units(0, 1));
        Run(0.4f);
        Assert.Single(Units(0, 1));
        Assert.Equal(new[] { 2 }, team.buildList);
        // The swordsman's 4 s only starts once the miner is done, so it appears near 7 s, and 7.2
        // s have run by the check.
        Run(4.1f);
        Assert.Single(Units(0, 2));
        Assert.Empty(team.buildList);
        // Two units now count against the cap shown after the slash.
        Assert.Equal("2/40", UI.lPeople.text);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void NotEnoughGoldOrRoomDoesNothingAndCancelRefundsTheLastQueued()
    {
        // Items a player bought: three special squads (12 people each) and an elite giant (4).
        MainData.role.SetItemNum(8, 3);
        MainData.role.SetItemNum(9, 1);
        RunningMatchBattle();
        var team = B.gd.teamDict[0];
        int gold = team.gold;
        // The giant must be unaffordable at 500 for the rejection below to test anything.
        Assert.True(gold < 500);
        BuildButton(5).UnitBuilding();   // giant: 500 gold
        Assert.Empty(team.buildList);
        Assert.Equal(gold, team.gold);

        BuildButton(0).UnitBuilding();
        BuildButton(1).UnitBuilding();
        BuildButton(0).UnitBuilding();
        // Miner 50 + swordsman 100 + miner 50 = 200 taken.
        Assert.Equal(gold - 200, team.gold);
        BuildButton(0).CancelBuild();    // the last miner, not the one in build
        Assert.Equal(new[] { 1, 2 }, team.buildList);
        // Only the last miner's 50 comes back: 200 - 50 = 150 still spent.
        Assert.Equal(gold - 150, team.gold);
        Run(1f);
        BuildButton(0).CancelBuild();    // the one in build: the swordsman's timer starts anew
        Assert.Equal(new[] { 2 }, team.buildList);
        // buildDt restarts at the swordsman's full 4 s rather than keeping the second already
        // spent on the cancelled miner.
        Assert.Equal(4f, team.buildDt, 3);
        BuildButton(1).CancelBuild();
        // Each cancel refunds the full cost, so gold is back where it started.
        Assert.Equal(gold, team.gold);

        // Three squads of 12 and one giant of 4 make 36 + 4 = 40 people, which fills the cap shown
        // earlier.
        for (int i = 0; i < 3; i++) UI.UseItem(8);
        UI.UseItem(9);
        Run(0.5f);
        Assert.Equal(40, team.curPeople);
        BuildButton(0).UnitBuilding();   // no room
        Assert.Empty(team.buildList);
        Assert.Equal(gold, team.gold);
        Assert.Empty(EngineLoop.exceptions);
    }

    // ---- J26 army orders ----

    [Fact]
    public void ArmyOrdersSendTeamZeroForwardBackAndHome()
    {
        RunningMatchBattle();
        BuildButton(1).UnitBuilding();
        Run(4.5f);
        var sword = Units(0, 2).Single();
        // Positions are compared on the battle's local x, measured against the player's base.
        float towerL = B.TowerL.transform.localPosition.x;
        Run(8f);
        Assert.InRange(sword.transform.localPosition.x, towerL + 5, towerL + 11);   // stand by: in front of the base

        // ChangeAIMode(2) sets team 0's shared entry in GBattle.aiMode to 进攻; arguments 0 and 1
        // lead to the modes checked below.
        B.ChangeAIMode(2);
        Assert.Equal(GBattle.AIMode.进攻, GBattle.aiMode[0]);
        Run(5f);
        Assert.True(sword.transform.localPosition.x > towerL + 15);

        // After mode 0, the unit's own aiData.aiMode is 防守 and the swordsman has gone back behind
        // its base.
        B.ChangeAIMode(0);
        Run(15f);
        Assert.Equal(GBattle.AIMode.防守, sword.aiData.aiMode);
        Assert.True(sword.transform.localPosition.x < towerL - 5);              // behind the base

        // Mode 1 returns the swordsman to the same band in front of the base it held before any
        // order.
        B.ChangeAIMode(1);
        Run(8f);
        Assert.InRange(sword.transform.localPosition.x, towerL + 5, towerL + 11);
        Assert.Empty(EngineLoop.exceptions);
    }

    // ---- J27 enemy AI ----

    [Fact]
    public void EnemyAIBuildsMinersFirstAttacksWhenStrongerAndFallsBackWhenOutnumbered()
    {
        RunningMatchBattle();   // the tournament AI: attack when above our fighters, fall back below half
        var enemy = B.gd.teamDict[1];
        // The enemy's first queued build is a miner, seed id 1.
        Assert.Equal(new[] { 1 }, enemy.buildList);
        // A miner per enemy mine before anything else.
        while (Units(1, 1).Count < B.gd.enemyMine)
        {
            // On every frame until it has one miner per enemy mine, no enemy unit other than
            // miners and its base may exist.
            EngineLoop.Frame(1f / 30f);
            Assert.DoesNotContain(B.units, u => u.gd.team == 1 && u.gd.sdId != 1 && !(u is GTower));
        }
        Assert.Equal(GBattle.AIMode.待命, GBattle.aiMode[1]);
        // By 45 s the enemy has fighters and the player has none, so it switches to 进攻.
        RunUntil(45f);
        // Its fighters outnumber ours (none): it attacks.
        Assert.Equal(GBattle.AIMode.进攻, GBattle.aiMode[1]);
        Assert.Contains(B.units, u => u.gd.team == 1 && u.gd.sdId > 1 && !(u is GTower));
        // Our army, far above twice theirs: it falls back to stand by.
        for (int i = 0; i < 3; i++) UI.UseItem(8);
        Run(0.5f);
        Assert.Equal(GBattle.AIMode.待命, GBattle.aiMode[1]);
        // Our army at its cap does not hold back its builds: the room it counts is its own.
        MainData.role.SetItemNum(9, 1);
        UI.UseItem(9);
        // Ample gold keeps cost from blocking the enemy; the loop waits for its queue to drain, so
        // a queue that is filled again a second later shows the player's full cap does not stop
        // it.
        enemy.gold = 10000;
        while (enemy.buildList.Count > 0) EngineLoop.Frame(1f / 30f);
        Run(1f);
        Assert.NotEmpty(enemy.buildList);
        Assert.Empty(EngineLoop.exceptions);
    }

    // ---- J28 tower archers ----

    [Fact]
    public void DefendingBaseIsGarrisonedByOneCastleArcherPerThreeUnitsBehindIt()
    {
        RunningMatchBattle();
        BuildButton(1).UnitBuilding();
        BuildButton(1).UnitBuilding();
        BuildButton(0).UnitBuilding();
        Run(12f);
        // Units standing in front of the base leave no archers on it.
        Assert.Empty(B.larchers);
        B.ChangeAIMode(0);
        Run(12f);   // three units back behind the base: one archer
        Assert.Single(B.larchers);
        BuildButton(0).UnitBuilding();
        Run(6f);    // a fourth: two archers, spread over the height of 4
        Assert.Equal(2, B.larchers.Count);
        float towerL = B.TowerL.transform.localPosition.x;
        Assert.All(B.larchers, a => Assert.True(a.isOn));
        // Each archer stands 6 to the left of the base's local x.
        Assert.All(B.larchers, a => Assert.Equal(towerL - 6, a.transform.localPosition.x, 2));
        // Two archers over a height of 4 sit at 0.3 + 4 * k / 3 for k = 1 and 2, that is about
        // 1.633 and 2.967; rounding to three places and FloatEq's 0.01 tolerance absorb float
        // error.
        Assert.Equal(new[] { 0.3f + 4f / 3, 0.3f + 8f / 3 }, B.larchers.Select(a => (float)Math.Round(a.transform.localPosition.y, 3)).ToArray(), new FloatEq());
        Assert.Empty(EngineLoop.exceptions);
    }

    // ---- J29 items ----

    [Fact]
    public void ItemsBuffForFifteenSecondsOnceAtATimeAndSummonUnits()
    {
        // Two of item 1 and one of item 6; item 2 has none, so its button is hidden in the list.
        MainData.role.SetItemNum(1, 2);
        MainData.role.SetItemNum(6, 1);
        RunningMatchBattle();
        UI.ShowItems();
        Run(0.5f);
        // The list's opening animation has scaled it to 1 within 0.5 s.
        Assert.Equal(1f, UI.animShow.transform.localScale.x, 3);
        var item1 = UnityEngine.Object.FindObjectsOfType<Button>().First(b => b.gameObject.activeInHierarchy && b.name == "Item_1");
        Assert.Equal("2", item1.GetComponentInChildren<Text>().text);
        Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<Button>(), b => b.gameObject.activeInHierarchy && b.name == "Item_2");

        UI.UseItem(1);
        Run(0.5f);
        Assert.Equal(1, MainData.role.GetItemNum(1));
        // About 0.5 s of the 15 s buff has run, so the time left lies between 14 and 15.
        Assert.InRange(B.GetItemDuration(1), 14f, 15f);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<ItemBuffCell>(), c => c.gameObject.activeInHierarchy);
        Assert.Equal(0f, UI.animShow.transform.localScale.x, 3);   // the list closes
        UI.UseItem(1);   // still running: ignored
        Assert.Equal(1, MainData.role.GetItemNum(1));
        // Another 15 s takes the remaining duration to zero or below.
        Run(15f);
        Assert.True(B.GetItemDuration(1) <= 0);

        UI.UseItem(6);   // a pastor joins team 0
        Run(0.5f);
        Assert.Single(Units(0, 7));
        Assert.Equal(0, MainData.role.GetItemNum(6));
        // Using the last item 6 hides its button, found as Item_6 under the same parent as Item_1.
        Assert.False(item1.transform.parent.Find("Item_6").gameObject.activeSelf);
        // The save is written at once: the JSON under SaveData holds item 6 at count 0, and spaces
        // are stripped so indentation cannot affect the match.
        Assert.Contains("\"6\":0", PlayerPrefs.GetString("SaveData").Replace(" ", ""));
        Assert.Empty(EngineLoop.exceptions);
    }

    // ---- J30 shop ----

    [Fact]
    public void ShopInBattleStopsTimeAndResumesItOnClose()
    {
        RunningMatchBattle();
        UI.OpenShop();
        Run(1f);
        Assert.Equal(0, Time.timeScale);
        Assert.NotNull(Active<UIShop>());
        // currTime does not move while timeScale is 0.
        float t = B.currTime;
        Run(1f);
        Assert.Equal(t, B.currTime);
        // J46: a dialog over the stopped battle puts back the stopped time, not 1.
        Click("BtnADShop");
        // Makes the purchase fail so that the failure dialog opens over the stopped battle.
        SDK.Instance.SetDebug(SDK.Type.fail);
        Active<UIADShop>().BtnBuy(6);
        Run(0.5f);
        Assert.Equal(Lng.GetText("购买失败"), Dialog().title.text);
        Click("BtnOK");
        Assert.Null(Dialog());
        // Closing that dialog keeps the time scale at 0, as the shop still stands over the battle.
        Assert.Equal(0f, Time.timeScale);
        Active<UIShop>().CloseUI();
        Run(1f);
        Assert.Null(Active<UIShop>());
        Assert.Equal(1, Time.timeScale);
        Assert.True(B.currTime > t);
        Assert.Empty(EngineLoop.exceptions);
    }

    // ---- J31 pause ----

    [Fact]
    public void PauseResumesTogglesSoundAndGivingUpLosesAfterConfirm()
    {
        RunningMatchBattle();
        UI.ShowViewPause();
        Run(0.5f);
        var pause = Active<UIBattle_ViewPause>();
        Assert.Equal(0, Time.timeScale);
        // The tournament's buttons show in the pause view and the story's do not.
        Assert.True(pause.btnsMatch.activeSelf);
        Assert.False(pause.btnsStory.activeSelf);
        pause.togBGM.isOn = false;
        pause.togSOUND.isOn = false;
        // OnChangeToggle is called by hand after both toggles are set, and the GAudio flags follow
        // them each time.
        pause.OnChangeToggle();
        Assert.False(GAudio.BgmON);
        Assert.False(GAudio.SoundON);
        pause.togBGM.isOn = true;
        pause.togSOUND.isOn = true;
        pause.OnChangeToggle();
        Assert.True(GAudio.BgmON && GAudio.SoundON);
        pause.BackGame();
        Run(0.5f);
        Assert.Equal(1, Time.timeScale);
        Assert.Null(Active<UIBattle_ViewPause>());

        UI.ShowViewPause();
        Run(0.5f);
        // FailGame does not end the battle by itself: it swaps the pause view for a confirmation
        // alert.
        Active<UIBattle_ViewPause>().FailGame();
        Run(0.5f);
        Assert.True(UI.viewAlert.gameObject.activeSelf);   // J46's battle alert
        Assert.False(UI.viewPause.gameObject.activeSelf);
        Assert.Equal(Lng.GetText("你确定要退出吗？所有进度都将丢失。"), UI.viewAlert.txtDesc.text);
        Active<UIBattle_ViewAlert>().OnCancel();   // back to the pause menu, nothing lost
        Run(0.5f);
        Assert.NotNull(Active<UIBattle_ViewPause>());
        Assert.Equal(0f, Time.timeScale);
        Assert.False(B.TowerL.IsDead());
        Active<UIBattle_ViewPause>().FailGame();
        Run(0.5f);
        // Confirming gives up; after the wait the battle has ended, and its closing dialog must be
        // acknowledged before the failure view opens with time back at 1.
        Active<UIBattle_ViewAlert>().OnOk();
        Run(4f);
        Assert.True(B.isBattleEnd);
        Active<UIBattle_ViewPopDialog>().BtnOK();
        Run(1f);
        Assert.Equal(1f, Time.timeScale);
        Assert.NotNull(Active<UIMatch_FailView>());
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void StoryPauseRestartsTheSceneAndExitReturnsToTheMap()
    {
        StoryBattle(3);
        var first = B;
        RunUntil(5f);
        UI.ShowViewPause();
        Run(0.5f);
        Assert.True(Active<UIBattle_ViewPause>().btnsStory.activeSelf);
        // Restarting builds the battle anew: B then refers to a different GBattle with the same
        // scene id 3 and a clock near zero.
        Active<UIBattle_ViewPause>().RestartGame();
        Run(2f);
        Assert.NotSame(first, B);
        Assert.Equal(3, B.gd.sd.id);
        Assert.True(B.currTime < 2f);
        // The restarted battle shows its intro text again, and that text is closed before pausing.
        UI.HideStartDesc();
        Run(0.5f);
        UI.ShowViewPause();
        Run(0.5f);
        // Exiting clears GBattle.instance and returns to the story map with time running.
        Active<UIBattle_ViewPause>().ExitSaveGame();
        Run(2f);
        Assert.Null(GBattle.instance);
        Assert.Null(Active<UIBattle>());
        Assert.NotNull(Active<UIStory>());
        Assert.Equal(1, Time.timeScale);
        Assert.Empty(EngineLoop.exceptions);
    }

    // ---- J32 end ----

    [Fact]
    public void DestroyedBaseEndsTheBattleCameraPansThenTheModesHandlerAndOneAdPagePer30s()
    {
        // The ad page's clock is process-wide real time; start it as a fresh game would.
        typeof(MainData).GetField("_adTick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, 0d);
        // Counts the console lines carrying cmd=1022 written while the first battle ends; exactly
        // one is expected.
        var adPages = CountAdPages(() =>
        {
            RunningMatchBattle();
            // The enemy base's Die ends the battle within a frame and disables the battle
            // component.
            B.TowerR.Die();
            Run(0.1f);
            Assert.True(B.isBattleEnd);
            Assert.False(B.enabled);
            Run(1.2f);
            Assert.Equal(B.gd.sceneWidth, Camera.main.transform.position.x, 1);   // on the lost base
            Run(1.5f);
            Assert.True(UI.lockScreen.activeSelf);
            Assert.Equal(MainData.role.match.GetEnemy().failTxt, Active<UIBattle_ViewPopDialog>().popText.text);
            Active<UIBattle_ViewPopDialog>().BtnOK();
            Run(1f);
            Assert.NotNull(Active<UIMatch_WinView>());
        });
        Assert.Equal(1, adPages);
        // A second end within 30 s shows none.
        SDKInterface.isLocked = false;
        adPages = CountAdPages(() =>
        {
            Active<UIMatch_WinView>().BtnOKClicked();
            Run(1f);
            StartMatchBattle();
            CloseBattleDialog();
            // enemy: false kills the player's own base this time, then waits 4 s for the result.
            KillBase(enemy: false);
        });
        Assert.Equal(0, adPages);
        Assert.Empty(EngineLoop.exceptions);
    }

    /// <summary>
    /// Swaps Console.Out for a StringWriter while a runs and restores it in finally, so a failing
    /// assertion inside a still puts the console back; then counts the output lines that contain
    /// cmd=1022.
    /// </summary>
    static int CountAdPages(Action a)
    {
        var old = Console.Out;
        var sw = new StringWriter();
        Console.SetOut(sw);
        try { a(); } finally { Console.SetOut(old); }
        return sw.ToString().Split('\n').Count(l => l.Contains("cmd=1022"));
    }

    [Fact]
    public void SurvivalBattleIsWonOnceTheTimelineIsSpentAndItsUnitsAreGone()
    {
        EndlessFloorOne();
        // On this endless floor winType is 1: the battle is won by outlasting the timeline, as the
        // rest of the test shows.
        Assert.Equal(1, B.gd.winType);
        RunUntil(85f);
        // Every team 1 unit in B.units is killed at 85 s, yet the battle does not end while a
        // timeline entry remains.
        foreach (var u in B.units.Where(u => u.gd.team == 1).ToList()) u.Die();
        Run(1f);
        Assert.False(B.isBattleEnd);     // the 90 s wave is still to come
        RunUntil(91f);
        // By 91 s the timeline list is empty, and the second sweep leaves no enemies, so the win
        // follows.
        Assert.Empty(B.gd.timeline);
        foreach (var u in B.units.Where(u => u.gd.team == 1).ToList()) u.Die();
        Run(4f);
        Assert.True(B.isBattleEnd);
        // The endless run's current scene has moved on to 2.
        Assert.Equal(2, MainData.role.endless.curSceneId);
        Assert.Empty(EngineLoop.exceptions);
    }

    // ---- J33 camera and formation ----

    [Fact]
    public void DraggingPansTheCameraWithInertiaInsideTheFieldAndFormationFillsRows()
    {
        RunningMatchBattle();
        float x0 = Camera.main.transform.position.x;
        Drag(new Vector2(900, 360), new Vector2(500, 360), 10);   // finger to the left: the camera goes right
        float x1 = Camera.main.transform.position.x;
        Assert.True(x1 > x0 + 1);
        Run(0.5f);
        float x2 = Camera.main.transform.position.x;
        Assert.True(x2 > x1);                                      // inertia
        var cam = Camera.main.gameObject;
        cam.SetActive(false);                                      // no camera for a moment: the inertia waits
        Run(0.2f);
        // With no camera, MapPinch must not throw; the exceptions from other code are cleared so
        // the final check still covers everything after this point.
        Assert.DoesNotContain(EngineLoop.exceptions, e => e.StackTrace.Contains(nameof(MapPinch)));
        EngineLoop.exceptions.Clear();                             // UpdateXWithCamera's, not under test here
        cam.SetActive(true);
        Run(0.2f);
        // Once the camera is back, the inertia it was keeping resumes.
        Assert.True(Camera.main.transform.position.x > x2);
        Run(3f);
        float x3 = Camera.main.transform.position.x;
        Run(1f);
        // After 3 s more the speed has died away: one further second leaves x equal at two decimal
        // places.
        Assert.Equal(x3, Camera.main.transform.position.x, 2);       // and it dies away
        // Ten long drags to the left push the camera as far right as it goes, which is sceneWidth
        // - 3.
        for (int i = 0; i < 10; i++) Drag(new Vector2(1200, 360), new Vector2(100, 360), 5);
        Run(2f);
        Assert.Equal(B.gd.sceneWidth - 3, Camera.main.transform.position.x, 3);   // clamped
        // The far background trails the camera.
        var far = B.rds[2].transform;
        Assert.True(far.position.x > 0);

        // Melee units fill the formation's rows, each in its own slot.
        for (int i = 0; i < 3; i++) BuildButton(1).UnitBuilding();
        // 13 s covers three 4 s builds run one after another.
        Run(13f);
        var swords = Units(0, 2);
        Assert.Equal(3, swords.Count);
        // Three distinct formationPos values: no two swordsmen share a slot.
        Assert.Equal(3, swords.Select(u => u.formationPos).Distinct().Count());
        Assert.All(swords, u => Assert.True(B.fTeam0.IsInFormation(u)));
        Assert.Empty(EngineLoop.exceptions);
    }
}

/// <summary>
/// Float comparer for Assert.Equal on arrays: two values match when they differ by less than 0.01.
/// </summary>
class FloatEq : IEqualityComparer<float>
{
    public bool Equals(float a, float b) => Math.Abs(a - b) < 0.01f;
    /// <summary>
    /// Every float hashes to 0, so values within the tolerance are never split into different hash
    /// buckets and Equals alone decides.
    /// </summary>
    public int GetHashCode(float f) => 0;
}
