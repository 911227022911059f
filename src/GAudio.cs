/*
 * Plays music and sound effects through static methods that forward to the GAudio whose Start ran
 * last, so they need that Start to have run first. Music plays on one AudioSource, using the clips
 * entry picked by the constants below. Effects play as one-shot clips at a point and are found by
 * name in clips, then under Resources/Sounds. BgmON and SoundON are global switches checked when
 * play is requested.
 */
using UnityEngine;

/// <summary>
/// 全局音乐控制
/// </summary>
public class GAudio : MonoBehaviour
{
    /// <summary>
    /// Several ids share one clip index: both screens at 0 use clip 0, and shop and armory both use
    /// clip 2.
    /// </summary>
    public const int 登录界面 = 0;
    public const int 玩法选择界面 = 0;
    public const int 关卡中 = 1;
    public const int 商店 = 2;//2
    public const int 军械库 = 2;//2
    public const int 胜利 = 3;//3
    public const int 失败 = 4;//4
    public const int 锦标赛 = 5;//5
    public const int 完全通关 = 6;//6

    public static bool BgmON = true;
    public static bool SoundON = true;

    public AudioSource audioSource;
    public AudioClip[] clips;
    static GAudio _instance;

    /// <summary>
    /// Index of the current track, or -1 after StopBGM, so PlayBGM with the same id keeps the track
    /// running instead of restarting it.
    /// </summary>
    int prevBgm = -1;

    [Range(0f, 1f)]
    public float BGM音量=1;
    [Range(0f, 1f)]
    public float 音效音量 = 1;

    void Start()
    {
        _instance = this;
    }

    public static void PlayBGM(int bgmId)
    {
        _instance._PlayBGM(bgmId);
    }

    public static void StopBGM()
    {
        _instance._StopBGM();
    }

    static public void PauseBGM()
    {
        _instance.audioSource.volume = _instance.BGM音量;
        _instance.audioSource.Pause();
    }

    static public void UnPauseBGM()
    {
        _instance.audioSource.volume = _instance.BGM音量;
        _instance.audioSource.UnPause();
    }

    void _PlayBGM(int bgmId)
    {
        audioSource.volume = BGM音量;
        if (prevBgm != bgmId)
        {
            audioSource.clip = clips[bgmId];
            audioSource.loop = true;
            // Victory and defeat tracks play once; every other track loops.
            if (bgmId == 胜利 || bgmId == 失败)
            {
                audioSource.loop = false;
            }
            audioSource.Play();
            prevBgm = bgmId;
            // With music switched off the track is still set, started and recorded, then paused,
            // so UnPauseBGM can resume it later.
            if (!BgmON)
            {
                audioSource.Pause();
            }
        }
    }

    void _StopBGM()
    {
        audioSource.volume = BGM音量;
        prevBgm = -1;
        audioSource.Stop();
    }

    public static void PlaySound(AudioClip clip)
    {
        if (clip != null && SoundON)
            _instance._PlaySound(clip);
    }

    void _PlaySound(AudioClip clip)
    {
        AudioSource.PlayClipAtPoint(clip, Camera.main.transform.position);
    }

    public static void PlaySoundByName(string name, Vector3 pos, float power)
    {
        if (!SoundON)
            return;
        // The volume passed on is power scaled by 音效音量; e.g. power 0.5 with 音效音量 0.8 plays at 0.4.
        _instance._PlaySoundByName(name, pos, power*_instance.音效音量);
    }

    void _PlaySoundByName(string name, Vector3 pos, float power)
    {
        if (!SoundON)
            return;
        // Strips ".wav" so names given with the extension still match clip asset names.
        name = name.Replace(".wav", string.Empty);

        AudioClip clip = null;
        for (int i = 0; i < clips.Length; i++)
        {
            if (clips[i].name == name)
            {
                clip = clips[i];
                break;
            }
        }

        // A name not found in clips is loaded from the Resources path "Sounds/" plus the name.
        if (clip == null)
            clip = Resources.Load<AudioClip>("Sounds/" + name);

        if (clip != null)
            AudioSource.PlayClipAtPoint(clip, pos, power);
        else
        {
            Debug.LogError("没有找到音效文件: " + name);
        }
    }
}
