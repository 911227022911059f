/*
 * Modal dialog with either a single OK button or an OK/Cancel pair. The static helpers take the
 * topmost dialog instance, fill its texts and callbacks, and store the current time scale. Either
 * button closes the dialog, restores that time scale and then runs its callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIPopDialog : UIBase
{
    public Text title;
    public Text context;

    public Action onOK;
    public Action onCANCEL;

    public GameObject btnOK;
    public GameObject btnOK2;
    public GameObject btnCANCEL;

    [HideInInspector]
    public float backScale = 1f;

    //显示Ok按钮
    static public void PopOKOnly(string title, string context, Action onOK)
    {
        UIPopDialog dlg = UIManager.instance.GetViewTop<UIPopDialog>();
        dlg.title.text = title;
        dlg.context.text = context;
        dlg.btnOK.SetActive(true);
        dlg.btnOK2.SetActive(false);
        dlg.btnCANCEL.SetActive(false);
        dlg.onOK = onOK;
        // Captured when the dialog opens; both buttons write it back to Time.timeScale, undoing
        // any change made while the dialog was open.
        dlg.backScale = Time.timeScale;
        dlg.gameObject.SetActive(true);
    }
    //显示Ok CANCEL按钮
    static public void PopOKCANCEL(string title, string context, Action onOK, Action onCANCEL, string strOk, string strCancel)
    {
        UIPopDialog dlg = UIManager.instance.GetViewTop<UIPopDialog>();
        dlg.title.text = title;
        dlg.context.text = context;
        dlg.btnOK.SetActive(false);
        dlg.btnOK2.SetActive(true);
        dlg.btnCANCEL.SetActive(true);
        dlg.onOK = onOK;
        dlg.onCANCEL = onCANCEL;
        dlg.backScale = Time.timeScale;
        // The true flag lets the label be found even if it sits on an inactive child.
        dlg.btnOK2.GetComponentInChildren<Text>(true).text = strOk;
        dlg.btnCANCEL.GetComponentInChildren<Text>(true).text = strCancel;
        dlg.gameObject.SetActive(true);
    }

    public void BtnOK()
    {
        CloseUI();
        // The scale is restored after CloseUI but before the callback, so the callback sees the
        // restored value and may change it again.
        Time.timeScale = backScale;
        if (onOK != null) {
            onOK();
        }
    }

    public void BtnCANCEL()
    {
        CloseUI();
        Time.timeScale = backScale;
        if (onCANCEL != null) {
            onCANCEL();
        }
    }
}
