using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class TutorialTests : GameTest
{
    readonly ITestOutputHelper log;
    public TutorialTests(ITestOutputHelper log) { this.log = log; SDKInterface.isLocked = false; }

    const float Step = 1f / 30f;

    /// <summary>Title → story → new game (easy) → intro pictures → scene 1 battle, intro text closed.</summary>
    static UIBattle_ViewGuide StartScene1()
    {
        Active<UILogin>().SetSelectMode(true);
        Run(0.5f);
        Active<UILogin>().SelectMode(1);
        Run(1.5f);
        Active<UIStory_SaveCard>().NewGame();
        Run(0.5f);
        Active<UIStory>().NewStory(1);
        Run(1f);
        while (Active<UIBattle>() == null) { Active<UIStory_StoryView>().Next(); Run(0.5f); }
        Active<UIBattle>().HideStartDesc();
        Run(1f);
        return Active<UIBattle_ViewGuide>();
    }

    /// <summary>A one-finger drag over frames frames, then lifted, as the host's "drag" line.</summary>
    static void Drag(Vector2 p1, Vector2 p2, int frames)
    {
        for (int i = 0; i <= frames; i++)
        {
            var p = Vector2.Lerp(p1, p2, (float)i / frames);
            Input.SetTouches(new Touch { fingerId = 0, position = p, phase = i == 0 ? TouchPhase.Began : TouchPhase.Moved });
            Input.SetMouse(p, true);
            EngineLoop.Frame(Step);
        }
        Input.SetTouches(new Touch { fingerId = 0, position = p2, phase = TouchPhase.Ended });
        Input.SetMouse(p2, false);
        EngineLoop.Frame(Step);
        Input.SetTouches();
    }

    /// <summary>A tap on a unit, as the host's "tap" line.</summary>
    static void Tap(GUnit unit)
    {
        var pos = Camera.main.WorldToScreenPoint(unit.transform.position);
        Input.SetMouse(pos, true);
        typeof(GUnit).GetMethod("OnMouseDown", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(unit, null);
        EngineLoop.Frame(Step);
        Input.SetMouse(pos, false);
        typeof(GUnit).GetMethod("OnMouseUp", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(unit, null);
        Run(0.5f);
    }

    static string Dialog(UIBattle_ViewGuide v) => v.table.activeSelf ? v.txtDialog.text : "";

    [Fact]
    public void Scene1GuideRunsToTheEnd()
    {
        var view = StartScene1();
        var b = GBattle.instance;
        log.WriteLine(Dialog(view));
        Active<UIBattle_BtnAddHuman>().UnitBuilding();
        Run(8f);
        log.WriteLine(Dialog(view));
        var miner = b.units.OfType<GMiner>().First(u => u.gd.team == 0);
        log.WriteLine("miner " + miner.transform.localPosition + " mine0 " + b.mineList[0].transform.localPosition + " towerL " + b.TowerL.transform.localPosition);
        Tap(miner);
        log.WriteLine(Dialog(view));
        var pad = b.ui.userInterface.itr.transform.position;
        log.WriteLine("pad " + pad);
        Drag(new Vector2(pad.x, pad.y), new Vector2(pad.x + 100, pad.y), 20);
        log.WriteLine("miner " + miner.transform.localPosition + " " + Dialog(view));
        for (int i = 0; i < 60 && !miner.isUserNearMine; i++) Drag(new Vector2(pad.x, pad.y), new Vector2(pad.x, pad.y + 100), 1);
        Run(0.5f);
        log.WriteLine("miner " + miner.transform.localPosition + " " + Dialog(view));
        b.ui.userInterface.BtnMine_Touch(true);
        Run(3f);
        b.ui.userInterface.BtnMine_Touch(false);
        log.WriteLine("mines " + miner.curMines + " " + Dialog(view));
        b.ui.userInterface.CloseUserInterface();
        Run(0.5f);
        log.WriteLine("gold " + b.gd.teamDict[0].gold + " " + Dialog(view));
        Object.FindObjectsOfType<UIBattle_BtnAddHuman>().First(x => x.name == "BtnCreateUnit_1").UnitBuilding();
        Object.FindObjectsOfType<UIBattle_BtnAddHuman>().First(x => x.name == "BtnCreateUnit_1").UnitBuilding();
        Run(1f);
        log.WriteLine(Dialog(view));
        Run(10f);
        log.WriteLine(Dialog(view) + " cam " + Camera.main.transform.position);
        Drag(new Vector2(1000, 360), new Vector2(200, 360), 10);
        Run(0.5f);
        log.WriteLine(Dialog(view) + " cam " + Camera.main.transform.position + " ts " + Time.timeScale);
        Drag(new Vector2(1000, 360), new Vector2(200, 360), 10);
        Run(0.5f);
        log.WriteLine(Dialog(view) + " cam " + Camera.main.transform.position + " ts " + Time.timeScale);
        b.ChangeAIMode(2);
        Run(1f);
        log.WriteLine(Dialog(view) + " cam " + Camera.main.transform.position + " ts " + Time.timeScale);
        Run(1f);
        log.WriteLine(Dialog(view) + " cam " + Camera.main.transform.position + " ts " + Time.timeScale);
        Run(5f);
        log.WriteLine(Dialog(view) + " cam " + Camera.main.transform.position + " ts " + Time.timeScale + " ai " + b.enableAI);
    }

    /// <summary>Scene 1 won the game's way (the enemy base dies), the win paid, the upgrade left, scene 2 deployed.</summary>
    static UIBattle_ViewGuide StartScene2()
    {
        StartScene1().BtnPassGuide();
        GBattle.instance.TowerR.Die();
        Run(4f);
        Active<UIStory>().WinOK();
        Run(1f);
        Active<UIUpgrade>().BtnReady();
        Active<UIUpgrade>().CloseUI();
        Run(1f);
        Click("BtnFight");
        Run(1f);
        Active<UIBattle>().HideStartDesc();
        Run(1f);
        return Active<UIBattle_ViewGuide>();
    }

    [Fact]
    public void Scene2GuideRunsToTheEnd()
    {
        var view = StartScene2();
        var b = GBattle.instance;
        log.WriteLine(MainData.role.story.curSceneId + " " + Dialog(view) + " items " + MainData.role.GetItemNum(1));
        Run(2.5f);
        log.WriteLine(Dialog(view));
        Active<UIBattle>().ShowItems();
        Run(0.5f);
        log.WriteLine(Dialog(view));
        Active<UIBattle>().UseItem(1);
        Run(0.5f);
        log.WriteLine(Dialog(view) + " items " + MainData.role.GetItemNum(1));
        for (int i = 0; i < 20 && Time.timeScale != 0; i++) Run(1f);
        log.WriteLine(Dialog(view) + " pass " + b.passTime + " enemies " + b.units.Count(u => u.gd.team == 1) + " cam " + Camera.main.transform.position.x);
        b.ChangeAIMode(0);
        Run(1f);
        log.WriteLine(Dialog(view) + " ts " + Time.timeScale);
        var sword = Object.FindObjectsOfType<UIBattle_BtnAddHuman>().First(x => x.name == "BtnCreateUnit_1");
        sword.UnitBuilding(); sword.UnitBuilding(); sword.UnitBuilding();
        Run(6f);
        b.ChangeAIMode(2);
        for (int i = 0; i < 60 && Time.timeScale != 0; i++) { Run(1f); log.WriteLine(b.passTime.ToString("0") + " e:" + string.Join(",", b.units.Where(u => u.gd.team == 1 && !u.IsDead()).Select(u => u.transform.localPosition.x.ToString("0.0") + "," + u.transform.localPosition.y.ToString("0.00") + "/" + u.gd.hp)) + " o:" + string.Join(",", b.units.Where(u => u.gd.team == 0).Select(u => u.name + u.transform.localPosition.x.ToString("0.0") + "/" + u.gd.hp)) + " ai1 " + GBattle.aiMode[1] + " archers " + string.Join(",", Object.FindObjectsOfType<GTowerArcher>().Select(a => a.transform.localPosition + " " + a.sm.curState + " " + a.aiData.aiMode + " t=" + (a.aiData.atkTarget != null) + " dr=" + a.aiData.isDrawing + " dy=" + a.aiData.disY + " " + a.gd.scanRange + " " + a.anim.animation.lastAnimationName)) + " arrows " + Object.FindObjectsOfType<GArrow>().Length); }
        log.WriteLine(Dialog(view) + " pass " + b.passTime + " enemies " + b.units.Count(u => u.gd.team == 1));
        b.ChangeAIMode(1);
        Run(1f);
        log.WriteLine(Dialog(view) + " ts " + Time.timeScale);
        Run(5f);
        log.WriteLine(Dialog(view) + " ts " + Time.timeScale);
        log.WriteLine(string.Join("\n", EngineLoop.exceptions));
    }
}
