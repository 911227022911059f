/*
 * Debug harness that builds a battle from inspector settings and spawns units on demand. Start
 * loads all seed data. Update waits two frames, then builds a fresh GD_Battle once, with the scene
 * width, mine counts, one base per side and an optional roadblock, and starts it on a clone of the
 * battle UI. The public Test_ methods switch between this harness and the UIManager, end the
 * battle, add gold, or spawn 数量 units of one type for the sides picked by 左 and 右, reapplying 无敌
 * afterwards.
 */
using System.Collections.Generic;
using UnityEngine;
using WB01;
using WB01.GD;
using WB01.SD;

public class TestBattle : MonoBehaviour
{
    public UIManager um;
    public UIBattle uibattle;
    public int 我方矿数;
    public int 敌人矿数;
    public int 中立矿数;
    public int 战场宽度 = 30;
    public bool 默认1弓 = true;
    public bool 无敌;
    public bool 路障;
    public bool 默认进攻;
    public int 数量 = 1;
    /// <summary>
    /// Counts the Update calls still to skip before the battle is built; it ends at -1 once the
    /// battle exists.
    /// </summary>
    int late;
    public GBattle battle;
    public bool 左;
    public bool 右;
    // Start is called before the first frame update
    void Start()
    {
        MainData.LoadAllSeeds();
        late = 2;
    }

    // Update is called once per frame
    void Update()
    {
        // With late = 2, the first Update drops it to 1 and the second to 0. The third finds 0,
        // sets it to -1 and builds the battle, and every later call returns at the < 0 check, so
        // the battle is built exactly once.
        if (late > 0)
        {
            late--;
            return;
        }
        if (late < 0) return;
        late--;
        // Any role already in MainData is replaced by a new one with an empty item dictionary.
        MainData.role = new GD_Role();
        MainData.role.items = new Dictionary<int, int>();
        GD_Battle battle = new GD_Battle();
        battle.InitFor_DEBUG();
        // Needs MainData.allSeeds, which Start loads; endlessScenes must have key 1.
        battle.sd = MainData.allSeeds.endlessScenes[1];
        battle.sceneWidth = 战场宽度;
        battle.ourMine = 我方矿数;
        battle.enemyMine = 敌人矿数;
        // The timeline is cleared and then replaced with a new list, so any entries set up by
        // InitFor_DEBUG are dropped before the bases are added.
        battle.timeline.Clear();
        battle.winType = -1;
        battle.timeline = new List<SD_SceneTimeLine>();
        // This relies on teamDict already holding keys 0 and 1 after InitFor_DEBUG.
        battle.teamDict[0].gold = 0;
        battle.teamDict[1].gold = 0;
        var tl = new SD_SceneTimeLine();
        tl.team = 0;
        tl.num = 1;
        // Each side starts with one base.
        tl.uid = (int)单位.玩家基地;
        battle.timeline.Add(tl);
        tl = new SD_SceneTimeLine();
        tl.team = 1;
        tl.num = 1;
        tl.uid = (int)单位.玩家基地;
        battle.timeline.Add(tl);
        if (路障)
        {
            var tl_road = new SD_SceneTimeLine();
            // The roadblock belongs to neither side.
            tl_road.team = (int)阵营.路障;
            tl_road.num = 1;
            tl_road.uid = (int)单位.路障;
            battle.timeline.Add(tl_road);
        }
        // The template UI stays hidden and a clone under the same parent runs the battle, so the
        // template is untouched and can be cloned again.
        uibattle.gameObject.SetActive(false);
        var newUI = Instantiate(uibattle, uibattle.transform.parent);
        newUI.gameObject.SetActive(true);
        // this.battle is the scene GBattle component, distinct from the local GD_Battle data of
        // the same name; the call hands it that data and the cloned UI.
        this.battle.CreateNewBattle(battle, newUI, MainData.GMode.经典普通, 1, 进攻策略.超过敌人战斗人口进攻, 撤退策略.五成撤退, 0);
        // Cleared after CreateNewBattle, so no end-of-battle handler remains on the test battle.
        this.battle.onBattleEnd = null;
        if (默认进攻)
        {
            // aiMode is static and indexed by 阵营 value; CreateNewBattle resets it to 待命, so it is
            // set after the battle is created.
            GBattle.aiMode[(int)阵营.我方] = GBattle.AIMode.进攻;
            GBattle.aiMode[(int)阵营.敌方] = GBattle.AIMode.进攻;
        }
    }

    /// <summary>
    /// Sets hpMaxPlus and hp to 999999 only on the units present now; units created later need
    /// another call, which is why each spawn method ends with it.
    /// </summary>
    public void Check无敌()
    {
        if (无敌)
        {
            for (int i = 0; i < battle.units.Count; i++)
            {
                battle.units[i].gd.hpMaxPlus = 999999;
                battle.units[i].gd.hp = 999999;
            }
        }
    }

