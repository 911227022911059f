using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using WB01.GD;
using Xunit;

public class UpgradeTests : GameTest
{
    /// <summary>A story save from an earlier run (units 1, 2 and 3) in slot 0, continued from the title.</summary>
    static UIUpgrade OpenStory(int scene, int points)
    {
        StorySlot(0, scene, 1, points).units.Add(3);
        MainData.SaveGame();
        ContinueSlot0();
        return Active<UIUpgrade>();
    }

    /// <summary>A new tournament up to its first fight: the upgrade screen opens before it.</summary>
    static UIUpgrade OpenMatch()
    {
        EnterMatch(1).StartBattle();
        Run(1f);
        return Active<UIUpgrade>();
    }

    static int Cells(UIUpgrade ui) => ui.GetComponentsInChildren<UIUpgrade_Cell>().Length;

    static Button SkillButton(string label) =>
        Object.FindObjectsOfType<Button>().First(b => b.gameObject.activeInHierarchy && b.name == "BtnSkl(Clone)" && b.GetComponentInChildren<Text>(true).text.StartsWith(label + "\n"));

    [Fact]
    public void J36_StoryOpensWithSceneUnitsAndUnlockedSkills()
    {
        var ui = OpenStory(3, 4);
        Assert.NotNull(ui);
        Assert.Equal("4", ui.lSklP.text);
        Assert.Equal(4, Cells(ui)); // units 1, 2, 3 and the base
        Assert.Equal(new[] { false, true, true, true, false, false, false, false, true }, ui.units.Select(u => u.activeSelf).ToArray());
        // unlock levels below scene 3: skills 1-5 and the base's 13-15
        var shown = Enumerable.Range(1, 15).Where(i => ui.skls[i].gameObject.activeSelf).ToArray();
        Assert.Equal(new[] { 1, 2, 3, 4, 5, 13, 14, 15 }, shown);
        Assert.Equal(0f, ui.skls[1].transform.Find("ImgLv").GetComponent<Image>().fillAmount);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact] // J36
    public void TournamentAndEndlessOpenWithTheirCells()
    {
        var ui = OpenMatch();
        Assert.Equal(7, Cells(ui)); // jobs 1-6 and the base
        Assert.Equal(MainData.allSeeds.matchScenes[MainData.role.match.matchMode].startBP.ToString(), ui.lSklP.text);
        Assert.False(ui.units[0].activeSelf);

        // endless: a run is started, then its next-floor view's BtnUpgrade
        EngineLoop.Reset();
        manager = MainScene.Build();
        Run(1f);
        Active<UILogin>().SelectMode(3);
        Run(2f);
        Active<UIEndless>().ShowNextDay(true);
        Press(Active<UIEndless>(), "BtnUpgrade");
        ui = Active<UIUpgrade>();
        Assert.Equal(7, Cells(ui));
        Assert.True(ui.units[0].activeSelf); // the roadblock
        Assert.True(ui.skls[0].gameObject.activeSelf);
        ui.skls[0].isOn = true;
        Assert.Equal(Lng.GetText("设置一个路障阻挡敌人"), ui.textDesc.text);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void J37_TournamentSpendsPointsByToggleAndByCell()
    {
        var ui = OpenMatch();
        int points = MainData.role.match.sklP; // the map's starting points, at least 2
        ui.skls[1].isOn = true;
        Assert.Equal(MainData.allSeeds.joblvups.First(j => j.id == 1).desc, ui.textDesc.text);
        Press(ui, "BtnUpgrade");
        Assert.Equal(1, MainData.role.match.JobLvUp[1]);
        Assert.Equal(points - 1, MainData.role.match.sklP);
        Assert.Equal((points - 1).ToString(), ui.lSklP.text);
        Assert.Equal(1f / 3f, ui.skls[1].transform.Find("ImgLv").GetComponent<Image>().fillAmount, 3);

        // a cell's skill button spends the tournament's point (there is no story)
        SkillButton("头盔").onClick.Invoke(); // 剑士_头盔 (4), the first 头盔
        Run(0.5f);
        Assert.Null(MainData.role.story);
        Assert.Equal(1, MainData.role.match.JobLvUp[4]);
        Assert.Equal(points - 2, MainData.role.match.sklP);
        Assert.Equal("头盔\nLv1", SkillButton("头盔").GetComponentInChildren<Text>(true).text);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact] // J37, J34: a level bought shows on that avatar's gear; castle HP points raise the base's max HP in battle
    public void BoughtLevelsShowOnTheAvatarAndTheCastleHpReachesTheBattle()
    {
        var ui = OpenStory(3, 3);
        var slot = ui.units[2].GetComponentInChildren<DragonBones.UnityArmatureComponent>().armature.GetSlot("武器");
        Assert.Equal("剑士_武器_01", slot._displayDatas[slot.displayIndex].name);
        ui.skls[3].isOn = true; // 剑士_剑
        Press(ui, "BtnUpgrade");
        Assert.Equal("剑士_武器_02", slot._displayDatas[slot.displayIndex].name);

        ui.skls[3].isOn = false;
        ui.skls[14].isOn = true; // 基地_生命
        Press(ui, "BtnUpgrade");
        Press(ui, "BtnUpgrade");
        ui.CloseUI();
        Run(1f);
        Click("BtnFight");
        Run(1f);
        var tower = GBattle.instance.TowerL.gd;
        Assert.Equal(tower.sd.hp + (int)(tower.sd.hp * 0.2f), tower.hpMax);
        Assert.Equal(tower.hpMax, tower.hp);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact] // J37 (no skill, at max, no point), J46 (OK-only dialog)
    public void NoSkillNoPointOrMaxSpendsNothing()
    {
        var ui = OpenStory(3, 7);
        Press(ui, "BtnUpgrade"); // no skill chosen
        Assert.Equal(7, MainData.role.story.sklP);
        Assert.Null(Active<UIPopDialog>());

        ui.skls[1].isOn = true;
        for (int i = 0; i < 4; i++) Press(ui, "BtnUpgrade");
        Assert.Equal(3, MainData.role.story.JobLvUp[1]);
        Assert.Equal(4, MainData.role.story.sklP);
        Assert.Equal(Lng.GetText("已经满级了。"), Active<UIPopDialog>().context.text);
        for (int i = 0; i < 3; i++) { SkillButton("利剑").onClick.Invoke(); Run(0.5f); }
        Assert.Equal(3, MainData.role.story.JobLvUp[3]);
        Assert.False(SkillButton("利剑").enabled); // the cell's button stops at max

        Active<UIPopDialog>().BtnOK();
        Run(0.5f);
        ui.skls[1].isOn = false;
        ui.skls[2].isOn = true;
        Press(ui, "BtnUpgrade");
        Press(ui, "BtnUpgrade"); // no point left
        Assert.Equal(1, MainData.role.story.JobLvUp[2]);
        Assert.Equal(0, MainData.role.story.sklP);
        // J46: an OK-only dialog, closed by its OK.
        var dlg = Dialog();
        Assert.Equal("Notice", dlg.title.text);
        Assert.Equal(Lng.GetText("升级技能点不足。"), dlg.context.text);
        Assert.True(dlg.btnOK.activeSelf);
        Assert.False(dlg.btnOK2.activeSelf);
        Assert.False(dlg.btnCANCEL.activeSelf);
        Click("BtnOK");
        Assert.Null(Dialog());
        Assert.NotNull(Active<UIUpgrade>());
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact] // J37, J44 (a cell's full level)
    public void CellFullLevelAchievementOnlyForThatJob()
    {
        OpenStory(3, 6);
        for (int i = 0; i < 3; i++) { SkillButton("矿袋").onClick.Invoke(); Run(0.2f); }
        Assert.Empty(MainData.role.achievements); // 矿袋 is the miner's, not the swordsman's
        for (int i = 0; i < 3; i++) { SkillButton("矿镐").onClick.Invoke(); Run(0.2f); }
        Assert.Equal(new[] { (int)GAchievement.成就.满级矿工 }, MainData.role.achievements.Keys.ToArray());
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void J38_LeaveAlertsWithPointsThenRunsTheFightOnce()
    {
        var ui = OpenMatch();
        Press(ui, "BtnShop");
        Assert.NotNull(Active<UIShop>());
        Active<UIShop>().CloseUI();
        Run(1f);

        Press(ui, "BtnReady");
        Assert.True(ui.alert.activeSelf);
        Press(ui, "BtnCancel");
        Assert.False(ui.alert.activeSelf);
        Press(ui, "BtnReady");
        Press(ui, "BtnGo"); // leave anyway
        Run(1f);
        Assert.Null(Active<UIUpgrade>());
        Assert.NotNull(Active<UIBattle>());
        Assert.Single(Object.FindObjectsOfType<GBattle>(), b => b.gameObject.activeInHierarchy);
        Assert.Empty(EngineLoop.exceptions);
    }
}
