using DG.Tweening;
using System;
using System.Security.Policy;
using UnityEngine;

/// <summary>
/// Card animations for the mode selection menu.
/// </summary>
public class UILogin_Anim : MonoBehaviour
{
    public GameObject[] cards;

    public void Anim_CardDrop()
    {
        for (int i = 0; i < cards.Length; i++)
        {
            // Each card starts 700 units up and drops to y = 0, with 0.2 s between cards: the third
            // card starts after 0.4 s.
            cards[i].transform.localPosition = new Vector3(cards[i].transform.localPosition.x, 700, cards[i].transform.localPosition.z);
            cards[i].transform.DOLocalMoveY(0, 0.5f).SetDelay(i * 0.2f);
        }
    }
    Action _onEnd;
    public void Anim_CardRotate(Action onEnd)
    {
        _onEnd = onEnd;
        for (int i = 0; i < cards.Length; i++)
        {
            var t = cards[i].transform.DOLocalRotateQuaternion(Quaternion.Euler(0, 90, 0), 0.3f);
            if (i == 0)
                t.OnComplete(() => { UIManager.instance.FadeOut(_onEnd); });
        }
    }
}
