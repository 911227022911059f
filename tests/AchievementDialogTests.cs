/*
 * Drives the achievement features through their screens, advancing game time with Run between
 * steps. Results are read from MainData.role, from the role saved to PlayerPrefs and from the
 * pop-up reached through Pop. StoryUpgradeWithPoints builds the starting point shared by the first
 * three tests: a new slot-0 campaign given the debug points, then its upgrade screen, whose points
 * MaxOut spends. The fourth test covers the battle UI's timed text pop and its pausing dialog
 * instead.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using WB01.GD;
using Xunit;

public class AchievementDialogTests : GameTest
{
    /// <summary>The story map of a new campaign in slot 0, with the debug panel's 99 points, and its upgrade screen.</summary>
    static UIUpgrade StoryUpgradeWithPoints()
    {
        // The debug points are granted from the login screen before the campaign is continued. Run
        // lets the upgrade screen open before Active looks for it.
        CampaignInSlot0();
        Active<UILogin>().ShowDebug();
        Active<UILogin_ViewDebug>().Get10WRMB();
        ContinueSlot0().ShowUpgrade();
        Run(1f);
        return Active<UIUpgrade>();
    }

    /// <summary>
    /// Each listed skill is selected and then raised three times, with 0.1 s after each raise. For
    /// example, MaxOut(up, 1, 2) makes six SklLvUp calls in all.
    /// </summary>
    static void MaxOut(UIUpgrade up, params int[] skills)
    {
        foreach (var s in skills)
        {
            up.ChangeSkl(s);
            for (int i = 0; i < 3; i++) { up.SklLvUp(); Run(0.1f); }
        }
    }

    [Fact] // J44
    public void FullLevelAchievementIsStoredSavedAndPopsUpOnce()
    {
        var up = StoryUpgradeWithPoints();
        int id = (int)GAchievement.成就.满级矿工;
        MaxOut(up, 2);
        Assert.False(MainData.role.achievements.ContainsKey(id));   // the miner has two skills
        MaxOut(up, 1);
        Assert.Equal(1, MainData.role.achievements[id]);
        // Checking the saved role as well proves the achievement reached storage, not just memory.
        Assert.Equal(1, SavedRole().achievements[id]);
        Assert.Equal("满级矿工", Pop.txtTitle.text);
        Assert.Same(GSpritesData.instance.cjIcons[id], Pop.imgIcon.sprite);
        // 1.2 s after unlocking, the pop has slid to y = 0 at full opacity; 5.2 s after, it is
        // gone.
        Run(1.2f);
        Assert.Equal(0f, Pop.transform.localPosition.y, 2);
        Assert.Equal(1f, Pop.cg.alpha, 2);   // it stays in full view while it rests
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

    [Fact] // J44
    public void AchievementsFiredWhileOneShowsPopUpInARow()
    {
        var up = StoryUpgradeWithPoints();
        // Maxing four skills earns two achievements. The second waits in showList while the first
        // is on screen.
        MaxOut(up, 1, 2, 3, 4);
        Assert.Equal("满级矿工", Pop.txtTitle.text);
        Assert.Equal(new[] { GAchievement.成就.满级剑士 }, Pop.showList);
        Run(4.5f);
        Assert.Equal("满级剑士", Pop.txtTitle.text);
        Assert.Empty(Pop.showList);
        Run(5f);
        Assert.Null(Pop);
        // FindObjectsOfTypeAll also finds hidden objects. So even with Pop null, exactly one live
        // UIAchievementFire remains under the top layer after both pops.
        Assert.Single(Resources.FindObjectsOfTypeAll(typeof(UIAchievementFire)).Cast<UIAchievementFire>(), f => f != null && f.transform.parent == manager.TOPLayer);
    }

    [Fact] // J45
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
        // Cells are indexed by enum value below, which relies on the list laying out one cell per
        // value in enum order.
        int count = System.Enum.GetValues(typeof(GAchievement.成就)).Length;
        Assert.Equal(count, cells.Length);
        // GetComponentsInChildren skips inactive objects by default, so the hidden template is not
        // among the cells.
        Assert.False(list.cellSeed.gameObject.activeSelf);
        var miner = cells[(int)GAchievement.成就.满级矿工];
        Assert.Equal("满级矿工", miner.title.text);
        Assert.Equal(MainData.allSeeds.achievements[(int)GAchievement.成就.满级矿工].desc, miner.info.text);
        Assert.Same(GSpritesData.instance.cjIcons[(int)GAchievement.成就.满级矿工], miner.cjIcon.sprite);
        // Maxing skills 1 and 2 earns only the miner, so its cell is the only one marked done.
        Assert.Equal(new[] { miner }, cells.Where(c => c.succMark.gameObject.activeSelf));
        list.Back();
        Run(0.5f);
        Assert.Null(Active<UIAchievement>());
        Assert.NotNull(Active<UILogin>());
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact] // J46 (the battle's pop dialog; the menus' dialogs: EndlessTests J22 restart, UpgradeTests, BattleTests J30/J31)
    public void BattlePopDialogShowsFaceAndClosesAfterItsTimeOrOnOK()
    {
        var ui = EndlessFloorOne();
        // The 3 picks matchRoles[3] as the face. timeScale staying at 1 shows that a text pop does
        // not pause the battle.
        ui.PopText("hello", 3, 1);
        Run(0.1f);
        Assert.True(ui.viewDialog.gameObject.activeSelf);
        Assert.Equal("hello", ui.viewDialog.popText.text);
        Assert.Same(GSpritesData.instance.matchRoles[3], ui.viewDialog.imgIcon.sprite);
        Assert.Equal(1f, Time.timeScale);
        // At 4.6 s the pop is still shown; by 5.6 s it has closed.
        Run(4.5f);
        Assert.True(ui.viewDialog.gameObject.activeSelf);
        Run(1f);
        Assert.False(ui.viewDialog.gameObject.activeSelf);

        bool closed = false;
        // PopDialog pauses the game instead: timeScale is still 0 after 3 s. Only BtnOK closes it,
        // runs the callback at once and restores timeScale to 1.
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
