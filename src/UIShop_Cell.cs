/*
 * One shop slot showing an item's price and owned count; Buy charges the price and adds one to the
 * count when the balance covers it.
 */
using UnityEngine;
using UnityEngine.UI;
using WB01.SD;
using WB01.GD;

public class UIShop_Cell : MonoBehaviour
{
    public Text txtCost;
    public Text txtNum;

    public SD_Item sd;

    public void SetData(SD_Item sd)
    {
        // Activated here, so a slot becomes visible once it is given an item.
        gameObject.SetActive(true);
        this.sd = sd;
        UpdateView();
    }

    public void UpdateView()
    {
        int _num = 0;
        MainData.role.items.TryGetValue(sd.id, out _num);
        txtCost.text = sd.price.ToString();
        txtNum.text = _num.ToString();
    }


    public void Buy()
    {
        // An equal balance is enough: 100 with a price of 100 buys the item and leaves 0.
        if (MainData.role.rmb >= sd.price) {
            MainData.role.rmb -= sd.price;
            int itemNum = 0;
            MainData.role.items.TryGetValue(sd.id, out itemNum);
            itemNum++;
            MainData.role.items[sd.id] = itemNum;
            UpdateView();
        }
    }

}
