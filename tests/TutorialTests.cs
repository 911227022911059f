/*
 * Plays the tutorial guides of story scenes 1 and 2 the way a player would, tapping, dragging and
 * holding buttons and reading the guide's dialog after each step. StartScene1 walks from the title
 * through a new easy game and the intro into scene 1; StartScene2 builds on it by skipping and
 * winning scene 1. Beyond the dialog text, the tests check what the guide holds back while it
 * runs, such as the enemy AI, extra build buttons, map dragging and a paused timeScale, and that
 * skipping or leaving story mode releases them.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>J47: the tutorial guides of story scenes 1 and 2, and their skip.</summary>
public class TutorialTests : GameTest
{
    // ---- helpers: the ways into the two battles ----

    static string Dialog(UIBattle_ViewGuide v) => v.table.activeSelf ? v.txtDialog.text : "";

    /// <summary>Title → story → new game (easy) → intro pictures → scene 1, intro text closed.</summary>
    static UIBattle_ViewGuide StartScene1()
    {
        OpenMode(1);
        Active<UIStory_SaveCard>().NewGame();
        Run(0.5f);
        Active<UIStory>().NewStory(1);
        Run(1f);
        // Next is pressed every 0.5 s until the battle UI appears, giving up after 10 presses, so
        // the count of intro pictures need not be known here.
        for (int i = 0; i < 10 && Active<UIBattle>() == null; i++) { Active<UIStory_StoryView>().Next(); Run(0.5f); }
        // HideStartDesc closes the scene's opening text; the guide's first step follows it.
        Active<UIBattle>().HideStartDesc();
        Run(1f);
        return Active<UIBattle_ViewGuide>();
    }

    /// <summary>Scene 1 skipped and won (its enemy base dies by the game's call), paid, upgrade left, scene 2 deployed.</summary>
    static UIBattle_ViewGuide StartScene2()
    {
        StartScene1().BtnPassGuide();
        KillBase(enemy: true);
        Active<UIStory>().WinOK();
        Run(1f);
        Active<UIUpgrade>().BtnReady();   // points left: the alert; its OK leaves
        FightFromMap();
        return Active<UIBattle_ViewGuide>();
    }

    // ---- the jobs ----

    [Fact] // J47
    public void Scene1_GuideRunsToTheEnd()
    {
        var view = StartScene1();
        var b = GBattle.instance;
        Assert.IsType<GuideScene1>(view.GetComponent<Guide>());
        Assert.Equal("Recruit a miner.", Dialog(view));
        // During the first lesson only build button 0 exists and the enemy AI is off.
        Assert.Null(BuildButton(1));                       // only the miner's button
        Assert.False(b.enableAI);

        BuildButton(0).UnitBuilding();
        Run(8f);                                           // trained, walks below the castle
        Assert.Equal("Tap to select him.", Dialog(view));
        var miner = b.units.OfType<GMiner>().Single(u => u.gd.team == 0);
        Tap(miner);
        Assert.Equal("This controls the unit's movement.", Dialog(view));

        // The joystick: right to the first mine, then up a frame at a time until the guide sees it.
        var pad = b.ui.userInterface.itr.transform.position;
        Drag(new Vector2(pad.x, pad.y), new Vector2(pad.x + 100, pad.y), 20);
        // Dialog reads empty between lessons, so the loop stops on the first frame the next text
        // shows, after at most 60 one-frame drags.
        for (int i = 0; i < 60 && Dialog(view) == ""; i++) Drag(new Vector2(pad.x, pad.y), new Vector2(pad.x, pad.y + 100), 1);
        Assert.Equal("Press here to mine gold.", Dialog(view));

        b.ui.userInterface.BtnMine_Touch(true);            // held mine button
        Run(3f);
        b.ui.userInterface.BtnMine_Touch(false);
        // Three seconds of holding the mine button mines at least 50; the next lesson then asks
        // for the unit to be deselected.
        Assert.True(miner.curMines >= 50);
        Assert.Equal("Tap to deselect the unit.", Dialog(view));
        b.ui.userInterface.CloseUserInterface();
        Run(0.5f);
        Assert.Equal("Train two clubmen.", Dialog(view));
        // The clubmen lesson starts with exactly 300 gold. The skip test below sees the same 300
        // with nothing mined.
        Assert.Equal(300, b.gd.teamDict[0].gold);

        BuildButton(1).UnitBuilding();
        BuildButton(1).UnitBuilding();
        Run(10f);
        Assert.Equal("Let's see where the enemy is.", Dialog(view));
        Assert.True(view.guideMoveScreen.activeSelf);
        Drag(new Vector2(1000, 360), new Vector2(200, 360), 10);   // MapPinch through MapTouch
        Run(0.5f);
        // A second drag is needed to scroll far enough for the guide to report the enemy.
        Drag(new Vector2(1000, 360), new Vector2(200, 360), 10);
        Run(0.5f);
        Assert.Equal("Enemy found. Attack!", Dialog(view));
        // The guide pauses the game until the attack order is given.
        Assert.Equal(0, Time.timeScale);

        b.ChangeAIMode(2);                                 // BtnAttack
        Run(2f);
        Assert.Equal("Destroy the statue to win!", Dialog(view));
        // The attack order moves the camera to between 4.5 and 5.5 units left of the enemy base,
        // re-enables the AI, and restores normal time.
        Assert.InRange(Camera.main.transform.position.x, b.TowerR.transform.position.x - 5.5f, b.TowerR.transform.position.x - 4.5f);
        Assert.True(b.enableAI);
        Assert.Equal(1, Time.timeScale);
        Run(5f);
        // After the last line, the dialog table hides and the arrow goes away.
        Assert.Equal("", Dialog(view));
        Assert.False(view.arrow.activeSelf);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void Scene2_GuideRunsToTheEnd()
    {
        // Counted before entering scene 2, because the scene gives one extra item 1 that the
        // lesson then uses up.
        var before = MainData.role.GetItemNum(1);
        var view = StartScene2();
        var b = GBattle.instance;
        Assert.Equal(2, MainData.role.story.curSceneId);
        Assert.IsType<GuideScene2>(view.GetComponent<Guide>());
        Assert.Equal(before + 1, MainData.role.GetItemNum(1));   // the free item
        Run(2.5f);
        Assert.Equal("Tap here to open your item box.", Dialog(view));
        Active<UIBattle>().ShowItems();
        Run(0.5f);
        Assert.Equal("Use the golden pickaxe to boost your economy fast.", Dialog(view));
        Active<UIBattle>().UseItem(1);
        Run(0.5f);
        Assert.Equal(before, MainData.role.GetItemNum(1));
        Assert.True(b.GetItemDuration(1) > 0);

        // Waits in one-second steps, at most 20, until the guide pauses the game as the two
        // enemies arrive, by which point more than 10 s of battle have passed.
        for (int i = 0; i < 20 && Time.timeScale != 0; i++) Run(1f);   // the wait, then the enemies
        Assert.Equal("Tap here to retreat to the castle and defend.", Dialog(view));
        Assert.True(b.passTime > 10);
        Assert.Equal(2, b.units.Count(u => u.gd.team == 1 && !u.IsDead()));

        b.ChangeAIMode(0);                                 // BtnDef
        Run(1f);
        // The defend order unpauses the game.
        Assert.Equal("Let the castle archers weaken the enemy and save your strength.", Dialog(view));
        Assert.Equal(1, Time.timeScale);
        // Clear them: three more clubmen, then attack.
        for (int i = 0; i < 3; i++) BuildButton(1).UnitBuilding();
        Run(6f);
        b.ChangeAIMode(2);
        // Attacks until every enemy unit is dead and the guide pauses again for its next line.
        for (int i = 0; i < 30 && Time.timeScale != 0; i++) Run(1f);
        Assert.Equal(0, b.units.Count(u => u.gd.team == 1 && !u.IsDead()));
        Assert.Equal("Now you can go out.", Dialog(view));

        b.ChangeAIMode(1);                                 // BtnIdle
        Run(1f);
        Assert.Equal("The rest is up to you. Store up plenty of gold!", Dialog(view));
        Assert.Equal(1, Time.timeScale);
        Run(5f);
        Assert.Equal("", Dialog(view));
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void PassGuide_UndoesTheGuidesHolds()
    {
        var view = StartScene1();
        var b = GBattle.instance;
        // Skipping hides the guide view and releases everything it held: the enemy AI, the clubman
        // button, map dragging, and normal time.
        view.BtnPassGuide();
        Run(1f);
        Assert.False(view.gameObject.activeSelf);
        Assert.True(b.enableAI);
        Assert.NotNull(BuildButton(1));
        Assert.True(MapPinch.允许拖动);
        Assert.Equal(1, Time.timeScale);
        BuildButton(0).UnitBuilding();
        Run(8f);                                           // the miner goes to work, not below the castle
        var miner = b.units.OfType<GMiner>().Single(u => u.gd.team == 0);
        // A miner trained after the skip is no longer marked OnGuide, so it is not held at
        // TowerL's x.
        Assert.False(miner.OnGuide);
        Assert.NotEqual(b.TowerL.transform.localPosition.x, miner.transform.localPosition.x);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void Scene1_DeselectingBeforeFiftyGold_SkipsThatLesson()
    {
        var view = StartScene1();
        var b = GBattle.instance;
        BuildButton(0).UnitBuilding();
        Run(8f);
        var miner = b.units.OfType<GMiner>().Single(u => u.gd.team == 0);
        Tap(miner);
        var pad = b.ui.userInterface.itr.transform.position;
        Drag(new Vector2(pad.x, pad.y), new Vector2(pad.x + 100, pad.y), 20);
        for (int i = 0; i < 60 && Dialog(view) == ""; i++) Drag(new Vector2(pad.x, pad.y), new Vector2(pad.x, pad.y + 100), 1);
        // Deselecting with nothing mined skips the mining lesson; the guide still moves on to the
        // clubmen with 300 gold and the clubman button.
        b.ui.userInterface.CloseUserInterface();           // no gold mined
        Run(0.5f);
        Assert.Equal(0, miner.curMines);
        Assert.Equal("Train two clubmen.", Dialog(view));
        Assert.Equal(300, b.gd.teamDict[0].gold);
        Assert.NotNull(BuildButton(1));
    }

    [Fact]
    public void OtherModes_GuideStaysOff()
    {
        EndlessFloorOne();
        var b = GBattle.instance;
        Assert.Equal(MainData.GMode.无尽, b.mode);
        // The view is searched including inactive children. Outside the two story scenes it is
        // disabled and carries no Guide component.
        var view = b.ui.GetComponentInChildren<UIBattle_ViewGuide>(true);
        Assert.False(view.enabled);
        Assert.Null(view.GetComponent<Guide>());
        Assert.True(b.enableAI);
        Assert.False(view.table.activeSelf);
        Assert.Empty(EngineLoop.exceptions);
    }
}
