using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using WB01.GD;
using Xunit;

public class AchievementDialogTests : GameTest
{
    static GD_Role Saved() => Newtonsoft.Json.JsonConvert.DeserializeObject<GD_Role>(PlayerPrefs.GetString("SaveData"));

    /// <summary>The story map of a new campaign in slot 0, with the debug panel's 99 points, and its upgrade screen.</summary>
    static UIUpgrade StoryUpgradeWithPoints(bool points = true)
    {
        Active<UILogin>().SelectMode(1);
        Run(1f);
        Active<UIStory>().GetComponentsInChildren<UIStory_SaveCard>().First(c => c.slotIdx == 0).NewGame();
        Run(1f);
        Active<UIStory>().NewStory(1);
        Run(1f);
        Active<UIStory>().BackToLoginUI();
        Run(1f);
        if (points)
        {
            Active<UILogin>().ShowDebug();
            Active<UILogin_ViewDebug>().Get10WRMB();
        }
        Active<UILogin>().SelectMode(1);
        Run(1f);
        Active<UIStory>().GetComponentsInChildren<UIStory_SaveCard>().First(c => c.slotIdx == 0).StartGame();
        Run(1f);
        Active<UIStory>().ShowUpgrade();
        Run(1f);
        return Active<UIUpgrade>();
    }

    static void MaxOut(UIUpgrade up, params int[] skills)
    {
        foreach (var s in skills)
        {
            up.ChangeSkl(s);
            for (int i = 0; i < 3; i++) { up.SklLvUp(); Run(0.1f); }
        }
    }

    static UIAchievementFire Pop => Active<UIAchievementFire>();

    /// <summary>An endless battle on floor 1, reached through the title and the intro.</summary>
    static UIBattle EndlessBattle()
    {
        Active<UILogin>().SelectMode(3);
        Run(1.5f);
        for (int i = 0; i < 2; i++) { Active<UIStory_StoryView>().Next(); Run(1.5f); }
        Run(1f);
        return Active<UIBattle>();
    }

