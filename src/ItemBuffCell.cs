/*
 * Shows the countdown for one active item buff. SetData records the item id and its starting
 * duration from GBattle, then each frame Update refreshes the whole-second label and the radial
 * mark, and destroys the cell once less than one second remains.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemBuffCell : MonoBehaviour
{
    public Text text;
    public Image icon;
    public Image mark;
    int sid;
    float maxDur;

    int prevS = -1;


    public void SetData(int sid)
    {
        this.sid = sid;
        // maxDur is the reference for the fill; for example, maxDur 10 and dur 4 give a fillAmount
        // of 0.6.
        maxDur = GBattle.instance.GetItemDuration(sid);
        Update();
        // Item ids start at 1, hence the sid-1 index into itemIcons.
        icon.sprite = GSpritesData.instance.itemIcons[sid-1];

        this.gameObject.SetActive(true);
    }

    void Update()
    {
        if (GBattle.instance == null)
            return;
        var item = MainData.allSeeds.items[sid];

        var dur = GBattle.instance.GetItemDuration(sid);
        int s = (int)dur;
        if (s < 0) s = 0;
        // The label text is rebuilt only when the whole-second value changes.
        if (prevS != s)
        {
            prevS = s;

            text.text = prevS + "s";
        }
        mark.fillAmount = 1 - dur / maxDur;

        if (s <= 0)
        {
            Destroy(this.gameObject);
        }

    }

}
