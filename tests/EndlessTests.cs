using System.Linq;
using UnityEngine;
using WB01.GD;
using Xunit;
using Xunit.Abstractions;

public class EndlessTests : GameTest
{
    readonly ITestOutputHelper log;
    public EndlessTests(ITestOutputHelper log) { this.log = log; }

    [Fact]
    public void Probe()
    {
        Active<UILogin>().SetSelectMode(true);
        Run(1);
        Active<UILogin>().SelectMode(3);
        Run(2);
        Click("BtnNext"); Run(2);
        Click("BtnNext"); Run(2);
        var b = GBattle.instance;
        log.WriteLine($"inst={b != null} enabled={b?.enabled} active={b?.gameObject.activeInHierarchy} units={b?.units.Count} tl={b?.gd.timeline.Count} cur={b?.currTime}");
        Run(40);
        log.WriteLine($"units={string.Join(",", b.units.Select(u => u.gd.sdId + ":" + u.gd.team + ":" + u.gd.hp))} tl={b.gd.timeline.Count} cur={b.currTime}");
        foreach (var e in EngineLoop.exceptions.Take(3)) log.WriteLine(e.ToString());
    }
}
