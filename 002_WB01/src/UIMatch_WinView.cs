using UnityEngine;
using UnityEngine.UI;

public class UIMatch_WinView : MonoBehaviour
{
    public Text txtWin;
    public Text txtRMB;
    public Text txtTime;
    public Image imgSlider;

    private UIMatch owner;
    private UIEndless owner2;

    /// <summary>
    /// Static, so whoever sets the payout before the view opens decides what BtnOKClicked grants.
    /// </summary>
    public static int rewardRMB = 0;

    //胜利时候调用
    public void UpdateView(UIMatch owner, string winText)
    {
        this.owner = owner;
        this.owner2 = null;
        txtWin.text = winText;
    }

    public void UpdateView(UIEndless owner, string winText)
    {
        this.owner = null;
        this.owner2 = owner;
        txtWin.text = winText;
    }

    public void UpdateTime(float time)
    {
        txtTime.text = GameUtil.FormatTimeHHMMSS((int)time);
    }

    public void BtnOKClicked()
    {
        // The coins are saved before the owner's win handler runs, so the payout survives even if
        // that handler fails.
        MainData.role.rmb += rewardRMB;
        MainData.SaveGame();

        if (owner) {
            owner.WinMatch();
        }
        if (owner2) {
            owner2.WinEndless();
        }
    }
}
