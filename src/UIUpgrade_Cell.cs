/*
 * Builds one row of upgrade buttons for a single job in one mode. SetData hides the template
 * button and clones it once for every level-up row whose jobId matches. Each clone is wired to
 * SklUpgrade with its row id and stored in btnDict, and UpdateView then sets its label, enabled
 * state and visibility. SklUpgrade spends a point of the current mode's run, raises that skill by
 * one level and redraws the row.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using WB01.SD;

public class UIUpgrade_Cell : MonoBehaviour
{
    public Text title;
    public Button btnSeed;
    职业 job;
    MainData.GMode mode;

    /// <summary>
    /// Maps each skill id to its cloned button. UpdateView looks up every matching row here, so
    /// SetData must have run with the same job first.
    /// </summary>
    Dictionary<int, Button> btnDict = new Dictionary<int, Button>();
    public void SetData(职业 job, MainData.GMode mode)
    {
        this.job = job;
        this.mode = mode;
        // Hiding the template before cloning makes every clone start inactive until UpdateView
        // activates it.
        btnSeed.gameObject.SetActive(false);
        title.text = job.ToString();
        for(int i = 0; i < MainData.allSeeds.joblvups.Count; i++)
        {
            SD_JobLvUp sd = MainData.allSeeds.joblvups[i];
            if(sd.jobId != (int) job)
            {
                continue;
            }
            Button btn = Instantiate(btnSeed, btnSeed.transform.parent);
            // sd is declared inside the loop body, so each lambda captures its own row id.
            btn.onClick.AddListener(() =>
            {
                SklUpgrade(sd.id);
            });
            btnDict[sd.id] = btn;
        }
        UpdateView();
    }

    public void SklUpgrade(int sklId)
    {
        // This method has no level check. The cap depends on UpdateView disabling the button at
        // max.
        // The point is taken from the current mode's run.
        if((mode == MainData.GMode.故事 ? MainData.role.story.sklP : mode == MainData.GMode.锦标赛 ? MainData.role.match.sklP : MainData.role.endless.sklP) >= 1)
        {
            int lv = 0;
            switch (mode)
            {
                case MainData.GMode.故事:
                    MainData.role.story.sklP--;
                    lv = MainData.role.story.GetSkillLv((技能)sklId);
                    MainData.role.story.SetSKillLv((技能)sklId, lv + 1);
                    // The full level dictionary of the run is passed after the change.
                    GAchievement.UpdateUpgrade(MainData.role.story.JobLvUp);
                    break;
                case MainData.GMode.锦标赛:
                    MainData.role.match.sklP--;
                    lv = MainData.role.match.GetSkillLv((技能)sklId);
                    MainData.role.match.SetSKillLv((技能)sklId, lv+1);
                    GAchievement.UpdateUpgrade(MainData.role.match.JobLvUp);
                    break;
                case MainData.GMode.无尽:
                    MainData.role.endless.sklP--;
                    lv = MainData.role.endless.GetSkillLv((技能)sklId);
                    MainData.role.endless.SetSkillLv((技能)sklId, lv + 1);
                    GAchievement.UpdateUpgrade(MainData.role.endless.JobLvUp);
                    break;
            }
            UpdateView();
        }
    }
    public void UpdateView()
    {
        for (int i = 0; i < MainData.allSeeds.joblvups.Count; i++)
        {
            SD_JobLvUp sd = MainData.allSeeds.joblvups[i];
            if (sd.jobId != (int)job)
            {
                continue;
            }
            int lv = 0;
            switch (mode)
            {
                case MainData.GMode.故事:
                    lv = MainData.role.story.GetSkillLv((技能)sd.id);
                    break;
                case MainData.GMode.锦标赛:
                    lv = MainData.role.match.GetSkillLv((技能)sd.id);
                    break;
                case MainData.GMode.无尽:
                    lv = MainData.role.endless.GetSkillLv((技能)sd.id);
                    break;
            }
            
            Button btn = btnDict[sd.id];
            // A button is disabled once its level reaches the row's maxLv, for example level 5 of
            // 5, and its label then reads the name and "Lv5" on two lines.
            btn.enabled = lv < sd.maxLv;
            btn.GetComponentInChildren<Text>(true).text = sd.name + "\nLv" + lv;
            btn.gameObject.SetActive(true);
        }
    }

}
