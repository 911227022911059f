/*
 * Shows the player against the next opponent, using the latest filled round and the rule that
 * slots 2k and 2k+1 meet.
 */
using WB01.SD;
using UnityEngine;
using UnityEngine.UI;

public class UIMatch_VsView : MonoBehaviour
{
    public UIMatchMap_Cell vsL;
    public UIMatchMap_Cell vsR;
    public Text txtTitle;
    public Text txtDesc;

    public void UpdateView()
    {
        // Falls back from the final to the round of 16, picking the most advanced round list that
        // exists.
        var list = MainData.role.match.players2;
        if (list == null) { list = MainData.role.match.players4; }
        if (list == null) { list = MainData.role.match.players8; }
        if (list == null) { list = MainData.role.match.players16; }

        int idx = list.IndexOf(0);
        // An even index pairs with the next slot and an odd one with the previous: a player at 4
        // faces 5, and one at 7 faces 6.
        int enemy = idx % 2 == 0 ? idx + 1 : idx - 1;

        vsL.SetOur();
        vsR.SetEnemy(list[enemy]);

        SD_Scene matchScene = MainData.allSeeds.matchScenes[MainData.role.match.matchMode];
        txtTitle.text = matchScene.name;
        txtDesc.text = matchScene.startDesc;
    }
}
