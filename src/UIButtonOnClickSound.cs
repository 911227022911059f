/*
 * Plays audioClip through GAudio when the Button on the same object is clicked, or when a Toggle
 * there turns on; turning the Toggle off plays nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIButtonOnClickSound : MonoBehaviour
{
    public AudioClip audioClip;//需要播放的声音.  

    Button button;
    Toggle toggle;
    void Start()
    {
        button = GetComponent<Button>();

        if (button != null)
        {
            button.onClick.AddListener(new UnityEngine.Events.UnityAction(PlaySound));
        }
        toggle = GetComponent<Toggle>();
        if (toggle != null)
        {
            toggle.onValueChanged.AddListener(
                (val)=> {
                    if (val)
                    {
                        PlaySound();
                    }
                }
                );
        }
    }

    private void PlaySound()
    {
        GAudio.PlaySound(audioClip);
    }


}
