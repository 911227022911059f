// Prefab builders for the battle's actors: one unit prefab per job (GActorDict), the bases, the
// roadblock, the mine, the castle archer and the projectiles. Each holds its G* class, its
// DragonBones armature (named as in Resources/DragonBones/armatures.json) and a UITitle.
using DragonBones;
using UnityEngine;
using UnityEngine.UI;

public static partial class BattlePrefabs
{
    /// <summary>
    /// Fills GActorDict's two parallel lists, so Ids[i] is the job whose prefab is Units[i] and the
    /// order of the add calls sets each index. Nothing checks for a repeated job, so one would just
    /// add a second pair.
    /// </summary>
    static void BuildUnitPrefabs(GActorDict dict)
    {
        // Fresh lists drop any entries from an earlier build.
        dict.Ids = new System.Collections.Generic.List<int>();
        dict.Units = new System.Collections.Generic.List<GameObject>();
        System.Action<职业, GameObject> add = (job, go) => { dict.Ids.Add((int)job); dict.Units.Add(go); };

        add(职业.矿工, Unit<GMiner>("Miner", "Miner").gameObject);
        add(职业.剑士, Unit<GSwordman>("Swordman", "Swordwrath").gameObject);
        // The archer's arrow is built separately under assets, not under the archer, as every
        // BuildArrow result is.
        var archer = Unit<GArcher>("Archer", "Archidon");
        archer.arrow = BuildArrow("Arrow", true, false);
        add(职业.弓手, archer.gameObject);
        var sparta = Unit<GSparta>("Spearman", "Spearton");
        sparta.spear = BuildArrow("Spear", false, false);
        add(职业.矛兵, sparta.gameObject);
        add(职业.法师, Unit<GWizard>("Wizard", "Magikill").gameObject);
        add(职业.巨人, Unit<GGaint>("Giant", "Giant").gameObject);
        add(职业.医生, Unit<GPastor>("Pastor", "Pastor").gameObject);
        add(职业.基地, BuildTower("Tower", assets, true).gameObject);
        add(职业.矿, BuildMine());
        add(职业.召唤, Unit<GSummon_man>("Summon", "Summon").gameObject);
        add(职业.路障, BuildRoadblock("Roadblock", assets, true).gameObject);
        add(职业.普通僵尸, Unit<GZombie>("Zombie", "Zombie").gameObject);
        // The poison zombie shares the Zombie armature and differs only by its class and its
        // arrow, whose hasPoison is true.
        var poison = Unit<GZombie_Poison>("Zombie_Poison", "Zombie");
        poison.arrow = BuildArrow("PoisonArrow", true, true);
        add(职业.毒僵尸, poison.gameObject);
        add(职业.地底僵尸, Unit<GZombie_Underland>("Zombie_Underland", "Zombie").gameObject);
        add(职业.快跳僵尸, Unit<GZombie_Dog>("Zombie_Dog", "Zombie").gameObject);
        add(职业.重甲僵尸, Unit<GZombie_Sparda>("Zombie_Sparda", "Zombie").gameObject);
        var kai = Unit<GZombie_Wizard>("Zombie_Wizard", "Zombie");
        // Added directly rather than through BuildArrow, so this projectile gets no trail and no
        // GArrow flags.
        kai.eArrow = PrefabUtil.Add<GEnchantment_Arrow>("EnchantmentArrow", assets);
        add(职业.巫师僵尸, kai.gameObject);
        add(职业.巨人僵尸, Unit<GZombie_Gaint>("Zombie_Giant", "Zombie").gameObject);
        add(职业.巨人矛士僵尸, Unit<GZombie_Gaint2>("Zombie_Giant2", "Zombie").gameObject);
        // Each BuildTowerArcher call makes its own CastleArcher and TowerArrow, so this one is
        // separate from the battle template's tArcherSeed.
        add(职业.城堡弓手, BuildTowerArcher().gameObject);
    }

