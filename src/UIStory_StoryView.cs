/*
 * Steps through intro pictures, one per Next call with a fade between them, and runs a callback
 * after the last picture.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIStory_StoryView : MonoBehaviour
{
    public Sprite[] pics;
    public Image img;

    private System.Action _onEnd;
    /// <summary>
    /// Blocks Next while a fade is running, so fast taps cannot skip pictures.
    /// </summary>
    private bool isLock;
    private int cimg;

    public void Play(Action onEnd)
    {
        gameObject.SetActive(true);
        _onEnd = onEnd;
        cimg = 0;
        isLock = false;
        // Resets to the first picture so the intro can be replayed; pics needs at least one entry.
        img.sprite = pics[0];
    }

    public void Next()
    {
        if (isLock) { return; }
        isLock = true;
        UIManager.instance.FadeOut(() =>
        {
            cimg++;
            // After the last picture the view closes and onEnd runs; isLock stays set.
            if (cimg < pics.Length) {
                img.sprite = pics[cimg];
                // The lock is released only once the fade-in has finished.
                UIManager.instance.FadeIn(() =>
                {
                    isLock = false;
                }, duration: 0.5f);
            } else {
                gameObject.SetActive(false);
                if (_onEnd != null) {
                    _onEnd.Invoke();
                }
            }

        }, 0.5f);
    }


}