    [Fact]
    public void FullLevelAchievementIsStoredSavedAndPopsUpOnce()
    {
        var up = StoryUpgradeWithPoints();
        MaxOut(up, 1, 2);
        int id = (int)GAchievement.成就.满级矿工;
        Assert.Equal(1, MainData.role.achievements[id]);
        Assert.Equal(1, Saved().achievements[id]);
        Assert.Equal("满级矿工", Pop.txtTitle.text);
        Assert.Same(GSpritesData.instance.cjIcons[id], Pop.imgIcon.sprite);
        Run(1.2f);
        Assert.Equal(0f, Pop.transform.localPosition.y, 2);
        Run(4f);
        Assert.Null(Pop);

        // The next point spent checks the miner again: fired again, it neither saves nor pops up.
        var save = PlayerPrefs.GetString("SaveData");
        GAchievement.FireAchievement(GAchievement.成就.满级矿工);
        Run(0.5f);
        Assert.Null(Pop);
        Assert.Equal(save, PlayerPrefs.GetString("SaveData"));
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void AchievementsFiredWhileOneShowsPopUpInARow()
    {
        var up = StoryUpgradeWithPoints();
        MaxOut(up, 1, 2, 3, 4);
        Assert.Equal("满级矿工", Pop.txtTitle.text);
        Assert.Equal(new[] { GAchievement.成就.满级剑士 }, Pop.showList);
        Run(4.5f);
        Assert.Equal("满级剑士", Pop.txtTitle.text);
        Assert.Empty(Pop.showList);
        Run(5f);
        Assert.Null(Pop);
        Assert.Single(Resources.FindObjectsOfTypeAll(typeof(UIAchievementFire)).Cast<UIAchievementFire>().Where(f => f != null && f.transform.parent == manager.TOPLayer));
    }

    [Fact]
    public void AchievementListHasOneCellPerAchievementWithDoneMarks()
    {
        var up = StoryUpgradeWithPoints();
        MaxOut(up, 1, 2);
        up.CloseUI();
        Run(0.5f);
        Active<UIStory>().BackToLoginUI();
        Run(1f);
        Active<UILogin>().ShowAchievement();
        Run(0.5f);
        var list = Active<UIAchievement>();
        var cells = list.GetComponentsInChildren<UIAchievement_Cell>();
        int count = System.Enum.GetValues(typeof(GAchievement.成就)).Length;
        Assert.Equal(count, cells.Length);
        Assert.False(list.cellSeed.gameObject.activeSelf);
        var miner = cells[(int)GAchievement.成就.满级矿工];
        Assert.Equal("满级矿工", miner.title.text);
        Assert.Equal(MainData.allSeeds.achievements[(int)GAchievement.成就.满级矿工].desc, miner.info.text);
        Assert.Same(GSpritesData.instance.cjIcons[(int)GAchievement.成就.满级矿工], miner.cjIcon.sprite);
        Assert.Equal(new[] { miner }, cells.Where(c => c.succMark.gameObject.activeSelf));
        list.Back();
        Run(0.5f);
        Assert.Null(Active<UIAchievement>());
        Assert.NotNull(Active<UILogin>());
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void ConfirmDialogCancelKeepsTheRunAndOKRunsItsCallback()
    {
        Active<UILogin>().SelectMode(3);
        Run(1f);
        Active<UIEndless>().BackToLoginUI();
        Run(1f);
        Active<UILogin>().SelectMode(3);
        Run(1f);
        var run = MainData.role.endless;

        Click("BtnRestart");
        var dlg = Active<UIPopDialog>();
        Assert.Equal("Restart", dlg.title.text);
        Assert.Equal("Give up the current progress and restart the abyss?", dlg.context.text);
        Assert.False(dlg.btnOK.activeSelf);
        Assert.Equal("OK", dlg.btnOK2.GetComponentInChildren<Text>().text);
        Assert.Equal("Cancel", dlg.btnCANCEL.GetComponentInChildren<Text>().text);
        Click("BtnCANCEL");
        Assert.Null(Active<UIPopDialog>());
        Assert.Same(run, MainData.role.endless);
        Assert.Equal(1f, Time.timeScale);

        Click("BtnRestart");
        Click("BtnOK2");
        Run(1f);
        Assert.Null(Active<UIPopDialog>());
        Assert.NotSame(run, MainData.role.endless);
        Assert.NotNull(Active<UIStory_StoryView>());
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void OKOnlyDialogShowsOneButtonAndCloses()
    {
        var up = StoryUpgradeWithPoints(false);
        up.ChangeSkl(1);
        up.SklLvUp();
        Run(0.5f);
        var dlg = Active<UIPopDialog>();
        Assert.Equal("Notice", dlg.title.text);
        Assert.Equal(Lng.GetText("升级技能点不足。"), dlg.context.text);
        Assert.True(dlg.btnOK.activeSelf);
        Assert.False(dlg.btnOK2.activeSelf);
        Assert.False(dlg.btnCANCEL.activeSelf);
        Assert.Equal(0, MainData.role.story.GetSkillLv(技能.矿工_搞));
        Click("BtnOK");
        Assert.Null(Active<UIPopDialog>());
        Assert.NotNull(Active<UIUpgrade>());
    }

    [Fact]
    public void DialogInStoppedBattleShopPutsBackTheStoppedTime()
    {
        var ui = EndlessBattle();
        ui.OpenShop();
        Run(1f);
        Assert.Equal(0f, Time.timeScale);
        Click("BtnADShop");
        SDK.Instance.SetDebug(SDK.Type.fail);
        Active<UIADShop>().BtnBuy(6);
        Run(0.5f);
        Assert.Equal(Lng.GetText("购买失败"), Active<UIPopDialog>().title.text);
        Assert.Equal(0f, Time.timeScale);
        Click("BtnOK");
        Assert.Null(Active<UIPopDialog>());
        Assert.Equal(0f, Time.timeScale);
        Active<UIShop>().CloseUI();
        Run(0.5f);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void BattleAlertCancelReturnsToPauseAndOKGivesUp()
    {
        var ui = EndlessBattle();
        ui.ShowViewPause();
        Run(0.2f);
        ui.viewPause.FailGame();
        Run(0.2f);
        Assert.True(ui.viewAlert.gameObject.activeSelf);
        Assert.False(ui.viewPause.gameObject.activeSelf);
        Assert.Equal(Lng.GetText("你确定要退出吗？所有进度都将丢失。"), ui.viewAlert.txtDesc.text);
        ui.viewAlert.OnCancel();
        Run(0.2f);
        Assert.False(ui.viewAlert.gameObject.activeSelf);
        Assert.True(ui.viewPause.gameObject.activeSelf);
        Assert.Equal(0f, Time.timeScale);

        ui.viewPause.FailGame();
        ui.viewAlert.OnOk();
        Run(5f);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(Active<UIEndless>().failView.activeSelf);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void BattlePopDialogShowsFaceAndClosesAfterItsTimeOrOnOK()
    {
        var ui = EndlessBattle();
        ui.PopText("hello", 3, 1);
        Run(0.1f);
        Assert.True(ui.viewDialog.gameObject.activeSelf);
        Assert.Equal("hello", ui.viewDialog.popText.text);
        Assert.Same(GSpritesData.instance.matchRoles[3], ui.viewDialog.imgIcon.sprite);
        Assert.Equal(1f, Time.timeScale);
        Run(4.5f);
        Assert.True(ui.viewDialog.gameObject.activeSelf);
        Run(1f);
        Assert.False(ui.viewDialog.gameObject.activeSelf);

        bool closed = false;
        ui.PopDialog("stop", 0, 0, () => closed = true);
        Run(3f);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(ui.viewDialog.gameObject.activeSelf);
        ui.viewDialog.BtnOK();
        Assert.True(closed);
        Assert.False(ui.viewDialog.gameObject.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        Assert.Empty(EngineLoop.exceptions);
    }
}
