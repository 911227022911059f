/*
 * One bracket or versus slot that shows nothing, an opponent or the player, and keeps a highlight
 * effect on the last cell that showed the player.
 */
using WB01.SD;
using UnityEngine;
using UnityEngine.UI;

public class UIMatchMap_Cell : MonoBehaviour
{
    public Text name;
    public Image imgIcon;
    public GameObject eff;

    /// <summary>
    /// Shared by all cells: the one whose effect SetLastOur lit most recently. Here it is only
    /// replaced, never set back to null.
    /// </summary>
    static public UIMatchMap_Cell lastOur = null;

    public void SetNull()
    {
        name.text = string.Empty;
        imgIcon.gameObject.SetActive(false);
        HideLastOur();
    }

    public void SetEnemy(int uid)
    {
        // uid is 1-based, so uid 1 reads index 0 of both the seed list and the sprite list; this
        // is why id 0 is routed to SetOur instead.
        SD_MatchRole matchRole = MainData.allSeeds.matchroles[uid - 1];
        name.text = matchRole.name;
        imgIcon.sprite = GSpritesData.instance.matchRoles[uid - 1];
        imgIcon.gameObject.SetActive(true);
        HideLastOur();
    }

    public void SetOur()
    {
        SD_MatchHead head = MainData.allSeeds.matchheads[MainData.role.match.playerRole];
        name.text = "你";
        imgIcon.sprite = GSpritesData.instance.matchOurHeads[MainData.role.match.playerRole];
        imgIcon.gameObject.SetActive(true);
        SetLastOur();
    }

    /// <summary>
    /// Dims the previously lit cell before lighting this one and recording it as lastOur.
    /// </summary>
    public void SetLastOur()
    {
        if (lastOur != null) {
            lastOur.HideLastOur();
        }
        lastOur = this;
        eff.SetActive(true);
    }

    public void HideLastOur()
    {
        eff.SetActive(false);
    }
}
