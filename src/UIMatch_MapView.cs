/*
 * Draws the bracket map from MainData.role.match. Each round's cells show the player, an opponent
 * or nothing, and the champion cell shows winer. The scroll view is then moved to the player's
 * furthest cell.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIMatch_MapView : MonoBehaviour
{
    public UIMatchMap map;
    public Transform content;
    private UIMatchMap_Cell lastOurCell;
    public void UpdateView()
    {
        WB01.GD.GD_Match gd = MainData.role.match;
        List<int> players = null;
        // currentStep must be 0 to 3, because a larger value leaves players null.
        switch (gd.currentStep)
        {
            case 0:
                players = gd.players16;
                break;
            case 1:
                players = gd.players8;
                break;
            case 2:
                players = gd.players4;
                break;
            case 3:
                players = gd.players2;
                break;
        }

        // index is the player's slot in the current round, and indexP is its neighbour in the same
        // pair: index 5 gives 4 and index 4 gives 5. pid is that opponent.
        int index = players.IndexOf(0);
        int indexP = index % 2 == 0 ? index + 1 : index - 1;
        int pid = players[indexP];
        // Rounds are drawn in order, so lastOurCell ends on the player's deepest round.
        lastOurCell = null;
        //16强赛
        for (int i = 0; i < map.C16in8.Count; i++)
        {
            // Cell i shows players16[i], so each round's cell count must not exceed the length of
            // its list.
            var cell16 = map.C16in8[i];
            int p = gd.players16[i];
            if (p == 0)
            {
                cell16.SetOur();
                lastOurCell = cell16;
            }
            else
            {
                cell16.SetEnemy(p);
            }
        }

        //八强赛
        for (int i = 0; i < map.C8in4.Count; i++)
        {
            var cell = map.C8in4[i];
            // Each cell is cleared first, so rounds not yet played stay empty.
            cell.SetNull();
            if (gd.players8 != null)
            {
                int p = gd.players8[i];
                if (p == 0)
                {
                    cell.SetOur();
                    lastOurCell = cell;
                }
                else
                {
                    cell.SetEnemy(p);
                }
            }
        }
        //四强赛
        for (int i = 0; i < map.C4in2.Count; i++)
        {
            var cell = map.C4in2[i];
            cell.SetNull();
            if (gd.players4 != null)
            {
                int p = gd.players4[i];
                if (p == 0)
                {
                    cell.SetOur();
                    lastOurCell = cell;
                }
                else
                {
                    cell.SetEnemy(p);
                }
            }
        }
        //决赛
        for (int i = 0; i < map.C2in1.Count; i++)
        {
            var cell = map.C2in1[i];
            cell.SetNull();
            if (gd.players2 != null)
            {
                int p = gd.players2[i];
                if (p == 0)
                {
                    cell.SetOur();
                    lastOurCell = cell;
                }
                else
                {
                    cell.SetEnemy(p);
                }
            }
        }
        //最终赛
        {

            map.CWiner.SetNull();
            // winer -1 leaves the champion cell empty, 0 shows the player, and a positive id shows
            // that opponent.
            if (gd.winer == 0)
            {
                map.CWiner.SetOur();
                lastOurCell = map.CWiner;
            }
            else if (gd.winer > 0)
            {
                map.CWiner.SetEnemy(gd.winer);
            }
        }

        ScrollToOurCell();
    }

    public void ScrollToOurCell( )
    {
        // The cell's position inside the scroll content is its own offset plus its parent's.
        // Negating that position and scaling it by 0.75 moves the content the other way, and the
        // viewport centre is added as an offset. lastOurCell is non-null whenever players16 holds
        // a 0.
        var pos = lastOurCell.transform.localPosition + lastOurCell.transform.parent.localPosition;
        pos = - pos*0.75f;

        ScrollRect scrollRect = this.GetComponentInChildren<ScrollRect>(true);
        scrollRect.content.localPosition = pos + (Vector3)scrollRect.viewport.rect.center;
        // Zero velocity stops any remaining scroll motion from carrying the content past the new
        // position.
        scrollRect.velocity = Vector2.zero;
    }
}
