// Prefab builder for the UIBattle screen: HUD labels, build and item buttons, the buff cell, the
// army order buttons, the pause/alert/dialog/endless views, the tutorial view and the direct-control
// panel. Buttons and toggles hold their persistent calls (PersistentCall, as the screen builders do):
// targets are inside this prefab, so clones call their own copies. Not wired here: the item buttons
// (btnSeed clones, wired by UIBattle.InitUI). The held skill buttons hold their pointer-down/up
// calls (BtnAtk_Touch, BtnMine_Touch, BtnBlock_Touch) as well.
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static partial class BattlePrefabs
{
    public static UIBattle BuildUIBattle(GBattle gb)
    {
        var ui = PrefabUtil.Add<UIBattle>("UIBattle", null, false);
        var t = ui.transform;

        ui.lMoney = PrefabUtil.Label("lMoney", t);
        ui.lPeople = PrefabUtil.Label("lPeople", t);
        ui.lPopText = PrefabUtil.Label("lPopText", t);
        ui.sprites = PrefabUtil.Blanks("unitBtn_", 85); // indexed by unit id (单位, up to 84)

        // Build buttons: the template (UnitBuilding; its cancel button CancelBuild) is cloned per unit
        // as BtnCreateUnit_<i>. The first Text under it shows the cost.
        var units = PrefabUtil.UI("Units", t).transform;
        var bah = PrefabUtil.Img("BtnCreateUnit", units).gameObject.AddComponent<UIBattle_BtnAddHuman>();
        PrefabUtil.Label("Cost", bah.transform);
        bah.btn = bah.gameObject.AddComponent<Button>();
        bah.bg = bah.GetComponent<Image>();
        bah.btnP = PrefabUtil.Img("Progress", bah.transform);
        bah.tCount = PrefabUtil.Label("Count", bah.transform);
        bah.btnCancel = PrefabUtil.Btn("BtnCancel", bah.transform);
        Call(bah.btn, bah, "UnitBuilding");
        Call(bah.btnCancel, bah, "CancelBuild");
        ui.btnCreateUnit = bah;

        // Army orders: the battle template's ChangeAIMode 0 (defend), 1 (stand by), 2 (attack), which
        // acts on the running battle (GBattle.instance).
        Call(PrefabUtil.Btn("BtnDef", t), gb, "ChangeAIMode", "0");
        Call(PrefabUtil.Btn("BtnIdle", t), gb, "ChangeAIMode", "1");
        Call(PrefabUtil.Btn("BtnAttack", t), gb, "ChangeAIMode", "2");
        Call(PrefabUtil.Btn("BtnPause", t), ui, "ShowViewPause");
        Call(PrefabUtil.Btn("BtnShop", t), ui, "OpenShop");

        // Items: btnShowItems (ShowItems) opens btnItemList by scaling it from x 0 to 1.
        Call(PrefabUtil.Btn("btnShowItems", t), ui, "ShowItems");
        var list = PrefabUtil.UI("btnItemList", t);
        list.transform.localScale = new Vector3(0, 1, 1);
        var show = list.AddComponent<DOTweenAnimation>();
        show.animationType = DOTweenAnimationType.Scale;
        show.endValueV3 = Vector3.one;
        show.duration = 0.2f;
        show.autoPlay = false;
        show.autoKill = false;
        ui.animShow = show;
        ui.btnSeed = PrefabUtil.Btn("Item", list.transform, "0"); // cloned per item as Item_<id>

        var buffs = PrefabUtil.UI("Buffs", t).transform;
        var ibc = UIAdd<ItemBuffCell>("ItemBuffCell", buffs, false);
        ibc.icon = PrefabUtil.Img("icon", ibc.transform);
        ibc.mark = PrefabUtil.Img("mark", ibc.transform);
        ibc.text = PrefabUtil.Label("text", ibc.transform);
        ui.ibc = ibc;

        ui.userInterface = BuildUserInterface(t);

        ui.startDesc = PrefabUtil.Img("StartDesc", t, false).gameObject;
        ui.startDescText = PrefabUtil.Label("Text", ui.startDesc.transform);
        Call(PrefabUtil.Btn("BtnStart", ui.startDesc.transform), ui, "HideStartDesc");

        ui.viewPause = BuildViewPause(t);
        ui.viewAlert = UIAdd<UIBattle_ViewAlert>("ViewAlert", t);
        ui.viewAlert.txtDesc = PrefabUtil.Label("txtDesc", ui.viewAlert.transform);
        Call(PrefabUtil.Btn("BtnOk", ui.viewAlert.transform), ui.viewAlert, "OnOk");
        Call(PrefabUtil.Btn("BtnCancel", ui.viewAlert.transform), ui.viewAlert, "OnCancel");
        ui.viewDialog = UIAdd<UIBattle_ViewPopDialog>("ViewPopDialog", t);
        ui.viewDialog.imgIcon = PrefabUtil.Img("imgIcon", ui.viewDialog.transform);
        ui.viewDialog.popText = PrefabUtil.Label("popText", ui.viewDialog.transform);
        Call(PrefabUtil.Btn("BtnOK", ui.viewDialog.transform), ui.viewDialog, "BtnOK");
        ui.viewEndless = UIAdd<UIBattle_ViewEndless>("ViewEndless", t);
        var cell = PrefabUtil.Img("Cell", ui.viewEndless.transform, false);
        PrefabUtil.Label("Text", cell.transform);
        ui.viewEndless.cellSeed = cell.gameObject;
        Call(PrefabUtil.Btn("BtnClose", ui.viewEndless.transform), ui.viewEndless, "CloseUI");

        BuildViewGuide(t);

        ui.blackMark = PrefabUtil.Img("BlackMark", t);
        ui.lockScreen = PrefabUtil.Img("LockScreen", t).gameObject;
        return ui;
    }

    static UIBattle_ViewPause BuildViewPause(Transform parent)
    {
        var v = UIAdd<UIBattle_ViewPause>("ViewPause", parent);
        // Both toggles: OnChangeToggle (it reads both values).
        v.togBGM = PrefabUtil.Add<Toggle>("togBGM", v.transform);
        v.togBGM.isOn = true;
        Call(v.togBGM, v, "OnChangeToggle");
        v.togSOUND = PrefabUtil.Add<Toggle>("togSOUND", v.transform);
        v.togSOUND.isOn = true;
        Call(v.togSOUND, v, "OnChangeToggle");
        v.btnsStory = PrefabUtil.UI("btnsStory", v.transform);
        Call(PrefabUtil.Btn("BtnBack", v.btnsStory.transform), v, "BackGame");
        Call(PrefabUtil.Btn("BtnRestart", v.btnsStory.transform), v, "RestartGame");
        Call(PrefabUtil.Btn("BtnExit", v.btnsStory.transform), v, "ExitSaveGame");
        v.btnsMatch = PrefabUtil.UI("btnsMatch", v.transform);
        Call(PrefabUtil.Btn("BtnBack", v.btnsMatch.transform), v, "BackGame");
        Call(PrefabUtil.Btn("BtnGiveUp", v.btnsMatch.transform), v, "FailGame");
        v.btnsEndless = PrefabUtil.UI("btnsEndless", v.transform);
        Call(PrefabUtil.Btn("BtnBack", v.btnsEndless.transform), v, "BackGame");
        Call(PrefabUtil.Btn("BtnExit", v.btnsEndless.transform), v, "ExitSaveGame");
        return v;
    }

    static void BuildViewGuide(Transform parent)
    {
        var g = UIAdd<UIBattle_ViewGuide>("ViewGuide", parent);
        g.table = PrefabUtil.Img("table", g.transform, false).gameObject;
        g.txtDialog = PrefabUtil.Label("txtDialog", g.table.transform);
        g.arrow = PrefabUtil.Img("arrow", g.transform, false).gameObject;
        var move = UIAdd<Guide_MoveScreen>("guideMoveScreen", g.transform, false);
        move.hand = PrefabUtil.Img("hand", move.transform).gameObject;
        g.guideMoveScreen = move.gameObject;
        Call(PrefabUtil.Btn("BtnPass", g.table.transform), g, "BtnPassGuide");
    }

    /// <summary>The direct-control panel: skill buttons (each with an "Image" cooldown child), the joystick and the drag-to-shoot pad.</summary>
    static UIBattle_UserInterface BuildUserInterface(Transform parent)
    {
        var u = UIAdd<UIBattle_UserInterface>("UserInterface", parent, false);
        var t = u.transform;
        // A click calls the *_OnClick method; the held (pointer-down/up) calls are method lines.
        u.btnClose = PrefabUtil.Btn("BtnClose", t);
        Call(u.btnClose, u, "CloseUserInterface");
        u.btnAtk = SkillButton("BtnAtk", t, u, "BtnAtk_OnClick");
        Held(u.btnAtk, u, "BtnAtk_Touch");
        u.btnMine = SkillButton("BtnMine", t, u, "BtnMine_OnClick");
        Held(u.btnMine, u, "BtnMine_Touch");
        u.btnBlock = SkillButton("BtnBlock", t, null, null);
        Held(u.btnBlock, u, "BtnBlock_Touch");
        u.btnJump = SkillButton("BtnJump", t, u, "BtnJump_OnClick");
        u.btnSummon = SkillButton("BtnSummon", t, u, "BtnSummon_OnClick");
        u.btnThrowSpear = SkillButton("BtnThrowSpear", t, u, "BtnThrowSpear_OnClick");
        u.btnShutdown = SkillButton("BtnShutdown", t, u, "BtnShutdown_OnClick");

        var shoot = UIAdd<UIBattle_TouchShootArrow>("BtnShootArrow", t);
        ((RectTransform)shoot.transform).sizeDelta = new Vector2(1280, 720);
        shoot.gameObject.AddComponent<Image>(); // what the pointer hits: OnMouseDown/Drag/Up
        shoot.imgLine = PrefabUtil.Img("imgLine", shoot.transform, false);
        u.btnShootArrow = shoot.gameObject;

        var pad = PrefabUtil.Img("TouchPad", t);
        ((RectTransform)pad.transform).sizeDelta = new Vector2(300, 300);
        pad.transform.localPosition = new Vector3(-480, -200, 0);
        u.itr = pad.gameObject.AddComponent<ImageTouchReciver>();
        u.itr.touchCenter = PrefabUtil.Img("touchCenter", pad.transform).gameObject;
        return u;
    }

    /// <summary>A UI object (RectTransform) holding component T.</summary>
    static T UIAdd<T>(string name, Transform parent, bool active = true) where T : Component
    {
        return PrefabUtil.UI(name, parent, active).AddComponent<T>();
    }

    static Button SkillButton(string name, Transform parent, Object target, string method)
    {
        var b = PrefabUtil.Btn(name, parent);
        var cd = PrefabUtil.Img("Image", b.transform);
        cd.fillAmount = 0;
        if (target != null) Call(b, target, method);
        return b;
    }

    /// <summary>A held button's pointer-down and pointer-up calls, method(true) and method(false).</summary>
    static void Held(Selectable s, Object target, string method)
    {
        PersistentCall.Add<PointerCall>(s.gameObject, target, method, "true");
        PersistentCall.Add<PointerCall>(s.gameObject, target, method, "false");
    }

    /// <summary>The persistent call a prefab button or toggle holds: target.method(args).</summary>
    static void Call(Selectable s, Object target, string method, params string[] args)
    {
        PersistentCall.Add<PersistentCall>(s.gameObject, target, method, args);
    }
}
