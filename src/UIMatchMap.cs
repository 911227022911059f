/*
 * Draws a 16-player knockout bracket from the role's saved match data. The first refresh finds
 * cells under fixed child names and fills four round lists of 16, 8, 4 and 2 cells, plus a winner
 * cell. Later refreshes reuse those cells. Each round's cells are filled from that round's player
 * ids: id 0 shows the player's own head, and any other id shows an opponent. A round with no id
 * list is blanked, and the final pair is checked against the winner only once the match step is 4.
 */
using System;
using System.Collections.Generic;
using WB01.GD;
using UnityEngine;
using UnityEngine.UI;
using WB01.SD;

public class UIMatchMap : MonoBehaviour
{
    public List<UIMatchMap_Cell> C16in8;
    public List<UIMatchMap_Cell> C8in4;
    public List<UIMatchMap_Cell> C4in2;
    public List<UIMatchMap_Cell> C2in1;

    public UIMatchMap_Cell CWiner;
    /// <summary>
    /// Guards InitView so the child lookups run once; lists assigned in the inspector are replaced
    /// on that first call.
    /// </summary>
    private bool fInit;
    
    private void InitView()
    {
        if (!fInit) {
            C16in8 = new List<UIMatchMap_Cell>();
            C8in4 = new List<UIMatchMap_Cell>();
            C4in2 = new List<UIMatchMap_Cell>();
            C2in1 = new List<UIMatchMap_Cell>();

            // Left-side cells are added before right-side ones, so cell index i lines up with
            // index i of the round's player list: 0–7 are left and 8–15 are right in the first
            // round.
            for (int i = 1; i <= 8; i++) {
                var ins = transform.FindEx("16In8L" + i).GetComponent<UIMatchMap_Cell>();
                C16in8.Add(ins);
            }
            for (int i = 1; i <= 8; i++) {
                var ins = transform.FindEx("16In8R" + i).GetComponent<UIMatchMap_Cell>();
                C16in8.Add(ins);
            }
            for (int i = 1; i <= 4; i++) {
                var ins = transform.FindEx("8In4L" + i).GetComponent<UIMatchMap_Cell>();
                C8in4.Add(ins);
            }
            for (int i = 1; i <= 4; i++) {
                var ins = transform.FindEx("8In4R" + i).GetComponent<UIMatchMap_Cell>();
                C8in4.Add(ins);
            }

            for (int i = 1; i <= 2; i++) {
                var ins = transform.FindEx("4In2L" + i).GetComponent<UIMatchMap_Cell>();
                C4in2.Add(ins);
            }
            for (int i = 1; i <= 2; i++) {
                var ins = transform.FindEx("4In2R" + i).GetComponent<UIMatchMap_Cell>();
                C4in2.Add(ins);
            }

            var ins2In1 = transform.FindEx("2In1L").GetComponent<UIMatchMap_Cell>();
            C2in1.Add(ins2In1);
            var ins2In1R = transform.FindEx("2In1R").GetComponent<UIMatchMap_Cell>();
            C2in1.Add(ins2In1R);

            CWiner = transform.FindEx("Winer").GetComponent<UIMatchMap_Cell>();
            fInit = true;
        }
    }

    public void UpdateView()
    {
        InitView();

        GD_Match match = MainData.role.match;
        UpdateCList(C16in8, match.players16, match.players8);
        UpdateCList(C8in4, match.players8, match.players4);
        UpdateCList(C4in2, match.players4, match.players2);
        // Before step 4, forWin stays null, so the final round is drawn without a winner check.
        List<int> forWin = null;
        if (match.currentStep == 4) {
            forWin = new List<int>();
            forWin.Add(match.winer);
        }
        UpdateCList(C2in1, match.players2, forWin);
    }

    private void UpdateCList(List<UIMatchMap_Cell> clist, List<int> slist, List<int> rlist)
    {
        // The loop runs over cells, not players, so a non-null slist needs at least clist.Count
        // entries; for example, C8in4 reads players8[0] to players8[7].
        for (int i = 0; i < clist.Count; i++) {
            if (slist == null) {
                //没有数据
                clist[i].SetNull();
            } else {
                int uid = slist[i];
                int drawteType = 0;
                if (rlist != null) {
                    //有数据,检查是否获胜
                    if (rlist.Contains(uid)) {
                        //成功晋级
                        drawteType = 1;
                    } else {
                        //被淘汰
                        drawteType = 2;
                    }
                }
                // Id 0 marks the player; opponent ids are 1-based, and the cell subtracts 1 before
                // indexing.
                if (uid == 0) {
                    clist[i].SetOur();
                } else {
                    clist[i].SetEnemy(uid);
                }
            }
        }
    }
}
