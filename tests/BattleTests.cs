using System.Linq;
using UnityEngine;
using WB01.GD;
using Xunit;
using Xunit.Abstractions;

public class BattleTests : GameTest
{
    readonly ITestOutputHelper log;
    public BattleTests(ITestOutputHelper log) { this.log = log; MainData.role.matchHistory = null; }

    static GBattle B => GBattle.instance;

    /// <summary>Title → tournament → difficulty → head → VS → upgrade (leave) → battle; the opening dialog closed.</summary>
    static void MatchBattle()
    {
        Active<UILogin>().SetSelectMode(true);
        Run(0.5f);
        Active<UILogin>().SelectMode(2);
        Run(1f);
        var m = Active<UIMatch>();
        m.SetDiff(1);
        Run(0.5f);
        Active<UIMatch_SelectRoleView>().ChooseRole();
        Run(0.5f);
        m.ShowVSView();
        m.StartBattle();
        Run(0.5f);
        Active<UIUpgrade>().BtnReady();
        Run(0.5f);
        Click("BtnGo");
        Run(0.5f);
        Active<UIBattle_ViewPopDialog>().BtnOK();
        Run(0.5f);
    }

    static object F(object o, string n) => o.GetType().GetField(n, System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Instance).GetValue(o);
    static string PS(GUnit a) { var p = (DragonBones.AnimationState)typeof(GActor).GetField("prevState1", System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Instance).GetValue(a); return p == null ? "null" : p.name + "@" + p.currentTime.ToString("F2") + "x" + p.timeScale; }
    [Fact]
    public void Probe()
    {
        MatchBattle();
        for (int i = 0; i < 6; i++) B.AddHuman(2);
        B.enableAI = false; if (B.roadBlock.gameObject.activeSelf) B.roadBlock.Die();
        Run(3);
        B.ChangeAIMode(0);
        Run(8);
        for (int i = 0; i < 4; i++) B.CreateUnit(MainData.allSeeds.units[2], 1);
        B.SetAIMode(GBattle.AIMode.进攻, 1);
        Run(19);
        var a0 = B.larchers[0]; var last = "";
        for (int f = 0; f < 120; f++) { EngineLoop.Frame(1f/30); var cur = $"st={a0.sm.curState} has={F(a0,"hasArrow")}/{F(a0,"hasDrawn")} cd={a0.aiData.atkCD:F2} ps1={PS(a0)} disY={a0.aiData.disY:F2} arrows={Object.FindObjectsOfType<GArrow>().Length}"; if (cur.Split(' ')[0] + cur.Split(' ')[1] + cur.Split(' ')[3].Split('@')[0] != last) log.WriteLine($"f={f} {cur}"); last = cur.Split(' ')[0] + cur.Split(' ')[1] + cur.Split(' ')[3].Split('@')[0]; }
        for (int k = 0; k < 0; k++)
        {
            Run(1);
            foreach (var a in B.larchers)
                log.WriteLine($"t={B.currTime:F1} on={a.isOn} st={a.sm.curState} pos={a.transform.localPosition} tgt={(a.aiData.atkTarget ? a.aiData.atkTarget.transform.localPosition.ToString() : "-")} disY={a.aiData.disY:F2} draw={a.aiData.isDrawing} has={F(a,"hasArrow")}/{F(a,"hasDrawn")} cd={a.aiData.atkCD:F2} ps1={PS(a)}");
            foreach (var a in B.larchers) if (a.aiData.atkTarget) { var ca = typeof(GTowerArcher).GetMethod("CanAttack", System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Instance); log.WriteLine("  canAtk=" + ca.Invoke(a, new object[]{a.aiData.atkTarget, 0.8f, true}) + " rng=" + a.aiData.atkRange + " disX=" + a.aiData.disX + " close=" + a.EnoughClose(a.aiData.atkTarget) + " mode=" + a.aiData.aiMode + " think=" + a.sm.curState); }
            log.WriteLine("enemy: " + string.Join(" ", B.units.Where(u => u.gd.team == 1 && !(u is GTower)).Select(u => u.transform.localPosition.x.ToString("F1") + "/" + u.transform.localPosition.y.ToString("F2") + ":" + u.gd.hp)));
        }
        foreach (var e in EngineLoop.exceptions.Take(3)) log.WriteLine(e.ToString());
    }
}
