using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test builds the main scene anew through the same builders the host uses, and drives it
/// with the calls a player's typed line makes.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected UIManager manager;

    protected GameTest()
    {
        EngineLoop.Reset();
        UnityEngine.Random.InitState(7);
        SDK.Instance.SetDebug(SDK.Type.none);
        UILogin.offlineView = null;
        MainData.role = null;
        GBattle.instance = null;
        SDKInterface.isLocked = false;
        Lng.SetLanguage("en");
        manager = MainScene.Build();
        Run(1f);
    }

    public void Dispose()
    {
        EngineLoop.Reset();
    }

    protected static void Run(float seconds) => EngineLoop.Run(seconds);

    /// <summary>The first active component of type T, as the host's "Type.Method" line finds it.</summary>
    protected static T Active<T>() where T : Component =>
        UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => c.gameObject.activeInHierarchy);

    /// <summary>Presses a button by its object name, as the host's "click NAME" line does.</summary>
    protected static void Click(string name)
    {
        var b = UnityEngine.Object.FindObjectsOfType<Button>().First(x => x.gameObject.activeInHierarchy && x.name == name);
        b.onClick.Invoke();
        Run(0.5f);
    }
}
