/*
 * Title screen. Start hides its sub-panels, loads the seed data and the save, starts the title
 * music and shows the offline-reward view once. Its buttons open the mode cards, language panel,
 * shop, achievements and debug panel. SelectMode plays the card turn, whose end fades to black and
 * then shows the chosen mode's view and closes this one.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using WB01.GD;

public class UILogin : UIBase
{
    public GameObject selectMode;
    public GameObject selectLng;
    public GameObject viewDebug;
    public UIManager uiManager;

    /// <summary>
    /// Static, so it outlives this view; UIEndless and UIMatch create a new login view each time
    /// they return here.
    /// </summary>
    public static UIOfflineReward offlineView = null;


    void Start()
    {
        viewDebug.SetActive(false);
        selectMode.SetActive(false);
        selectLng.SetActive(false);

        // Seeds are loaded before the save.
        MainData.LoadAllSeeds();
        MainData.LoadGame();

        GAudio.PlayBGM(GAudio.登录界面);

        // A UIOfflineReward view is created only when none exists yet.
        if (offlineView == null)
        {
            offlineView = UIManager.instance.GetViewTop<UIOfflineReward>();
            offlineView.Show();
        }
    }

    public void ShowDebug()
    {
        viewDebug.SetActive(true);
    }

    public void ShowAchievement()
    {
        uiManager.GetView<UIAchievement>().Show();
    }

    public void SetSelectMode(bool visible)
    {
        selectMode.SetActive(visible);
        // The drop animation and the music run whichever value visible has.
        gameObject.GetComponent<UILogin_Anim>().Anim_CardDrop();
        GAudio.PlayBGM(GAudio.玩法选择界面);
    }

    public void SetSelectLng(bool visible)
    {
        selectLng.SetActive(visible);
    }

    /// <summary>
    /// 显示商城界面
    /// </summary>
    public void ShowShop()
    {
        // The shop view opens only after a 0.2 s fade to black, and the screen then fades back in
        // over 0.2 s.
        UIManager.instance.FadeOut(() =>
        {
            UIShop ui = uiManager.GetView<UIShop>();
            ui.Show();
            UIManager.instance.FadeIn(null, 0.2f);
        }, 0.2f);
    }

    public void SetLng( string lng)
    {
        Lng.SetLanguage(lng);
    }

    public void SelectMode(int mode)
    {
        // 1 opens UIStory, 2 opens UIMatch and 3 opens UIEndless; other values do nothing. Each
        // callback runs after the card turn and the fade out have finished.
        if (mode == 1)
        {
            gameObject.GetComponent<UILogin_Anim>().Anim_CardRotate(()=> {
                uiManager.FadeIn();
                UIStory uistory = uiManager.GetView<UIStory>();
                uistory.Show();
                CloseUI();
            });
        }
        else if (mode == 2)
        {
            gameObject.GetComponent<UILogin_Anim>().Anim_CardRotate(() => {
                uiManager.FadeIn();
                UIMatch uimatch = uiManager.GetView<UIMatch>();
                uimatch.Show();
                CloseUI();
            });
        }
        else if (mode == 3)
        {
            gameObject.GetComponent<UILogin_Anim>().Anim_CardRotate(() => {
                uiManager.FadeIn();
                UIEndless ui = uiManager.GetView<UIEndless>();
                ui.Show();
                CloseUI();
            });
        }
    }
}
