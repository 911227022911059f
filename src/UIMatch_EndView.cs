/*
 * Shows the champion screen for a finished match: the difficulty name, the player's head and the
 * number of titles won at that difficulty.
 */
using UnityEngine;
using UnityEngine.UI;
using WB01.GD;

public class UIMatch_EndView : MonoBehaviour
{
    public Image icon;
    public Text txtDiff;
    public Text txtWinCount;

    public void Show(GD_Match gd)
    {
        gameObject.SetActive(true);

        string diff = Lng.GetText("难度")+":";
        switch (gd.diff)
        {
            case 1:
                diff += Lng.GetText("普通");
                break;
            case 2:
                diff += Lng.GetText("困难");
                break;
            case 3:
                diff += Lng.GetText("疯狂");
                break;
        }
        txtDiff.text = diff;
        icon.sprite = GSpritesData.instance.matchOurHeads[gd.playerRole];
        // diff 1 to 3 reads history slot 0 to 2, filled by MainData.role.AddMatchWin in
        // UIMatch.WinMatch.
        txtWinCount.text = Lng.GetText("冠军数") + ":" + MainData.role.matchHistory[gd.diff - 1];
    }
}
