/*
 * Loads nextSceneName asynchronously in a coroutine and mirrors its progress on a slider and a
 * percent label, holding activation until loading reaches 0.9.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UILoading : MonoBehaviour
{
    public Text progress;
    private float progressValue;
    public Slider slider;

    [Tooltip("下个场景的名字")]
    public string nextSceneName;

    private AsyncOperation async;

    private void Start()
    {
        StartCoroutine("LoadScene");
    }

    IEnumerator LoadScene()
    {
        async = SceneManager.LoadSceneAsync(nextSceneName);
        // With activation held, Unity stops progress at 0.9 until allowSceneActivation is set, so
        // 0.9 means loaded: the bar then jumps to 100 %, while a progress of 0.45 shows 45 %.
        async.allowSceneActivation = false;

        while (!async.isDone)
        {
            if (async.progress < 0.9f)
            {
                progressValue = async.progress;
            }
            else
            {
                progressValue = 1;
            }

            slider.value = progressValue;
            progress.text = (int)(slider.value * 100) + " %";

            if (progressValue >= 0.9)
            {
                async.allowSceneActivation = true;
            }
            yield return null;
        }
    }
}
