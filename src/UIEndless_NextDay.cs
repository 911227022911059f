/*
 * Fills the endless next-day panel from MainData.role.endless, showing kills, levels reached and
 * the upcoming level, and toggles between the load and win sub-views; both next-level labels get
 * the same text.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIEndless_NextDay : MonoBehaviour
{
    public GameObject viewLoad;
    public GameObject viewWin;

    public Text txtKill;
    public Text txtPassDay;
    public Text txtNextDay;
    public Text txtNextDay2;

    UIEndless owner;

    public void UpdateView(UIEndless owner,bool showLoad)
    {
        this.owner = owner;
        viewWin.SetActive(!showLoad);
        viewLoad.SetActive(showLoad);

        txtKill.text = Lng.GetText("消灭丧尸") + ":" + MainData.role.endless.killCount;
        txtPassDay.text = Lng.GetText("抵达层数") + ":" + MainData.role.endless.passDay;

        txtNextDay.text = "(" + Lng.GetText("第") + MainData.role.endless.curSceneId + Lng.GetText("层") + ")";
        txtNextDay2.text = txtNextDay.text;
    }
}
