/*
 * Runs story mode: save-slot loading, difficulty choice, intro, stage map, battles and the win or
 * fail screens. A new story writes a fresh save into the chosen slot, plays the intro pictures and
 * starts stage 1. Continuing loads a slot and shows the map. Starting a battle hides this view,
 * clones a battle from a template and hooks its end, reset and exit callbacks. A win advances
 * curSceneId, grants skill points and pays the reward, doubled after a watched ad.
 */
using System;
using System.Collections.Generic;
using WB01.SD;
using UnityEngine;
using UnityEngine.UI;
using WB01.GD;

public class UIStory : UIBase
{
    public GameObject BGView;
    public GameObject diffView;
    public GameObject winView;
    public GameObject failView;
    public GameObject mapView;
    public UIStory_LoadView loadView;
    public UIStory_StoryView storyView;
    public Text tUnlock;
    public GBattle gb;
    public Image imgSlider;
    public Text txtWin;
    public Text txtFail;
    public Text txtRMB2;
    public Text txtBigReward;
    public Text txtTime;
    public GameObject btnDouble;
    public GameObject btnBigReward;

    /// <summary>
    /// The battle clone for the current stage; WinOK, FailOK and the reset and exit callbacks close
    /// it.
    /// </summary>
    private GBattle battle;
    private int rewardRMB;

    public Transform mapRoot;

    public int saveSlot;
    /// <summary>
    /// Zero-based map index of the selected stage, or -1 for none; the stage id is selIdx + 1.
    /// </summary>
    private int selIdx = -1;
    /// <summary>
    /// Reward multiplier: set to 2 after the ad, and back to 1 once paid.
    /// </summary>
    private int adRate = 1;

    private static Action act_OnADWatched;
    private static Action act_OnADFailed;

    private void Start()
    {
        ClearView(true);
        loadView.UpdateView();
        loadView.gameObject.SetActive(true);
        GetComponent<UIStory_Anim>().Anim_CardDrop();
        // The true flag finds the reward widget inside the win panel even while that panel is
        // inactive.
        winView.GetComponentInChildren<UIBigADReward>(true).SetData(UIBigADReward.PayRole, () => { });
    }

    public void Continue(int slotIdx)
    {
        MainData.role.story = MainData.role.storySaves[slotIdx];
        ShowMap();

        // Opens the upgrade view over the map only when at least one stage has been cleared.
        if(MainData.role.story.curSceneId > 1) { 
            UIManager.instance.GetView<UIUpgrade>().Show(MainData.GMode.故事);
        }
    }

    public void NewStory(int diff)
    {
        MainData.role.story = new GD_Story();
        MainData.role.story.units = new List<int>();
        // A new story starts with unit ids 1 and 2, no job upgrades, zero skill points and stage
        // 1.
        MainData.role.story.units.Add(1);
        MainData.role.story.units.Add(2);
        MainData.role.story.JobLvUp = new Dictionary<int, int>();
        MainData.role.story.sklP = 0;
        MainData.role.story.curSceneId = 1;
        MainData.role.story.diff = diff;
        // Written to the slot and saved before the intro plays, so the slot exists at stage 1 even
        // if the intro is never finished.
        MainData.role.storySaves[saveSlot] = MainData.role.story;
        MainData.SaveGame();
        UIManager.instance.FadeOut(() => {
            UIManager.instance.FadeIn(null, 0.15f);
            storyView.Play(() =>
            {
                ClearView(true);
                UpdateMap();
                // UpdateMap has just set selIdx to curSceneId - 1 = 0, so -1 becomes scene id 1 in
                // _CreateBattle; no second fade is used.
                CreateBattle(-1, false);
            });
        }, 0.5f);

    }

    public void CreateBattle(int sid)
    {
        CreateBattle(sid, true);
    }

    public void CreateBattle(int sid, bool hasFadeOut)
    {
        if (hasFadeOut) {
            UIManager.instance.FadeOut(() =>
            {
                _CreateBattle(sid);
            }, 0.15f);
        } else {
            _CreateBattle(sid);
        }
    }

