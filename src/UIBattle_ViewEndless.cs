/*
 * Shows the endless-mode roster as one icon cell per unit type, with its count. UpdateView tallies
 * MainData.role.endless.units by sdId cast to 单位. It reuses cellSeed for the first type and clones
 * it under the same parent for each further type, and SetCell picks each icon. CloseUI resumes the
 * time that UIBattle.ShowEndless paused.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIBattle_ViewEndless : MonoBehaviour
{
    public GameObject cellSeed;
    Dictionary<单位, int> jobDict;
    public void UpdateView() {
        jobDict = new Dictionary<单位, int>();
        for (int i = 0; i < MainData.role.endless.units.Count; i++)
        {
            var tgd = MainData.role.endless.units[i];
            单位 tid = (单位)tgd.sdId;
            int c = 0;
            // TryGetValue leaves c at 0 for a new type, so units with sdIds A, A, B give counts 2
            // and 1.
            jobDict.TryGetValue(tid,out c);
            c++;
            jobDict[tid] = c;
        }
        int cc = 0;
        foreach (var kv in jobDict)
        {
            if (cc == 0)
            {
                SetCell(cellSeed, kv.Key, kv.Value);
            }
            else
            {
                var obj = GameObject.Instantiate(cellSeed, cellSeed.transform.parent);
                SetCell(obj, kv.Key, kv.Value);
            }
            cc++;
        }
    }

    void SetCell(GameObject cell,单位 uid,int num) {
        cell.SetActive(true);
        Image ig = cell.GetComponent<Image>();
        Text txt = cell.GetComponentInChildren<Text>(true);
        txt.text = "X" + num;
        // Listed types map to fixed sprite slots, and the types that set the cell inactive do not
        // appear. Any unlisted type falls back to itemIcons[8].
        switch (uid)
        {
            case 单位.但丁:
                ig.sprite = GSpritesData.instance.matchRoles[14];
                break;
            case 单位.矿工:
                ig.sprite = GSpritesData.instance.matchOurHeads[0];
                break;
            case 单位.剑士:
                ig.sprite = GSpritesData.instance.matchOurHeads[1];
                break;
            case 单位.射手:
                ig.sprite = GSpritesData.instance.matchOurHeads[2];
                break;
            case 单位.斯巴达:
                ig.sprite = GSpritesData.instance.matchOurHeads[3];
                break;
            case 单位.法师:
                ig.sprite = GSpritesData.instance.matchOurHeads[4];
                break;
            case 单位.巨人:
                ig.sprite = GSpritesData.instance.matchOurHeads[5];
                break;
            case 单位.医生:
                cell.SetActive(false);
                break;
            case 单位.精英斯巴达:
                cell.SetActive(false);
                break;
            case 单位.精英矛兵:
                cell.SetActive(false);
                break;
            case 单位.精英射手:
                cell.SetActive(false);
                break;
            case 单位.精英巨人:
                cell.SetActive(false);
                break;
            case 单位.玩家基地:
                cell.SetActive(false);
                break;
            case 单位.法师召唤物:
                cell.SetActive(false);
                break;
            default:
                ig.sprite = GSpritesData.instance.itemIcons[8];
                break;
        }
    }

    public void CloseUI() {
        this.gameObject.SetActive(false);
        Time.timeScale = 1;
    }
}