    /// <summary>A unit: its class on the root, the armature (with its body slot object) and the title.</summary>
    static T Unit<T>(string name, string armatureName, Transform parent = null, bool active = true) where T : GUnit
    {
        // A null parent falls back to assets, which BuildBattle sets before it calls
        // BuildUnitPrefabs. If assets were still null, the unit would be made at the scene root
        // instead.
        var u = PrefabUtil.Add<T>(name, parent ?? assets, active);
        u.anim = Armature(u.transform, armatureName);
        // 2.4 is the default head height; BuildTower and BuildRoadblock move the title again
        // afterwards.
        u.title = Title(u.transform, 2.4f);
        return u;
    }

    static UnityArmatureComponent Armature(Transform parent, string armatureName)
    {
        var a = PrefabUtil.Add<UnityArmatureComponent>("Armature", parent);
        a.armatureName = armatureName;
        // Arrows that hit a unit stick to this slot object.
        PrefabUtil.Go("上半身", a.transform).transform.localPosition = new Vector3(0, 1.2f, 0);
        return a;
    }

    /// <summary>The floating HP and work bars, placed above the head (GUnit.InitTitle moves them to titleRoot).</summary>
    static UITitle Title(Transform parent, float height)
    {
        var t = PrefabUtil.Add<UITitle>("Title", parent);
        t.transform.localPosition = new Vector3(0, height, 0);
        // The 0.01 scale shrinks UI-sized sliders into world units. The wk offset of -20 below
        // becomes -20 × 0.01 = 0.2 world units under the hp bar.
        t.transform.localScale = Vector3.one * 0.01f;
        t.hp = PrefabUtil.Add<Slider>("hp", t.transform);
        // Sliders range from 0 to 1 by default, so HP starts full and the work bar starts empty.
        t.hp.value = 1;
        t.wk = PrefabUtil.Add<Slider>("wk", t.transform);
        t.wk.transform.localPosition = new Vector3(0, -20, 0);
        t.wk.value = 0;
        return t;
    }

    static GTower BuildTower(string name, Transform parent, bool active)
    {
        var t = Unit<GTower>(name, "Tower", parent, active);
        // Overrides the 2.4 height Unit gave it, since the tower is taller.
        t.title.transform.localPosition = new Vector3(0, 4.5f, 0);
        t.size = new Vector2(3, 4);
        t.walls = new SyncZ[2];
        for (int i = 0; i < 2; i++)
        {
            t.walls[i] = PrefabUtil.Add<SyncZ>("Wall_" + i, t.transform);
            // Both walls sit 5.5 units left of the tower: wall 0 at y 1.5 and wall 1 at y -1.5.
            t.walls[i].transform.localPosition = new Vector3(-5.5f, i == 0 ? 1.5f : -1.5f, 0);
        }
        return t;
    }

    static GRoadblock BuildRoadblock(string name, Transform parent, bool active)
    {
        var r = Unit<GRoadblock>(name, "Roadblock", parent, active);
        r.title.transform.localPosition = new Vector3(0, 3, 0);
        r.size = new Vector2(1.5f, 3);
        return r;
    }

    static GameObject BuildMine()
    {
        // A GMine is not built through Unit, so it has no armature or title, only the mh child.
        var m = PrefabUtil.Add<GMine>("Mine", assets);
        m.mh = PrefabUtil.Go("mh", m.transform);
        return m.gameObject;
    }

    static GTowerArcher BuildTowerArcher()
    {
        var ta = Unit<GTowerArcher>("CastleArcher", "Archidon");
        ta.arrow = BuildArrow("TowerArrow", true, false);
        return ta;
    }

    /// <summary>An arrow or spear (GArrow) with its trail.</summary>
    static GArrow BuildArrow(string name, bool isArrow, bool poison)
    {
        var a = PrefabUtil.Add<GArrow>(name, assets);
        // isArrow is false only for the spearman's spear.
        a.isArrow = isArrow;
        a.hasPoison = poison;
        a.eff = PrefabUtil.Add<TrailRenderer>("Trail", a.transform);
        return a;
    }
}
