/*
 * Pause panel: UpdateView shows the button group matching the battle mode and stores the UIBattle
 * that opened it. Each action first closes through owner.HideStartDesc, which restores time.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBattle_ViewPause : MonoBehaviour
{
    public Toggle togBGM;
    public Toggle togSOUND;


    public GameObject btnsStory;
    public GameObject btnsMatch;
    public GameObject btnsEndless;
    UIBattle owner;
    public void OnChangeToggle(){
        // Background music is paused or resumed at once, and both flags are stored in GAudio.
        if(togBGM.isOn){
            GAudio.UnPauseBGM();
        }else{
            GAudio.PauseBGM();
        }
        GAudio.BgmON = togBGM.isOn;
        GAudio.SoundON = togSOUND.isOn;
    }
    public void UpdateView(MainData.GMode mode,UIBattle owner) {
        btnsStory.SetActive(mode == MainData.GMode.故事);
        btnsMatch.SetActive(mode == MainData.GMode.锦标赛);
        btnsEndless.SetActive(mode == MainData.GMode.无尽);
        this.owner = owner;
    }
    public void BackGame() {
        owner.HideStartDesc();
    }
    public void RestartGame() {
        owner.HideStartDesc();
        GBattle.instance.ResetGame();
    }
    public void ExitSaveGame() {
        owner.HideStartDesc();
        GBattle.instance.ExitGame();
    }
    public void FailGame() {
        this.gameObject.SetActive(false);
        // Swaps the pause panel for the alert. Confirming closes the panels and calls
        // TowerL.Die(); cancelling shows the pause panel again.
        owner.viewAlert.gameObject.SetActive(true);
        owner.viewAlert.UpdateView(Lng.GetText("你确定要退出吗？所有进度都将丢失。"), () => {
            owner.HideStartDesc();
            GBattle.instance.TowerL.Die();
        }, () => {
            this.gameObject.SetActive(true);
            owner.viewAlert.gameObject.SetActive(false);
        });
    }

}
