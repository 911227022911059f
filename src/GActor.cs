/*
 * Drives a scene object through a DragonBones armature component. While the object lives, one
 * handler is subscribed to the armature's playback, fade, frame and sound events; OnDestroy
 * unsubscribes it. Animations play either whole-body or in two layers with crossfades, and slot
 * displays can be swapped. The two PlayAnim overloads share the remembered names and the two state
 * fields, so a single-animation call fades out the masked upper state left by a two-layer call.
 * Sound events become clip names through a terrain-prefixed lookup in shared data.
 */
using UnityEngine;
using DragonBones;
using UnityEngine.UI;
using DG.Tweening;

public class GActor : MonoBehaviour
{

    /// <summary>
    /// Start, OnDestroy, SetSlot and the single-animation PlayAnim skip their work when this is
    /// null.
    /// </summary>
    public UnityArmatureComponent anim;
    /// <summary>
    /// Last first-argument animation: the whole-body animation in the single overload, the masked
    /// layer-1 animation in the two-layer overload.
    /// </summary>
    string _prevAnim1;
    /// <summary>
    /// Base-layer loop of the two-layer mode. The single overload resets it to null so that a later
    /// two-layer call fades its loop in again.
    /// </summary>
    string _prevAnim2;
    string _markName;
    /// <summary>
    /// prevState0 is the base (whole-body or looping lower) state; prevState1 is the layer-1 state
    /// limited to the marked bone.
    /// </summary>
    protected DragonBones.AnimationState prevState0;
    protected DragonBones.AnimationState prevState1;
    public Vector2 size = new Vector2(1, 1.8f);
    /// <summary>
    /// Indexed by GBattle.instance._bgIdx in HandlerEvent, so that index must stay within 0..3.
    /// </summary>
    string[] terrainNames = new[] { "森林", "沙漠", "火山", "雪地" };

    protected virtual void Start()
    {
        if (anim != null)
        {
            // All nine event types go to the same handler, and OnDestroy removes the same nine, so
            // the two lists must stay matched. Subclasses overriding Start must call base to
            // register.
            anim.AddDBEventListener(EventObject.START, HandlerEvent);
            anim.AddDBEventListener(EventObject.LOOP_COMPLETE, HandlerEvent);
            anim.AddDBEventListener(EventObject.COMPLETE, HandlerEvent);
            anim.AddDBEventListener(EventObject.FADE_IN, HandlerEvent);
            anim.AddDBEventListener(EventObject.FADE_IN_COMPLETE, HandlerEvent);
            anim.AddDBEventListener(EventObject.FADE_OUT, HandlerEvent);
            anim.AddDBEventListener(EventObject.FADE_OUT_COMPLETE, HandlerEvent);
            anim.AddDBEventListener(EventObject.FRAME_EVENT, HandlerEvent);
            anim.AddDBEventListener(EventObject.SOUND_EVENT, HandlerEvent);
        }
    }

    private void OnDestroy()
    {
        if (anim != null)
        {
            anim.RemoveDBEventListener(EventObject.START, HandlerEvent);
            anim.RemoveDBEventListener(EventObject.LOOP_COMPLETE, HandlerEvent);
            anim.RemoveDBEventListener(EventObject.COMPLETE, HandlerEvent);
            anim.RemoveDBEventListener(EventObject.FADE_IN, HandlerEvent);
            anim.RemoveDBEventListener(EventObject.FADE_IN_COMPLETE, HandlerEvent);
            anim.RemoveDBEventListener(EventObject.FADE_OUT, HandlerEvent);
            anim.RemoveDBEventListener(EventObject.FADE_OUT_COMPLETE, HandlerEvent);
            anim.RemoveDBEventListener(EventObject.FRAME_EVENT, HandlerEvent);
            anim.RemoveDBEventListener(EventObject.SOUND_EVENT, HandlerEvent);
        }
    }

    public void SetSlot(string slotName, int idx)
    {
        if (anim == null) return;
        var slot = anim.armature.GetSlot(slotName);
        if (slot == null)
        {
            Debug.LogError("找不到slot: "+slotName);
            return;
        }
        // Picks which display of the slot's list is shown. A missing slot only logs an error.
        slot.displayIndex = idx;
    }

    public virtual void Update()
    {

    }

