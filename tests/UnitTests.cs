using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using WB01.GD;
using Xunit;
using Xunit.Abstractions;

/// <summary>
/// J34 (every unit class fighting through its animation events) and J35 (the player's own unit),
/// in a tournament battle reached through the title, with units made the way the timeline, the
/// build queue and the debug driver make them (GBattle.CreateUnit / BuildUnit).
/// </summary>
public class UnitTests : GameTest
{
    readonly ITestOutputHelper log;
    public UnitTests(ITestOutputHelper log) { this.log = log; MainData.role.matchHistory = null; }

    static GBattle B => GBattle.instance;

    // ---- helpers ----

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

    /// <summary>A unit of seed sid for a team, as the timeline makes it.</summary>
    static T Spawn<T>(int sid, int team) where T : GUnit => (T)B.CreateUnit(MainData.allSeeds.units[sid], team);

    /// <summary>Both armies on the attack: the player's order button and the enemy AI's own switch.</summary>
    static void AllAttack()
    {
        B.ChangeAIMode((int)GBattle.AIMode.进攻);
        B.SetAIMode(GBattle.AIMode.进攻, 1);
    }

    /// <summary>Runs frame by frame until cond holds (true) or max seconds pass (false).</summary>
    static bool RunUntil(Func<bool> cond, float max, Action eachFrame = null)
    {
        for (float t = 0; t < max; t += 1f / 30f)
        {
            if (cond()) return true;
            EngineLoop.Frame(1f / 30f);
            eachFrame?.Invoke();
        }
        return cond();
    }

    static string Anim(GUnit u) => u.anim.animation.lastAnimationName;

    // ---- J34 ----

    [Fact]
    public void Probe()
    {
        MatchBattle();
        var sw = Spawn<GSwordman>(2, 0);
        B.roadBlock.Die();
        B.enableAI = false;
        B.SetAIMode(GBattle.AIMode.进攻, 1);
        int leaps = 0; var prev = sw.sm.curState;
        Action watch = () => { if (sw.sm.curState == GUnit.AIState.技能 && prev != GUnit.AIState.技能) leaps++; prev = sw.sm.curState; };
        var z1 = Spawn<GZombie>(46, 1);
        RunUntil(() => z1.IsDead(), 40, watch);
        log.WriteLine($"leaps={leaps} sw={sw.gd.hp} z1={z1.gd.hp} t={B.currTime} x={sw.transform.localPosition}");
        var z2 = Spawn<GZombie_Dog>(49, 1); Spawn<GZombie_Dog>(49, 1); Spawn<GZombie_Dog>(49, 1);
        for (int k = 0; k < 40 && !z2.IsDead() && !sw.IsDead() && leaps < 2; k++) { RunUntil(() => false, 1, watch); log.WriteLine($"sw {sw.sm.curState} {sw.transform.localPosition} hp={sw.gd.hp} tgt={(sw.aiData.atkTarget?sw.aiData.atkTarget.name:"-")} blk={sw.aiData.isBlocking} cd={sw.aiData.sklCD:F1} mode={sw.aiData.aiMode} fp={sw.formationPos} | z2 {z2.sm.curState} {z2.transform.localPosition} hp={z2.gd.hp} fp={z2.formationPos}"); }
        log.WriteLine($"leaps={leaps} sw={sw.gd.hp} z2={z2.gd.hp} t={B.currTime} x={sw.transform.localPosition}");
        foreach (var e in EngineLoop.exceptions.Select(e => e.ToString()).Distinct().Take(8)) log.WriteLine(e);
    }
}
