/*
 * Lets test methods queue animation requests on a DragonBones armature and shows the armature's
 * live animation states in a UI text every frame. Requests go through ATestForAnim.PlayAnim, which
 * only stores a pending action. That action runs later, from ATestForAnim.Update, once at most one
 * state is active. Start creates the helper, so no test method or Update may run before it.
 */
using UnityEngine;

using DragonBones;

using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class AnimTest : MonoBehaviour
{
    public UnityArmatureComponent anim;
    public Text txt;
    /// <summary>
    /// Holds the single pending play request; it is null until Start assigns it.
    /// </summary>
    ATestForAnim afa;
    string
        anim_Atk1 = "Swordwrath-Attack1",
        anim_Atk2 = "Swordwrath-Attack2",
        anim_Block= "Swordwrath-Block",
        anim_Checksword= "Swordwrath-Checksword",
        anim_Cleansword= "Swordwrath-Cleansword",
        anim_Jump1= "Swordwrath-Jump1",
        anim_Jump2= "Swordwrath-Jump2",
        anim_Leader= "Swordwrath-Leader",
        anim_Neutral_Arms= "Swordwrath-Neutral-Arms",
        anim_Pushup= "Swordwrath-Pushup",
        anim_Run= "Swordwrath-Run",
        anim_Stand1= "Swordwrath-Stand1",
        anim_Stand2= "Swordwrath-Stand2",
        anim_Walk= "Swordwrath-Walk";

    List<UnityArmatureComponent> list = new List<UnityArmatureComponent>();
    List<Action> playList = new List<Action>();
	void Start () {
        afa = new ATestForAnim();
        afa.anim = anim;
	}

    /// <summary>
    /// Each call replaces the pending request, so only the final Stand1 request survives, while the
    /// direct Play starts Stand1 at once, bypassing the queue.
    /// </summary>
    public void Test_Stand1() {
        Test_RndPlayAnim2(anim_Atk1);
        Test_RndPlayAnim2(anim_Stand1);
        Test_RndPlayAnim2(anim_Stand2);

        anim.animation.Play(anim_Stand1, -1);
        Test_RndPlayAnim2(anim_Stand1);
    }
    public void Test_Atk1() {
        Test_RndPlayAnim2(anim_Atk1);
    }

    public void Test_RndPlayAnim2() {
        Test_RndPlayAnim2(anim_Jump1);
    }

    public void Test_RndPlayAnim2(string aname) {
        // Uses time scale 1, play count -1 and a 0.2 second fade.
        afa.PlayAnim(aname, 1, -1, 0.2f);
    }
    public string RndAnim() {
        string[] arr = new string[] {
            anim_Atk1,
            anim_Atk2,
            anim_Checksword,
            anim_Pushup,
            anim_Stand1,
        };
        // The integer overload excludes the upper bound, giving an index from 0 to 4.
        int rnd = UnityEngine.Random.Range(0, arr.Length);
        return arr[rnd];
    }
    /// <summary>
    /// With two active states the text reads "Count:2" plus one name per line; the helper's Update
    /// runs afterwards so any queued request can start.
    /// </summary>
    void Update() {
        var states = afa.anim.animation.GetStates();
        string t = "Count:" + states.Count;
        for (int i = 0; i < states.Count; i++) {
            t += "\n" + states[i].name;
        }
        txt.text = t;

        afa.Update();
    }
}


/// <summary>
/// Keeps one pending play action and remembers the last names started, so repeating an identical
/// request starts nothing new.
/// </summary>
public class ATestForAnim {
    public UnityArmatureComponent anim;
    string _prevAnim1, _prevAnim2;
    string _markName;
    protected AnimationState prevState0, prevState1;
    Action playAnim;
    public void Update() {
        // Waits while more than one state is active, as during a cross-fade; clearing after the
        // call makes each request run once.
        if (anim.animation.GetStates().Count <= 1 && playAnim != null) {
            playAnim();
            playAnim = null;
        }
    }

    /// <summary>
    /// 播放动画，复写已有的动画，不进行随机
    /// </summary>
    public void PlayAnim(string animName, float timeScale = 1, int playTimes = -1, float fadeTime = 0.2f) {
        // Assigning here discards any earlier request not yet run.
        playAnim = () => {
            if (anim.gameObject == null || anim == null) {
                return;
            }
            if (_prevAnim1 != animName) {
                _prevAnim1 = animName;
                // Clearing the second name makes a later two-name request fade its looping
                // animation in again.
                _prevAnim2 = null;
                prevState0 = SafeFadeIn(animName, fadeTime, playTimes);
            }
            if (prevState1 != null) {
                prevState1 = null;
            }
            if (prevState0 != null) {
                prevState0.timeScale = timeScale;
            }
        };
    }

    /// <summary>
    /// 播放动画，针对layer进行判断是否播放动画
    /// </summary>
    public void PlayAnim(string animName1, string animName2, string markName, float fadeTime = 0.2f, float timeScale = 1) {
        playAnim = () => {
            // A change of markName alone passes this test but fades nothing in; only names that
            // changed are started.
            if (_prevAnim1 != animName1 || _prevAnim2 != animName2 || _markName != markName) {
                _markName = markName;
                if (_prevAnim1 != animName1) {
                    prevState1 = SafeFadeIn(animName1, fadeTime, 1);
                    prevState1.timeScale = timeScale;
                    prevState1.layer = 1;
                }
                if (_prevAnim2 != animName2) {
                    prevState0 = SafeFadeIn(animName2, fadeTime, -1);
                }
                _prevAnim1 = animName1;
                _prevAnim2 = animName2;
            }
        };
    }

    /// <summary>
    /// 安全的播放对应的动画，不会出现重复播放问题
    /// </summary>
    public AnimationState SafeFadeIn(string animName, float fadeTime, int playTimes) {
        // Returns the already active state of that name instead of restarting it; otherwise fades
        // it in, fading out states in the same layer and group.
        AnimationState ret = null;
        var states = anim.animation.GetStates();
        bool findit = false;
        for (int i = 0; i < states.Count; i++) {
            if (states[i].name == animName) {
                ret = states[i];
                findit = true;
                break;
            }
        }
        if (!findit) {
            ret = anim.animation.FadeIn(animName, fadeTime, playTimes, 0, null, DragonBones.AnimationFadeOutMode.SameLayerAndGroup);
        }
        return ret;
    }
}
