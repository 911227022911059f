/*
 * Lets the player pick a tournament head from a toggle group. On start it greys out heads that
 * need more tournament wins than the role has. It fires an unlock achievement for each unlocked
 * head at positions 2 to 5, and another when every head is unlocked. ChangeRole shows OK or the
 * unlock hint depending on the requirement. ChooseRole stores the index as the match's player
 * role, hides this view, shows the bracket and saves.
 */
using System.Collections.Generic;
using WB01.SD;
using UnityEngine;
using UnityEngine.UI;
using WB01.GD;

public class UIMatch_SelectRoleView : MonoBehaviour
{
    public Text txtUnlock;
    public Text txtRoleDesc;
    public GameObject btnOK;

    /// <summary>
    /// Toggles in child order; position i is paired with matchheads[i] and units[i].
    /// </summary>
    List<Toggle> toggles;
    单位[] units = new 单位[] { 单位.矿工, 单位.剑士, 单位.射手, 单位.斯巴达, 单位.法师, 单位.巨人 };
    /// <summary>
    /// Index into matchheads; ChooseRole copies it into match.playerRole, which the bracket cells
    /// use to pick the player's head and sprite.
    /// </summary>
    public int selIdx = 1;

    private void Start()
    {
        toggles = new List<Toggle>();
        var tmpToggles = GetComponentsInChildren<Toggle>();
        bool fAllMatch = true;
        for (int i = 0; i < tmpToggles.Length; i++) {
            toggles.Add(tmpToggles[i]);
            var head = MainData.allSeeds.matchheads[i];
            // A head is unlocked when needWinCount is at most the win count; for example, needing
            // 3 with 2 wins greys it out.
            bool fMatch = (head.needWinCount <= MainData.role.GetMatchWinCount(-1));
            if (!fMatch) {
                fAllMatch = false;
            }
            tmpToggles[i].GetComponentInChildren<Image>().color = fMatch ? Color.white : Color.gray;

            if (fMatch) {
                switch (i) {
                    case 2:
                        GAchievement.FireAchievement(GAchievement.成就.解锁弓箭手头像);
                        break;
                    case 3:
                        GAchievement.FireAchievement(GAchievement.成就.解锁矛士头像);
                        break;
                    case 4:
                        GAchievement.FireAchievement(GAchievement.成就.解锁巫师头像);
                        break;
                    case 5:
                        GAchievement.FireAchievement(GAchievement.成就.解锁巨人头像);
                        break;
                }
            }
        }
        if (fAllMatch) {
            GAchievement.FireAchievement(GAchievement.成就.解锁所有头像);
        }
        txtUnlock.gameObject.SetActive(false);
        UpdateView();
    }

    void UpdateView()
    {
        单位 roleType = 单位.矿工;
        // The first toggle that is on decides; if none is on, selIdx keeps its previous value,
        // which starts at 1.
        for (int i = 0; i < toggles.Count; i++) {
            if (toggles[i].isOn) {
                roleType = units[i];
                selIdx = i;
                break;
            }
        }
        var head = MainData.allSeeds.matchheads[selIdx];
        txtRoleDesc.text = head.name + "\n" + head.desc;
    }

    public void ChangeRole()
    {
        // Refreshes selIdx first, so OK and the hint follow the toggle just turned on.
        UpdateView();
        var head = MainData.allSeeds.matchheads[selIdx];
        btnOK.SetActive((head.needWinCount <= MainData.role.GetMatchWinCount(-1)));
        txtUnlock.gameObject.SetActive(!btnOK.activeSelf);
        var unlockText = Lng.GetText("锦标赛通关{0}次后解锁");
        // Replaces {0} in the localized text with "wins/needed", for example "2/3". The text is
        // set even when the hint is hidden.
        txtUnlock.text = unlockText.Replace("{0}", MainData.role.GetMatchWinCount(-1) + "/" + head.needWinCount);
    }

    public void ChooseRole()
    {
        // Hides itself before handing control to the parent UIMatch, which shows the bracket.
        gameObject.SetActive(false);

        UIMatch match = GetComponentInParent<UIMatch>();
        MainData.role.match.playerRole = this.selIdx;
        match.SetMap(true);
        MainData.SaveGame();
    }
}
