/*
 * Win dialog shared by tournament and endless modes. It remembers which owner opened it, and OK
 * credits the static reward, saves and notifies that owner.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMatch_WinView : MonoBehaviour
{
    public Text txtWin;
    public Text txtRMB;
    public Text txtTime;
    public Image imgSlider;

    private UIMatch owner;
    private UIEndless endlessOwner;

    public static int rewardRMB = 0;

    //胜利时候调用
    public void UpdateView(UIMatch owner, string winText)
    {
        // Setting one owner and clearing the other makes OK call back only the mode that opened
        // the view.
        this.owner = owner;
        this.endlessOwner = null;
        txtWin.text = winText;
    }

    public void UpdateView(UIEndless owner, string winText)
    {
        this.owner = null;
        this.endlessOwner = owner;
        txtWin.text = winText;
    }

    public void UpdateTime(float time)
    {
        txtTime.text = GameUtil.FormatTimeHHMMSS((int)time);
    }

    public void BtnOKClicked()
    {
        // The static reward is added and saved before the owner's callback runs.
        MainData.role.rmb += rewardRMB;
        MainData.SaveGame();

        if (owner) {
            owner.WinMatch();
        }
        if (endlessOwner) {
            endlessOwner.WinEndless();
        }
    }
}
