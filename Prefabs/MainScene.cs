// Prefab builders: the main scene's roots (what the Unity scene file holds) and the loading scene.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class MainScene
{
    public const string Name = "Main";
    public const string LoadingName = "Loading";

    /// <summary>BGM tracks 0..6 (title, battle, shop/armoury, win, fail, tournament, all cleared).</summary>
    static readonly string[] bgms = { "bgm_login", "bgm_battle", "bgm_shop", "bgm_win", "bgm_fail", "bgm_match", "bgm_clear" };

    /// <summary>Lets SceneManager build both scenes by name.</summary>
    public static void Register()
    {
        SceneManager.builders[Name] = () => Build();
        SceneManager.builders[LoadingName] = () => BuildLoading();
        DevScenes.Register();
    }

    /// <summary>
    /// Builds the main scene in its objects' order: camera, event system, audio, SDK receiver,
    /// battle roots, then the canvas with UIManager (its Start opens the title, after GAudio's).
    /// </summary>
    public static UIManager Build()
    {
        var cam = PrefabUtil.Go("Main Camera").AddComponent<Camera>();
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 1.5f, -10);

        var es = PrefabUtil.Go("EventSystem");
        es.AddComponent<EventSystem>();
        es.AddComponent<StandaloneInputModule>();

        var audio = PrefabUtil.Go("GAudio").AddComponent<GAudio>();
        audio.audioSource = audio.gameObject.AddComponent<AudioSource>();
        var clips = new List<AudioClip>();
        foreach (var n in bgms) clips.Add(Clip(n));
        audio.clips = clips.ToArray();

        PrefabUtil.Go("SDKReciver").AddComponent<SDKReciver>();

        var world = PrefabUtil.Go("World");
        var gb = BattlePrefabs.BuildBattle(world.transform);

        var canvas = PrefabUtil.UI("Canvas");
        canvas.AddComponent<Canvas>();
        var mgr = canvas.AddComponent<UIManager>();
        mgr.UILayer = PrefabUtil.UI("UILayer", canvas.transform).transform;
        mgr.TOPLayer = PrefabUtil.UI("TOPLayer", canvas.transform).transform;
        mgr.black = PrefabUtil.Img("Black", canvas.transform, false);
        mgr.black.color = Color.black;
        mgr.views = new List<UIBase>
        {
            Views.Login(mgr),
            Views.Story(gb),
            Views.Match(gb),
            Views.Endless(gb),
            Views.Upgrade(),
            Views.Shop(),
            BattlePrefabs.BuildUIBattle(gb),
            Views.Achievement(),
            Views.AchievementFire(),
            Views.PopDialog(),
            Views.OfflineReward(),
            Views.ADShop("UIADShop", null, false),
            Views.BigADReward("UIBigADReward", null, false),
        };
        return mgr;
    }

    public static UILoading BuildLoading()
    {
        var cam = PrefabUtil.Go("Main Camera").AddComponent<Camera>();
        cam.tag = "MainCamera";
        PrefabUtil.Go("EventSystem").AddComponent<EventSystem>();
        return Views.Loading(Name);
    }

    static AudioClip Clip(string name)
    {
        var c = new AudioClip();
        c.name = name;
        return c;
    }
}
