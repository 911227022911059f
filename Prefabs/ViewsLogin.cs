// Prefab builders: the title screen (UILogin) with its mode cards, language panel and debug panel.
using UnityEngine;
using UnityEngine.UI;

public static partial class Views
{
    public static UILogin Login(UIManager uiManager)
    {
        var ui = Screen<UILogin>();
        var tr = ui.transform;
        ui.uiManager = uiManager;
        var anim = ui.gameObject.AddComponent<UILogin_Anim>();

        // The string "true" reaches SetSelectMode through PersistentCall.Parse, which takes only
        // "1" or "true" in any case as true for a bool parameter.
        Btn("BtnStart", tr, "开始游戏", ui, "SetSelectMode", "true");
        Btn("BtnShop", tr, "商店", ui, "ShowShop");
        Btn("BtnAchievement", tr, "成就", ui, "ShowAchievement");
        Btn("BtnLanguage", tr, "语言", ui, "SetSelectLng", "true");
        // With a null key no caption is made under the button.
        Btn("BtnDebug", tr, null, ui, "ShowDebug");

        // The three mode cards: story, tournament, endless.
        ui.selectMode = Panel("SelectMode", tr, false);
        var st = ui.selectMode.transform;
        string[] modes = { "故事模式", "锦标赛", "无尽模式" };
        anim.cards = new GameObject[modes.Length];
        for (int i = 0; i < modes.Length; i++)
            anim.cards[i] = Btn("Card" + (i + 1), st, modes[i], ui, "SelectMode", (i + 1).ToString()).gameObject;
        Btn("BtnBack", st, "返回", ui, "SetSelectMode", "false");

        // Language panel: each button sets its language and closes the panel.
        ui.selectLng = Panel("SelectLng", tr, false);
        var lt = ui.selectLng.transform;
        string[,] lngs = { { "cn", "中文" }, { "en", "English" } };
        for (int i = 0; i < lngs.GetLength(0); i++)
        {
            // The language's own name is given straight to PrefabUtil.Btn rather than made with
            // Cap.
            var b = PrefabUtil.Btn("Btn_" + lngs[i, 0], lt, lngs[i, 1]);
            Call(b.gameObject, ui, "SetLng", lngs[i, 0]);
            // Two PersistentCall components on one button each add their own onClick listener in
            // Awake, so one click both sets the language and closes the panel.
            Call(b.gameObject, ui, "SetSelectLng", "false");
        }
        BtnHide("BtnClose", lt, ui.selectLng);

        // Debug panel.
        var dbg = Sub<UILogin_ViewDebug>("ViewDebug", tr, false);
        ui.viewDebug = dbg.gameObject;
        // The debug buttons call the UILogin_ViewDebug component, not the screen.
        Btn("BtnGet10WRMB", dbg.transform, "10万钻石", dbg, "Get10WRMB");
        Btn("BtnRMBClear", dbg.transform, "钻石清零", dbg, "RMBClear");
        Btn("BtnClearSaveData", dbg.transform, "清除存档", dbg, "ClearSaveData");
        Btn("BtnClose", dbg.transform, "关闭", dbg, "CloseUI");
        return ui;
    }
}
