// Prefab builders: the upgrade screen (UIUpgrade) with a cell per job, the unit avatars and the
// skill toggles (0 the roadblock, 1..15 the skills of 技能).
using System;
using UnityEngine;
using UnityEngine.UI;

public static partial class Views
{
    /// <summary>units[i] is the avatar of unit id i (0 the roadblock, 8 the base), named as that unit's displays are (its skinName).</summary>
    static readonly string[] upgradeJobs = { "路障", "矿工", "剑士", "射手", "斯巴达", "法师", "巨人", "医生", "基地" };
    static readonly string[] upgradeArmatures = { "Roadblock", "Miner", "Swordwrath", "Archidon", "Spearton", "Magikill", "Giant", "Pastor", "Tower" };

    public static UIUpgrade Upgrade()
    {
        var ui = Screen<UIUpgrade>();
        var tr = ui.transform;
        Cap("LblPoints", tr, "技能点");
        ui.lSklP = Txt("TxtPoints", tr);

        // Cell template (one clone per job) with its button template (one clone per skill).
        var cells = PrefabUtil.UI("Cells", tr).transform;
        var cell = Sub<UIUpgrade_Cell>("Cell", cells, false);
        cell.title = Txt("Title", cell.transform);
        var btns = PrefabUtil.UI("Btns", cell.transform).transform;
        cell.btnSeed = PrefabUtil.Btn("BtnSkl", btns, "", false);
        ui.cell = cell;

        var avatars = PrefabUtil.UI("Units", tr).transform;
        ui.units = new System.Collections.Generic.List<GameObject>();
        for (int i = 0; i < upgradeJobs.Length; i++)
        {
            var av = Sub<UIUpgrade_Avatar>("Unit" + i, avatars);
            av.职业 = upgradeJobs[i];
            // The slots each unit class sets for the same skills (GMiner, GSwordman, GArcher, GSparta, GWizard, GTower).
            switch (i)
            {
                case 1: Gear(av, 技能.矿工_搞, "武器", 技能.矿工_包, "布袋"); break;
                case 2: Gear(av, 技能.剑士_剑, "武器", 技能.剑士_头盔, "头盔"); break;
                case 3: Gear(av, 技能.弓手_弓, "箭袋", 技能.弓手_弓, "武器"); break;
                case 4: Gear(av, 技能.矛兵_头盔, "头盔", 技能.矛兵_盾, "盾", 技能.矛兵_矛, "武器"); break;
                case 5: Gear(av, 技能.法师_召唤, "头盔", 技能.法师_杖, "武器"); break;
                case 8: Gear(av, 技能.基地_产出, "皇冠"); break;
            }
            Armature(upgradeArmatures[i], av.transform);
            ui.units.Add(av.gameObject);
        }

        // Skill toggles, each with its level bar ImgLv.
        var skls = PrefabUtil.UI("Skills", tr).transform;
        ui.skls = new System.Collections.Generic.List<Toggle>();
        for (int i = 0; i <= 15; i++)
        {
            var t = Tgl("Skl" + i, skls);
            Txt("Name", t.transform, i == 0 ? "路障" : ((技能)i).ToString());
            Img("ImgLv", t.transform).fillAmount = 0;
            Call(t.gameObject, ui, "OnValueChanged");
            ui.skls.Add(t);
        }
        ui.textDesc = Txt("TextDesc", tr);
        Btn("BtnUpgrade", tr, "升级", ui, "SklLvUp");
        Btn("BtnReady", tr, "准备就绪", ui, "BtnReady");
        Btn("BtnShop", tr, "商店", ui, "ShowShop");

        ui.alert = Panel("Alert", tr, false);
        Cap("Text", ui.alert.transform, "还有技能点没有使用，确定要离开吗？");
        Btn("BtnGo", ui.alert.transform, "确定", ui, "CloseUI");
        Btn("BtnCancel", ui.alert.transform, "取消", ui, "BtnAlertCancel");
        return ui;
    }

    static void Gear(UIUpgrade_Avatar av, 技能 skl1, string part1, 技能 skl2 = 技能.矿工_包, string part2 = "", 技能 skl3 = 技能.矿工_包, string part3 = "")
    {
        av.位置1 = skl1;
        av.部位1 = part1;
        av.位置2 = skl2;
        av.部位2 = part2;
        av.位置3 = skl3;
        av.部位3 = part3;
    }
}