    private void _CreateBattle(int sid)
    {
        UIManager.instance.FadeIn(null, 0.15f);
        if (sid == -1) {
            // For example, selIdx 4 gives scene id 5.
            sid = this.selIdx + 1;
        }
        //创建一个新战斗。
        gameObject.SetActive(false);

        var scene = MainData.allSeeds.scenes[sid];
        GD_Battle br = new GD_Battle();
        br.InitWithStory(sid);
        UIBattle ui = UIManager.instance.GetView<UIBattle>();
        // Each attempt clones the template under the same parent, so a reset closes the clone and
        // builds a fresh one.
        battle = Instantiate(gb, gb.transform.parent);
        battle.CreateNewBattle(br, ui, MainData.GMode.故事, MainData.role.story.diff, (进攻策略)scene.AIAttack, (撤退策略)scene.AIFallback, scene.atkBP);
        battle.onBattleEnd = OnBattleEnd;
        battle.onResetBattle = () => {
            battle.CloseBattle();
            this.gameObject.SetActive(true);
            // Retries use the captured sid rather than the current selIdx, and fade through
            // CreateBattle(sid).
            CreateBattle(sid);
        };
        battle.onExitBattle = () => {
            battle.CloseBattle();
            this.gameObject.SetActive(true);
            UpdateMap();
            ShowMap(false);
        };

        txtWin.text = scene.winString;
        txtFail.text = scene.failString;
        if (scene.unlocks != null && scene.unlocks != String.Empty) {
            tUnlock.text = "解锁" + scene.unlocks ;
        } else {
            tUnlock.text = String.Empty;
        }

        // The reward scales with difficulty: a base of 100 gives 100 on 1, 120 on 2 and 150 on 3,
        // with fractions truncated.
        rewardRMB = scene.rewardRMB;
        if(MainData.role.story.diff == 2){
            rewardRMB = (int)(rewardRMB * 1.2f);
        } else if(MainData.role.story.diff == 3) {
            rewardRMB = (int)(rewardRMB * 1.5f);
        }
        txtRMB2.text = rewardRMB.ToString();

        // Logs an attempt under the stage key with 0 as the third argument; OnBattleEnd logs the
        // same key with 1 on a win and 2 on a loss.
        MainData.AddGatherData("第" + MainData.role.story.curSceneId + "关", 1, 0, MainData.role.story.diff);
    }

    public void OnBattleEnd(int winTeam)
    {
        // Moves this view to the last sibling so the result panel draws above its siblings.
        transform.SetAsLastSibling();
        gameObject.SetActive(true);

        ClearView(false);
        int useSeconds = (int)battle.passTime;
        // Team 0 is the player's side.
        if (winTeam == 0) {
            GD_Story story = MainData.role.story;
            MainData.AddGatherData("第" + MainData.role.story.curSceneId + "关", 1, 1, MainData.role.story.diff);
            MainData.AddGatherData("第" + MainData.role.story.curSceneId + "关时间", useSeconds, 1, MainData.role.story.diff);
            // The increment comes before the check, so clearing stage 20 gives 21 and takes the
            // completion branch instead of granting skill points.
            story.curSceneId++;
            if (story.curSceneId <= 20) {
                story.sklP += 2;
            } else {
                //故事模式通关,可以获得一个成就
                switch (MainData.role.story.diff) {
                    case 1:
                        GAchievement.FireAchievement(GAchievement.成就.简单难度完成);
                        break;
                    case 2:
                        GAchievement.FireAchievement(GAchievement.成就.困难难度完成);
                        break;
                    case 3:
                        GAchievement.FireAchievement(GAchievement.成就.疯狂难度完成);
                        break;
                }

                // 38 equals the 19 × 2 points granted for stages 1 to 19.
                if (story.sklP == 38) {
                    GAchievement.FireAchievement(GAchievement.成就.不屑升级);
                }
            }

            // Each win raises bigRewardRate by 0.2, capped at 1: five wins reach the cap.
            MainData.role.bigRewardRate += 0.2f;
            if(MainData.role.bigRewardRate > 1f){
                MainData.role.bigRewardRate = 1f;
            }

            btnDouble.SetActive(true);
            winView.SetActive(true);
            txtTime.text = GameUtil.FormatTimeHHMMSS(useSeconds);

            // Battle time accumulates into the save; the load view shows this total.
            MainData.role.story.useSeconds += useSeconds;
            MainData.SaveGame();
        } else {
            MainData.AddGatherData("第" + MainData.role.story.curSceneId + "关", 1, 2, MainData.role.story.diff);
            failView.SetActive(true);
        }
    }

    //选择一个场景,还没开始
    public void ChangeScene(int sid)
    {
        selIdx = sid;
        UpdateMap();
    }


