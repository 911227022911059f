/*
 * Shows queued achievement toasts. AddShow finds the top instance through UIManager on first use
 * and queues each id once. It starts PopView only when the toast is hidden. PopView shows the head
 * of the queue, slides it in from below, holds for 3 seconds and flies it off upward, then repeats
 * until the queue is empty.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UIAchievementFire : UIBase
{
    public Text txtTitle;
    public Image imgIcon;
    public static UIAchievementFire instance;

    public List<GAchievement.成就> showList = new List<GAchievement.成就>();

    public CanvasGroup cg;

    public static void AddShow(GAchievement.成就 id)
    {
        if (instance == null)
        {
            instance = UIManager.instance.GetViewTop<UIAchievementFire>();
        }
        // Duplicates waiting in the queue are ignored; an id already shown can be queued again.
        if (!instance.showList.Contains(id))
        {
            instance.showList.Add(id);
        }
        // activeSelf acts as the busy flag; while it is active, new ids are picked up by the
        // OnComplete chain below.
        if (!instance.gameObject.activeSelf)
            instance.PopView();
    }

    public void PopView()
    {
        // Requires a non-empty queue; AddShow always adds before calling.
        var id = showList[0];
        showList.RemoveAt(0);
        txtTitle.text = MainData.allSeeds.achievements[(int)id].name;
        imgIcon.sprite = GSpritesData.instance.cjIcons[(int)id];
        this.gameObject.SetActive(true);
        cg.alpha = 0;
        // Starts 500 units below, then fades in over 0.5 s while rising to 0 over 1 s.
        transform.localPosition = Vector3.up * -500;
        cg.DOFade(1, 0.5f);
        transform.DOLocalMoveY(0, 1).SetEase(Ease.OutQuint).OnComplete(() =>
        {
            cg.alpha = 1;
            // Both exit tweens wait 3 s, so each toast leaves the screen about 4 s after it
            // finishes arriving.
            cg.DOFade(0, 0.3f).SetDelay(3);
            transform.DOLocalMoveY(1000, 1).SetDelay(3).SetEase(Ease.InQuad).OnComplete(() =>
             {
                if (showList.Count > 0)
                 {
                     PopView();
                 }
                 else
                 {
                     this.gameObject.SetActive(false);
                 }

             });
        });

    }
}
