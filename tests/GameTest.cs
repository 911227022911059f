using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using WB01.GD;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test builds the main scene anew through the same builders the host uses, and drives it
/// with the calls a player's typed line makes.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected UIManager manager;
    protected const float Step = PlayerInput.Step;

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

    /// <summary>Presses the named button under this object (several screens share names).</summary>
    protected static void Press(Component owner, string name)
    {
        owner.GetComponentsInChildren<Button>().First(b => b.name == name).onClick.Invoke();
        Run(0.5f);
    }

    /// <summary>The save as PlayerPrefs holds it.</summary>
    protected static GD_Role SavedRole() => Newtonsoft.Json.JsonConvert.DeserializeObject<GD_Role>(PlayerPrefs.GetString("SaveData"));

    /// <summary>The open dialog of the menus (UIPopDialog), if any.</summary>
    protected static UIPopDialog Dialog() => Active<UIPopDialog>();

    /// <summary>The achievement pop-up, if one shows.</summary>
    protected static UIAchievementFire Pop => Active<UIAchievementFire>();

    // ---- the ways in from the title ----

    /// <summary>Title → mode cards → mode 1 (story slots), 2 (tournament) or 3 (endless).</summary>
    protected static void OpenMode(int mode)
    {
        Active<UILogin>().SetSelectMode(true);
        Run(0.5f);
        Active<UILogin>().SelectMode(mode);
        Run(1.5f);
    }

    protected static UIStory_SaveCard Card(int idx) =>
        UnityEngine.Object.FindObjectsOfType<UIStory_SaveCard>().First(c => c.slotIdx == idx);

    /// <summary>A story save slot as a player's earlier run left it (units 1 and 2).</summary>
    protected static GD_Story StorySlot(int idx, int scene, int diff = 1, int sklP = 0)
    {
        var s = new GD_Story { units = new List<int> { 1, 2 }, JobLvUp = new Dictionary<int, int>(), curSceneId = scene, diff = diff, sklP = sklP };
        MainData.role.storySaves[idx] = s;
        MainData.SaveGame();
        return s;
    }

    /// <summary>Story mode, slot 0 continued (its map, and the upgrade screen from scene 2).</summary>
    protected static UIStory ContinueSlot0()
    {
        OpenMode(1);
        Card(0).StartGame();
        Run(1.5f);
        return Active<UIStory>();
    }

    /// <summary>A new campaign in story slot 0 (easy), made through the story screen, then back to the title.</summary>
    protected static void CampaignInSlot0()
    {
        OpenMode(1);
        Card(0).NewGame();
        Run(1f);
        Active<UIStory>().NewStory(1);
        Run(1f);
        Active<UIStory>().BackToLoginUI();
        Run(1f);
    }

    /// <summary>Story slot 0 at a scene → continue → upgrade left → Fight → the intro text closed.</summary>
    protected static UIStory StoryBattle(int scene, int diff = 1, int sklP = 0)
    {
        StorySlot(0, scene, diff, sklP);
        var ui = ContinueSlot0();
        FightFromMap();
        return ui;
    }

    /// <summary>From the story map: the upgrade screen (if open) left → Fight → the intro text closed.</summary>
    protected static void FightFromMap()
    {
        Active<UIUpgrade>()?.CloseUI();
        Run(0.5f);
        Click("BtnFight");
        Run(1f);
        Active<UIBattle>().HideStartDesc();
        Run(1f);
    }

    /// <summary>Tournament → difficulty → the default head: the bracket map is open.</summary>
    protected static UIMatch EnterMatch(int diff = 1)
    {
        OpenMode(2);
        var m = Active<UIMatch>();
        m.SetDiff(diff);
        Run(0.5f);
        Active<UIMatch_SelectRoleView>().ChooseRole();
        Run(0.5f);
        return m;
    }

    /// <summary>From the bracket map: VS → upgrade (leave with points) → battle; the enemy's opening dialog is left open.</summary>
    protected static void StartMatchBattle()
    {
        var m = Active<UIMatch>();
        m.ShowVSView();
        m.StartBattle();
        Run(0.5f);
        Active<UIUpgrade>().BtnReady();
        Run(0.5f);
        Click("BtnGo");
        Run(0.5f);
    }

    /// <summary>Confirms the battle's pop dialog (an opening or closing line).</summary>
    protected static void CloseBattleDialog()
    {
        Active<UIBattle_ViewPopDialog>().BtnOK();
        Run(0.5f);
    }

    /// <summary>A tournament battle (difficulty 1) running: the opening dialog closed.</summary>
    protected static void RunningMatchBattle()
    {
        EnterMatch(1);
        StartMatchBattle();
        CloseBattleDialog();
    }

    /// <summary>A new endless run: the intro's two pictures, then floor 1's battle.</summary>
    protected static UIBattle EndlessFloorOne()
    {
        OpenMode(3);
        Click("BtnNext"); Run(2f);
        Click("BtnNext"); Run(2f);
        return Active<UIBattle>();
    }

    /// <summary>Ends the running battle the game's own way (a base's Die), then waits for the result.</summary>
    protected static void KillBase(bool enemy)
    {
        var b = GBattle.instance;
        (enemy ? b.TowerR : b.TowerL).Die();
        Run(4f);
    }

    // ---- battle input, as the host's lines send it ----

    protected static UIBattle_BtnAddHuman BuildButton(int i) =>
        UnityEngine.Object.FindObjectsOfType<UIBattle_BtnAddHuman>().FirstOrDefault(b => b.gameObject.activeInHierarchy && b.name == "BtnCreateUnit_" + i);

    /// <summary>One finger (and the mouse) from p1 to p2 over frames, then lifted: the host's "drag" line.</summary>
    protected static void Drag(Vector2 p1, Vector2 p2, int frames) => PlayerInput.Drag(p1, p2, frames);

    /// <summary>A tap on a unit (mouse down and up over it): the host's "tap" line.</summary>
    protected static void Tap(GUnit unit)
    {
        PlayerInput.Tap(unit);
        Run(0.2f);
    }
}