    /// <summary>
    /// The two switches mirror each other. This one enables UIManager and disables the battle
    /// object and this component; the test switch does the reverse.
    /// </summary>
    public void Test_切换到正式环境()
    {
        um.enabled = true;
        battle.gameObject.SetActive(false);
        this.enabled = false;
    }

    public void Test_切换到测试环境()
    {
        um.enabled = false;
        battle.gameObject.SetActive(true);
        this.enabled = true;
    }

    /// <summary>
    /// These helpers go through GBattle.instance rather than the battle field, so they act on
    /// whichever battle is current.
    /// </summary>
    public void Test_直接胜利()
    {
        GBattle.instance.BattleEnd(0);
    }

    public void Test_直接失败()
    {
        GBattle.instance.BattleEnd(1);
    }

    public void Test_很多钱()
    {
        GBattle.instance.gd.teamDict[0].gold += 10000;
    }


    /// <summary>
    /// Each spawn method repeats 数量 times, creating the unit for team 0 when 左 is set and for team
    /// 1 when 右 is set. For example, 数量 = 3 with both flags set makes 6 units, and with neither set
    /// nothing is spawned.
    /// </summary>
    public void Test_NewMiner()
    {
        for (int i = 0; i < 数量; i++)
        {
            var sd = MainData.allSeeds.units[(int)单位.矿工];
            if (左)
            {
                GBattle.instance.CreateUnit(sd, 0);
            }
            if (右)
            {
                GBattle.instance.CreateUnit(sd, 1);
            }
        }
        this.Check无敌();
    }
    public void Test_棒子()
    {
        for (int i = 0; i < 数量; i++)
        {
            var sd = MainData.allSeeds.units[(int)单位.剑士];
            if (左)
            {
                GBattle.instance.CreateUnit(sd, 0);
            }
            if (右)
            {
                GBattle.instance.CreateUnit(sd, 1);
            }
        }
        this.Check无敌();
    }
    public void Test_弓()
    {
        for (int i = 0; i < 数量; i++)
        {
            var sd = MainData.allSeeds.units[(int)单位.射手];
            if (左)
            {
                GBattle.instance.CreateUnit(sd, 0);
            }
            if (右)
            {
                GBattle.instance.CreateUnit(sd, 1);
            }
        }
        this.Check无敌();
    }
    public void Test_巫师()
    {
        for (int i = 0; i < 数量; i++)
        {
            var sd = MainData.allSeeds.units[(int)单位.法师];
            if (左)
            {
                GBattle.instance.CreateUnit(sd, 0);
            }
            if (右)
            {
                GBattle.instance.CreateUnit(sd, 1);
            }
        }
        this.Check无敌();
    }
    public void Test_僵尸()
    {
        for (int i = 0; i < 数量; i++)
        {
            var sd = MainData.allSeeds.units[(int)单位.普通僵尸];
            if (左)
            {
                GBattle.instance.CreateUnit(sd, 0);
            }
            if (右)
            {
                GBattle.instance.CreateUnit(sd, 1);
            }
        }
        this.Check无敌();
    }
    public void Test_巨人()
    {
        for (int i = 0; i < 数量; i++)
        {
            var sd = MainData.allSeeds.units[(int)单位.巨人];
            if (左)
            {
                GBattle.instance.CreateUnit(sd, 0);
            }
            if (右)
            {
                GBattle.instance.CreateUnit(sd, 1);
            }
        }
        this.Check无敌();
    }
    public void Test_毒僵尸()
    {
        for (int i = 0; i < 数量; i++)
        {
            var sd = MainData.allSeeds.units[(int)单位.毒僵尸];
            if (左)
            {
                GBattle.instance.CreateUnit(sd, 0);
            }

            sd = MainData.allSeeds.units[(int)单位.毒僵尸];
            if (右)
            {
                GBattle.instance.CreateUnit(sd, 1);
            }
        }
        this.Check无敌();
    }

    /// <summary>
    /// This spawner ignores 左 and 右 and creates every unit for team 1.
    /// </summary>
    public void Test_地底僵尸()
    {
        for (int i = 0; i < 数量; i++)
        {
            var sd = MainData.allSeeds.units[(int)单位.地底僵尸];
            GBattle.instance.CreateUnit(sd, 1);
        }
        this.Check无敌();
    }

    /// <summary>
    /// Mixed matchup that creates 剑士 for team 0 and 巨人 for team 1, 数量 of each for each enabled
    /// side.
    /// </summary>
    public void Test_TTT()
    {
        for (int i = 0; i < 数量; i++)
        {
            var sd = MainData.allSeeds.units[(int)单位.剑士];
            if (左)
            {
                GBattle.instance.CreateUnit(sd, 0);
            }

            sd = MainData.allSeeds.units[(int)单位.巨人];
            if (右)
            {
                GBattle.instance.CreateUnit(sd, 1);
            }
        }
        this.Check无敌();
    }

}
