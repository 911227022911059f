/*
 * Labels the current round and difficulty of MainData.role.match and shows the player's chosen
 * head icon.
 */
using UnityEngine;
using UnityEngine.UI;
using WB01.GD;

public class UIMatch_BaseView : MonoBehaviour
{
    public Text txtDiff;
    public Text txtTurn;
    public Image headIcon;
    UIMatch owner;

    public void UpdateView(UIMatch owner)
    {
        this.owner = owner;
        string txtStep = string.Empty;
        // currentStep values 0 to 3 map to the four round names; any other value, such as 4 after
        // the final, leaves the round name empty.
        switch (MainData.role.match.currentStep)
        {
            case 0:
                txtStep = Lng.GetText("首轮比赛");
                break;
            case 1:
                txtStep = Lng.GetText("八强赛");
                break;
            case 2:
                txtStep = Lng.GetText("四强赛");
                break;
            case 3:
                txtStep = Lng.GetText("决赛");
                break;
        }

        txtTurn.text = Lng.GetText("赛局") + ":" + txtStep;

        string txtDiff = string.Empty;
        // diff values 1 to 3 have names; other values leave the difficulty name empty.
        switch (MainData.role.match.diff)
        {
            case 1:
                txtDiff = Lng.GetText("普通");
                break;
            case 2:
                txtDiff = Lng.GetText("困难");
                break;
            case 3:
                txtDiff = Lng.GetText("疯狂");
                break;
        }
        this.txtDiff.text = Lng.GetText("难度") + ":" + txtDiff;
        // playerRole indexes matchOurHeads, so it must be a valid index there.
        headIcon.sprite = GSpritesData.instance.matchOurHeads[MainData.role.match.playerRole];
    }
}
