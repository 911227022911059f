/*
 * Starts the loading scene and the developer scenes the way the host does, then checks what their
 * tools do. The areas covered are the loading bar, the TestBattle driver's spawns, gold and
 * instant results, the battle backgrounds, animation queueing, the seed reload, the arc and
 * position tools, and the button, text and bracket builders. StartScene calls EngineLoop.Reset and
 * fixes the random seed before each scene loads. Driver picks one of several TestBattle objects by
 * name, and Count also counts inactive objects.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>J48 (the loading scene) and J50 (the developer behaviours, in their scenes of DevScenes).</summary>
public class DevToolTests : GameTest
{
    /// <summary>Starts the named scene as the host does (`dotnet run --project host NAME`).</summary>
    static void StartScene(string name)
    {
        // Register has to run before LoadScene, because activating a scene with no builder throws.
        // LoadScene sets progress to 0.9 with activation allowed, so the single frame's
        // end-of-frame step builds the scene. The fixed seed 7 makes random rolls repeat from run
        // to run.
        EngineLoop.Reset();
        UnityEngine.Random.InitState(7);
        MainScene.Register();
        SceneManager.LoadScene(name);
        EngineLoop.Frame(1f / 30f);
    }

    /// <summary>The TestBattle on the object of that name (the host's TestBattle#N).</summary>
    static TestBattle Driver(string name) => Object.FindObjectsOfType<TestBattle>().First(t => t.name == name);

    /// <summary>
    /// Resources.FindObjectsOfTypeAll also returns inactive objects, so hidden buttons and texts
    /// are counted.
    /// </summary>
    static int Count<T>() where T : Object => Resources.FindObjectsOfTypeAll(typeof(T)).Length;

    [Fact] // J48
    public void LoadingSceneBarFollowsProgressThenMainSceneStarts()
    {
        StartScene(MainScene.LoadingName);
        var ui = Active<UILoading>();
        Text text = ui.progress;
        Slider slider = ui.slider;
        var shown = new List<string>();
        // The cap of 10 keeps the loop from running forever if the scene never changes. Progress
        // rises 0.3 per frame and is read before that frame's step: 0, 0.3, 0.6, then 0.9, which
        // the bar shows as 100 %. That same frame activates the main scene and destroys the
        // loading UI, so ui compares equal to null and the loop stops.
        while (ui != null && shown.Count < 10)     // the frame that reaches 100 % activates the next scene
        {
            EngineLoop.Frame(1f / 30f);
            shown.Add(text.text + "@" + slider.value);
        }
        Assert.Equal(new[] { "0 %@0", "30 %@0.3", "60 %@0.6", "100 %@1" }, shown);
        Run(1f);
        Assert.Null(Active<UILoading>());
        Assert.NotNull(Active<UILogin>());
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact] // J50
    public void TestBattleBuildsDebugBattleAndSpawnsPerSide()
    {
        StartScene(DevScenes.TestBattleName);
        Run(1f);
        var tb = Active<TestBattle>();
        var gb = GBattle.instance;
        Assert.Same(tb.battle, gb);
        Assert.Empty(MainData.role.items);
        Assert.Equal(new[] { 1, 0 }, gb.units.Select(u => u.gd.team));   // one base each, from the timeline

        // Only team 0 receives the 10000 gold; team 1 stays at 0.
        tb.Test_很多钱();
        Assert.Equal(10000, gb.gd.teamDict[0].gold);
        Assert.Equal(0, gb.gd.teamDict[1].gold);

        tb.Test_棒子();                                          // both sides
        Driver("TestBattle_Left").Test_NewMiner();
        Driver("TestBattle_Right").Test_弓();
        Driver("TestBattle_Left").Test_地底僵尸();             // team 1 whatever the sides say
        Run(0.5f);
        // Skip(2) drops the two bases. The rest follow call order, with 棒子 giving one swordsman
        // per side.
        var spawned = gb.units.Skip(2).Select(u => u.gd.sd.name + ":" + u.gd.team).ToArray();
        Assert.Equal(new[] { "剑士:0", "剑士:1", "矿工:0", "射手:1", "地底僵尸:1" }, spawned);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact] // J50
    public void TestBattleRunsInNoModeWithoutStoryTextThenInstantWin()
    {
        StartScene(DevScenes.TestBattleName);
        Run(1f);
        var gb = GBattle.instance;
        // A battle in 经典普通 mode that shows no start text and leaves timeScale at 1 is one with no
        // story intro pausing it.
        Assert.Equal(MainData.GMode.经典普通, gb.mode);
        Assert.False(gb.ui.startDesc.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        Active<TestBattle>().Test_直接胜利();
        Run(3f);
        Assert.True(gb.ui.lockScreen.activeSelf);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void TestBattleInvincibleThenInstantLossAndWin()
    {
        StartScene(DevScenes.TestBattleName);
        Run(1f);
        var gb = GBattle.instance;
        Driver("TestBattle_Invincible").Test_巨人();
        // No Run comes between the call and this check, so the hp must already be set when Test_巨人
        // returns.
        Assert.All(gb.units, u => Assert.Equal(999999, u.gd.hp));

        Active<TestBattle>().Test_直接失败();
        Run(3f);
        Assert.True(gb.isBattleEnd);
        Assert.Equal("bgm_battle", Object.FindObjectsOfType<GAudio>()[0].audioSource.clip.name);   // no mode's end
        Assert.Null(Active<UILogin>());                  // no handler: nothing opens
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void BattleBackgroundTestsSwapTheThreePlanes()
    {
        StartScene(DevScenes.TestBattleName);
        Run(1f);
        var gb = GBattle.instance;
        gb.Test_BG3();
        // The renderers are ordered floor, near, far; after Test_BG0 only the far plane at index 2
        // is checked.
        Assert.Equal(new[] { "floor_3", "near_3", "far_3" }, gb.rds.Select(r => r.material.mainTexture.name));
        gb.Test_BG0();
        Assert.Equal("far_0", gb.rds[2].material.mainTexture.name);
    }

    [Fact]
    public void AnimTestRunsOnlyTheLastQueuedPlayAfterFades()
    {
        StartScene(DevScenes.AnimTestName);
        Run(0.5f);
        var at = Active<AnimTest>();
        Assert.Equal("Count:0", at.txt.text);

        at.Test_Stand1();                     // queues Attack1, Stand1, Stand2, Stand1 and plays Stand1 at once
        Run(1f);
        // Four plays were queued, yet only Stand1 is listed, so the earlier ones were dropped.
        Assert.Equal("Count:1\nSwordwrath-Stand1", at.txt.text);

        at.Test_Atk1();
        // Two 0.05 s frames land inside the fade, where both clips are listed; half a second later
        // only Attack1 is left.
        EngineLoop.Frame(0.05f);
        EngineLoop.Frame(0.05f);
        Assert.Equal("Count:2\nSwordwrath-Stand1\nSwordwrath-Attack1", at.txt.text);   // fading in
        Run(0.5f);
        Assert.Equal("Count:1\nSwordwrath-Attack1", at.txt.text);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void SeedsArcAndPositionTools()
    {
        StartScene(DevScenes.DevToolsName);
        Run(1f);
        var seeds = MainData.allSeeds;
        Active<Testdg>().Test_test();
        // Test_test replaces the seed data with a new object that holds the same number of units.
        Assert.NotSame(seeds, MainData.allSeeds);
        Assert.Equal(seeds.units.Count, MainData.allSeeds.units.Count);

        var p = Active<TestParadora>();
        p.Test_CalcArc();
        var right = p.arc;
        Assert.InRange(right, 0f, 90f);
        var d = p.P.position - p.transform.position;
        // Mirrors the target across the tool's position on x. A 35 degree arc on the right should
        // then become 145 degrees.
        p.P.position = p.transform.position + new Vector3(-d.x, d.y, d.z);
        p.Test_CalcArc();                     // target on the left: the mirrored angle
        Assert.Equal(180 - right, p.arc, 3);

        var sp = Active<TestShowPos>();
        sp.transform.localPosition = new Vector3(1, 2, 3);
        // The frame lets TestShowPos copy its local position into pos.
        Run(0.1f);
        Assert.Equal(new Vector3(1, 2, 3), sp.pos);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void FixToolsConvertTheBuiltViewsOnce()
    {
        StartScene(DevScenes.DevToolsName);
        Run(1f);
        int buttons = Count<Button>();
        var fb = Active<FixButton_AddButton>();
        fb.Test_Refresh();
        Assert.Equal(buttons, fb.buttons.Count);
        // Calling FixAll twice still leaves one UIButtonOnClickSound per button, so the second
        // call adds none.
        fb.Test_FixAll();
        fb.Test_FixAll();
        Assert.Equal(buttons, Count<UIButtonOnClickSound>());

        // Test_FixAllText only (Test_CreateDict writes a file at a fixed path: not run here).
        int texts = Count<Text>();
        // The GameObject is kept rather than the Text, because the check afterwards reads a TextEx
        // from that same object. Both counts equal the original total, which holds when every Text
        // has become a TextEx that is itself counted as a Text.
        var start = Active<UILogin>().GetComponentsInChildren<Text>().First(t => t.text == "Start Game").gameObject;
        Active<FixAllText>().Test_FixAllText();
        Assert.Equal(texts, Count<TextEx>());
        Assert.Equal(texts, Count<Text>());
        Assert.Equal("Start Game", start.GetComponent<TextEx>().text);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void PathMakerDrawsTheBracketAndRedrawsInPlace()
    {
        StartScene(DevScenes.DevToolsName);
        Run(1f);
        var pm = Active<TestMatchPathMaker>();
        pm.Test_Make();
        pm.Test_Make();                       // the old pieces are removed first
        // per half, rounds of 16, 8 and 4 cells: two pieces per cell and one per next-round cell; 3 for the final
        Assert.Equal(2 * (20 + 10 + 5) + 3, pm.transform.childCount);
        var c = (RectTransform)pm.transform.Find("PWinerC");
        Assert.Equal(pm.cellWiner.position.x, c.position.x, 3);
        // The height spans from the first round-2 cell up to the winner cell, plus 10.
        Assert.Equal(pm.cellWiner.position.y - pm.cellRoot2.GetChild(0).position.y + 10, c.sizeDelta.y, 3);
        var first = (RectTransform)pm.transform.Find("PL16in80_0");
        // The first piece of the left half sits on the first cell of the 16 round.
        Assert.Equal(pm.cellRoot16.GetChild(0).position, first.position);
        Assert.Empty(EngineLoop.exceptions);
    }
}
