// Prefab builders: the endless screen (UIEndless) with its next-floor view, intro pictures, win and
// fail views.
using UnityEngine;
using UnityEngine.UI;

public static partial class Views
{
    public static UIEndless Endless(GBattle gb)
    {
        var ui = Screen<UIEndless>();
        var tr = ui.transform;
        ui.gb = gb;

        var nd = Sub<UIEndless_NextDay>("NextDayView", tr, false);
        ui.nextDayView = nd;
        nd.txtKill = Txt("TxtKill", nd.transform);
        nd.txtPassDay = Txt("TxtPassDay", nd.transform);
        nd.viewLoad = Panel("ViewLoad", nd.transform);
        var lt = nd.viewLoad.transform;
        nd.txtNextDay = Txt("TxtNextDay", lt);
        // The buttons name their UIEndless methods only as strings, so a missing or renamed method
        // shows up only on a click, as a MissingMethodException from PersistentCall.Invoke.
        Btn("BtnNextDay", lt, "进入下一层", ui, "NextDay");
        Btn("BtnUpgrade", lt, "升级", ui, "NextDayWithUpgrade");
        Btn("BtnRestart", lt, "重新开始", ui, "RestartEndless");
        Btn("BtnBack", lt, "返回", ui, "BackToLoginUI");
        // ViewWin carries its own BtnNextDay calling NextDay, as ViewLoad does, so either panel
        // can move on to the next floor.
        nd.viewWin = Panel("ViewWin", nd.transform);
        nd.txtNextDay2 = Txt("TxtNextDay2", nd.viewWin.transform);
        Btn("BtnNextDay", nd.viewWin.transform, "进入下一层", ui, "NextDay");

        // Two intro pictures here, where the story screen passes three; this view is built before
        // the win and fail views, so they follow it in sibling order.
        ui.storyView = StoryView(tr, 2);
        ui.winView = MatchWinView(tr);

        ui.failView = Panel("FailView", tr, false);
        var ft = ui.failView.transform;
        Cap("Title", ft, "失败");
        ui.failDay = Txt("TxtFailDay", ft);
        ui.failKill = Txt("TxtFailKill", ft);
        // This restart calls NewEndless, whereas the next-day view's BtnRestart calls
        // RestartEndless.
        Btn("BtnRestart", ft, "重新开始", ui, "NewEndless");
        Btn("BtnBack", ft, "返回", ui, "BackToLoginUI");
        return ui;
    }
}
