// Prefab builders: the developer scenes, holding the project's test behaviours with just the objects
// they bind. "TestBattle": the main scene with UIManager switched off and a TestBattle driver (its
// debug battle runs on the scene's battle). "AnimTest": one Swordwrath armature, its state list text
// and AnimTest/AnimTest2. "DevTools": the main scene (title) plus a DevTools object with Testdg,
// TestParadora, TestShowPos, FixAllText, FixButton_AddButton, test and test121, and a bracket map
// (cells grouped per round) with TestMatchPathMaker.
using System.Linq;
using DragonBones;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class DevScenes
{
    public const string TestBattleName = "TestBattle";
    public const string AnimTestName = "AnimTest";
    public const string DevToolsName = "DevTools";

    /// <summary>Lets SceneManager build the developer scenes by name.</summary>
    public static void Register()
    {
        SceneManager.builders[TestBattleName] = () => BuildTestBattle();
        SceneManager.builders[AnimTestName] = () => BuildAnimTest();
        SceneManager.builders[DevToolsName] = () => BuildDevTools();
    }

    /// <summary>The main scene in test mode: UIManager off (Test_切换到正式环境 turns it on), the battle driver on.</summary>
    public static TestBattle BuildTestBattle()
    {
        var um = MainScene.Build();
        um.enabled = false;
        var gb = um.views.OfType<UIStory>().First().gb;
        var uibattle = BattlePrefabs.BuildUIBattle(gb);
        uibattle.transform.SetParent(um.UILayer, false);
        var tb = PrefabUtil.Add<TestBattle>("TestBattle");
        tb.um = um;
        tb.uibattle = uibattle;
        tb.battle = gb;
        tb.左 = tb.右 = true;
        // The inspector settings for one side only or invincibility, as switched-off copies the
        // host reaches as TestBattle#1..3: their spawn methods act on the running battle.
        Setting(tb, "TestBattle_Left", true, false, false);
        Setting(tb, "TestBattle_Right", false, true, false);
        Setting(tb, "TestBattle_Invincible", true, true, true);
        foreach (var d in Object.FindObjectsOfType<TestBattle>()) TestButtons(d, um.TOPLayer.parent);
        TestButtons(gb, um.TOPLayer.parent);
        return tb;
    }

    /// <summary>
    /// The developer's buttons for a behaviour's parameterless Test_ methods (what its inspector
    /// offers): one button per method, named after it and holding its call, under the canvas.
    /// </summary>
    static void TestButtons(Component target, Transform canvas)
    {
        var panel = PrefabUtil.UI(target.name + "_Tests", canvas).transform;
        foreach (var m in target.GetType().GetMethods().Where(m => m.Name.StartsWith("Test_") && m.GetParameters().Length == 0))
            PersistentCall.Add<PersistentCall>(PrefabUtil.Btn(m.Name, panel).gameObject, target, m.Name);
    }

    static void Setting(TestBattle driver, string name, bool left, bool right, bool invincible)
    {
        var tb = PrefabUtil.Add<TestBattle>(name);
        tb.enabled = false;
        tb.um = driver.um;
        tb.uibattle = driver.uibattle;
        tb.battle = driver.battle;
        tb.左 = left;
        tb.右 = right;
        tb.无敌 = invincible;
    }

    public static AnimTest BuildAnimTest()
    {
        var cam = PrefabUtil.Go("Main Camera").AddComponent<Camera>();
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 1.5f, -10);
        PrefabUtil.Go("EventSystem").AddComponent<EventSystem>();

        var anim = PrefabUtil.Add<UnityArmatureComponent>("Swordwrath");
        anim.armatureName = "Swordwrath";
        var canvas = PrefabUtil.UI("Canvas");
        canvas.AddComponent<Canvas>();
        var test = PrefabUtil.Add<AnimTest>("AnimTest", canvas.transform);
        test.gameObject.AddComponent<AnimTest2>();
        test.anim = anim;
        test.txt = PrefabUtil.Label("States", test.transform);
        TestButtons(test, canvas.transform);
        return test;
    }

    /// <summary>The main scene plus the developer tools object and a bracket map to draw paths on.</summary>
    public static GameObject BuildDevTools()
    {
        var um = MainScene.Build();
        var tools = PrefabUtil.Go("DevTools");
        tools.AddComponent<Testdg>();
        tools.AddComponent<TestShowPos>();
        tools.AddComponent<FixAllText>();
        tools.AddComponent<FixButton_AddButton>();

        var para = PrefabUtil.Add<TestParadora>("TestParadora", tools.transform);
        para.transform.localPosition = new Vector3(0, 1, 0);
        para.P = PrefabUtil.Go("P", tools.transform).transform;
        para.P.localPosition = new Vector3(12, 0, 0);
        para.PP = PrefabUtil.Go("PP", tools.transform).transform;

        var t = PrefabUtil.Add<test>("test", tools.transform);
        t.StartPos = PrefabUtil.Go("StartPos", t.transform).transform;
        t.EndPos = PrefabUtil.Go("EndPos", t.transform).transform;
        t.A = PrefabUtil.Go("A", t.transform).transform;
        t.B = PrefabUtil.Go("B", t.transform).transform;
        t.C = PrefabUtil.Go("C", t.transform).transform;
        PrefabUtil.Add<test121>("test121", tools.transform);

        var pm = BuildPathMaker(um.TOPLayer.parent);
        foreach (var c in tools.GetComponentsInChildren<MonoBehaviour>().Append(pm)) TestButtons(c, um.TOPLayer.parent);
        return tools;
    }

    /// <summary>
    /// The tournament's bracket map (taken from a UIMatch build) with its cells put under one root
    /// per round and half, as TestMatchPathMaker binds them, and the path maker beside them.
    /// </summary>
    static TestMatchPathMaker BuildPathMaker(Transform canvas)
    {
        var match = Views.Match(null);
        var map = match.uimap.transform;
        map.SetParent(canvas, false);
        Object.DestroyImmediate(match.gameObject);

        Transform Root(string name, params string[] cells)
        {
            var r = PrefabUtil.UI(name, map).transform;
            foreach (var c in cells) map.Find(c).SetParent(r, false);
            return r;
        }
        string[] Names(string round, int n) => Enumerable.Range(1, n).Select(i => round + i).ToArray();

        var paths = PrefabUtil.UI("Paths", map);
        paths.transform.SetAsFirstSibling();
        var pm = paths.AddComponent<TestMatchPathMaker>();
        pm.seed = PrefabUtil.Img("PathSeed", map, false).gameObject;
        pm.cellRoot16 = Root("Cells16L", Names("16In8L", 8));
        pm.cellRoot8 = Root("Cells8L", Names("8In4L", 4));
        pm.cellRoot4 = Root("Cells4L", Names("4In2L", 2));
        pm.cellRoot2 = Root("Cells2L", "2In1L");
        pm.cellRoot16R = Root("Cells16R", Names("16In8R", 8));
        pm.cellRoot8R = Root("Cells8R", Names("8In4R", 4));
        pm.cellRoot4R = Root("Cells4R", Names("4In2R", 2));
        pm.cellRoot2R = Root("Cells2R", "2In1R");
        pm.cellWiner = map.Find("Winer");
        return pm;
    }
}
