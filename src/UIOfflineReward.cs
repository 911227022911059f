/*
 * Offline reward popup. UpdateView turns the time since role.prevTimeTick into pt diamonds, one
 * per 60000 SystemTime units, and shows the view only when pt is positive. Collecting, either
 * plain or through the doubling ad, pays, restamps prevTimeTick and saves. Losing focus also
 * stamps and saves, and regaining focus recomputes.
 */
using UnityEngine;
using UnityEngine.UI;

using WB01.SD;
using WB01.GD;

public class UIOfflineReward : UIBase
{
    public GameObject view;
    public Text rmbNum;
    int pt;
    // Use this for initialization
    void Start()
    {
        UpdateView();
    }

    void UpdateView()
    {
        float now = (float)GameUtil.SystemTime();

        var dt = now - MainData.role.prevTimeTick;
        // For example, dt 150000 gives pt 2, and anything under 60000 gives 0 and hides the view.
        pt = (int)(dt / 60000);
        if (pt > 0)
        {
            rmbNum.text = "x" + pt;
            view.SetActive(true);
        }
        else
        {
            view.SetActive(false);
        }
    }
    public void GetReward()
    {
        MainData.role.rmb += pt;
        MainData.role.prevTimeTick = (float)GameUtil.SystemTime();
        MainData.SaveGame();
    }


    public void ShowAD()
    {
        SDKInterface.OfflineView_Double(ShowADSucc);
    }

    public void ShowADSucc()
    {
        // The ad path pays pt * 2 instead of pt, then restamps the time like GetReward.
        MainData.role.rmb += pt * 2;
        MainData.role.prevTimeTick = (float)GameUtil.SystemTime();
        MainData.SaveGame();
    }


    void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            UpdateView();
        }
        else
        {
            // Stamping on focus loss means the next focus gain measures only the time spent away.
            MainData.role.prevTimeTick = (float)GameUtil.SystemTime();
            MainData.SaveGame();
        }

    }

}
