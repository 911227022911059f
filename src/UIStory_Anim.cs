/*
 * DOTween animations for the story screen: save cards dropping in with staggered delays, cards
 * turning edge-on before a fade, and the difficulty panel scaling up.
 */
using DG.Tweening;
using System;
using UnityEngine;

public class UIStory_Anim : MonoBehaviour
{
    public GameObject[] cards;

    private Action _onEnd;

    public GameObject diffView;

    //Card Drop
    public void Anim_CardDrop()
    {
        for (int i = 0; i < cards.Length; i++) {
            // Each card starts at y 700 and lands at 0 over 0.5 s, 0.2 s after the previous card;
            // card 2 starts at 0.4 s.
            cards[i].transform.localPosition = new Vector3(cards[i].transform.localPosition.x, 700, cards[i].transform.localPosition.z);
            cards[i].transform.DOLocalMoveY(0f, 0.5f).SetDelay(i * 0.2f);
        }
    }

    public void Anim_CardRotate(Action onEnd)
    {
        _onEnd = onEnd;
        for (int i = 0; i < cards.Length; i++) {
            var tweenCurrent = cards[i].transform.DOLocalRotateQuaternion(Quaternion.Euler(0, 90, 0), 0.3f);
            // Only card 0's tween gets the completion hook, so the fade and onEnd run once; all
            // the tweens have the same length.
            if (i == 0) {
                tweenCurrent.OnComplete(() =>
                {
                    // The stored onEnd is handed to FadeOut as its callback.
                    UIManager.instance.FadeOut(_onEnd, 0.15f);
                });
            }
        }
    }

    public void Anim_PopDiffView()
    {
        diffView.transform.localScale = Vector3.one * 0.1f;
        diffView.transform.DOScale(1, 0.3f);
    }
}