    public void PlayAnim(string animName, float timeScale = 1, int playTimes = -1, float fadeTime = 0.2f)
    {
        if (gameObject == null) return;
        if (anim == null) return;
        // A fade-in happens only when the name changes, so calling this every frame with the same
        // name does not restart the animation.
        if (_prevAnim1 != animName)
        {
            _prevAnim1 = animName;
            _prevAnim2 = null;
            prevState0 = anim.animation.FadeIn(animName, fadeTime, playTimes, 0, null, AnimationFadeOutMode.SameLayerAndGroup);
        }
        // The time scale is reapplied on every call, even when the animation is unchanged.
        if (prevState0 != null) prevState0.timeScale = timeScale;
        // Clears any upper-body state from the two-layer overload so it does not stay over the new
        // whole-body animation.
        if (prevState1 != null)
        {
            prevState1.FadeOut(fadeTime);
            prevState1 = null;
        }
    }

    public void PlayAnim(string animName1, string animName2, string markName, float fadeTime = 0.2f, float timeScale1 = 1, float timeScale2 = 1)
    {
        // Nothing happens unless the upper animation, the lower loop or the bone mask changed
        // since the last call.
        if (_prevAnim1 != animName1 || _prevAnim2 != animName2 || _markName != markName)
        {
            var states = anim.animation.GetStates();
            if (states.Count > 1)
            {
                // When several states exist, the first in the list is faded out quickly before the
                // new pair is set up.
                states[0].FadeOut(0.1f);
            }

            if (_prevAnim1 != animName1)
            {
                // The upper animation plays once on layer 1 and is limited to the bones under
                // markName.
                prevState1 = anim.animation.FadeIn(animName1, fadeTime, 1, 0, null, AnimationFadeOutMode.SameLayerAndGroup);
                prevState1.timeScale = timeScale1;
                prevState1.layer = 1;
                prevState1.AddBoneMask(markName);
            }
            else
            {
                // Same upper animation with other changed inputs: it is replayed and its time
                // restored, so it continues instead of restarting. Layer and mask must be set
                // again on the new state.
                var ct = prevState1 != null ? prevState1.currentTime : 0;
                prevState1 = anim.animation.Play(animName1, 1);
                prevState1.timeScale = timeScale1;
                prevState1.layer = 1;
                prevState1.AddBoneMask(markName);
                prevState1.currentTime = ct;
            }
            if (_prevAnim2 != animName2)
            {
                prevState0 = anim.animation.FadeIn(animName2, fadeTime, -1, 0, null, AnimationFadeOutMode.SameLayerAndGroup);
                prevState0.timeScale = timeScale2;
            }
            else
            {
                // Same idea for the lower loop: it keeps its playback position across the replay.
                var ct = prevState0.currentTime;
                prevState0 = anim.animation.Play(animName2, -1);
                prevState0.currentTime = ct;
                prevState0.timeScale = timeScale2;
            }
            _markName = markName;
            _prevAnim1 = animName1;
            _prevAnim2 = animName2;
        }
    }

    public virtual void SyncZ()
    {
        Vector3 localPos = transform.localPosition;
        // Copying y into z puts units lower on screen nearer the camera.
        localPos.z = localPos.y;
        transform.localPosition = localPos;
        // Scale shrinks with height: y 0 gives 1.0, y 3 gives 0.7, y -1 gives 1.1.
        var scale = (3.0f - localPos.y) * 0.3f / 3.0f + 0.7f;
        transform.localScale = Vector3.one * scale;
    }
    protected virtual void HandlerEvent(string type, EventObject eventObject)
    {
        if (type == EventObject.SOUND_EVENT)
        {
            string terrainName = null;
            // With no battle or a negative index, terrainName stays null and the key becomes "_"
            // plus the event name, which usually misses and falls through to the forest set.
            if (GBattle.instance != null && GBattle.instance._bgIdx >= 0)
            {
                terrainName = terrainNames[GBattle.instance._bgIdx];
            }
            string soundName = null;
            // For _bgIdx 1 the key is terrainNames[1] + "_" + the event name. On a miss, the first
            // terrain's entry is tried.
            MainData.allSeeds.soundDict.dict.TryGetValue(terrainName + "_" + eventObject.name, out soundName);
            if (soundName == null)
            {
                MainData.allSeeds.soundDict.dict.TryGetValue("森林" + "_" + eventObject.name, out soundName);
            }
            if (soundName != null)
            {
                GAudio.PlaySoundByName(soundName, transform.position, 1.0f);
            }
        }
    }

}
