// Prefab builders: the shop (UIShop), the AD shop (UIADShop, also nested in the shop behind
// BtnADShop), the big AD reward (UIBigADReward, also nested in the story and tournament win views
// behind BtnBigReward) and the offline reward (UIOfflineReward).
using DragonBones;
using UnityEngine;
using UnityEngine.UI;

public static partial class Views
{
    public const int ShopCells = 9;

    public static UIShop Shop()
    {
        var ui = Screen<UIShop>();
        var tr = ui.transform;
        Cap("LblRMB", tr, "钻石");
        ui.lrmb = Txt("TxtRMB", tr);
        ui.txtItemDesc = Txt("TxtItemDesc", tr);
        var content = PrefabUtil.UI("Items", tr).transform;
        ui.cells = new UIShop_Cell[ShopCells];
        for (int i = 0; i < ShopCells; i++)
        {
            var t = Tgl("Item" + (i + 1), content);
            Call(t.gameObject, ui, "OnSelectItem");
            var c = ui.cells[i] = t.gameObject.AddComponent<UIShop_Cell>();
            Img("Icon", t.transform);
            c.txtCost = Txt("TxtCost", t.transform);
            c.txtNum = Txt("TxtNum", t.transform);
            Btn("BtnCellBuy", t.transform, "购买", c, "Buy");
        }
        Btn("BtnBuy", tr, "购买", ui, "BuySelItem");
        Btn("BtnClose", tr, "返回", ui, "CloseUI");
        var ad = ADShop("ADShop", tr, false);
        Btn("BtnADShop", tr, "获取钻石", ad.gameObject, "SetActive", "true");
        ad.transform.SetAsLastSibling();
        return ui;
    }

    /// <summary>The AD shop: two ad offers with their daily counts and five diamond packs.</summary>
    public static UIADShop ADShop(string name, Transform parent, bool active)
    {
        var ui = Sub<UIADShop>(name, parent, active);
        var tr = ui.transform;
        ui.vCount = Txt("TxtVCount", tr);
        ui.sCount = Txt("TxtSCount", tr);
        ui.nowsup = Txt("TxtNowSup", tr);
        ui.nextsup = Txt("TxtNextSup", tr);
        Btn("BtnADVideo", tr, "观看视频", ui, "ADVideo");
        Btn("BtnADStatic", tr, "观看图文", ui, "ADStatic");
        foreach (var n in new[] { 6, 30, 68, 128, 328 })
            Btn("BtnBuy" + n, tr, "¥" + n, ui, "BtnBuy", n.ToString());
        ui.btnEndlessRMBBuy = Panel("BtnEndlessRMBBuy", tr, false);
        ui.labelEndlessSlotout = Panel("LabelEndlessSlotout", tr, false);
        BtnHide("BtnClose", tr, ui.gameObject, "返回");
        return ui;
    }

    /// <summary>A UI child "Armature" showing the DragonBones armature armatureName.</summary>
    static UnityArmatureComponent Armature(string armatureName, Transform parent)
    {
        var a = PrefabUtil.UI("Armature", parent).AddComponent<UnityArmatureComponent>();
        a.armatureName = armatureName;
        return a;
    }

    /// <summary>The big AD reward: an ad button, the slot machine armature, the reward and OK.</summary>
    public static UIBigADReward BigADReward(string name, Transform parent, bool active)
    {
        var ui = Sub<UIBigADReward>(name, parent, active);
        var tr = ui.transform;
        ui.anim = Armature("SlotMachine", tr);
        ui.btnAD = Btn("BtnAD", tr, "观看广告", ui, "OnAD").gameObject;
        ui.titleX = Txt("TitleX", tr);
        // OK pays through the callbacks UIStory and UIMatch hand their nested panels (SetData), then closes it.
        ui.btnOK = Btn("BtnOK", tr, "确定", ui, "BtnClose").gameObject;
        BtnHide("BtnClose", tr, ui.gameObject, "返回");
        return ui;
    }

    public static UIOfflineReward OfflineReward()
    {
        var ui = Screen<UIOfflineReward>();
        ui.view = Panel("View", ui.transform, false);
        var vt = ui.view.transform;
        Cap("Title", vt, "离线奖励");
        ui.rmbNum = Txt("TxtRMBNum", vt);
        var get = Btn("BtnGet", vt, "领取", ui, "GetReward");
        Call(get.gameObject, ui.view, "SetActive", "false");
        var dbl = Btn("BtnDouble", vt, "双倍领取", ui, "ShowAD");
        Call(dbl.gameObject, ui.view, "SetActive", "false");
        return ui;
    }
}
