/*
 * Covers the coin shop, the ad shop, the big ad reward, the offline reward and the SDK's answer
 * modes. SDK.Instance.SetDebug chooses how the SDK answers: suc and fail answer at once, while
 * none leaves a request open. While a request is open, SDKInterface.isLocked holds further ads
 * back until SDKReciver.instance.Result delivers the native answer. Tests switch to suc or fail
 * only around the presses that need them and set none back after. Restart rebuilds the scene on
 * the save left in PlayerPrefs, to check behaviour across a program start.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using WB01.GD;
using Xunit;

public class ShopSdkTests : GameTest
{
    static UIShop OpenShop()
    {
        Active<UILogin>().ShowShop();
        Run(1f);
        return Active<UIShop>();
    }

    static UIADShop OpenADShop()
    {
        // The ad shop is reached through the shop's BtnADShop, so Press searches only under the
        // shop.
        Press(OpenShop(), "BtnADShop");
        return Active<UIADShop>();
    }

    static void CloseDialog()
    {
        // Closes the open dialog so the next check reads a new one.
        Dialog().BtnOK();
        Run(0.5f);
    }

    [Fact]
    public void J39_SelectAnItemAndBuyIt()
    {
        var ui = OpenShop();
        var cell = ui.cells[1];
        // Turning the cell's toggle on selects it and fills in the item description.
        cell.GetComponent<Toggle>().isOn = true;
        Assert.Equal(cell.sd.desc, ui.txtItemDesc.text);
        int rmb = MainData.role.rmb;
        // BtnBuy and then BtnCellBuy each buy one item, so the two presses cost twice the price.
        Press(ui, "BtnBuy");
        Press(cell, "BtnCellBuy");
        Assert.Equal(rmb - 2 * cell.sd.price, MainData.role.rmb);
        Assert.Equal(2, MainData.role.items[cell.sd.id]);
        Assert.Equal("2", cell.txtNum.text);
        Assert.Equal(MainData.role.rmb.ToString(), ui.lrmb.text);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact] // J39
    public void TooFewCoinsBuysNothing()
    {
        MainData.role.rmb = 10; // a save with few coins left
        var ui = OpenShop();
        var cell = ui.cells[0];
        cell.GetComponent<Toggle>().isOn = true;
        Press(ui, "BtnBuy");
        Press(cell, "BtnCellBuy");
        // Ten coins buy nothing here: coins, items and the shown count stay as they were.
        Assert.Equal(10, MainData.role.rmb);
        Assert.False(MainData.role.items.ContainsKey(cell.sd.id));
        Assert.Equal("0", cell.txtNum.text);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void J40_ADShopPaysWhenTheSdkAnswers()
    {
        MainData.role.adTick = GameUtil.SystemDay() - 1; // last ads watched yesterday
        var ad = OpenADShop();
        // The day change resets the counter, so five video ads remain.
        Assert.Equal(Lng.GetText("今日剩余次数") + "：5", ad.vCount.text);
        int rmb = MainData.role.rmb;
        SDK.Instance.SetDebug(SDK.Type.suc);
        // A video ad pays 100 and uses one of the five; the static ad after it pays 50 more, 150
        // in all.
        Press(ad, "BtnADVideo");
        Assert.Equal(rmb + 100, MainData.role.rmb);
        Assert.Equal(1, MainData.role.ADVideoCount);
        Assert.Equal(Lng.GetText("今日剩余次数") + "：4", ad.vCount.text);
        Assert.Equal(Lng.GetText("获得{0}钻石").Replace("{0}", "100"), Dialog().context.text);
        CloseDialog();
        Press(ad, "BtnADStatic");
        Assert.Equal(rmb + 150, MainData.role.rmb);
        Assert.Equal(1, MainData.role.ADStaticCount);
        CloseDialog();

        // The 328 purchase adds 999999 coins in this setup and titles the dialog with the 购买成功
        // text.
        Press(ad, "BtnBuy328");
        Assert.Equal(rmb + 150 + 999999, MainData.role.rmb);
        Assert.Equal(Lng.GetText("购买成功"), Dialog().title.text);
        CloseDialog();

        SDK.Instance.SetDebug(SDK.Type.fail);
        // With fail the purchase pays nothing and the dialog takes the 购买失败 title.
        Press(ad, "BtnBuy6");
        Assert.Equal(rmb + 150 + 999999, MainData.role.rmb);
        Assert.Equal(Lng.GetText("购买失败"), Dialog().title.text);
        SDK.Instance.SetDebug(SDK.Type.none);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact] // J40
    public void DailyAdCountsStopAtTheLimitAndResetNextDay()
    {
        int today = GameUtil.SystemDay();
        MainData.role.adTick = today;
        // Today's counts already at their limits (5 video, 10 static), so both presses pay nothing
        // and open no dialog.
        MainData.role.ADVideoCount = 5;
        MainData.role.ADStaticCount = 10;
        var ad = OpenADShop();
        int rmb = MainData.role.rmb;
        SDK.Instance.SetDebug(SDK.Type.suc);
        Press(ad, "BtnADVideo");
        Press(ad, "BtnADStatic");
        Assert.Equal(rmb, MainData.role.rmb);
        Assert.Null(Dialog());
        Assert.False(ad.nowsup.gameObject.activeSelf);

        // the next day the counts start again
        Press(Active<UIShop>(), "BtnClose");
        // Moving adTick back to yesterday makes the reopened shop reset the counts.
        MainData.role.adTick = today - 1;
        ad = OpenADShop();
        Assert.Equal(0, MainData.role.ADVideoCount);
        Assert.Equal(Lng.GetText("今日剩余次数") + "：10", ad.sCount.text);
        Press(ad, "BtnADVideo");
        Assert.Equal(rmb + 100, MainData.role.rmb);
        SDK.Instance.SetDebug(SDK.Type.none);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void J41_BigRewardAdRollsTheSlotMachineThenOKPaysThePrize()
    {
        SDK.Instance.SetDebug(SDK.Type.suc); // the SDK answers the battle's ad pages too, which else keep the lock
        var story = StoryBattle(5);
        KillBase(enemy: true);
        // Press searches under the win view for BtnBigReward.
        Press(story.winView.transform, "BtnBigReward");
        var big = Active<UIBigADReward>();
        Assert.True(big.btnAD.activeSelf);
        Assert.False(big.btnOK.activeSelf);

        Press(big, "BtnAD");
        SDK.Instance.SetDebug(SDK.Type.none);
        Assert.False(big.btnAD.activeSelf);
        // The rate is the number after the slotmachin prefix of the last animation name;
        // slotmachin10 gives 10.
        int rate = int.Parse(big.anim.animation.lastAnimationName.Substring("slotmachin".Length));
        Assert.Contains(rate, new[] { 2, 3, 5, 10, 50, 100 });
        // The title shows baseReward times the rate at once, but OK appears only after the
        // animation completes, within 2.5 s.
        Assert.Equal("x" + UIBigADReward.baseReward * rate, big.titleX.text);
        Assert.False(big.btnOK.activeSelf); // not before the animation's COMPLETE
        Run(2.5f);
        Assert.True(big.btnOK.activeSelf);
        Assert.True(big.titleX.gameObject.activeSelf);
        int rmb = MainData.role.rmb;
        Press(big, "BtnOK");
        // The payment is written to the save at once and is read back through SavedRole.
        Assert.Equal(rmb + UIBigADReward.baseReward * rate, SavedRole().rmb);
        // Unity's == reports a destroyed component as equal to null, so this checks that the
        // screen was destroyed.
        Assert.True(big == null); // closed
        Assert.True(story.winView.activeSelf);
        Assert.Empty(EngineLoop.exceptions);
    }

    /// <summary>The program ends and starts again on the save it left.</summary>
    void Restart()
    {
        // The save string is read before EngineLoop.Reset and written back after it, so the
        // rebuilt scene loads the save the test left.
        var save = PlayerPrefs.GetString("SaveData");
        EngineLoop.Reset();
        PlayerPrefs.SetString("SaveData", save);
        // offlineView is static; clearing it means the checks see the view the new scene makes.
        UILogin.offlineView = null;
        manager = MainScene.Build();
        Run(1f);
    }

    [Fact] // J42: quitting records the time the next start rewards from
    public void QuitRecordsTheTimeAwayFromNow()
    {
        MainData.role.prevTimeTick = (float)(GameUtil.SystemTime() - 2 * 86400); // a reward of 2 were the time not recorded
        MainData.SaveGame();
        // Quitting must record the current time: after the restart prevTimeTick is within 1000 s
        // of now and no offline reward shows.
        Application.Quit();
        Restart();
        Assert.True(GameUtil.SystemTime() - MainData.role.prevTimeTick < 1000);
        Assert.False(UILogin.offlineView.view.activeSelf);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void J42_OfflineRewardFromTimeAwayThenDoubleByAd()
    {
        // restart with a save whose last tick lies two days back: 2 reward periods of 60000 s
        MainData.role.prevTimeTick = (float)(GameUtil.SystemTime() - 2 * 86400);
        MainData.SaveGame();
        Restart();

        var off = UILogin.offlineView;
        Assert.True(off.view.activeSelf);
        Assert.Equal("x2", off.rmbNum.text);
        int rmb = MainData.role.rmb;
        SDK.Instance.SetDebug(SDK.Type.suc);
        Press(off, "BtnDouble");
        SDK.Instance.SetDebug(SDK.Type.none);
        // Two periods show as x2, and doubling through the ad pays 4 in all.
        Assert.Equal(rmb + 4, MainData.role.rmb);
        Assert.False(off.view.activeSelf);
        Assert.True(GameUtil.SystemTime() - MainData.role.prevTimeTick < 1000);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void J43_OneAdAtATimeUntilTheSdkAnswers()
    {
        var ad = OpenADShop();
        int rmb = MainData.role.rmb;
        Press(ad, "BtnADVideo"); // SDK "none": no answer, the lock stays
        // The request stays open while the SDK gives no answer.
        Assert.True(SDKInterface.isLocked);
        SDK.Instance.SetDebug(SDK.Type.suc);
        Press(ad, "BtnADStatic"); // ignored while locked
        Assert.Equal(rmb, MainData.role.rmb);

        // the native answer arrives through SDKReciver: "no ad" shows a dialog and unlocks
        SDKReciver.instance.Result("{\"code\":0}");
        Assert.False(SDKInterface.isLocked);
        Assert.Equal(Lng.GetText("没有广告"), Dialog().context.text);
        CloseDialog();
        // Code -1 also unlocks, this time showing the 网络不稳定 text.
        SDKReciver.instance.Result("{\"code\":-1}");
        Assert.Equal(Lng.GetText("网络不稳定"), Dialog().context.text);
        CloseDialog();

        // Once unlocked, the static ad answered with suc pays 50.
        Press(ad, "BtnADStatic");
        Assert.Equal(rmb + 50, MainData.role.rmb);
        CloseDialog();

        // a failed ad unlocks and shows the SDK's text under "提示"
        SDK.Instance.SetDebug(SDK.Type.fail);
        Press(ad, "BtnADStatic");
        SDK.Instance.SetDebug(SDK.Type.none);
        // A failed ad unlocks at once and pays nothing.
        Assert.False(SDKInterface.isLocked);
        Assert.Equal(Lng.GetText("提示"), Dialog().title.text);
        Assert.Equal(rmb + 50, MainData.role.rmb);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact] // J43
    public void NativeSuccessResultPaysThePendingAdAndUnlocks()
    {
        var ad = OpenADShop();
        int rmb = MainData.role.rmb;
        Press(ad, "BtnADVideo"); // SDK "none": the ad waits for the native answer
        // Code 2 from the native side pays the waiting video ad (100) and unlocks.
        SDKReciver.instance.Result("{\"code\":2}");
        Run(0.5f);
        Assert.False(SDKInterface.isLocked);
        Assert.Equal(rmb + 100, MainData.role.rmb);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void J49_SdkCallsAnswerAsSetDebugSays()
    {
        var got = new List<string>();
        // Each callback records ok or fail together with the tag passed in, so the list shows both
        // the order and the outcome of the calls.
        var cb = new SdkCallBack(s => got.Add("ok:" + s), s => got.Add("fail:" + s));
        SDK.Instance.Init(cb, "init");
        SDK.Instance.CallPay("goodsid=1009", cb, "pay");
        Assert.Empty(got); // none: no answer

        SDK.Instance.SetDebug(SDK.Type.suc);
        SDK.Instance.Login(cb, "login");
        SDK.Instance.U3dToSdk(1004, null, cb, "ad");
        SDK.Instance.SetDebug(SDK.Type.fail);
        SDK.Instance.Logout(cb, "logout");
        SDK.Instance.CallPay("goodsid=1013", cb, "pay");
        SDK.Instance.SetDebug(SDK.Type.none);
        // Only the four calls made under suc or fail answer, in the order they were made.
        Assert.Equal(new[] { "ok:login", "ok:ad", "fail:logout", "fail:pay" }, got);

        // ExitApp is called only to check that it throws nothing.
        SDK.Instance.ExitApp();
        Assert.Empty(EngineLoop.exceptions);
    }
}
