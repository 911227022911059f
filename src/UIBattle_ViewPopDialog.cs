/*
 * Dialog panel showing a portrait from matchRoles[headId] and a text; BtnOK closes it through the
 * owner's shared close path, which resumes time, then runs onClose.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIBattle_ViewPopDialog : MonoBehaviour
{
    public Text popText;
    public Image imgIcon;

    UIBattle owner;
    Action onClose;
    public void UpdateView(UIBattle owner,string popText,int headId, Action onClose) {
        this.owner = owner;
        this.imgIcon.sprite = GSpritesData.instance.matchRoles[headId];
        this.popText.text = popText;
        this.onClose = onClose;
    }
    public void BtnOK() {
        owner.HideStartDesc();
        if(onClose!=null){
            onClose();
        }
    }
}
