/*
 * Confirmation panel: UpdateView sets the message and two callbacks, and each button hides the
 * panel first, then runs its callback if one was given.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIBattle_ViewAlert : MonoBehaviour
{
    public Text txtDesc;
    Action onOk;
    Action onCancel;
    public void UpdateView(string txt, Action onOk, Action onCancel) {
        txtDesc.text = txt;
        this.onOk = onOk;
        this.onCancel = onCancel;
    }
    public void OnOk() {
        CloseUI();
        if (onOk != null) { onOk(); }
    }
    public void OnCancel() {
        CloseUI();
        if (onCancel != null) { onCancel(); }
    }
    public void CloseUI()
    {
        this.gameObject.SetActive(false);
    }
}
