/*
 * Fills one achievement row by id: name, description and icon, with the done mark shown only when
 * the role's achievements map holds 1 for that id.
 */
using UnityEngine;
using UnityEngine.UI;

using WB01.SD;

public class UIAchievement_Cell : MonoBehaviour
{
    public Text title, info;
    public Image succMark, cjIcon;


    public void SetData(int aid)
    {
        var t = MainData.allSeeds.achievements[aid];

		title.text = t.name;

        var ut = 0;
		// A missing id leaves ut at 0, so the mark stays hidden.
		MainData.role.achievements.TryGetValue(aid, out ut);

		info.text = t.desc;
        succMark.gameObject.SetActive(ut == 1);

        cjIcon.sprite = GSpritesData.instance.cjIcons[aid];
    }

}
