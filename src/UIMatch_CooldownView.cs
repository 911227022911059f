/*
 * Counts down the match cooldown each frame. When it reaches zero, the view removes the match,
 * saves and reopens the tournament through its owner.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMatch_CooldownView : MonoBehaviour
{
    public Text txtCD;
    public Slider slider;

    private UIMatch owner;

    public void UpdateView(UIMatch owner)
    {
        // UpdateView must run before the first Update, which needs owner.
        this.owner = owner;
        //计时最大为24小时
        slider.maxValue = 60f * 60 * 24;
    }

    public void Update()
    {
        double ds = MainData.role.match.cd - GameUtil.SystemTime();
        string txt = GameUtil.FormatTime时分秒((int)ds);
        if (txtCD.text != txt)
            txtCD.text = txt;

        //CD已完成，移除数据
        if (ds <= 0)
        {
            gameObject.SetActive(false);
            MainData.role.match = null;
            MainData.SaveGame();
            owner.Show();
        }
        slider.value = (int)ds;
    }

    /// <summary>
    /// Setting cd to 0 makes the next Update see a negative remainder and end the cooldown; this
    /// needs 150 currency, and with less nothing changes.
    /// </summary>
    public void PassTime()
    {
        if (MainData.role.rmb >= 150)
        {
            MainData.role.rmb -= 150;
            MainData.role.match.cd = 0;
        }
    }
}
