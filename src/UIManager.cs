/*
 * Keeps a list of view templates, creates views from them under a normal or a top layer, and fades
 * the screen through a black overlay image. Start disables the templates, publishes the singleton
 * and opens the login view.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using WB01.GD;

public class UIManager : MonoBehaviour
{
    public static UIManager instance;
    public List<UIBase> views;
    public Transform UILayer;
    public Transform TOPLayer;

    public Image black;

    public void Init()
    {
        for (int i = 0; i < views.Count; i++)
        {
            if (views[i] != null)
                views[i].gameObject.SetActive(false);
        }
        // instance is set only after the templates are hidden; views use it for fading and for
        // creating other views.
        instance = this;
    }

    /// <summary>
    /// Matches only the exact runtime type, not subclasses, and clones the first match into parent,
    /// so every call yields a new instance; returns null when no template matches.
    /// </summary>
    private T _GetView<T>(Transform parent) where T : UIBase
    {
        for (int i = 0; i < views.Count; i++)
        {
            if (views[i] != null && views[i].GetType() == typeof(T))
            {
                return Instantiate<T>((T)views[i], parent);
            }
        }
        return null;
    }

    public T GetView<T>() where T : UIBase
    {
        return _GetView<T>(UILayer);
    }

    public T GetViewTop<T>() where T : UIBase
    {
        return _GetView<T>(TOPLayer);
    }

    public void Start()
    {
        Init();
        UILogin ui = GetView<UILogin>();
        ui.Show();
    }

    Action _onComplete;
    /// <summary>
    /// 画面渐黑
    /// </summary>
    public void FadeOut(Action onComplete = null, float duration = 0.15f)
    {
        // FadeOut and FadeIn share _onComplete, so a fade started before another finishes replaces
        // the callback that the earlier tween will run.
        _onComplete = onComplete;
        black.gameObject.SetActive(true);
        black.color = new Color(0, 0, 0, 0);
        // SetUpdate(true) lets the fade run regardless of Time.timeScale.
        black.DOColor(new Color(0, 0, 0, 1), duration).SetUpdate(true).OnComplete(() =>
        {
            if (_onComplete != null)
                _onComplete();
        });
    }

    /// <summary>
    /// 画面渐亮
    /// </summary>
    public void FadeIn(Action onComplete = null, float duration = 0.15f)
    {
        _onComplete = onComplete;
        black.gameObject.SetActive(true);
        black.color = new Color(0, 0, 0, 1);
        black.DOColor(new Color(0, 0, 0, 0), duration).SetUpdate(true).OnComplete(() =>
        {
            black.gameObject.SetActive(false);
            if (_onComplete != null)
                _onComplete();
        });
    }
}
