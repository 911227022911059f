// Prefab builders: the tournament screen (UIMatch) with its difficulty, avatar, header, bracket
// map, VS, win, fail, cooldown and end views.
using UnityEngine;
using UnityEngine.UI;

public static partial class Views
{
    public const int MatchHeads = 6;

    public static UIMatch Match(GBattle gb)
    {
        var ui = Screen<UIMatch>();
        var tr = ui.transform;
        ui.gb = gb;

        ui.diffView = Panel("DiffView", tr, false);
        var dt = ui.diffView.transform;
        // SetDiff gets 1, 2 or 3 for the three difficulties.
        Btn("BtnEasy", dt, "普通", ui, "SetDiff", "1");
        Btn("BtnHard", dt, "困难", ui, "SetDiff", "2");
        Btn("BtnCrazy", dt, "疯狂", ui, "SetDiff", "3");
        Btn("BtnBack", dt, "返回", ui, "BackToLoginUI");

        // Avatar choice: one toggle per head, in head order.
        var sr = Sub<UIMatch_SelectRoleView>("SelectRoleView", tr, false);
        ui.selectRoleView = sr.gameObject;
        var heads = PrefabUtil.UI("Heads", sr.transform).transform;
        for (int i = 0; i < MatchHeads; i++)
        {
            // Tgl adds a ToggleGroup to Heads if it has none, with allowSwitchOff on, so all six
            // heads share one group.
            var t = Tgl("Head" + i, heads);
            // Head 1 starts on; its isOn is set before its PersistentCall is added, so no
            // ChangeRole call is made for it here.
            t.isOn = i == 1;
            // ChangeRole gets no args, so PersistentCall passes the toggle's value when ChangeRole
            // takes one bool; it runs on every change, so switching heads calls it for the head
            // turned off and for the one turned on.
            Call(t.gameObject, sr, "ChangeRole");
        }
        sr.txtRoleDesc = Txt("TxtRoleDesc", sr.transform);
        sr.txtUnlock = Txt("TxtUnlock", sr.transform);
        sr.btnOK = Btn("BtnOK", sr.transform, "确定", sr, "ChooseRole").gameObject;

        // Header: round, difficulty, head.
        var bv = Sub<UIMatch_BaseView>("BaseView", tr, false);
        ui.baseView = bv;
        bv.txtTurn = Txt("TxtTurn", bv.transform);
        bv.txtDiff = Txt("TxtDiff", bv.transform);
        bv.headIcon = Img("HeadIcon", bv.transform);
        Btn("BtnMap", bv.transform, "赛程", ui, "SetMap", "true");
        Btn("BtnVS", bv.transform, "下一场", ui, "ShowVSView");
        Btn("BtnBack", bv.transform, "返回", ui, "BackToLoginUI");

        // Bracket map inside a scroll view.
        var mv = Sub<UIMatch_MapView>("MapView", tr, false);
        ui.mapView = mv;
        var scroll = Sub<ScrollRect>("Scroll", mv.transform);
        scroll.viewport = PrefabUtil.UI("Viewport", scroll.transform).GetComponent<RectTransform>();
        // Viewport and Content are plain UI objects wired into the ScrollRect, and the bracket is
        // built inside Content so that it scrolls.
        scroll.content = PrefabUtil.UI("Content", scroll.viewport).GetComponent<RectTransform>();
        mv.content = scroll.content;
        // One UIMatchMap is held both by the map view and by the screen.
        mv.map = ui.uimap = MatchMap(scroll.content);
        Btn("BtnVS", mv.transform, "下一场", ui, "ShowVSView");
        Btn("BtnClose", mv.transform, "返回", ui, "SetMap", "false");

        var vs = Sub<UIMatch_VsView>("VsView", tr, false);
        ui.vsView = vs;
        // The VS cells are bracket cells 300 units left and right of centre, also held by the
        // screen as vsL and vsR.
        vs.vsL = ui.vsL = MatchCell("VsL", vs.transform, Vector3.left * 300);
        vs.vsR = ui.vsR = MatchCell("VsR", vs.transform, Vector3.right * 300);
        vs.txtTitle = Txt("TxtTitle", vs.transform);
        vs.txtDesc = Txt("TxtDesc", vs.transform);
        Btn("BtnFight", vs.transform, "开战", ui, "StartBattle");
        Btn("BtnBack", vs.transform, "返回", ui, "SetMap", "false");

        ui.winView = MatchWinView(tr);
        var big = BigADReward("BigADReward", ui.winView.transform, false);
        Btn("BtnBigReward", ui.winView.transform, "超级大奖", big.gameObject, "SetActive", "true");
        // The reward panel is created before its button; moving it to last sibling puts it after
        // BtnBigReward, so it draws over the rest of the win view.
        big.transform.SetAsLastSibling();

        var fv = Sub<UIMatch_FailView>("FailView", tr, false);
        ui.failView = fv;
        Cap("Title", fv.transform, "失败");
        // The fail view's buttons call its own component, not the screen.
        Btn("BtnContinue", fv.transform, "继续比赛", fv, "ContinueGame");
        Btn("BtnGiveUp", fv.transform, "放弃比赛", fv, "DeleteData");

        var cd = Sub<UIMatch_CooldownView>("CooldownView", tr, false);
        ui.cooldownView = cd;
        cd.txtCD = Txt("TxtCD", cd.transform);
        cd.slider = NewSlider("Slider", cd.transform);
        Btn("BtnPassTime", cd.transform, "跳过等待", cd, "PassTime");
        Btn("BtnBack", cd.transform, "返回", ui, "BackToLoginUI");

        var ev = Sub<UIMatch_EndView>("EndView", tr, false);
        ui.endView = ev;
        Cap("Title", ev.transform, "冠军");
        ev.icon = Img("Icon", ev.transform);
        ev.txtDiff = Txt("TxtDiff", ev.transform);
        ev.txtWinCount = Txt("TxtWinCount", ev.transform);
        Btn("BtnOK", ev.transform, "确定", ui, "BackToLoginUI");
        return ui;
    }

