/*
 * Checks the title screen: the boot state, the animated mode cards, mode selection, the shop,
 * achievement and language panels, language switching, and the debug save tools. Title looks up
 * the active UILogin each time it is read, so it becomes null once a mode screen has closed the
 * title. Caption reads the label of the first active button with a given name, which lets the
 * language tests compare on-screen text.
 */
using System.Linq;
using UnityEngine;
using WB01.GD;
using Xunit;

public class TitleTests : GameTest
{
    [Fact] // J1
    public void BootShowsTitleWithNewSaveAndMusic()
    {
        // A fresh boot must have loaded the seed tables, created a role, and written it under the
        // SaveData key.
        Assert.NotNull(Active<UILogin>());
        Assert.NotNull(MainData.allSeeds);
        Assert.NotNull(MainData.role);
        Assert.True(PlayerPrefs.HasKey("SaveData"));
        Assert.NotNull(UILogin.offlineView);
        Assert.False(UILogin.offlineView.view.activeSelf);   // a new save has been away for no time
        Assert.Empty(EngineLoop.exceptions);
    }

    /// <summary>
    /// A property rather than a field, so every read reflects the current screen and gives null
    /// after the title closes.
    /// </summary>
    static UILogin Title => Active<UILogin>();

    /// <summary>
    /// First throws if no active button has that name; the label is the first Text found on the
    /// button or its children.
    /// </summary>
    static string Caption(string button) =>
        UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Button>()
            .First(b => b.gameObject.activeInHierarchy && b.name == button).GetComponentInChildren<UnityEngine.UI.Text>().text;

    [Fact] // J2
    public void ModeCardsDropInOneAfterAnother()
    {
        Title.SetSelectMode(true);
        var cards = Title.GetComponent<UILogin_Anim>().cards;
        // After 0.3 s the first card has already fallen below 600 while the third still waits at
        // its start of 700, so the cards start one after another. After a further second, all of
        // them have reached 0.
        Run(0.3f);
        Assert.True(Title.selectMode.activeSelf);
        Assert.True(cards[0].transform.localPosition.y < 600f);
        Assert.Equal(700f, cards[2].transform.localPosition.y, 3);
        Run(1f);
        Assert.All(cards, c => Assert.Equal(0f, c.transform.localPosition.y, 3));
        Title.SetSelectMode(false);
        Run(0.1f);
        Assert.False(Title.selectMode.activeSelf);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Theory] // J3
    [InlineData(1, typeof(UIStory))]
    [InlineData(2, typeof(UIMatch))]
    [InlineData(3, typeof(UIEndless))]
    public void ChoosingAModeOpensItsScreenAndClosesTheTitle(int mode, System.Type screen)
    {
        Title.SetSelectMode(true);
        Run(1f);
        // Modes 1 to 3 each close the title and open their own screen. The screen is searched
        // among all loaded objects by type, and the black fade layer must be gone afterwards.
        Title.SelectMode(mode);
        Run(1f);
        Assert.Null(Title);
        Assert.Contains(Resources.FindObjectsOfTypeAll(screen), o => ((Component)o).gameObject.activeInHierarchy);
        Assert.False(manager.black.gameObject.activeSelf);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact] // J3
    public void AnotherModeValueDoesNothing()
    {
        Title.SetSelectMode(true);
        Run(1f);
        // A value outside 1 to 3 leaves the title and its mode cards as they were: no mode screen
        // opens and the first card stays unrotated.
        Title.SelectMode(4);
        Run(1f);
        Assert.NotNull(Title);
        Assert.True(Title.selectMode.activeSelf);
        Assert.Null(Active<UIStory>());
        Assert.Null(Active<UIMatch>());
        Assert.Null(Active<UIEndless>());
        Assert.Equal(0f, Title.GetComponent<UILogin_Anim>().cards[0].transform.localRotation.y, 3);
    }

    [Fact] // J4
    public void TitleButtonsOpenShopAchievementsAndLanguagePanel()
    {
        Title.ShowShop();
        Run(1f);
        Assert.NotNull(Active<UIShop>());
        Assert.False(manager.black.gameObject.activeSelf);
        Active<UIShop>().CloseUI();
        Run(0.5f);

        Title.ShowAchievement();
        Run(0.5f);
        Assert.NotNull(Active<UIAchievement>());
        Active<UIAchievement>().Back();
        Run(0.5f);
        Assert.Null(Active<UIAchievement>());

        Title.SetSelectLng(true);
        Run(0.1f);
        Assert.True(Title.selectLng.activeSelf);
        // BtnClose hides only the language panel; the title stays open.
        Click("BtnClose");
        Assert.False(Title.selectLng.activeSelf);
        Assert.NotNull(Title);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact] // J5
    public void SwitchingLanguageRetranslatesEveryCaption()
    {
        Title.SetSelectLng(true);
        Run(0.1f);
        // Choosing cn saves it under the Lng preference and closes the panel. Captions already on
        // screen are retranslated, as are the mode cards shown afterwards.
        Click("Btn_cn");
        Assert.Equal("cn", PlayerPrefs.GetString("Lng"));
        Assert.False(Title.selectLng.activeSelf);
        Assert.Equal("开始游戏", Caption("BtnStart"));
        Title.SetSelectMode(true);
        Run(0.1f);
        Assert.Equal("故事模式", Caption("Card1"));

        Title.SetLng("en");
        Run(0.1f);
        Assert.Equal("Start Game", Caption("BtnStart"));
        Assert.Equal("Story Mode", Caption("Card1"));
        Assert.Equal("Tournament", Caption("Card2"));
        Assert.Equal("Endless Mode", Caption("Card3"));
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact] // J5
    public void LanguageWithoutTableShowsTheSourceTexts()
    {
        // For a code with no table, the captions fall back to the source strings, while GetCurLang
        // still reports fr.
        Title.SetLng("fr");
        Run(0.1f);
        Assert.Equal("开始游戏", Caption("BtnStart"));
        Assert.Equal("fr", Lng.GetCurLang());
    }

    [Fact] // J6
    public void DebugPanelSetsClearsAndWipesTheSave()
    {
        // A run in slot 0 gives the debug buttons an sklP to set and clear.
        CampaignInSlot0();
        Title.ShowDebug();
        Run(0.1f);
        Assert.True(Title.viewDebug.activeSelf);
        Click("BtnGet10WRMB");
        Assert.False(Title.viewDebug.activeSelf);
        var saved = SavedRole();
        Assert.Equal(100000, saved.rmb);
        Assert.Equal(99, saved.storySaves[0].sklP);

        Title.ShowDebug();
        Click("BtnRMBClear");
        saved = SavedRole();
        Assert.Equal(0, saved.rmb);
        Assert.Equal(0, saved.storySaves[0].sklP);

        Title.ShowDebug();
        // BtnClearSaveData writes a new save in which every slot is empty and rmb is 708888888,
        // and the panel closes.
        Click("BtnClearSaveData");
        saved = SavedRole();
        Assert.Equal(708888888, saved.rmb);
        Assert.All(saved.storySaves, s => Assert.Null(s));
        Assert.False(Title.viewDebug.activeSelf);
        Assert.Empty(EngineLoop.exceptions);
    }
}
