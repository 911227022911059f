/*
 * Runs one battle between team 0, whose base is on the left, and team 1, whose base is on the
 * right. CreateNewBattle places the background, bases, roadblock, mines and opening units; each
 * Update frame then runs tower archers, the team 1 AI, arrow rain, build queues and the scripted
 * timeline, checks the win conditions and advances the clocks. Every unit enters through a
 * CreateUnit overload, which registers it in units, adds some melee jobs to a formation, lays out
 * offsets and adds to team population; RemoveUnit reverses the population and formation parts. The
 * static instance and aiMode are shared with other code, and BattleEnd hands off to LastEnd only
 * after the camera pan and a one-second tween finish.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using WB01.SD;
using WB01.GD;

/// <summary>
/// Team 0 is the player side everywhere here: achievements, items and ChangeAIMode act on it, while
/// UpdateEnemyAI drives team 1.
/// </summary>
public class GBattle:MonoBehaviour {

  public GameObject selectedRole;
  /// <summary>
  /// Set by CreateNewBattle and cleared by CloseBattle; IsBattleEnd treats null as a finished
  /// battle.
  /// </summary>
  public static GBattle instance;
  
  public enum AIMode {
    防守,
    待命,
    进攻,
  }
  
  /// <summary>
  /// Indexed by team (0 or 1) and reset to 待命 at every battle start; UpdateTowerArcher reads both
  /// entries.
  /// </summary>
  static public AIMode[] aiMode = new AIMode[] {AIMode.待命, AIMode.待命};
  
  /// <summary>
  /// Receives the winning team index, 0 or 1.
  /// </summary>
  public System.Action<int> onBattleEnd;
  public System.Action onResetBattle;
  public System.Action onExitBattle;

  public Text hurtPopSeed;
  public Transform actorsRoot;
  public GTowerArcher tArcherSeed;
  public GD_Battle gd;
  public UIBattle ui;
  public GUnit TowerL;
  public GUnit TowerR;

  public GRoadblock roadBlock;
  public Transform titleRoot;
  
  public List<GUnit> units = new List<GUnit>();
  public List<GArrow> arrows = new List<GArrow>();
  public List<GActor> mineList = new List<GActor>();
  /// <summary>
  /// Holds currTime from the previous frame; UpdateTimeline compares timeAt against it, so a timed
  /// entry fires one frame after currTime reaches timeAt.
  /// </summary>
  public float prevTime = -1;
  public float currTime;
  public MainData.GMode mode;

  public Renderer blackMark;

  public float passTime;

  /// <summary>
  /// The selectedRole marker follows this unit each frame; when it is null the marker is parked far
  /// above the scene.
  /// </summary>
  public GUnit userControlUnit;

  public bool isBattleEnd;
  /// <summary>
  /// True once every timeline entry has been spawned; the 坚守到底 win check waits for it.
  /// </summary>
  bool isTimelineEnd;

  /// <summary>
  /// Tower archers per side, created on demand by UpdateTowerArcher and never destroyed, only
  /// toggled through isOn.
  /// </summary>
  public List<GTowerArcher> larchers = new List<GTowerArcher>();
  public List<GTowerArcher> rarchers = new List<GTowerArcher>();

  /// <summary>
  /// Scales team 1 units at creation: with hpMax 100 and rate 0.6, hpDiff is 40 and hpMaxPlus
  /// becomes -40.
  /// </summary>
  public float enemyDiffRate = 0.6f;

  /// <summary>
  /// Collects melee units so UpdateFormation can read their formationPos.
  /// </summary>
  public GFormation fTeam0 = new GFormation();
  public GFormation fTeam1 = new GFormation();

  public GArrow arrow;

  public Renderer[] rds;
  public Texture[] floor;
  public Texture[] near;
  public Texture[] far;
  
  public int _bgIdx = -1;

  private 进攻策略 AIAtk;
  private 撤退策略 AIFbk;
  /// <summary>
  /// The team 1 population, miners excluded, that must be exceeded before any 进攻策略 can switch team
  /// 1 to attack.
  /// </summary>
  private int atkBP;

  /// <summary>
  /// Must run before Update does anything useful, since it sets instance and gd. A diff outside 1
  /// to 3 keeps the current enemyDiffRate, which may be left over from a previous battle.
  /// </summary>
  public void CreateNewBattle(GD_Battle battle, UIBattle ui, MainData.GMode mode, int diff
  , 进攻策略 aiAtk, 撤退策略 aiFbk, int atkBP) {

    // sceneBG counts from 1 while the texture arrays count from 0.
    ChangeBG(battle.sd.sceneBG - 1);

    aiMode[0] = AIMode.待命;
    aiMode[1] = AIMode.待命;

    // Fresh build queues are needed because UpdateBuilding and BuildUnit index them immediately.
    battle.teamDict[0].buildList = new List<int>();
    battle.teamDict[1].buildList = new List<int>();
    instance = this;
    this.ui = ui;
    gameObject.SetActive(true);
    gd = battle;
    this.mode = mode;

    currTime = 0;

    switch (diff) {
      case 1:
        enemyDiffRate = 0.6f;
        break;
      case 2:
        enemyDiffRate = 0.75f;
        break;
      case 3:
        enemyDiffRate = 0.95f;
        break;
    }

    this.AIAtk = aiAtk;
    this.AIFbk = aiFbk;
    this.atkBP = atkBP;

    // Bases start hidden with blank data; UpdateTimeline and UpdateEnemyAI read sdId 0 as a base
    // not yet created, and CreateUnit activates them when a 基地 unit is made.
    TowerL.gd = new GD_Unit();
    TowerL.gameObject.SetActive(false);
    TowerL.transform.localPosition =
      Vector3.left * (gd.sceneWidth + 0) + Vector3.up * 1.5f;

    TowerR.gd = new GD_Unit();
    TowerR.gameObject.SetActive(false);
    TowerR.transform.localPosition =
      Vector3.right * (gd.sceneWidth + 0) + Vector3.up * 1.5f;

    roadBlock.InitRoadblock();
    roadBlock.gameObject.SetActive(false);

    // The first mine sits exactly 4 right of the left base; later ones move 3 further per index
    // plus a random 4.5 to 7, so index 2 lands between 10.5 and 13.
    for (int i = 0; i < gd.ourMine; i++) {
      var d = UnityEngine.Random.Range(4.5f, 7) + (i * 3);
      var y = UnityEngine.Random.Range(0.75f, 2.25f);
      if (i == 0) {
        d = 4;
      }

      CreateMine (TowerL.transform.localPosition + 
        new Vector3(d, y, 0));
    }

    for (int i = 0; i < gd.enemyMine; i++) {
      var d = UnityEngine.Random.Range(4f, 7f) + (i * 3);
      var y = UnityEngine.Random.Range(0.5f, 2.5f);
      if (i == 0) {
        d = 4;
      }
      // Mirrors the left side in x by subtracting d from the right base, while the negated y still
      // lifts the mine upward.
      CreateMine (TowerR.transform.localPosition - 
        new Vector3(d, -y, 0));
    }

    for (int i = 0; i < gd.centerMine; i++) {
      var y = UnityEngine.Random.Range(0.5f, 2.5f);
      // Random.Range with two ints returns an integer from -5 to 4, so centre mines take
      // whole-number x positions.
      CreateMine (new Vector3(UnityEngine.Random.Range(-5,5), y, 0));
    }
    
    ui.gameObject.SetActive(true);
    ui.SetData(this, gd.teamDict[0], gd.lUnits);
    
    // Starts the camera 2.6875 right of the left base, keeping its y and z.
    var pos = Camera.main.transform.position;
    pos.x = TowerL.transform.position.x + 2.6875f;
    Camera.main.transform.position = pos;
    // With no scene data, the story, tournament and endless intros are all skipped.
    if (gd.sd != null) {
      switch (mode) {
        case MainData.GMode.故事:
            ui.ShowStartDesc(gd.sd.startDesc);
          break;
        case MainData.GMode.锦标赛:
          var enemy = MainData.role.match.GetEnemy();
          
          ui.PopDialog(enemy.startTxt, enemy.id - 1, 0, null);
          break;
        case MainData.GMode.无尽:
          if (MainData.role.endless.curSceneId != 1) {
            ui.ShowEndless();
          }

          // Endless mode recreates the saved units from their existing data objects but skips
          // roadblocks.
          for (int k = 0; k < MainData.role.endless.units.Count; k++) {
            var gdu = MainData.role.endless.units[k];
            职业 job = (职业)gdu.sd.job;
            if (job == 职业.路障) {
              continue;
            }
            CreateUnit(gdu);
          }

          break;
      }
    }
    blackMark.gameObject.SetActive(false);
    ui.MarkFadeOut();

    MapPinch.允许拖动 = true;

    GAudio.PlayBGM(GAudio.关卡中);
  }

  /// <summary>
  /// Differs from ExitGame only by stopping the music first; both clear gd.sd and fire their
  /// callback after a one-second fade of the black overlay.
  /// </summary>
  public void ResetGame() {
    GAudio.StopBGM();
    gd.sd = null;
    blackMark.gameObject.SetActive(true);
    blackMark.material.DOFade(1, 1).OnComplete(() => {
      if (onResetBattle != null) {
        onResetBattle();
      }
    });
  }

  public void ExitGame() {
    gd.sd = null;
    blackMark.gameObject.SetActive(true);
    blackMark.material.DOFade(1, 1).OnComplete(() => {
      if (onExitBattle != null) {
        onExitBattle();
      }
    });
  }

  /// <summary>
  /// Callers get true both after BattleEnd and when no battle is open, so Update returns early in
  /// either case.
  /// </summary>
  public static bool IsBattleEnd() {
    return instance == null || instance.isBattleEnd;
  }
  
  /// <summary>
  /// The timeline runs before CheckBattleEnd so isTimelineEnd is fresh, and the clocks advance
  /// last, so every system in a frame sees the same currTime.
  /// </summary>
  void Update() {
    if (IsBattleEnd()) {
      return;
    }

    UpdateTowerArcher();
    UpdateEnemyAI();
    UpdateArrowRain();
    UpdateBuilding();
    UpdateTimeline();
    
    CheckBattleEnd();

    if (userControlUnit != null) {
      selectedRole.transform.position = 
        userControlUnit.transform.position + new Vector3(0, 0, 1);
    } else {
      selectedRole.transform.position = Vector3.up * 9999;
    }

    prevTime = currTime;
    currTime += Time.deltaTime;
    passTime += Time.deltaTime;
  }

  /// <summary>
  /// Pooled damage texts for PopText; an inactive object is free for reuse.
  /// </summary>
  List<Text> hurtPool = new List<Text>();

  /// <summary>
  /// Both passes walk backward so RemoveAt does not skip the next entry. An entry spawns num units
  /// of uid for its team, and team 1 spawns are scaled by hpRate and atkRate on top of the
  /// enemyDiffRate cut CreateUnit already made.
  /// </summary>
  void UpdateTimeline() {
    for (int i = gd.timeline.Count - 1; i >= 0; i--) {
      var s = gd.timeline[i];
      // Entries with timeAt 0 and towerFireHpRate 1 spawn at once, without waiting for prevTime.
      if (s.timeAt == 0 && s.towerFireHpRate == 1) {
        gd.timeline.RemoveAt(i);
        var uSD = MainData.allSeeds.units[s.uid];
        for (int j = 0; j < s.num; j++) {
          var u = CreateUnit(uSD, s.team);
          if (u.gd.team == 1) {
            // Truncated to int: with hpMax 200 and hpRate 0.8, hpMaxPlus drops by 40, and hp is
            // then refilled to the new maximum.
            u.gd.hpMaxPlus -= (int)(u.gd.hpMax - u.gd.hpMax * s.hpRate);
            u.gd.hp = u.gd.hpMax;
            u.gd.atkPlus -= (int)(u.gd.atk - u.gd.atk * s.atkRate);
          }
        }
        if (s.popText != null && s.popText !=  string.Empty) {
          ui.PopText(s.popText, s.popFaceId, 2);
        }
      }
    }

    for (int i = gd.timeline.Count - 1; i >= 0; i--) {
      var s = gd.timeline[i];
      GD_Unit towerGD;
      if (s.team == 0) {
        towerGD = TowerL.gd;
      } else {
        towerGD = TowerR.gd;
      }
      float hpRate = 1;
      // A missing base counts as rate 0, so its hp condition is met for any non-negative
      // towerFireHpRate.
      if (towerGD.sdId == 0) {
        hpRate = 0;
      } else {
        hpRate = (float)towerGD.hp / (float)towerGD.hpMax;
      }
      // Fires once the time has passed and the team's own base is at or below the threshold, e.g.
      // a base at 400 of 1000 hp gives 0.4, which passes a threshold of 0.5.
      if (s.timeAt <= prevTime && hpRate <= s.towerFireHpRate) {
        gd.timeline.RemoveAt(i);
        var uSD = MainData.allSeeds.units[s.uid];
        for (int j = 0; j < s.num; j++) {
          var u = CreateUnit(uSD, s.team);
          if (u.gd.team == 1) {
            u.gd.hpMaxPlus -= (int)(u.gd.hpMax - u.gd.hpMax * s.hpRate);
            u.gd.hp = u.gd.hpMax;
            u.gd.atkPlus -= (int)(u.gd.atk - u.gd.atk * s.atkRate);
          }
        }

        if (s.popText != null && s.popText !=  string.Empty) {
          ui.PopText(s.popText, s.popFaceId, 2);
        }
      }
    }

    isTimelineEnd = gd.timeline.Count == 0;
  }

  /// <summary>
  /// Counts down the head of each team's queue, clamping at 0. At 0 the unit spawns only when its
  /// population fits; otherwise it waits at 0 on later frames until room appears. Gold was already
  /// taken by BuildUnit, and a negative buildDt leaves the queue untouched.
  /// </summary>
  void UpdateBuilding() {
    for (int i = 0; i < 2; i++) {
      var team = gd.teamDict[i];
      if (team.buildDt >= 0 && team.buildList.Count > 0) {
        team.buildDt -= Time.deltaTime;
        team.buildDt = Mathf.Max(0, team.buildDt);
        var uSD = MainData.allSeeds.units[team.buildList[0]];
        if (team.buildDt == 0
        && team.curPeople + uSD.people <= team.maxPeople) {
          CreateUnit(uSD, i);
          team.buildList.RemoveAt(0);

          if (team.buildList.Count > 0) {
            var uSD2 = MainData.allSeeds.units[team.buildList[0]];
            // Starts the next entry's timer only after the previous unit spawned, so queued units
            // build one after another.
            team.buildDt = uSD2.costTime * team.buildTimeRate;
          }

          // Achievement checks run for team 0 only, and only on frames when one of its units
          // spawns.
          if (i == 0) {
            if (team.buildList.Count == 0
            && team.curPeople == team.maxPeople) {
              GAchievement.FireAchievement(GAchievement.成就.最高人数);
            }
            int jobMinerCount = 0;
            int jobArcher = 0;
            int jobSparta = 0;
            for (int j = 0; j < units.Count; j++) {
              if (units[j].gd.team != 0) {
                continue;
              }
              if (units[j] is GMiner) {
                jobMinerCount++;
              } else if (units[j] is GArcher) {
                jobArcher++;
              } else if (units[j] is GSparta) {
                jobSparta++;
              }

              if (jobMinerCount >= 8) {
                GAchievement.FireAchievement(GAchievement.成就.全力经济);
              }

              if (jobArcher >= 12) {
                GAchievement.FireAchievement(GAchievement.成就.弓箭手队形);
              }

              if (jobSparta >= 8) {
                GAchievement.FireAchievement(GAchievement.成就.方阵);
              }
            }
          }
        }
      }
    }
  }

  /// <summary>
  /// Takes the gold at once and does not check it; CheckCost performs that test. The timer is set
  /// only when the queue was empty, so adding to a busy queue never restarts the running countdown.
  /// </summary>
  public void BuildUnit (int sid, int teamId) {
    var team = gd.teamDict[teamId];
    var uSD = MainData.allSeeds.units[sid];
    team.buildList.Add(sid);
    if (team.buildList.Count == 1) {
      team.buildDt = uSD.costTime * team.buildTimeRate;
    }
    team.gold -= uSD.cost;
  }

  /// <summary>
  /// Recomputes the head entry's timer from its costTime and the team's current buildTimeRate; an
  /// empty queue is left alone.
  /// </summary>
  public void ResetBuildDt (GD_Team team) {
    if (team.buildList.Count > 0) {
      var sid = team.buildList[0];
      var uSD = MainData.allSeeds.units[sid];
      team.buildDt = uSD.costTime * team.buildTimeRate;
    }
  }

  void CheckBattleEnd() {
    // -1 no end, 0 destroy the enemy base, 1 hold out until the timeline is spent and every enemy
    // is dead
    if (gd.winType == -1) return;
    // The left base is tested first, so if both bases fall in the same frame team 1 wins.
    if (TowerL.IsDead()) {
      BattleEnd(1);
      return;
    }

    switch (gd.winType) {
    case (int)胜利条件.摧毁基地:
      if (TowerR.IsDead()) {
        BattleEnd(0);
      }
      break;
    case (int)胜利条件.坚守到底:
      // wait for timeline end
      if (isTimelineEnd) {
        // Only team 1 units are checked; with none in the list, allDie stays true and team 0 wins
        // once the timeline is spent.
        bool allDie = true;
        for (int i = 0; i < units.Count; i++) {
          if (units[i].gd.team != 1) {
            continue;
          }
          if (units[i].IsDead() == false) {
            allDie = false;
            break;
          }
        }
        if (allDie) {
          BattleEnd(0);   
        }
      }
      break;
    }
  }

  /// <summary>
  /// Disabling this component stops Update, and each unit component is disabled before its win or
  /// stand animation plays. The camera then pans to the losing side's base: the right base when
  /// team 0 wins.
  /// </summary>
  public void BattleEnd(int winTeam) {
    isBattleEnd = true;
    enabled = false;

    for (int i = 0; i < units.Count; i++) {
      units[i].enabled = false;
      if (units[i].gd.team == winTeam)  {
        if (units[i].aiData.animWin != null) {
          units[i].PlayAnim(units[i].aiData.animWin);
        }
      } else {
        if (units[i].aiData.animStand != null) {
          units[i].PlayAnim(units[i].aiData.animStand);
        }
      }
    }

    LookObject(winTeam == 0 ? TowerR.gameObject : TowerL.gameObject,new System.Action (() => {
      // LastEnd and the screen lock wait for this one-second scale tween on the battle root.
      transform.DOScale(1.1f, 1).OnComplete(() => {
          ui.lockScreen.SetActive(true);
          LastEnd(winTeam);
      });
    }));
  }

  // 让摄像机视线朝着屏幕内某器件做停稳后调用回调
  // 目前只支持左右
  public void LookObject(GameObject obj, System.Action onComplete = null) {
    // Only x moves; the screen stays locked for the one-second OutExpo pan and is unlocked before
    // the callback runs.
    float posX = obj.transform.position.x;
    ui.lockScreen.SetActive(true);
    Camera.main.transform.DOMoveX(posX, 1, false).SetEase(Ease.OutExpo)
      .OnComplete(() => {
        ui.lockScreen.SetActive(false);
        if (onComplete != null) {
          onComplete();
        }
    });
  }

  /// <summary>
  /// Story and endless modes report the result at once. Tournament mode first shows the opponent's
  /// dialog, failTxt when team 0 wins, and reports when it closes. ShowBattleADPage is called right
  /// away in every mode.
  /// </summary>
  void LastEnd(int winTeam) {
    switch (mode) {
      case MainData.GMode.无尽:
      case MainData.GMode.故事:
        if (onBattleEnd != null) {
          onBattleEnd(winTeam);
        }
        GAudio.PlayBGM(winTeam == 0 ? GAudio.胜利 : GAudio.失败);
        break;
      case MainData.GMode.锦标赛:
        var enemy = MainData.role.match.GetEnemy();
        ui.PopDialog(
          winTeam == 0 ? enemy.failTxt : enemy.winTxt,
          enemy.id - 1, 0, new System.Action (() => {
          if (onBattleEnd != null) {
            onBattleEnd(winTeam);
          }
          GAudio.PlayBGM(winTeam == 0 ? GAudio.胜利 : GAudio.失败);
        }));
        break;
    }
    MainData.ShowBattleADPage();
  }


  /// <summary>
  /// Clearing instance makes IsBattleEnd return true; units and arrows are left null, so nothing
  /// may read them after this call.
  /// </summary>
  public void CloseBattle() {
    instance = null;
    for (int i = 0; i < units.Count; i++) {
      Destroy(units[i]);
      Destroy(units[i].gameObject);
    }
    units = null;
    for (int i = 0; i < arrows.Count; i++) {
      Destroy(arrows[i]);
      Destroy(arrows[i].gameObject);
    }
    arrows = null;
    Destroy(ui.gameObject);
    Destroy(gameObject);
  }

  /// <summary>
  /// While the 箭雨 buff lasts, one arrow is spawned every frame at a random x between the bases, 20
  /// above a random target height of 0 to 3.
  /// </summary>
  void UpdateArrowRain() {
    var time = GetItemDuration((int)物品.箭雨);
    if (time <= 0) {
      return;
    }
    var x0 = TowerL.transform.localPosition.x;
    var x1 = TowerR.transform.localPosition.x;

    var y0 = 0f;
    var y1 = 3f;

    var x = UnityEngine.Random.Range(x0, x1);
    var y = UnityEngine.Random.Range(y0, y1);
    var pos = new Vector3(x, y + 20, y + 20);
    var arr = Instantiate (arrow, pos,
      Quaternion.identity, actorsRoot);
    arr.Setup (false, 10, 0, y, 0, 1, pos, 0);
  }

  /// <summary>
  /// Mines go into mineList, not units, so they never count toward population or the win checks.
  /// </summary>
  public GActor CreateMine(Vector3 localPos) {
    var mineObj = 
      GActorDict.GetPrefabByJob(职业.矿);
    var m = Instantiate (mineObj, actorsRoot).GetComponent<GActor>();
    m.transform.localPosition = localPos;
    mineList.Add (m);
    m.SyncZ();
    return m;
  }

  /// <summary>
  /// Fails on short gold or on overflowing population, e.g. 18 of 20 people plus a unit needing 3.
  /// </summary>
  public bool CheckCost(SD_Unit sd, int teamId) {
    var team = gd.teamDict[teamId];
    if (team.gold < sd.cost
      || team.curPeople + sd.people > team.maxPeople) {
      return false;
    }
    return true;
  }
  /// <summary>
  /// Bases and the roadblock reuse the scene objects, a passed obj is cloned, and any other job
  /// clones the prefab for that job. The unit is added to units before UpdateFormation runs, so its
  /// own offset is computed too.
  /// </summary>
  public GUnit CreateUnit(SD_Unit sd, int teamId, GUnit obj=null) {
    var gdu = new GD_Unit();
    gdu.sdId = sd.id;
    gdu.team = teamId;

    GUnit unit = null;
    if (obj == null) {
      职业 job = (职业)sd.job;
      if (job == 职业.基地) {
        if (gdu.team == 0) {
          unit = TowerL;
        } else {
          unit = TowerR;
        }
        unit.gameObject.SetActive(true);
      } else if (job == 职业.路障) {
        unit = roadBlock;
        roadBlock.gameObject.SetActive(true);
      } else {
        var uPrefab = GActorDict.GetPrefabByJob(job);
        unit = Instantiate(uPrefab, actorsRoot).GetComponent<GUnit>();
      }
    } else {
      unit = Instantiate(obj, actorsRoot);
    }
    unit.InitData(gdu);
    unit.InitTitle(titleRoot);
    unit.SyncZ();

    if (gdu.team == 1) {
      // With hpMax 100 and enemyDiffRate 0.75, hpDiff is 25 and hpMaxPlus becomes -25.
      var hpDiff = (int) (gdu.hpMax - gdu.hpMax * enemyDiffRate);
      gdu.hpMaxPlus = -hpDiff;
    }
    // Filled only after the difficulty cut, so team 1 units start at their reduced maximum.
    gdu.hp = gdu.hpMax;
    units.Add(unit);
    if (unit.aiData.isCloser) {
      var job = (职业)sd.job;
      // Only these melee jobs join a formation; other units with isCloser are placed by
      // UpdateFormation from their formationPos without being added.
      if (job == 职业.剑士 || job == 职业.矛兵 
      || job == 职业.召唤 || job == 职业.普通僵尸
      || job == 职业.重甲僵尸) {
        var f = teamId == 0? fTeam0 : fTeam1;
        f.AddUnit(unit);
      }
    }

    switch ((职业)sd.job) {
    case 职业.路障:
    case 职业.基地:
      break;
    default:
      UpdateFormation();
      
      unit.transform.localPosition = unit.GetStartPos();
      // Lerp with a random 0 to 1 shifts x anywhere from -1 to +1 so units do not stack.
      unit.transform.localPosition += Vector3.Lerp(
        Vector3.left, Vector3.right, UnityEngine.Random.Range(0f, 1f)
      );
      unit.SyncZ();
      break;
    }

    // Teams other than 0 and 1 are placed but add no population.
    if (teamId == 0 || teamId == 1) {
      gd.teamDict[teamId].curPeople += gdu.sd.people;
    }
    
    return unit;
  }

  /// <summary>
  /// Same steps as the other overload, but keeps the given data object and its team; for team 1
  /// hpMaxPlus is overwritten and hp is refilled.
  /// </summary>
  public GUnit CreateUnit(GD_Unit gdu, GUnit obj=null) {
    var sd = gdu.sd;
    
    GUnit unit = null;
    if (obj == null) {
      职业 job = (职业)sd.job;
      if (job == 职业.基地) {
        if (gdu.team == 0) {
          unit = TowerL;
        } else {
          unit = TowerR;
        }
        unit.gameObject.SetActive(true);
      } else if (job == 职业.路障) {
        unit = roadBlock;
        roadBlock.gameObject.SetActive(true);
      } else {
        var uPrefab = GActorDict.GetPrefabByJob(job);
        unit = Instantiate(uPrefab, actorsRoot).GetComponent<GUnit>();
      }
    } else {
      unit = Instantiate(obj, actorsRoot);
    }
    unit.InitData(gdu);
    unit.InitTitle(titleRoot);
    unit.SyncZ();

    if (gdu.team == 1) {
      var hpDiff = (int) (gdu.hpMax - gdu.hpMax * enemyDiffRate);
      gdu.hpMaxPlus = -hpDiff;
    }
    gdu.hp = gdu.hpMax;
    units.Add(unit);
    if (unit.aiData.isCloser) {
      var job = (职业)sd.job;
      if (job == 职业.剑士 || job == 职业.矛兵 
      || job == 职业.召唤 || job == 职业.普通僵尸
      || job == 职业.重甲僵尸) {
        var f = gdu.team == 0? fTeam0 : fTeam1;
        f.AddUnit(unit);
      }
    }

    switch ((职业)sd.job) {
    case 职业.路障:
    case 职业.基地:
      break;
    default:
      UpdateFormation();
      
      unit.transform.localPosition = unit.GetStartPos();
      unit.transform.localPosition += Vector3.Lerp(
        Vector3.left, Vector3.right, UnityEngine.Random.Range(0f, 1f)
      );
      unit.SyncZ();
      break;
    }

    if (gdu.team == 0 || gdu.team == 1) {
      gd.teamDict[gdu.team].curPeople += gdu.sd.people;
    }
    
    return unit;
  }

  /// <summary>
  /// Always adds the unit to team 0 with no gold or population check.
  /// </summary>
  public GUnit AddHuman(int uid) {
    var sd = MainData.allSeeds.units[uid];
    return CreateUnit(sd, 0);
  }

  /// <summary>
  /// The int follows the declaration order of AIMode: 0 is 防守, 1 is 待命, 2 is 进攻; only team 0 is
  /// affected, through the static instance.
  /// </summary>
  public void ChangeAIMode(int mode) {
    instance.SetAIMode((AIMode) mode, 0);
  }

  public void SetAIMode (AIMode mode, int team) {
    if (GBattle.aiMode [team] != mode) {
      GBattle.aiMode [team] = mode;
    }
  }

  /// <summary>
  /// Only teams in 防守 are updated; others keep their archers' isOn states. Living units of that
  /// team beyond 5 past either base count as dangers, and one archer is active per three of them,
  /// rounded up: 4 dangers give (4+2)/3 = 2.
  /// </summary>
  void UpdateTowerArcher() {
    for (int i = 0; i < 2; i++) {
      if (GBattle.aiMode [i] != AIMode.防守) {
        continue;
      }
      var dangers = 0;
      for (int j = 0; j < units.Count; j++) {
        if (units [j].IsDead ()) {
          continue;
        } else if (units [j].gd.team != i) {
          continue;
        }
        if (units [j].transform.localPosition.x <
           (TowerL.transform.localPosition + Vector3.left*5).x ||
            units [j].transform.localPosition.x >
           (TowerR.transform.localPosition + Vector3.right*5).x) {
          dangers++;
        }
      }
      var tas = i == 0 ? larchers : rarchers;
      var count = (dangers + 2) / 3;
      // Creates only the archers that are missing, so the pool grows to the largest count ever
      // needed.
      for (int j = tas.Count; j < count; j++) {
        var newGo = Instantiate (tArcherSeed, actorsRoot);
        // Spreads active archers evenly over 0 to 4 in y and z: with count 2 the offsets are about
        // 1.33 and 2.67.
        var offZ = 4f / (count + 1) * (j+1);
        newGo.offsetPos = new Vector3 (0, offZ, offZ);
        newGo.InitByTeam (i);
        newGo.InitTitle (null);
        tas.Add (newGo);
      }
      for (int j = 0; j < count; j++) {
        tas [j].isOn = true;
        var offZ = 4f / (count + 1) * (j+1);
        tas[j].offsetPos = new Vector3(0, offZ, offZ);
      }
      for (int j = count; j < tas.Count; j++) {
        tas [j].isOn = false;
      }
    }
  }

  /// <summary>
  /// Four rows per column; column is idx/4, negated for team 0 so its columns extend left. Even
  /// columns use FList*0.9+0.2 and odd ones mirror it as 2.9-FList*0.9; idx 5 on team 1 gives
  /// column 1, odd, row 1.
  /// </summary>
  Vector3 _CalcPosByIdx (int idx, int i, int team) {
    var col = team == 0 ? -(idx / 4) : idx / 4;
    var colmod2 = col % 2 == 0;

    var px = col * 1f; // x as column
    var py = colmod2 ? GFormation.FList[idx % 4] * 0.9f + 0.2f
      : -GFormation.FList[idx % 4] * 0.9f + 2.9f; // y as element of column
    return new Vector3(px, py, 0);
  }

  /// <summary>
  /// Uses the formation's own grid position, flipping x for team 0 so its rows extend left.
  /// </summary>
  Vector3 _CalcPosByIdx(GUnit unit, int i) {

    var fpos = unit.formationPos;

    var px = unit.gd.team == 0 ? -fpos.x * 1f : fpos.x * 1f; // x as column
    var py = (fpos.y) * 0.9f + 0.2f;
    return new Vector3(px, py, 0);
  }

  /// <summary>
  /// Per team, places isCloser units from their formation positions, then wizards and pastors, then
  /// archers and poison zombies, each later group starting in a fresh column after the ones before
  /// it.
  /// </summary>
  public void UpdateFormation() {
    fTeam0.UpdateFPos();
    fTeam1.UpdateFPos();
    for (int i = 0; i < 2; i++) {
      int teamIdx = 0;
      var fTeam = i == 0 ? fTeam0 : fTeam1;
      for (int j = 0; j < units.Count; j++) {
        if (units[j].gd.team != i) {
          continue;
        }

        if (units[j].aiData.isCloser) {
          units[j].offsetPos = _CalcPosByIdx(units[j], j);

          teamIdx++;
        }
      }

      if (teamIdx > 0) {
        // Rounds up to the next multiple of 4, adding a full column when already aligned: 5
        // becomes 8 and 8 becomes 12.
        teamIdx += 4 - (teamIdx % 4);
      }

      for (int j = 0; j < units.Count; j++) {
        if (units[j].gd.team != i) {
          continue;
        }

        if (units[j] is GWizard || units[j] is GPastor) {
          units[j].offsetPos = _CalcPosByIdx(teamIdx, j, i);
          teamIdx++;
        }
      }

      if (teamIdx > 0) {
        teamIdx += 4 - (teamIdx % 4);
      }

      for (int j = 0; j < units.Count; j++) {
        if (units[j].gd.team != i) {
          continue;
        }

        if (units[j] is GArcher || units[j] is GZombie_Poison) {
          units[j].offsetPos = _CalcPosByIdx(teamIdx, j, i);
          teamIdx++;
        }
      }
    }
  }

  /// <summary>
  /// Maps an item id to the currTime at which its buff ends.
  /// </summary>
  Dictionary<int, float> useItemTick = new Dictionary<int, float>();

  /// <summary>
  /// Does nothing while that item's buff is still running. Otherwise the stored count drops by one,
  /// never below 0, and the effect is applied: buff items run for 15 seconds, and the rest add team
  /// 0 units, eight in total for 特战队.
  /// </summary>
  public void UseItem(int sid) {
    var time = GetItemDuration(sid);
    if (time <= 0) {
      var num = MainData.role.GetItemNum(sid);
      if (num > 0) {
        num -= 1;
      }
      MainData.role.SetItemNum(sid, num);

      switch ((物品) sid) {
      case 物品.矿加速: case 物品.狂热: case 物品.箭雨: case 物品.强攻:
      case 物品.基地:
        AddBuff (sid, 15);
        break;
      case 物品.特战队: // 特种部队
        for (int i = 0; i < 4; i++) {
          AddHuman ((int)单位.精英射手);
          AddHuman ((int)单位.精英矛兵);
        }
        break;
      case 物品.斯巴达: // 斯巴达
        AddHuman ((int)单位.精英斯巴达);
        break;
      case 物品.壮壮:
        AddHuman ((int)单位.精英巨人);
        break;
      case 物品.医疗兵: // 医疗员
        AddHuman ((int)单位.医生);
        break;
      }
    }
  }

  /// <summary>
  /// Overwrites any earlier end time and clones the buff icon template next to the original.
  /// </summary>
  void AddBuff (int sid, float dur) {
    useItemTick [sid] = dur + currTime;

    var bf = Instantiate (ui.ibc, ui.ibc.transform.parent);
    bf.SetData (sid);
  }

  /// <summary>
  /// Returns the seconds left, e.g. an end time of 30 at currTime 22 gives 8; an unused id gives
  /// -currTime, which is at most 0.
  /// </summary>
  public float GetItemDuration(int id) {
    float time = 0;
    useItemTick.TryGetValue(id, out time);
    return time - currTime;
  }

  public Text PopTextHurt(string text, Vector3 pos) {
    return PopText(text, pos, Color.red);
  }

  /// <summary>
  /// Reuses the first inactive pooled text or clones the seed. The alpha is reset to 1 because the
  /// previous fade left it at 0, and deactivating after the one-second fade returns the object to
  /// the pool.
  /// </summary>
  public Text PopText(string text, Vector3 pos, Color color) {
    Text tt = null;
    for (int i = 0; i < hurtPool.Count; i++) {
      if (hurtPool[i].gameObject.activeSelf == false) {
        tt = hurtPool[i];
        break;
      }
    }
    if (tt == null) {
      tt = Instantiate (hurtPopSeed, hurtPopSeed.transform.parent);
      hurtPool.Add(tt);
    }

    tt.color = color;
    tt.text = text;

    tt.transform.localPosition = pos;
    tt.color = new Color(tt.color.r, tt.color.g, tt.color.b, 1);
    tt.transform.DOMoveY(pos.y + 1.0f, 1.0f);

    tt.gameObject.SetActive(true);
    tt.DOFade (0, 1).OnComplete (() => {
      tt.gameObject.SetActive(false);
    });
    return tt;
  }

  /// <summary>
  /// Population is subtracted only for a registered unit, so a second call cannot subtract twice;
  /// the formation removal runs either way.
  /// </summary>
  public void RemoveUnit(GUnit unit) {
    if (units.Contains(unit)) {
      if (gd.teamDict.ContainsKey(unit.gd.team)) {
        gd.teamDict[unit.gd.team].curPeople -= unit.gd.sd.people; 
      }
      units.Remove(unit);
    }

    fTeam0.RemoveUnit(unit);
    fTeam1.RemoveUnit(unit);
  }
  
  public void UpdatePlayerMoney(int team, int addMoney) {
    gd.teamDict[team].gold += addMoney;
  }

  /// <summary>
  /// The index is always recorded, but textures change only in play mode; the renderers are floor,
  /// near and far in that order.
  /// </summary>
  public void ChangeBG(int idx) {
    _bgIdx = idx;
    
    if (Application.isPlaying) {
      rds[0].material.SetTexture("_MainTex", floor[idx]);
      rds[1].material.SetTexture("_MainTex", near[idx]);
      rds[2].material.SetTexture("_MainTex", far[idx]);
    }
  }

  public void Test_BG0() {
    ChangeBG(0);
  }

  public void Test_BG1() {
    ChangeBG(1);
  }

  public void Test_BG2() {
    ChangeBG(2);
  }

  public void Test_BG3() {
    ChangeBG(3);
  }

  /// <summary>
  /// When false, team 1 neither changes mode nor queues units.
  /// </summary>
  public bool enableAI = true;
  /// <summary>
  /// The unit team 1 wants next, kept across frames until it is affordable; -1 means none is
  /// chosen.
  /// </summary>
  int buildId = -1;

  /// <summary>
  /// Tallies living non-miner population per side, starting at 0.01 so the ratio never divides by
  /// zero, and sets danger when a team 0 unit is within 21 of the right base. Team 1 then moves
  /// between 防守, 待命 and 进攻, and finally queues a unit when its queue is empty.
  /// </summary>
  protected void UpdateEnemyAI() {
    if (!enableAI) {
      return;
    }
    var team = gd.teamDict[1];
    var curTeam = 0.01f;
    var curEnemy = 0.01f;
    var enemyMiner = 0;
    var my = gd.enemyMine + gd.centerMine;
    var danger = false;
    for (int i = 0; i < units.Count; i++) {
      var u = units[i];
      if (u.IsDead()) {
        continue;
      }
      if (u is GMiner) {
        if (u.gd.team == 1) {
          enemyMiner++;
        }
        continue;
      } 
      else if (u.gd.team == 0) {
        curTeam += u.gd.sd.people;

        if (Mathf.Abs(u.transform.localPosition.x - TowerR.transform.localPosition.x) < 21) {
          danger = true;
        }
      } else if (u.gd.team == 1) {
        curEnemy += u.gd.sd.people;
      }
    }
    if (aiMode[1] == AIMode.防守) {
      if (!danger) {
        SetAIMode(AIMode.待命, 1);
      }
      // Leaves defence once the right base falls below 20 percent hp.
      if (TowerR.gd != null
      && TowerR.gd.sdId != 0
      && TowerR.gd.hp < TowerR.gd.hpMax * 0.2f) {
        SetAIMode(AIMode.待命, 1);
      }
    } else if (aiMode[1] == AIMode.待命) {
      aiMode[1] = AIMode.待命;
      // Attack needs more than atkBP population; 无脑进攻 then attacks at once, the others also
      // compare against team 0 or the population cap.
      if (curEnemy > atkBP) {
        switch (this.AIAtk) {
          case 进攻策略.超过敌人战斗人口进攻:
            if (curEnemy > curTeam || curEnemy >= team.maxPeople) {
              SetAIMode(AIMode.进攻, 1); 
            }
            break;
          case 进攻策略.满战斗人口进攻:
            if (curEnemy >= team.maxPeople) {
              SetAIMode(AIMode.进攻, 1);
            }
            break;
          case 进攻策略.无脑进攻:
            SetAIMode(AIMode.进攻, 1); 
            break;
          default:
            break;
        }
      }
      if (aiMode[1] == AIMode.待命) {
        if (danger) {
          // The retreat threshold compares the sides: 6 against 10 gives 0.6, which triggers 八成撤退
          // but not 五成撤退.
          var rate = curEnemy / curTeam;
          switch (this.AIFbk) {
            case 撤退策略.五成撤退:
              if (rate < 0.5f) {
                SetAIMode(AIMode.防守, 1);
              }
              break;
            case 撤退策略.八成撤退:
              if (rate < 0.8f) {
                SetAIMode(AIMode.防守, 1);
              }
              break;
            default:
              break;
          }
        }

        if (aiMode[1] == AIMode.防守
        && TowerR.gd != null
        && TowerR.gd.sdId != 0
        && TowerR.gd.hp < TowerR.gd.hpMax * 0.2f) {
          SetAIMode(AIMode.待命, 1);
        }
      }
    } else {
      // While attacking, the same ratio test returns team 1 to 待命 instead of switching to 防守.
      var rate = curEnemy / curTeam;
      switch (this.AIFbk) {
        case 撤退策略.五成撤退:
          if (rate < 0.5f) {
            SetAIMode(AIMode.待命, 1);
          }
          break;
        case 撤退策略.八成撤退:
          if (rate < 0.8f) {
            SetAIMode(AIMode.待命, 1);
          }
          break;
        default:
          break;
      }
    }
    if (team.buildList.Count == 0) {
      if (buildId == -1) {
        // Miners come first while fewer are alive than enemyMine; otherwise a random allowed unit
        // is picked.
        if (gd.rUnits.Contains((int)单位.矿工)
        && enemyMiner < gd.enemyMine) {
          buildId = (int)单位.矿工;
        } else {
          var k = UnityEngine.Random.Range(0, gd.rUnits.Count);
          buildId = gd.rUnits[k];
        }
        // A miner pick is discarded once 5 team 1 miners are alive, so nothing is queued that
        // frame.
        if (buildId == (int)单位.矿工
        && enemyMiner >= 5) {
          buildId = -1;
        }
      }
      if (buildId >= 0) {
        var uSD = MainData.allSeeds.units[buildId];
        // curEnemy leaves out miners and includes the 0.01 start; the 0.2 slack keeps that
        // fraction from blocking an exact fit.
        if (team.gold >= uSD.cost 
        && curEnemy + uSD.people <= team.maxPeople + 0.2f) {
          BuildUnit(buildId, 1);
          buildId = -1;
        }
      }
    }
  }
}
