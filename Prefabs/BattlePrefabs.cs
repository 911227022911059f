// Prefab builders for the battle: the scene's battle roots (GActorDict, GSpritesData, GBattle_Setup,
// MapPinch, which pans the scene's main camera) and the inactive battle template that
// UIStory/UIMatch/UIEndless clone. Unit prefabs: BattleUnits.cs; the UIBattle screen: BattleUI.cs.
using UnityEngine;
using UnityEngine.UI;

public static partial class BattlePrefabs
{
    /// <summary>Prefab assets live under this inactive holder: never awake, cloned active.</summary>
    static Transform assets;

    public static GBattle BuildBattle(Transform sceneRoot)
    {
        assets = PrefabUtil.Go("BattleAssets", sceneRoot, false).transform;

        var dict = PrefabUtil.Add<GActorDict>("GActorDict", sceneRoot);
        BuildUnitPrefabs(dict);

        var sprites = PrefabUtil.Add<GSpritesData>("GSpritesData", sceneRoot);
        sprites.matchRoles = PrefabUtil.Blanks("matchRole_", 15);
        sprites.matchOurHeads = PrefabUtil.Blanks("ourHead_", Views.MatchHeads);
        sprites.cjIcons = PrefabUtil.Blanks("cj_", 41);
        sprites.itemIcons = PrefabUtil.Blanks("item_", 10);
        sprites.effList = BuildEffects();

        PrefabUtil.Add<GBattle_Setup>("GBattle_Setup", sceneRoot);
        PrefabUtil.Add<MapPinch>("MapPinch", sceneRoot);

        return BuildBattleTemplate(sceneRoot);
    }

    static GBattle BuildBattleTemplate(Transform sceneRoot)
    {
        var gb = PrefabUtil.Add<GBattle>("Battle", sceneRoot, false);
        var root = gb.transform;

        // Background: floor, near and far planes; the far ones trail the camera for parallax.
        var bg = PrefabUtil.Go("BG", root).transform;
        gb.rds = new Renderer[3];
        string[] layers = { "floor", "near", "far" };
        float[] follow = { 0, 0.3f, 0.6f };
        for (int i = 0; i < 3; i++)
        {
            var go = PrefabUtil.Go(layers[i], bg);
            gb.rds[i] = go.AddComponent<MeshRenderer>();
            if (follow[i] > 0) go.AddComponent<UpdateXWithCamera>().scaleX = follow[i];
        }
        gb.floor = Textures("floor_", 4);
        gb.near = Textures("near_", 4);
        gb.far = Textures("far_", 4);

        // Scenery sorted by its height on the lane.
        var decor = PrefabUtil.Go("Decor", root).transform;
        decor.gameObject.AddComponent<AutoSortByY>();
        for (int i = 0; i < 3; i++)
            PrefabUtil.Go("tree_" + i, decor).transform.localPosition = new Vector3(-20 + i * 20, 3.5f, 0);

        gb.actorsRoot = PrefabUtil.Go("Actors", root).transform;
        gb.TowerL = BuildTower("TowerL", gb.actorsRoot, false);
        gb.TowerR = BuildTower("TowerR", gb.actorsRoot, false);
        gb.roadBlock = BuildRoadblock("RoadBlock", gb.actorsRoot, false);
        gb.roadBlock.transform.localPosition = new Vector3(0, 1.5f, 0);

        gb.titleRoot = PrefabUtil.Go("Titles", root).transform;
        gb.hurtPopSeed = PrefabUtil.Label("HurtPop", gb.titleRoot);
        gb.hurtPopSeed.gameObject.SetActive(false);

        gb.selectedRole = PrefabUtil.Go("SelectedRole", root);
        gb.selectedRole.transform.position = Vector3.up * 9999;

        gb.blackMark = PrefabUtil.Go("BlackMark", root).AddComponent<MeshRenderer>();
        gb.blackMark.transform.localPosition = new Vector3(0, 0, -5);

        gb.tArcherSeed = BuildTowerArcher();
        gb.arrow = BuildArrow("ArrowRain", true, false);
        return gb;
    }

    static Texture[] Textures(string prefix, int count)
    {
        var a = new Texture[count];
        for (int i = 0; i < count; i++)
        {
            a[i] = new Texture();
            a[i].name = prefix + i;
        }
        return a;
    }

    /// <summary>Effects by id (GSpritesData.CreateEff): literals 3, 4, 6-12 and GEff.EffSpeType.</summary>
    static GameObject[] BuildEffects()
    {
        int count = 13;
        foreach (int v in System.Enum.GetValues(typeof(GEff.EffSpeType)))
            count = Mathf.Max(count, v + 1);
        var list = new GameObject[count];
        for (int i = 0; i < count; i++)
        {
            list[i] = PrefabUtil.Go("Eff_" + i, assets, false);
            // 9 is the poison cloud a unit wears until it is cured; the others are one-shot.
            if (i != 9) list[i].AddComponent<GAutoDestroy>().delayTime = 1;
        }
        return list;
    }
}
