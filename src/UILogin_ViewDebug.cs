/*
 * Debug panel that sets the currency and the first story save's skill points to fixed values, or
 * replaces the whole role with a fresh one, saving and hiding itself after each action.
 */
using UnityEngine;

public class UILogin_ViewDebug : MonoBehaviour
{
    public void Get10WRMB()
    {
        MainData.role.rmb = 100000;
        MainData.role.storySaves[0].sklP = 99;
        MainData.SaveGame();
        CloseUI();
    }

    public void RMBClear()
    {
        MainData.role.rmb = 0;
        MainData.role.storySaves[0].sklP = 0;
        MainData.SaveGame();
        CloseUI();
    }

    public void ClearSaveData()
    {
        MainData.role = null;
        MainData.InitRole();
        MainData.SaveGame();
        CloseUI();
    }

    public void CloseUI()
    {
        this.gameObject.SetActive(false);
    }
}
