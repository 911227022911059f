/*
 * Runs the skill-upgrade screen for one of the MainData.GMode values 故事, 锦标赛 or 无尽, which read and
 * write role.story, role.match and role.endless. Show stores the mode and passes it to the child
 * avatars. It then picks which unit models and per-job cells appear, resets the level cache and
 * runs Update once. Update polls points and levels every frame and redraws labels, fill bars and
 * two model scales only when a cached value changes. Toggles choose the skill that SklLvUp raises;
 * BtnReady and CloseUI handle leaving the screen.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using WB01.SD;

public class UIUpgrade : UIBase
{
    public Text lSklP;
    public List<int> sklLvs = new List<int>();
    public UIUpgrade_Cell cell;
    public List<Toggle> skls;
    /// <summary>
    /// Stays -1 until OnValueChanged or ChangeSkl picks a skill; SklLvUp upgrades only when it is 0
    /// or more.
    /// </summary>
    int selSklId = -1;
    /// <summary>
    /// First toggle index that the loops visit; it starts at 1 and Show sets it to 0 for 无尽, so
    /// those loops also cover toggle 0.
    /// </summary>
    int startAt = 1;
    public List<GameObject> units;
    public Text textDesc;
    public GameObject alert;

    MainData.GMode mode;
    /// <summary>
    /// Last point count written to lSklP; it starts at -1, and Update rewrites the label only when
    /// the mode's points differ from it.
    /// </summary>
    int _sklp = -1;
    public void Show(MainData.GMode mode)
    {
        base.Show();
        this.mode = mode;
        alert.SetActive(false);
        // units[0] is visible only in 无尽.
        units[0].SetActive(mode == MainData.GMode.无尽);
        // Each avatar reads mode in its own Update to choose which run's levels to draw.
        UIUpgrade_Avatar[] uba = GetComponentsInChildren<UIUpgrade_Avatar>();
        for (int i=0;i<uba.Length;i++)
        {
            uba[i].mode = mode;
        }
        // The template cell stays hidden; each clone made below is activated individually.
        cell.gameObject.SetActive(false);
        units[8].SetActive(false);
        // For each job, ourIds only decides whether a cell is made: 0 or more creates one and -1
        // skips the job.
        foreach (职业 it in Enum.GetValues(typeof(职业)))
        {
            UIUpgrade_Cell c = null;
            //故事中可升级
            int ourIds = -1;
            switch (mode)
            {
                case MainData.GMode.故事:
					// A job gets a cell only if it appears in story.units, because IndexOf returns
					// -1 otherwise.
					ourIds = MainData.role.story.units.IndexOf((int)it);
                    //遍历开启单位
                    for(int i = 0; i<units.Count; ++i)
                    {
                        if(units[i] == null)
                        {
                            continue;
                        }
                        int scene = MainData.role.story.curSceneId;
                        // The scene id is capped at 20, so curSceneId 27 reads the data of scene
                        // 20.
                        if(scene > 20)
                        {
                            scene = 20;
                        }
                        SD_Scene sd = MainData.allSeeds.scenes[scene];
                        bool isOur = false;
                        // Unit model i is shown only when that scene's ourUnits lists index i.
                        for(int j = 0; j< sd.ourUnits.Length; ++j)
                        {
                            if(sd.ourUnits[j] == i)
                            {
                                isOur = true;
                                break;
                            }
                        }
                        // Model 8 is skipped here; it is hidden at the start and shown only by the
                        // 基地 branch below.
                        if(i == 8)
                        {
                            continue;
                        }
                        units[i].SetActive(isOur);
                    }
					break;
                case MainData.GMode.锦标赛:
                    ourIds = MainData.role.match.units.IndexOf((int)it);
                    break;
                case MainData.GMode.无尽:
                    ourIds = -1;                    
                    // In 无尽, job values 1 to 6 get a cell regardless of any unlock.
                    if((int)it >= 1 && (int)it <= 6)
                    {
                        ourIds = 1;
                    }
                    break;
            }
            // 基地 gets a cell in every mode and makes units[8] visible.
            if(it == 职业.基地)
            {
                ourIds = 8;
                units[8].SetActive(true);
            }
            if (ourIds < 0)
            {
                continue;
            }
            c = Instantiate(cell, cell.transform.parent);
            c.SetData(it, mode);
            c.gameObject.SetActive(true);
        }

        // sklLvs is indexed by skill id, which is also the toggle index. With startAt 1 and 9
        // toggles it gets 1 + 8 = 9 entries (0..8), and with startAt 0 it gets 10 entries. Every
        // entry starts at -1, which no level read by Update can match, so the first Update draws
        // every bar.
        sklLvs.Clear();
        sklLvs.Add(-1);
        if(mode == MainData.GMode.无尽)
        {
            startAt = 0;
        }
        for (int i = startAt; i < skls.Count; i++)
        {
            SD_JobLvUp jlv = GetSklSD(i);
            skls[i].isOn = false;
            if (mode == MainData.GMode.故事)
            {
                // A toggle appears only after its unlock scene has passed: an unlocklv of 3 shows
                // from scene 4.
                skls[i].gameObject.SetActive(jlv.unlocklv < MainData.role.story.curSceneId);
            }
            sklLvs.Add(-1);
        }

        GAudio.PlayBGM(GAudio.军械库);
        // Calling Update here makes the labels and bars correct before the next frame.
        Update();
    }


    private void Update()
    {
        int sp = 0;
        switch (mode)
        {
            case MainData.GMode.故事:
                sp = MainData.role.story.sklP;
                break;
            case MainData.GMode.锦标赛:
                sp = MainData.role.match.sklP;
                break;
            case MainData.GMode.无尽:
                sp = MainData.role.endless.sklP;
                break;
        }
        if (_sklp != sp)
        {
            _sklp = sp;
            lSklP.text = _sklp.ToString();
        }

        for (int i = startAt; i < skls.Count; i++)
        {
            int lv = 0;
            switch (mode)
            {
                case MainData.GMode.故事:
                    // TryGetValue leaves lv at 0 when the skill has no entry, so a skill not yet
                    // learned shows an empty bar.
                    MainData.role.story.JobLvUp.TryGetValue(i, out lv);
                    break;
                case MainData.GMode.无尽:
                    MainData.role.endless.JobLvUp.TryGetValue(i, out lv);
                    break;
                case MainData.GMode.锦标赛:
                    MainData.role.match.JobLvUp.TryGetValue(i, out lv);
                    break;
            }
            if (lv != sklLvs[i])
            {
                sklLvs[i] = lv;
                // The fill is level over the row's maxLv, so 3 of 5 gives 0.6. Skill 0 is divided
                // by 1 instead, so its bar is full from level 1.
                if (i > 0)
                {
                    SD_JobLvUp jblv = GetSklSD(i);
                    float per = (float)lv / (float)jblv.maxLv;
                    skls[i].transform.FindEx("ImgLv").GetComponent<Image>().fillAmount = per;
                } 
                else
                {
                    float per = (float)lv/(float)1;
                    skls[i].transform.FindEx("ImgLv").GetComponent<Image>().fillAmount = per;
                }
            }
        }
        // Each level adds 10% scale: level 2 gives 1.2. Both reads use enum values as sklLvs
        // indices, so those values must fall in the range the loop filled.
        units[8].transform.localScale = Vector3.one * (1f + 0.1f* sklLvs[(int)技能.基地_生命]);
        units[6].transform.localScale = Vector3.one * (1f + 0.1f * sklLvs[(int)技能.巨人_体型]);
    }

    public void OnValueChanged(bool value)
    {
        // Selects the first toggle found on. The bool argument is ignored, and if no toggle is on
        // the previous selection stays.
        for (int i = startAt; i < skls.Count; i++)
        {
            if (skls[i].isOn)
            {
                ChangeSkl(i);
                break;
            }
        }
    }
    public void ChangeSkl(int sklId)
    {
        selSklId = sklId;
        if(sklId > 0)
        {
            SD_JobLvUp jblv = GetSklSD(sklId);
            textDesc.text = jblv.desc;
        } else
        {
            textDesc.text = Lng.GetText("设置一个路障阻挡敌人");
        }
    }
    public void SklLvUp()
    {
        int sp = 0;
        int curLv = 0;
        switch (mode)
        {
            case MainData.GMode.故事:
                sp = MainData.role.story.sklP;
                curLv = MainData.role.story.GetSkillLv((技能)selSklId);
                break;
            case MainData.GMode.锦标赛:
                sp = MainData.role.match.sklP;
                curLv = MainData.role.match.GetSkillLv((技能)selSklId);
                break;
            case MainData.GMode.无尽:
                sp = MainData.role.endless.sklP;
                curLv = MainData.role.endless.GetSkillLv((技能)selSklId);
                break;
        }
        // Skill 0 has no data row, so its cap is fixed at 1; no row is read while none is chosen.
        int maxLv = selSklId <= 0 ? 1 : GetSklSD(selSklId).maxLv;
        // An upgrade needs a chosen skill, at least one point and a level below the cap. It spends
        // exactly one point, raises the level by one and then saves the game.
        if (selSklId >= 0 && sp > 0 && curLv < maxLv)
        {
            switch (mode)
            {
                case MainData.GMode.故事:
                    MainData.role.story.sklP--;
                    MainData.role.story.SetSKillLv((技能)selSklId, curLv + 1);
                    break;
                case MainData.GMode.锦标赛:
                    MainData.role.match.sklP--;
                    MainData.role.match.SetSKillLv((技能)selSklId, curLv + 1);
                    break;
                case MainData.GMode.无尽:
                    MainData.role.endless.sklP--;
                    MainData.role.endless.SetSkillLv((技能)selSklId, curLv+1);
                    break;
            }
            // These checks run after every story upgrade, so a group that is already full fires
            // its achievement again on each later upgrade.
            if (mode == MainData.GMode.故事)//成就
            {
                if (CheckStorySkillFull(技能.矿工_搞) && CheckStorySkillFull(技能.矿工_包))
                {
                    GAchievement.FireAchievement(GAchievement.成就.满级矿工);
                }
                if (CheckStorySkillFull(技能.剑士_剑) && CheckStorySkillFull(技能.剑士_头盔))
                {
                    GAchievement.FireAchievement(GAchievement.成就.满级剑士);
                }
                if (CheckStorySkillFull(技能.弓手_弓))
                {
                    GAchievement.FireAchievement(GAchievement.成就.满级弓箭手);
                }
                if (CheckStorySkillFull(技能.矛兵_头盔) && CheckStorySkillFull(技能.矛兵_盾) && CheckStorySkillFull(技能.矛兵_矛))
                {
                    GAchievement.FireAchievement(GAchievement.成就.满级矛士);
                }
                if (CheckStorySkillFull(技能.法师_召唤) && CheckStorySkillFull(技能.法师_杖))
                {
                    GAchievement.FireAchievement(GAchievement.成就.满级巫师);
                }
                if (CheckStorySkillFull(技能.巨人_体型) && CheckStorySkillFull(技能.巨人_武器))
                {
                    GAchievement.FireAchievement(GAchievement.成就.满级巨人);
                }
                if (CheckStorySkillFull(技能.基地_产出) && CheckStorySkillFull(技能.基地_射手) && CheckStorySkillFull(技能.基地_生命))
                {
                    GAchievement.FireAchievement(GAchievement.成就.满级雕像);
                }
            }
            MainData.SaveGame();
        }
        else if(sp<=0)
        {
            UIPopDialog.PopOKOnly(Lng.GetText("提示"),Lng.GetText("升级技能点不足。"),null);
        }
        else if(curLv>= maxLv)
        {
            UIPopDialog.PopOKOnly(Lng.GetText("提示"), Lng.GetText("已经满级了。"), null);
        }
    }
    /// <summary>
    /// Always reads the story run's level; it is called only under 故事.
    /// </summary>
    private bool CheckStorySkillFull(技能 id)
    {
        int curLv = MainData.role.story.GetSkillLv(id);
        int maxLv = GetSklSD((int)id).maxLv;
        return (curLv >= maxLv);
    }
    /// <summary>
    /// Linear scan that returns the first row whose id matches, or null if none does. Callers here
    /// dereference the result without a check.
    /// </summary>
    private SD_JobLvUp GetSklSD(int sklId)
    {
        for (int i = 0; i < MainData.allSeeds.joblvups.Count; i++)
        {
            if (MainData.allSeeds.joblvups[i].id == sklId)
            {
                return MainData.allSeeds.joblvups[i];
            }
        }
        return null;
    }
    public void ShowShop()
    {
        UIManager.instance.GetView<UIShop>().Show();
    }

    /// <summary>
    /// With no points left the screen closes; otherwise the alert panel is shown and the screen
    /// stays open until BtnAlertCancel hides the panel or the player acts further.
    /// </summary>
    public void BtnReady()
    {
        int sp = 0;
        switch (mode)
        {
            case MainData.GMode.故事:
                sp = MainData.role.story.sklP;
                break;
            case MainData.GMode.锦标赛:
                sp = MainData.role.match.sklP;
                break;
            case MainData.GMode.无尽:
                sp = MainData.role.endless.sklP;
                break;
        }
        if (sp <= 0)
        {
            CloseUI();
        }
        else
        {
            alert.SetActive(true);
        }
    }
    public void BtnAlertCancel()
    {
        alert.SetActive(false);
    }
    /// <summary>
    /// One-shot callback that runs once the screen has finished closing.
    /// </summary>
    public System.Action funcOnClose = null;
    public override void CloseUI()
    {
        UIManager.instance.FadeOut(() =>
        {
            UIManager.instance.FadeIn(null, 0.15f);
            base.CloseUI();
            // The field is cleared before invoking, so the callback runs only once, and a new
            // funcOnClose set inside the callback is kept.
            Action temp = funcOnClose;
            funcOnClose = null;
            temp?.Invoke();
        }, 0.2f);
    }
}
