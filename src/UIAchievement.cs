/*
 * Builds the achievement list by cloning a hidden template cell for each value of GAchievement.成就
 * and passing that value to the cell as its id.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIAchievement : UIBase
{
    public UIAchievement_Cell cellSeed;
    // Use this for initialization
    void Start()
    {
        // The template stays hidden; the clones share its parent and follow enum order.
        cellSeed.gameObject.SetActive(false);


        var ts = System.Enum.GetValues(typeof(GAchievement.成就));
        for (int i = 0; i < ts.Length; i++)
        {
            var t = UIAchievement_Cell.Instantiate(cellSeed, cellSeed.transform.parent);
            t.gameObject.SetActive(true);
            t.SetData((int)ts.GetValue(i));
        }
    }


    public void Back()
    {
        // CloseUI destroys the screen object.
        CloseUI();
    }

}
