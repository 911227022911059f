/*
 * Exercises every unit class, and the player's direct control of a unit, inside a running
 * tournament battle. Most tests start from QuietBattle, create exactly the units they need with
 * Spawn, and step time with RunUntil, which polls a condition at 30 frames a second and can sample
 * state on every frame through its callback. The J34 tests watch state-machine states, animation
 * names, projectiles in B.arrows, hp changes and the pop-up texts collected by Pops. The J35 tests
 * tap a unit and compare the visible action buttons, cooldown fills, and joystick or shoot-pad
 * drags against what the unit does. Each test ends by asserting that EngineLoop.exceptions is
 * empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using WB01.GD;
using Xunit;

/// <summary>
/// J34 (every unit class fighting through its animation events) and J35 (the player's own unit),
/// in a tournament battle reached through the title, with units made the way the timeline, the
/// build queue and the debug driver make them (GBattle.CreateUnit / BuildUnit).
/// </summary>
public class UnitTests : GameTest
{
    /// <summary>
    /// Re-read on every use, so it always refers to the battle that RunningMatchBattle started.
    /// </summary>
    static GBattle B => GBattle.instance;

    // ---- helpers ----

    /// <summary>A unit of seed sid for a team, as the timeline makes it.</summary>
    static T Spawn<T>(int sid, int team) where T : GUnit => (T)B.CreateUnit(MainData.allSeeds.units[sid], team);

    /// <summary>Both armies on the attack: the player's order button and the enemy AI's own switch.</summary>
    static void AllAttack()
    {
        // The player's side is ordered through ChangeAIMode with an int, and the enemy side
        // through SetAIMode for team 1.
        B.ChangeAIMode((int)GBattle.AIMode.进攻);
        B.SetAIMode(GBattle.AIMode.进攻, 1);
    }

    /// <summary>Runs frame by frame until cond holds (true) or max seconds pass (false).</summary>
    static bool RunUntil(Func<bool> cond, float max, Action eachFrame = null)
    {
        // Steps in frames of 1/30 s, so max = 2 gives about 60 frames. cond is checked before each
        // frame and once more after the last; eachFrame runs after every frame, so callers can
        // sample state that would change between checks.
        for (float t = 0; t < max; t += 1f / 30f)
        {
            if (cond()) return true;
            EngineLoop.Frame(1f / 30f);
            eachFrame?.Invoke();
        }
        return cond();
    }

    /// <summary>
    /// Name of the animation the unit's armature last started; tests use it to tell which action a
    /// unit is in.
    /// </summary>
    static string Anim(GUnit u) => u.anim.animation.lastAnimationName;

    // ---- J34 ----

    /// <summary>The battle with the enemy's own builder switched off and no roadblock, so only the units a test makes fight.</summary>
    static void QuietBattle()
    {
        // Both changes come after RunningMatchBattle, because B only exists once that battle is
        // running.
        RunningMatchBattle();
        B.enableAI = false;
        B.roadBlock.Die();
    }

    /// <summary>The pop-up texts the battle has shown so far (hurt numbers, "爆头", "格挡", gold).</summary>
    static List<string> Pops() => B.hurtPopSeed.transform.parent.GetComponentsInChildren<UnityEngine.UI.Text>(true)
        .Where(t => t != B.hurtPopSeed).Select(t => t.text).ToList();

    /// <summary>
    /// Towers are left out, so counts cover only the fighting units.
    /// </summary>
    static List<GUnit> Team(int team) => B.units.Where(u => u.gd.team == team && !(u is GTower)).ToList();

    // ---- J34: miner ----

    [Fact]
    public void J34_Miner_WalksToAMine_MineEventsFillTheBag_BanksAFullBagAtTheBase()
    {
        QuietBattle();
        var miner = Spawn<GMiner>(1, 0);
        var team = B.gd.teamDict[0];
        // A swing takes 20 gold, 22 in a tournament with the second head (playerRole 1).
        int swing = MainData.role.match.playerRole == 1 ? 22 : 20;
        // Gives the miner up to 20 s to walk to a mine and land its first swing.
        Assert.True(RunUntil(() => miner.curMines > 0, 20));
        // Single throws unless exactly one mine contains the miner.
        var mine = B.mineList.Cast<GMine>().Single(m => m.IsInThisMine(miner));
        Assert.Equal(swing, miner.curMines);
        // A mine starts at 5000, so one swing of 20 leaves 4980.
        Assert.Equal(5000 - swing, mine.mineCount);
        Assert.Equal("Miner-Mine", Anim(miner));
        // The bag holds 100: when full the miner walks home and pays the load in at once.
        int before = 0, after = 0;
        // While the bag holds gold, the callback keeps before equal to the team's gold. On the
        // first frame the bag is empty again, it stores the gold in after, which ends the wait.
        // before is only taken as set when it is above 0.
        Assert.True(RunUntil(() => after > 0, 40, () =>
        {
            if (miner.curMines > 0) before = team.gold;
            else if (before > 0 && after == 0) after = team.gold;
        }));
        Assert.Equal(100, after - before);
        // With a swing of 20, five swings make up the 100 banked and leave 4900 in the mine.
        Assert.Equal(5000 - 5 * swing, mine.mineCount);
        // The load is banked behind the player's base, more than 5.375 units left of TowerL.
        Assert.True(miner.transform.localPosition.x < B.TowerL.transform.localPosition.x - 5.375f);
        Assert.Contains("+100", Pops());

        // Taken over beside its deposit, the miner may mine it only while it has gold left.
        Assert.True(RunUntil(() => miner.curMines > 0, 40));
        Tap(miner);
        var btnMine = UI.btnMine.GetComponent<UnityEngine.UI.Button>();
        Assert.True(btnMine.interactable);
        // Emptying the deposit by hand must disable the mine button within the next frames.
        mine.mineCount = 0;
        Run(0.2f);
        Assert.False(btnMine.interactable);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void J34_Miner_AMineTakesTwoMiners_TheThirdGoesToAnother()
    {
        QuietBattle();
        var miners = new[] { Spawn<GMiner>(1, 0), Spawn<GMiner>(1, 0), Spawn<GMiner>(1, 0) };
        // Three miners spawned together must all be mining within 25 s.
        Assert.True(RunUntil(() => miners.All(m => m.curMines > 0), 25));
        var used = B.mineList.Cast<GMine>().Where(m => miners.Any(m.IsInThisMine)).ToList();
        Assert.Equal(2, used.Count);
        // One mine has every slot filled and the filled slots add up to 3, so the third miner
        // works at a second mine.
        Assert.Contains(used, m => m.slot.All(x => x != null));
        Assert.Equal(3, used.Sum(m => m.slot.Count(x => x != null)));
        Assert.Empty(EngineLoop.exceptions);
    }

    // ---- J34: melee classes ----

    [Fact]
    public void J34_Swordsman_LeapsAtAnApproachingZombie_ThenSwingsForAtkMinusDef()
    {
        QuietBattle();
        var sw = Spawn<GSwordman>(2, 0);
        B.SetAIMode(GBattle.AIMode.进攻, 1);
        var z = Spawn<GZombie>(46, 1);
        // The callback logs each hp drop as one hit and records whether the swordsman ever entered
        // the 技能 state.
        var hits = new List<int>(); int hp = z.gd.hp; bool leapt = false;
        Assert.True(RunUntil(() => z.IsDead(), 40, () =>
        {
            leapt |= sw.sm.curState == GUnit.AIState.技能;
            if (z.gd.hp != hp) { hits.Add(hp - z.gd.hp); hp = z.gd.hp; }
        }));
        Assert.True(leapt);
        // The leap's Hit does a fixed 30 (zombie hp 48), a swing atk - def = 15, and death takes the rest.
        Assert.Equal(new[] { 30, 15, 3 }, hits);
        Assert.DoesNotContain(z, B.units);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void J34_Spearman_ThrowsItsSpearThenStabs()
    {
        QuietBattle();
        var sp = Spawn<GSparta>(4, 0);
        B.SetAIMode(GBattle.AIMode.进攻, 1);
        var zs = new GUnit[] { Spawn<GZombie>(46, 1), Spawn<GZombie_Dog>(49, 1) };
        int spears = 0, stabs = 0; var prev = sp.sm.curState;
        Assert.True(RunUntil(() => zs.All(z => z.IsDead()), 50, () =>
        {
            // Spears are the team-0 projectiles whose isArrow is false, and the most seen on any
            // one frame is kept. Stabs count each entry into 攻击, not each frame spent in it.
            spears = Math.Max(spears, B.arrows.Count(a => !a.isArrow && a.team == 0));
            if (sp.sm.curState == GUnit.AIState.攻击 && prev != GUnit.AIState.攻击) stabs++;
            prev = sp.sm.curState;
        }));
        Assert.True(spears > 0);
        Assert.True(stabs > 0);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void J34_Giant_AttacksAndStomps_KnockingEveryEnemyInReachBack()
    {
        QuietBattle();
        var g = Spawn<GGaint>(6, 0);
        B.SetAIMode(GBattle.AIMode.进攻, 1);
        var zs = new GUnit[] { Spawn<GZombie>(46, 1), Spawn<GZombie>(46, 1), Spawn<GZombie_Dog>(49, 1) };
        var anims = new HashSet<string>(); bool flew = false;
        Assert.True(RunUntil(() => zs.All(z => z.IsDead()), 50, () =>
        {
            anims.Add(Anim(g));
            // isFlying on any zombie shows that a knock-back happened.
            flew |= zs.Any(z => z.isFlying);
        }));
        Assert.Contains("Giant-Attack", anims);
        Assert.Contains("Giant-Stomp", anims);
        Assert.True(flew);
        Assert.Empty(EngineLoop.exceptions);
    }

    // ---- J34: ranged and support classes ----

    [Fact]
    public void J34_Archer_DrawsHoldsOnDrawn_ShootsAnArcingArrowThatHits()
    {
        QuietBattle();
        var ar = Spawn<GArcher>(3, 0);
        B.SetAIMode(GBattle.AIMode.进攻, 1);
        var z = Spawn<GZombie>(46, 1);
        bool held = false, flew = false; float peak = float.MinValue; GArrow seen = null;
        Assert.True(RunUntil(() => z.IsDead(), 50, () =>
        {
            // The draw counts as held when, on some frame, the Archidon-Draw state has time scale
            // 0.
            held |= ar.anim.animation.GetStates().Any(st => st.name == "Archidon-Draw" && st.timeScale == 0);
            // The first team-0 arrow seen is followed, and its y is tracked only while it is still
            // the first one in B.arrows.
            var a = B.arrows.FirstOrDefault(x => x.team == 0);
            if (a != null && seen == null) seen = a;
            if (seen != null && seen == a) { flew = true; peak = Math.Max(peak, a.transform.localPosition.y); }
        }));
        Assert.True(held);   // "Drawn" froze the draw until the attack let it go
        Assert.True(flew);
        // The arrow rose above its start point. This AI shot uses mode 1, while the player's shot
        // in J35 uses mode 0.
        Assert.True(peak > seen.startPos.y);
        Assert.Equal(1, seen.mode);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void J34_Wizard_SummonsUnit15UpToItsCap_AndItsBlastHurts()
    {
        QuietBattle();
        var w = Spawn<GWizard>(5, 0);
        // On failure, the message lists every team-0 unit with its state and position.
        Assert.True(RunUntil(() => Team(0).Count(u => u is GSummon_man) == 2, 40), string.Join(",", Team(0).Select(u => u.name + u.sm.curState + u.transform.localPosition)));
        Assert.All(Team(0).OfType<GSummon_man>(), s => Assert.Equal(15, s.gd.sdId));
        // Twenty more seconds still leave two summons, so the wizard stops at that count.
        Run(20);
        Assert.Equal(2, Team(0).Count(u => u is GSummon_man));
        // On the attack the summons go first; the wizard's blast (Spell1's Hit) then hits the enemy base for its atk.
        B.ChangeAIMode((int)GBattle.AIMode.进攻);
        int hp = B.TowerR.gd.hp;
        // Waits until the enemy base has lost hp while the wizard is in 攻击; its last animation is
        // then Spell1.
        Assert.True(RunUntil(() => B.TowerR.gd.hp < hp && w.sm.curState == GUnit.AIState.攻击, 40));
        Assert.Equal("Magikill-Spell1", Anim(w));
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void J34_Pastor_HealsAHurtAlly()
    {
        QuietBattle();
        var p = Spawn<GPastor>(7, 0);
        var sw = Spawn<GSwordman>(2, 0);
        Run(2);
        // A hit of 50 with no attacker; the heal must then add exactly the pastor's atk and show
        // it as a "+" pop-up.
        sw.Behurt(null, 50, sw.transform.localPosition, !sw.IsFlipX());
        int hurt = sw.gd.hp;
        Assert.True(hurt < sw.gd.hpMax);
        Assert.True(RunUntil(() => sw.gd.hp > hurt, 20));
        Assert.Equal(hurt + p.gd.atk, sw.gd.hp);
        Assert.Contains("+" + p.gd.atk, Pops());
        Assert.Empty(EngineLoop.exceptions);
    }

    // ---- J34: tower, roadblock ----

    [Fact]
    public void J34_Tower_PaysEveryTenSeconds_AndOnDeathLeavesTheBattle()
    {
        QuietBattle();
        var team = B.gd.teamDict[0];
        int gold = team.gold;
        // 10.5 s covers one ten-second payout of 20 gold but not a second.
        Run(10.5f);
        Assert.Equal(gold + 20, team.gold);
        // Damage beyond the tower's hp, with the extra flag set, kills it; the tower leaves
        // B.units and plays death.
        B.TowerR.Behurt(null, B.TowerR.gd.hp + 10, B.TowerR.transform.localPosition, false, true);
        Assert.True(B.TowerR.IsDead());
        Assert.DoesNotContain(B.TowerR, B.units);
        Assert.Equal("death", Anim(B.TowerR));
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void J34_Roadblock_TheDogGoesForIt_BothSidesWearItDown_ThenItIsGone()
    {
        RunningMatchBattle();
        B.enableAI = false;
        var rb = B.roadBlock;
        B.SetAIMode(GBattle.AIMode.进攻, 1);
        // With both sides on the attack, the dog's target becomes the roadblock, and the
        // roadblock's hp loss confirms the attack.
        var dog = Spawn<GZombie_Dog>(49, 1);
        var sw = Spawn<GSwordman>(2, 0);
        B.ChangeAIMode((int)GBattle.AIMode.进攻);
        int hp = rb.gd.hp;
        Assert.True(RunUntil(() => rb.gd.hp < hp, 30));
        Assert.Same(rb, dog.aiData.atkTarget);
        rb.Behurt(null, rb.gd.hp, rb.transform.localPosition, false, true);
        Assert.True(rb.IsDead());
        Assert.DoesNotContain(rb, B.units);
        Assert.Equal("death", Anim(rb));
        // Once the roadblock is gone, the sides pass the middle: the dog goes below x = -1 or the
        // swordsman above 1.
        Assert.True(RunUntil(() => dog.transform.localPosition.x < -1 || sw.transform.localPosition.x > 1, 20));
        Assert.Empty(EngineLoop.exceptions);
    }

    // ---- J34: zombies ----

    [Fact]
    public void J34_PoisonZombie_ItsArrowPoisonsAndThePoisonTicks()
    {
        QuietBattle();
        var sw = Spawn<GSwordman>(2, 0);
        B.SetAIMode(GBattle.AIMode.进攻, 1);
        Spawn<GZombie_Poison>(47, 1);
        // Waits up to 50 s for a poison hit; the poison effect then exists and hp falls within 3
        // s.
        Assert.True(RunUntil(() => sw.onPoison, 50));
        Assert.NotNull(sw.effOnPosion);
        int hp = sw.gd.hp;
        Run(3);
        Assert.True(sw.gd.hp < hp);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void J34_UnderlandZombie_RisesBesideAnEnemy()
    {
        QuietBattle();
        var sw = Spawn<GSwordman>(2, 0);
        B.SetAIMode(GBattle.AIMode.进攻, 1);
        // The swordsman gets 2 s to move out before the underland zombie spawns.
        Run(2);
        var u = Spawn<GZombie_Underland>(48, 1);
        Assert.Equal(GUnit.AIState.从地下爬出来, u.sm.curState);
        // The zombie rises within 2.01 world units of the swordsman on x.
        Assert.True(Math.Abs(u.transform.position.x - sw.transform.position.x) <= 2.01f);
        Assert.Contains(Anim(u), new[] { "Zombie-Rise-Up", "Zombie-Rise-Up-Stand" });
        Assert.True(RunUntil(() => sw.gd.hp < sw.gd.hpMax, 20));
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void J34_KaiWizard_SummonsZombies_AndCharmsAnEnemyOverToItsSide()
    {
        QuietBattle();
        var kai = Spawn<GZombie_Wizard>(82, 1);
        B.SetAIMode(GBattle.AIMode.进攻, 1);
        var sw = Spawn<GSwordman>(2, 0);
        B.ChangeAIMode((int)GBattle.AIMode.进攻);
        // A seed-46 unit on team 1 is the summon; charming shows up as the swordsman's team
        // turning to 1.
        Assert.True(RunUntil(() => B.units.Any(x => x.gd.sdId == 46 && x.gd.team == 1), 20));
        Assert.True(RunUntil(() => sw.gd.team == 1, 60));
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void J34_ZombieGiantsAndSparda_MarchOnTheBaseAndHitIt()
    {
        QuietBattle();
        B.SetAIMode(GBattle.AIMode.进攻, 1);
        var zs = new GUnit[] { Spawn<GZombie_Gaint>(52, 1), Spawn<GZombie_Gaint2>(53, 1), Spawn<GZombie_Sparda>(50, 1) };
        int hp = B.TowerL.gd.hp;
        var atk = new HashSet<GUnit>();
        // The callback adds each zombie the first time it is seen in 攻击; the count is asserted
        // afterwards instead of the return value.
        RunUntil(() => atk.Count == 3, 70, () => { foreach (var z in zs) if (z.sm.curState == GUnit.AIState.攻击) atk.Add(z); });
        Assert.Equal(3, atk.Count);
        Run(4);
        Assert.True(B.TowerL.gd.hp < hp);
        Assert.Empty(EngineLoop.exceptions);
    }

    // ---- J34: damage rules, knock-back, death ----

    [Fact]
    public void J34_DamageRules_DefenceHeadShotBehindBlockingAndDifficulty()
    {
        QuietBattle();
        var atker = Spawn<GSwordman>(2, 1);
        var sw = Spawn<GSwordman>(2, 0);
        var sp = Spawn<GSparta>(4, 1);
        var rate = B.enemyDiffRate;   // 0.6 at difficulty 1, applied to damage team 0 takes
        Run(0.5f);
        var feet = sw.transform.localPosition;
        bool face = !sw.IsFlipX();     // attacker facing this unit
        int Hurt(GUnit who, float dmg, Vector3 at, bool flip) { int h = who.gd.hp; who.Behurt(atker, dmg, at, flip); return h - who.gd.hp; }
        // At rate 0.6: from the front 10 × 0.6 = 6; from behind 10 × 0.6 × 2 = 12; a head shot (10
        // + 22) × 0.6 = 19.2, cast down to 19.
        Assert.Equal((int)(10 * rate), Hurt(sw, 10, feet, face));
        Assert.Equal((int)(10 * rate * 2), Hurt(sw, 10, feet, !face));                                   // from behind
        // The head point is 1.6 units above the feet, scaled by the unit's x scale.
        var head = feet + Vector3.up * 1.6f * sw.transform.localScale.x;
        Assert.Equal((int)((10 + 22) * rate), Hurt(sw, 10, head, face));                                 // head shot
        Assert.Contains("爆头", Pops());
        // team 1 takes no difficulty cut; a spearman blocking takes 0.3 (or blocks the hit outright)
        var spFeet = sp.transform.localPosition; bool spFace = !sp.IsFlipX();
        Assert.Equal(10, Hurt(sp, 10, spFeet, spFace));
        sp.aiData.isBlocking = true;
        // Seeding Unity's random makes the 20 blocked hits give the same mix of 3 and 0 on every
        // run.
        UnityEngine.Random.InitState(1);
        // Blocking cuts 10 to 3 or stops it at 0, and at least one full block must occur.
        var blocked = Enumerable.Range(0, 20).Select(_ => Hurt(sp, 10, spFeet, spFace)).ToList();
        Assert.All(blocked, d => Assert.True(d == 3 || d == 0));
        Assert.Contains(0, blocked);
        Assert.Contains(Lng.GetText("格挡"), Pops());
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void J34_KnockBackLandsAndGetsUp_DeathPlaysThenRemovesTheUnit()
    {
        QuietBattle();
        var sw = Spawn<GSwordman>(2, 0);
        Run(2);
        float x = sw.transform.localPosition.x;
        // The knock-back enters 击飞, and within 5 s 爬起来, having landed more than 1 unit to the
        // right.
        sw.BeStrikeFly(new Vector3(5, 3, 0));
        Assert.Equal(GUnit.AIState.击飞, sw.sm.curState);
        Assert.True(RunUntil(() => sw.sm.curState == GUnit.AIState.爬起来, 5));
        Assert.True(sw.transform.localPosition.x > x + 1);
        Assert.True(RunUntil(() => sw.sm.curState != GUnit.AIState.爬起来, 3));
        int people = B.gd.teamDict[0].curPeople;
        var head = sw.transform.localPosition + Vector3.up * 1.6f * sw.transform.localScale.x;
        // A hit of 500 at head height kills the unit at once: it leaves B.units, lowers curPeople
        // by 1, and plays the headshot death.
        sw.Behurt(null, 500, head, !sw.IsFlipX());
        Assert.True(sw.IsDead());
        Assert.DoesNotContain(sw, B.units);
        Assert.Equal(people - 1, B.gd.teamDict[0].curPeople);
        Assert.StartsWith("Swordwrath-Death-Headshot", Anim(sw));
        // The object is hidden after 1.2 s and destroyed 1.5 s later, when Unity's == null
        // comparison turns true.
        Run(1.2f);
        Assert.False(sw.gameObject.activeSelf);
        Run(1.5f);
        Assert.True(sw == null);
        Assert.Empty(EngineLoop.exceptions);
    }

    // ---- J35: the player's own unit ----

    static UIBattle_UserInterface UI => B.ui.userInterface;

    /// <summary>
    /// Names of the visible action buttons in a fixed order with btnShootArrow last, since tests
    /// compare this order exactly. btnShootArrow is checked through its own activeSelf, unlike the
    /// others, which are checked through gameObject.
    /// </summary>
    static string[] Buttons() => new[] { UI.btnAtk, UI.btnMine, UI.btnBlock, UI.btnJump, UI.btnSummon, UI.btnThrowSpear }
        .Where(b => b.gameObject.activeSelf).Select(b => b.name)
        .Concat(UI.btnShootArrow.activeSelf ? new[] { UI.btnShootArrow.name } : new string[0]).ToArray();

    /// <summary>
    /// The cooldown overlay's fillAmount, near 1 just after use and falling as the cooldown
    /// recovers.
    /// </summary>
    static float Fill(UnityEngine.UI.Button b) => b.transform.Find("Image").GetComponent<UnityEngine.UI.Image>().fillAmount;

    [Fact]
    public void J35_TapASwordsman_ItsButtons_TheJoystickMovesIt_JumpCooldownFills_CloseHandsItBack()
    {
        QuietBattle();
        var sw = Spawn<GSwordman>(2, 0);
        Run(3);
        Tap(sw);
        Assert.Same(sw, B.userControlUnit);
        Assert.True(UI.gameObject.activeSelf);
        Assert.Equal(new[] { "BtnAtk", "BtnBlock", "BtnJump" }, Buttons());
        // While a unit is under control, the map cannot be dragged.
        Assert.False(MapPinch.允许拖动);

        // The joystick: a finger on the pad pushed to the right walks the unit right.
        float x = sw.transform.localPosition.x;
        Vector2 pad = UI.itr.transform.position;
        // Thirty drag steps to the right move the unit more than 1 unit; once the finger lifts,
        // the unit stands.
        Drag(pad, pad + new Vector2(100, 0), 30);
        Assert.True(sw.transform.localPosition.x > x + 1);
        Assert.Equal(GUnit.AIState.站立, sw.sm.curState);   // the lifted finger stands it still

        UI.BtnJump_OnClick();
        Run(0.1f);
        Assert.Equal(GUnit.AIState.技能, sw.sm.curState);
        float full = Fill(UI.btnJump);
        Run(4);
        float half = Fill(UI.btnJump);
        // Right after a jump the fill is above 0.95, and after 4 s it is between 0.3 and 0.6. A
        // press during the cooldown does nothing.
        Assert.True(full > 0.95f && half < 0.6f && half > 0.3f, full + " " + half);
        UI.BtnJump_OnClick();                       // still cooling down: nothing
        Assert.NotEqual(GUnit.AIState.技能, sw.sm.curState);

        UI.BtnAtk_OnClick();
        Assert.Equal(GUnit.AIState.攻击, sw.sm.curState);

        // Closing clears userControlUnit, hides the panel, and lets the map be dragged again.
        UI.CloseUserInterface();
        Assert.Null(B.userControlUnit);
        Assert.False(UI.gameObject.activeSelf);
        Assert.True(MapPinch.允许拖动);
        // Back under the AI it returns to its post.
        var p = sw.transform.localPosition;
        Run(3);
        Assert.NotEqual(p, sw.transform.localPosition);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void J35_EachClassGetsItsOwnButtons_AndOnlyOneUnitIsControlledAtATime()
    {
        QuietBattle();
        var units = new (GUnit unit, string[] buttons)[]
        {
            (Spawn<GMiner>(1, 0), new[] { "BtnMine" }),
            (Spawn<GSparta>(4, 0), new[] { "BtnAtk", "BtnBlock", "BtnThrowSpear" }),
            (Spawn<GArcher>(3, 0), new[] { "BtnShootArrow" }),
            (Spawn<GWizard>(5, 0), new[] { "BtnAtk", "BtnSummon" }),
            (Spawn<GGaint>(6, 0), new[] { "BtnAtk" }),
        };
        Run(3);
        // For each class, a tap shows that class's own buttons, a tap on another unit keeps the
        // first one controlled, and closing frees it for the next class.
        foreach (var (unit, buttons) in units)
        {
            Tap(unit);
            Assert.Same(unit, B.userControlUnit);
            Assert.Equal(buttons, Buttons());
            // A tap on another unit meanwhile changes nothing.
            var other = units.First(u => u.unit != unit).unit;
            Tap(other);
            Assert.Same(unit, B.userControlUnit);
            Assert.Equal(buttons, Buttons());
            UI.CloseUserInterface();
            Run(0.2f);
        }
        // Enemy units are not taken: a tap on team 1 opens nothing.
        var enemy = Spawn<GSwordman>(2, 1);
        Run(0.5f);
        // Team 1 units cannot be taken over.
        Tap(enemy);
        Assert.Null(B.userControlUnit);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void J35_TheSpearmansThrowAndTheWizardsSummonRunFromTheirButtons()
    {
        QuietBattle();
        var sp = Spawn<GSparta>(4, 0);
        var w = Spawn<GWizard>(5, 0);
        Run(3);
        Tap(sp);
        UI.BtnThrowSpear_OnClick();
        // The thrown spear appears within 2 s, and the button's cooldown fill starts above 0.8.
        Assert.True(RunUntil(() => B.arrows.Any(a => !a.isArrow && a.team == 0), 2));
        Assert.True(Fill(UI.btnThrowSpear) > 0.8f);
        UI.CloseUserInterface();
        Run(2);
        Tap(w);
        Run(12);   // the cooldown of the summon the AI cast at once runs out
        int before = Team(0).Count(u => u is GSummon_man);
        // Exactly one summon exists before the press. The button must add a second within 3 s and
        // start its cooldown.
        Assert.Equal(1, before);
        UI.BtnSummon_OnClick();
        Assert.True(RunUntil(() => Team(0).Count(u => u is GSummon_man) == 2, 3));
        Assert.True(Fill(UI.btnSummon) > 0.8f);
        // A summoned man taken over swings with no enemy in reach.
        UI.CloseUserInterface();
        Run(0.2f);
        Tap(Team(0).First(u => u is GSummon_man));
        UI.BtnAtk_OnClick();
        Run(1f);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void J35_TheArchersDragAimsAndLetsAnArrowFlyOnAParabola()
    {
        QuietBattle();
        var ar = Spawn<GArcher>(3, 0);
        Run(6);   // out of its spawn point behind the base, into the battle area
        Tap(ar);
        Assert.Same(ar, B.userControlUnit);
        var shots = new List<(float arc, float power, bool isShoot)>();
        var shoot = UI.shootFunc;
        // Wraps shootFunc so that every call is logged, both the aim updates during the drag and
        // the final shot, while each call is still passed on.
        UI.shootFunc = (arc, power, isShoot) => { shots.Add((arc, power, isShoot)); shoot(arc, power, isShoot); };
        // Drag back and down on the shoot pad from (900, 400) to (500, 200): the engine sends the pad
        // OnMouseDown/Drag/Up, and the shot goes the other way, up and to the right.
        Drag(new Vector2(900, 400), new Vector2(500, 200), 10);
        Assert.False(ar.IsFlipX());
        var last = shots.Last();
        Assert.True(shots.Count(s => !s.isShoot) >= 10 && last.isShoot);
        // The drag vector (-400, -200) makes 153.43° with Vector2.right, so arc = 360 − 153.43 =
        // 206.57. power is the vector's length, 447.21.
        Assert.Equal(360 - Vector2.Angle(Vector2.right, new Vector2(-400, -200)), last.arc, 2);
        Assert.Equal(new Vector2(400, 200).magnitude, last.power, 1);
        // Releasing the pad hides the aim line.
        Assert.False(UI.btnShootArrow.GetComponent<UIBattle_TouchShootArrow>().imgLine.gameObject.activeSelf);
        GArrow arrow = null;
        Assert.True(RunUntil(() => (arrow = B.arrows.FirstOrDefault(a => a.team == 0)) != null, 2));
        Assert.Equal(0, arrow.mode);   // the Parabola path
        var start = arrow.transform.localPosition;
        float peak = start.y;
        // Follows the arrow until it leaves B.arrows, tracking its highest y. It must rise more
        // than 1 and, if it still exists, end more than 5 to the right of its start.
        RunUntil(() => !B.arrows.Contains(arrow), 5, () => { if (arrow != null) peak = Math.Max(peak, arrow.transform.localPosition.y); });
        Assert.True(peak > start.y + 1);
        Assert.True(arrow == null || arrow.transform.localPosition.x > start.x + 5);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void J35_TheControlledUnitsDeathClosesThePanel()
    {
        QuietBattle();
        var sw = Spawn<GSwordman>(2, 0);
        Run(3);
        Tap(sw);
        // Killing the controlled unit must clear userControlUnit and hide the panel immediately,
        // and the next 3 s must run without errors.
        sw.Behurt(null, 500, sw.transform.localPosition, !sw.IsFlipX());
        Assert.Null(B.userControlUnit);
        Assert.False(UI.gameObject.activeSelf);
        Run(3);
        Assert.Empty(EngineLoop.exceptions);
    }
}