    /// <summary>The win view shared by the tournament and endless screens.</summary>
    static UIMatch_WinView MatchWinView(Transform parent)
    {
        // OK calls the win view's own BtnOKClicked, so the tournament and endless screens share
        // that handler.
        var wv = Sub<UIMatch_WinView>("WinView", parent, false);
        Cap("Title", wv.transform, "胜利");
        wv.txtWin = Txt("TxtWin", wv.transform);
        wv.txtRMB = Txt("TxtRMB", wv.transform);
        wv.txtTime = Txt("TxtTime", wv.transform);
        wv.imgSlider = Img("ImgSlider", wv.transform);
        Btn("BtnOK", wv.transform, "确定", wv, "BtnOKClicked");
        return wv;
    }

    /// <summary>The bracket: cells found by name, rounds of 16, 8, 4, 2 and the winner, left and right halves.</summary>
    static UIMatchMap MatchMap(Transform parent)
    {
        var map = Sub<UIMatchMap>("Map", parent);
        string[] rounds = { "16In8", "8In4", "4In2" };
        for (int r = 0; r < rounds.Length; r++)
        {
            // Cells per side: r = 0 gives 8, r = 1 gives 4, r = 2 gives 2.
            int n = 8 >> r;
            for (int i = 1; i <= n; i++)
            {
                // Columns step 200 inwards from x = ±700; y = (i - n/2)·80, so the eight 16In8
                // cells run from y = -240 to 320 and the two 4In2 cells sit at 0 and 80.
                MatchCell(rounds[r] + "L" + i, map.transform, new Vector3(-700 + r * 200, (i - n / 2f) * 80, 0));
                MatchCell(rounds[r] + "R" + i, map.transform, new Vector3(700 - r * 200, (i - n / 2f) * 80, 0));
            }
        }
        MatchCell("2In1L", map.transform, new Vector3(-100, 0, 0));
        MatchCell("2In1R", map.transform, new Vector3(100, 0, 0));
        // The final pair sits at x = ±100, with the winner cell, named Winer, above them at y =
        // 200.
        MatchCell("Winer", map.transform, new Vector3(0, 200, 0));
        return map;
    }

    static UIMatchMap_Cell MatchCell(string name, Transform parent, Vector3 pos)
    {
        var c = Sub<UIMatchMap_Cell>(name, parent);
        c.transform.localPosition = pos;
        // c.name here is the cell's Text member for the Name label; the GameObject keeps the name
        // passed to Sub, which the bracket cells go by.
        c.name = Txt("Name", c.transform);
        c.imgIcon = Img("Icon", c.transform);
        // Eff starts inactive.
        c.eff = Img("Eff", c.transform, false).gameObject;
        return c;
    }
}
