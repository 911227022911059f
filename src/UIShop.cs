/*
 * Item shop. On start it binds child cells to the item seed entries in dictionary order. Each
 * frame it rewrites the money label only when the balance has changed. Selecting a toggle shows
 * that cell's description, and buying deducts the price and adds one to the owned count. Closing
 * fades out, closes, runs onCloseUI and fades back in.
 */
using System;
using WB01.SD;
using UnityEngine;
using UnityEngine.UI;
using WB01.GD;

public class UIShop : UIBase
{
    public Text lrmb;
    public Text txtItemDesc;
    public UIShop_Cell[] cells;

    /// <summary>
    /// Starts at -1 so the label is written on the first Update, unless the balance itself is -1.
    /// </summary>
    private int _rmb = -1;
    public Action onCloseUI;

    private void Start()
    {
        cells = GetComponentsInChildren<UIShop_Cell>();
        UpdateItem();
    }

    private void UpdateItem()
    {
        int idx = 0;
        foreach (var sditem in MainData.allSeeds.items) {
            var _sd = sditem.Value;
            // The bounds check comes after the assignment, so seed items beyond the number of
            // cells are not shown.
            var _uiItem = cells[idx++];
            _uiItem.SetData(_sd);
            if (idx >= cells.Length) {
                break;
            }
        }
    }

    public override void Show()
    {
        base.Show();
        GAudio.PlayBGM(GAudio.商店);
    }

    void Update()
    {
        if (MainData.role.rmb != _rmb) {
            _rmb = MainData.role.rmb;
            lrmb.text = _rmb.ToString();
        }
    }

    public void OnSelectItem()
    {
        for (int i = 0; i < cells.Length; i++) {
            if (cells[i].GetComponent<Toggle>().isOn) {
                txtItemDesc.text = cells[i].sd.desc;
                break;
            }
        }
    }

    public void BuySelItem()
    {
        for (int i = 0; i < cells.Length; i++) {
            if (cells[i].GetComponent<Toggle>().isOn) {
                var sd = cells[i].sd;
                if (MainData.role.rmb >= sd.price) {
                    MainData.role.rmb -= sd.price;
                    int itemNum = 0;
                    // TryGetValue leaves itemNum at 0 for an item never bought, so the first
                    // purchase stores 1.
                    MainData.role.items.TryGetValue(sd.id, out itemNum);
                    itemNum++;
                    MainData.role.items[sd.id] = itemNum;
                    cells[i].UpdateView();
                    break;
                }
            }
        }
    }

    public override void CloseUI()
    {
        UIManager.instance.FadeOut(() =>
        {
            base.CloseUI();
            if (onCloseUI != null) {
                onCloseUI();
            }
            UIManager.instance.FadeIn();
        }, 0.2f);
    }
}
