/*
 * Drives story mode through its screens: the save-slot cards, the difficulty pick and intro
 * pictures, the campaign map, the battle launch, and the win and fail panels. Each test seeds or
 * opens slots with helpers such as StorySlot, StoryBattle and ContinueSlot0, then advances
 * simulated time with Run. It checks both the live MainData.role and the stored copy read back
 * through SavedRole. Most tests end by asserting that EngineLoop.exceptions is empty, so an error
 * thrown inside a frame fails the test even when the visible state looks right.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using WB01.GD;
using Xunit;

public class StoryTests : GameTest
{
    /// <summary>
    /// Opens mode 1 from the title and returns the active UIStory, which first shows its load view
    /// of save cards.
    /// </summary>
    static UIStory OpenStory()
    {
        OpenMode(1);
        return Active<UIStory>();
    }

    // ---- J7 ----

    [Fact]
    public void SaveSlotsShowProgressAndDeleteEmptiesOne()
    {
        // Slot 1 holds a run at scene 8 on difficulty 3 while slots 0 and 2 stay empty, so card 0
        // offers a new game and card 1 shows its load view.
        StorySlot(1, 8, 3);
        var ui = OpenStory();
        Assert.True(ui.loadView.gameObject.activeInHierarchy);
        Assert.True(Card(0).btnNewGame.activeSelf);
        Assert.False(Card(1).btnNewGame.activeSelf);
        Assert.True(Card(1).loadGameView.activeSelf);
        Assert.Same(Card(1).bgs[1], Card(1).imgBG.sprite);      // scenes 7..12
        Assert.Contains("8", ui.loadView.titles[1].text);
        Assert.Equal("", ui.loadView.titles[0].text);

        // Slot 1 is the only filled slot, so clicking BtnDelete empties it both in memory and in
        // storage, and its card falls back to the new-game button with an empty title.
        Click("BtnDelete");
        Assert.Null(MainData.role.storySaves[1]);
        Assert.Null(SavedRole().storySaves[1]);
        Assert.True(Card(1).btnNewGame.activeSelf);
        Assert.Equal("", ui.loadView.titles[1].text);
        Assert.Empty(EngineLoop.exceptions);
    }

    // ---- J8 ----

    [Fact]
    public void NewCampaignSavesSlotPlaysIntroThenStartsSceneOne()
    {
        var ui = OpenStory();
        Card(2).NewGame();
        // The wait gives the difficulty view time to come up before BtnHard is clicked.
        Run(1.5f);
        Assert.True(ui.diffView.activeInHierarchy);
        Click("BtnHard");
        Run(1f);
        var saved = SavedRole().storySaves[2];
        // BtnHard stores difficulty 2, and a new run starts at scene 1 with units 1 and 2.
        Assert.Equal(1, saved.curSceneId);
        Assert.Equal(2, saved.diff);
        Assert.Equal(new[] { 1, 2 }, saved.units);
        Assert.True(ui.storyView.gameObject.activeInHierarchy);

        // Each Next advances one intro picture, and no battle may exist until the last one has
        // passed. The 1.2 s wait outlasts the picture fade, during which taps are ignored.
        for (int i = 0; i < ui.storyView.pics.Length; i++)
        {
            Assert.True(GBattle.instance == null);
            Active<UIStory_StoryView>().Next();
            Run(1.2f);
        }
        Assert.False(ui.storyView.gameObject.activeInHierarchy);
        Assert.False(ui.gameObject.activeSelf);
        Assert.NotNull(GBattle.instance);
        Assert.Equal(1, GBattle.instance.gd.sd.id);
        // Difficulty 2 gives the new battle an enemyDiffRate of 0.75.
        Assert.Equal(0.75f, GBattle.instance.enemyDiffRate);
        Assert.NotNull(Active<UIBattle>());
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void IntroIgnoresTapsWhileAPictureFades()
    {
        var ui = OpenStory();
        Card(0).NewGame();
        Run(1.5f);
        // Picks the difficulty by calling NewStory(1) directly instead of clicking a button.
        ui.NewStory(1);
        Run(1f);
        var sv = Active<UIStory_StoryView>();
        // Two taps in the same frame and a third 0.2 s later all land during the fade of the first
        // change. The view therefore advances only once, ends on pics[1], and no battle starts.
        sv.Next();
        sv.Next();
        Run(0.2f);
        sv.Next();
        Run(1.5f);
        Assert.Same(sv.pics[1], sv.img.sprite);
        Assert.True(GBattle.instance == null);
    }

    // ---- J9 ----

    [Fact]
    public void ContinueShowsMapAtCurrentSceneAndUpgradeFromSceneTwo()
    {
        var story = StorySlot(0, 5, 1, sklP: 8);
        // ContinueSlot0 makes slot 0 the current story; Assert.Same checks that the slot's own
        // object is used rather than a copy.
        var ui = ContinueSlot0();
        Assert.Same(story, MainData.role.story);
        Assert.True(ui.mapView.activeInHierarchy);
        // Map child i stands for scene i + 1, so child 4 is scene 5.
        Transform P(int i) => ui.mapRoot.GetChild(i);
        Assert.True(P(4).Find("imgFlag").gameObject.activeSelf);       // current scene 5
        Assert.True(P(3).Find("imgSword").gameObject.activeSelf);      // done
        Assert.False(P(5).Find("SkllName").gameObject.activeSelf);     // locked
        Assert.True(P(5).Find("btnPoint").gameObject.activeSelf);
        // Continuing at scene 2 or later opens UIUpgrade over the map, and txtSKL shows the slot's
        // sklP.
        Assert.NotNull(Active<UIUpgrade>());
        Assert.Equal("8", ui.txtSKL.text);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void ContinueAtSceneOneOpensNoUpgrade()
    {
        StorySlot(0, 1, 1);
        var ui = ContinueSlot0();
        Assert.True(ui.mapView.activeInHierarchy);
        Assert.Null(Active<UIUpgrade>());
    }

    // ---- J10 ----

    [Fact]
    public void FightLaunchesTheSlotsCurrentSceneFromTheMap()
    {
        // Reaches the battle of scene 5 on difficulty 1 by way of the map.
        StoryBattle(5, 1);
        var b = GBattle.instance;
        Assert.NotNull(b);
        Assert.Equal(5, b.gd.sd.id);
        Assert.Equal(MainData.GMode.故事, b.mode);
        Assert.True(b.gameObject.activeInHierarchy);
        Assert.NotSame(UIManager.instance.GetView<UIStory>().gb, b);   // a clone of the template
        Assert.Null(Active<UIStory>());
        Assert.False(b.TowerR.IsDead());
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void MapPicksOnlyTheCurrentSceneDuringARunAnyPointAfterIt()
    {
        StorySlot(0, 5, 1);
        StorySlot(1, 21, 1);                               // a finished run, as a last-scene win leaves it
        var ui = ContinueSlot0();
        // During a run, picking scene 2 does not move the flag; it stays on the current scene 5.
        ui.ChangeScene(1);
        Assert.True(ui.mapRoot.GetChild(4).Find("imgFlag").gameObject.activeSelf);
        Assert.False(ui.mapRoot.GetChild(1).Find("imgFlag").gameObject.activeSelf);

        // Slot 1's run is past scene 20, so every map point is enabled. Picking child 7 moves the
        // flag there, and Fight launches scene 8.
        ui.Continue(1);
        Run(1.5f);
        Assert.True(ui.mapRoot.GetChild(7).GetChild(0).GetComponent<UnityEngine.UI.Button>().enabled);
        ui.ChangeScene(7);
        Assert.True(ui.mapRoot.GetChild(7).Find("imgFlag").gameObject.activeSelf);
        Assert.True(ui.mapRoot.GetChild(19).Find("imgSword").gameObject.activeSelf);
        // The upgrade screen is closed, if it opened on continue, before BtnFight is clicked.
        Active<UIUpgrade>()?.CloseUI();
        Run(0.5f);
        Click("BtnFight");
        Assert.Equal(8, GBattle.instance.gd.sd.id);
    }

    // ---- J11 ----

    [Fact]
    public void WinMovesOnGivesPointsAndWinOKPaysWithDifficulty()
    {
        var ui = StoryBattle(5, 2);
        int rmb = MainData.role.rmb;
        // Killing the enemy base at scene 5 moves the saved run to scene 6 and adds 2 to sklP.
        KillBase(enemy: true);
        Assert.True(ui.winView.activeInHierarchy);
        var saved = SavedRole().storySaves[0];
        Assert.Equal(6, saved.curSceneId);
        Assert.Equal(2, saved.sklP);
        Assert.Equal("54", ui.txtRMB2.text);          // 45 × 1.2

        Click("BtnDouble");                           // SDK "none": no ad answer, no doubling
        Assert.True(ui.btnDouble.activeSelf);
        // WinOK pays the shown amount, removes the battle and returns to the map. The flag is then
        // on scene 6 and UIUpgrade is open.
        ui.WinOK();
        Run(1.5f);
        Assert.Equal(rmb + 54, MainData.role.rmb);
        Assert.Equal(rmb + 54, SavedRole().rmb);
        Assert.True(GBattle.instance == null);
        Assert.True(ui.mapView.activeInHierarchy);
        Assert.True(ui.mapRoot.GetChild(5).Find("imgFlag").gameObject.activeSelf);
        Assert.NotNull(Active<UIUpgrade>());
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void WinDoublePaysTwiceWhenTheAdAnswers()
    {
        SDK.Instance.SetDebug(SDK.Type.suc);
        var ui = StoryBattle(5, 3);
        int rmb = MainData.role.rmb;
        KillBase(enemy: true);
        // 45 × 1.5 = 67.5 is shown truncated as 67; a doubled reward then shows 134.
        Assert.Equal("67", ui.txtRMB2.text);          // 45 × 1.5
        Click("BtnDouble");
        // When the ad answers, the double button hides and the shown reward doubles.
        Assert.False(ui.btnDouble.activeSelf);
        Assert.Equal("134", ui.txtRMB2.text);
        ui.WinOK();
        Run(1f);
        Assert.Equal(rmb + 134, MainData.role.rmb);
        // The next win may be doubled again.
        FightFromMap();
        KillBase(enemy: true);
        Assert.True(ui.btnDouble.activeSelf);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void LossShowsFailViewKeepsSceneAndFailOKReturnsToMap()
    {
        var ui = StoryBattle(5, 1);
        int rmb = MainData.role.rmb;
        // Losing the player's base leaves curSceneId and sklP unchanged and pays nothing.
        KillBase(enemy: false);
        Assert.True(ui.failView.activeInHierarchy);
        Assert.False(ui.winView.activeInHierarchy);
        Assert.Equal(5, MainData.role.story.curSceneId);
        Assert.Equal(0, MainData.role.story.sklP);
        Click("BtnOK");
        Run(1f);
        Assert.True(GBattle.instance == null);
        Assert.True(ui.mapView.activeInHierarchy);
        Assert.Equal(rmb, MainData.role.rmb);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void LastSceneWinFinishesRunAndFiresDifficultyAchievements()
    {
        // Winning scene 20 on difficulty 3 with 38 sklP unspent records 疯狂难度完成 and 不屑升级 once each,
        // and never 简单难度完成.
        var ui = StoryBattle(20, 3, sklP: 38);
        KillBase(enemy: true);
        var saved = SavedRole();
        Assert.Equal(21, saved.storySaves[0].curSceneId);
        Assert.Equal(38, saved.storySaves[0].sklP);       // no points after the last scene
        Assert.Equal(1, saved.achievements[(int)GAchievement.成就.疯狂难度完成]);
        Assert.Equal(1, saved.achievements[(int)GAchievement.成就.不屑升级]);
        Assert.False(saved.achievements.ContainsKey((int)GAchievement.成就.简单难度完成));
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void MapButtonsOpenUpgradeShopAndTitle()
    {
        // Scene 1 is used so that no upgrade screen opens on continue; BtnUpgrade is then the only
        // thing that brings it up.
        StorySlot(0, 1, 1);
        var ui = ContinueSlot0();
        Click("BtnUpgrade");
        Run(1f);
        Assert.NotNull(Active<UIUpgrade>());
        Active<UIUpgrade>().CloseUI();
        Run(1f);
        ui.ShowShop();
        Run(1f);
        Assert.NotNull(Active<UIShop>());
        Active<UIShop>().CloseUI();
        Run(1f);
        ui.BackToLoginUI();
        Run(1f);
        Assert.Null(Active<UIStory>());
        Assert.NotNull(Active<UILogin>());
        Assert.Empty(EngineLoop.exceptions);
    }
}
