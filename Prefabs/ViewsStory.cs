// Prefab builders: the story screen (UIStory) with its save slots, difficulty view, campaign map of
// 20 points, intro pictures, win and fail views.
using UnityEngine;
using UnityEngine.UI;

public static partial class Views
{
    public const int StoryMapPoints = 20;

    public static UIStory Story(GBattle gb)
    {
        var ui = Screen<UIStory>();
        var tr = ui.transform;
        ui.gb = gb;
        // UIStory_Anim gets the three save cards and the difficulty view.
        var anim = ui.gameObject.AddComponent<UIStory_Anim>();
        ui.BGView = Panel("BGView", tr);

        // Save slots: three cards; the load view writes each card's title and time.
        var load = Sub<UIStory_LoadView>("LoadView", tr, false);
        ui.loadView = load;
        // titles[i] and times[i] are the same Text objects as card i's txtGameTitle and
        // txtGameTime.
        load.titles = new Text[3];
        load.times = new Text[3];
        anim.cards = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            var card = Sub<UIStory_SaveCard>("SaveCard" + (i + 1), load.transform);
            card.slotIdx = i;
            // imgBG is the Image that Sub gave the card; bgs holds three blank sprites for it.
            card.imgBG = card.GetComponent<Image>();
            card.bgs = PrefabUtil.Blanks("SaveCardBG", 3);
            card.btnNewGame = Btn("BtnNewGame", card.transform, "新游戏", card, "NewGame").gameObject;
            card.loadGameView = Panel("LoadGameView", card.transform);
            var lg = card.loadGameView.transform;
            card.txtGameTitle = load.titles[i] = Txt("TxtGameTitle", lg);
            card.txtGameTime = load.times[i] = Txt("TxtGameTime", lg);
            Btn("BtnStartGame", lg, "继续游戏", card, "StartGame");
            var del = Btn("BtnDelete", lg, "删除", card, "DeleteSaveData");
            // Delete holds two calls, card.DeleteSaveData and load.UpdateView, each a listener of
            // its own, so one click runs both.
            Call(del.gameObject, load, "UpdateView");
            anim.cards[i] = card.gameObject;
        }
        Btn("BtnBack", load.transform, "返回", ui, "BackToLoginUI");

        // Difficulty.
        ui.diffView = anim.diffView = Panel("DiffView", tr, false);
        var dt = ui.diffView.transform;
        // NewStory gets 1, 2 or 3.
        Btn("BtnEasy", dt, "简单", ui, "NewStory", "1");
        Btn("BtnHard", dt, "困难", ui, "NewStory", "2");
        Btn("BtnCrazy", dt, "疯狂", ui, "NewStory", "3");
        Btn("BtnBack", dt, "返回", ui, "BackToLoginUI");

        // Campaign map: point i launches scene i + 1; child 0 of each point is its button.
        ui.mapView = Panel("MapView", tr, false);
        var mt = ui.mapView.transform;
        ui.mapRoot = PrefabUtil.UI("MapRoot", mt).transform;
        for (int i = 0; i < StoryMapPoints; i++)
        {
            var p = PrefabUtil.UI("Point" + (i + 1), ui.mapRoot);
            // x = -600 + 60·i runs from -600 for Point1 to 540 for Point20; y cycles through 0,
            // 60, 120, 180 as i % 4.
            p.transform.localPosition = new Vector3(-600 + i * 60, (i % 4) * 60, 0);
            // btnPoint is created first, which makes it child 0; ChangeScene gets the 0-based i
            // while the label shows i + 1.
            Btn("btnPoint", p.transform, null, ui, "ChangeScene", i.ToString());
            Img("imgFlag", p.transform);
            Img("imgSword", p.transform);
            Txt("SkllName", p.transform, (i + 1).ToString());
        }
        // CreateBattle gets -1 here, unlike the points' 0 to 19.
        Btn("BtnFight", mt, "出战", ui, "CreateBattle", "-1");
        Btn("BtnUpgrade", mt, "升级", ui, "ShowUpgrade");
        Btn("BtnShop", mt, "商店", ui, "ShowShop");
        Btn("BtnBack", mt, "返回", ui, "BackToLoginUI");
        Cap("LblRMB", mt, "钻石");
        ui.txtRMB = Txt("TxtRMB", mt);
        Cap("LblSKL", mt, "技能点");
        ui.txtSKL = Txt("TxtSKL", mt);

        // Win view.
        ui.winView = Panel("WinView", tr, false);
        var wt = ui.winView.transform;
        Cap("Title", wt, "胜利");
        ui.txtWin = Txt("TxtWin", wt);
        ui.tUnlock = Txt("TxtUnlock", wt);
        ui.txtRMB2 = Txt("TxtRMB2", wt);
        ui.txtTime = Txt("TxtTime", wt);
        ui.imgSlider = Img("ImgSlider", wt);
        ui.btnDouble = Btn("BtnDouble", wt, "双倍奖励", ui, "WinDouble").gameObject;
        var big = BigADReward("BigADReward", wt, false);
        ui.btnBigReward = Btn("BtnBigReward", wt, "超级大奖", big.gameObject, "SetActive", "true").gameObject;
        // TxtBigReward is added under the button after its caption.
        ui.txtBigReward = Txt("TxtBigReward", ui.btnBigReward.transform);
        // Moving the nested reward panel last puts it after BtnBigReward; BtnOK is added
        // afterwards, so it still follows the panel in sibling order.
        big.transform.SetAsLastSibling();
        Btn("BtnOK", wt, "确定", ui, "WinOK");

        // Fail view.
        ui.failView = Panel("FailView", tr, false);
        var ft = ui.failView.transform;
        Cap("Title", ft, "失败");
        ui.txtFail = Txt("TxtFail", ft);
        Btn("BtnOK", ft, "确定", ui, "FailOK");

        // The intro view is built last, so it is the screen's last child and draws over the other
        // views; three pictures here.
        ui.storyView = StoryView(tr, 3);
        return ui;
    }

    /// <summary>The intro pictures (inactive until Play); a tap anywhere steps on.</summary>
    static UIStory_StoryView StoryView(Transform parent, int pics)
    {
        var sv = Sub<UIStory_StoryView>("StoryView", parent, false);
        sv.pics = PrefabUtil.Blanks("StoryPic", pics);
        sv.img = Img("Img", sv.transform);
        // The first picture is shown from the start, so the count must be at least one; the
        // callers pass 2 or 3.
        sv.img.sprite = sv.pics[0];
        Btn("BtnNext", sv.transform, "继续", sv, "Next");
        return sv;
    }
}