    private void UpdateMap()
    {
        int sceneCnt = mapRoot.childCount;

        // A curSceneId of -1, or one past the last map point, means the story is done: every point
        // is clickable and the last is preselected. Otherwise the current stage is flagged,
        // earlier stages show swords, later ones get state 0, and no point button responds. For
        // example, with curSceneId 3, points 0 and 1 get state 2, point 2 gets state 1 and the
        // rest get 0.
        if (MainData.role.story.curSceneId == -1 || MainData.role.story.curSceneId > sceneCnt) {
            if (selIdx == -1) {
                selIdx = sceneCnt - 1;
            }
            for (int i = 0; i < sceneCnt; i++) {
                int pkType = (selIdx == i ? 1 : 2);
                SetPoint(mapRoot.GetChild(i).gameObject, pkType);
                mapRoot.GetChild(i).GetChild(0).GetComponent<Button>().enabled = true;
            }
        } else {
            selIdx = MainData.role.story.curSceneId - 1;
            for (int i = 0; i < sceneCnt; i++) {
                int pkType = (selIdx == i ? 1 : 2);
                if (i >= MainData.role.story.curSceneId) {
                    pkType = 0;
                }
                SetPoint(mapRoot.GetChild(i).gameObject, pkType);
                mapRoot.GetChild(i).GetChild(0).GetComponent<Button>().enabled = false;
            }
        }
    }

    public void SetPoint(GameObject point, int state)
    {
        // State 1 shows the flag and name, state 2 shows the sword, button and name, and state 0
        // shows only the point button.
        point.transform.FindEx("btnPoint").gameObject.SetActive(state != 1);
        point.transform.FindEx("imgFlag").gameObject.SetActive(state == 1);
        point.transform.FindEx("imgSword").gameObject.SetActive(state == 2);
        point.transform.FindEx("SkllName").gameObject.SetActive(state == 1 || state == 2);
    }

    public void ClearView(bool ShowBG)
    {
        BGView.SetActive(ShowBG);
        mapView.SetActive(false);
        diffView.SetActive(false);
        winView.SetActive(false);
        failView.SetActive(false);
        loadView.gameObject.SetActive(false);
    }

    public void ShowDiff(int slotIdx)
    {
        saveSlot = slotIdx;
        // The cards turn, and the fade-out at the end of the turn runs this, which clears the
        // view, fades in and pops the difficulty panel.
        GetComponent<UIStory_Anim>().Anim_CardRotate(() =>
        {
            ClearView(true);
            UIManager.instance.FadeIn(null, 0.15f);
            GetComponent<UIStory_Anim>().Anim_PopDiffView();
            diffView.SetActive(true);
        });
    }

    public void ShowMap(bool hasFade = true)
    {
        if (hasFade) {
            UIManager.instance.FadeOut(() =>
            {
                ClearView(true);
                UpdateMap();
                mapView.SetActive(true);
                UIManager.instance.FadeIn();
            });
        } else {
            ClearView(true);
            UpdateMap();
            mapView.SetActive(true);
        }

    }

    public void WinOK()
    {
        // Pays reward × adRate, then resets the rate so the next win starts at 1.
        MainData.role.rmb += rewardRMB * adRate;
        adRate = 1;

        MainData.SaveGame();
        battle.CloseBattle();
        ShowMap(false);
        ShowUpgrade();
    }

    public void WinDouble()
    {
        // Only the SDK success callback doubles the rate, updates the shown amount and hides the
        // button.
        SDKInterface.BattleWin_ADVideo(() => {
            adRate = 2;
            txtRMB2.text = (rewardRMB * adRate).ToString();
            btnDouble.SetActive(false);
        });
    }

    public void FailOK()
    {
        battle.CloseBattle();
        // Unlike WinOK, the return to the map here fades.
        ShowMap();
    }

    public void ShowUpgrade()
    {
        UIManager.instance.FadeOut(() =>
        {
            UIManager.instance.GetView<UIUpgrade>().Show(MainData.GMode.故事);
            UIManager.instance.FadeIn();
        });
    }

    public void ShowShop()
    {
        UIManager.instance.FadeOut(() =>
        {
            UIManager.instance.GetView<UIShop>().Show();
            UIManager.instance.FadeIn();
        });
    }

    public void BackToLoginUI()
    {
        UIManager.instance.FadeOut(() =>
        {
            CloseUI();
            UIManager.instance.GetView<UILogin>().Show();
            UIManager.instance.FadeIn();
        });
    }

    /// <summary>
    /// -1 forces the first refresh of both labels.
    /// </summary>
    private int _rmb = -1;
    private int _sklp = -1;
    public Text txtRMB;
    public Text txtSKL;

    private void Update()
    {
        // Story is null until a slot is loaded or created, and the labels are left untouched until
        // then.
        if(MainData.role.story == null) {
            return;
        }
        if (_rmb != MainData.role.rmb || _sklp != MainData.role.story.sklP) {
            _rmb = MainData.role.rmb;
            _sklp = MainData.role.story.sklP;
            txtRMB.text = _rmb.ToString();
            txtSKL.text = _sklp.ToString();
        }
    }

}
