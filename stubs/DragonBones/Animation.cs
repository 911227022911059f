// Stand-in for the DragonBones runtime (DragonBones): animation playback without poses. States
// advance on the frame loop by Time.deltaTime x animation.timeScale x state.timeScale and send
// START, FRAME_EVENT / SOUND_EVENT, LOOP_COMPLETE, COMPLETE and the fade events to the listeners.
using System.Collections.Generic;

namespace DragonBones
{
    public class EventObject
    {
        public const string START = "start";
        public const string LOOP_COMPLETE = "loopComplete";
        public const string COMPLETE = "complete";
        public const string FADE_IN = "fadeIn";
        public const string FADE_IN_COMPLETE = "fadeInComplete";
        public const string FADE_OUT = "fadeOut";
        public const string FADE_OUT_COMPLETE = "fadeOutComplete";
        public const string FRAME_EVENT = "frameEvent";
        public const string SOUND_EVENT = "soundEvent";

        /// <summary>The frame or sound event's name (null for the other types).</summary>
        public string name;
        public AnimationState animationState;
    }

    public class Animation
    {
        public float timeScale = 1;
        readonly Armature _armature;
        readonly Dictionary<string, AnimationData> _data = new Dictionary<string, AnimationData>();
        readonly List<AnimationState> _states = new List<AnimationState>();
        AnimationState _last;

        internal Animation(Armature armature, List<AnimationData> data)
        {
            _armature = armature;
            foreach (var d in data) _data[d.name] = d;
        }

        public string lastAnimationName { get { return _last != null ? _last.name : null; } }

        /// <summary>Replaces the states of layer 0 (and any state of the same animation); null when the data lacks the animation.</summary>
        public AnimationState Play(string animationName, int playTimes = -1)
        {
            if (animationName == null || !_data.ContainsKey(animationName)) return null;
            foreach (var s in _states.ToArray())
                if (s.layer == 0 || s.name == animationName) s.Remove();
            return Add(animationName, playTimes, 0, null, 0);
        }

        /// <summary>Fades out the states fadeOutMode picks over fadeInTime and fades the animation in; null when the data lacks it.</summary>
        public AnimationState FadeIn(string animationName, float fadeInTime = -1, int playTimes = -1, int layer = 0, string group = null, AnimationFadeOutMode fadeOutMode = AnimationFadeOutMode.SameLayerAndGroup)
        {
            if (animationName == null || !_data.ContainsKey(animationName)) return null;
            // A negative fadeInTime becomes 0, so there is no fade in this stub, whereas the
            // DragonBones runtime reads -1 as the fade-in time stored in the animation data.
            if (fadeInTime < 0) fadeInTime = 0;
            foreach (var s in _states.ToArray())
            {
                bool pick = fadeOutMode == AnimationFadeOutMode.All || fadeOutMode == AnimationFadeOutMode.Single
                    || fadeOutMode == AnimationFadeOutMode.SameLayer && s.layer == layer
                    || fadeOutMode == AnimationFadeOutMode.SameGroup && s.group == group
                    || fadeOutMode == AnimationFadeOutMode.SameLayerAndGroup && s.layer == layer && s.group == group;
                if (!pick) continue;
                if (fadeOutMode == AnimationFadeOutMode.Single) s.Remove(); else s.FadeOut(fadeInTime);
            }
            return Add(animationName, playTimes, layer, group, fadeInTime);
        }

        AnimationState Add(string animationName, int playTimes, int layer, string group, float fadeInTime)
        {
            var d = _data[animationName];
            var s = new AnimationState(this, d, playTimes < 0 ? d.playTimes : playTimes, layer, group, fadeInTime);
            _states.Add(s);
            _last = s;
            return s;
        }

        /// <summary>The live states in creation order, fading-out ones included.</summary>
        public List<AnimationState> GetStates()
        {
            return _states;
        }

        internal void AdvanceTime(float passedTime)
        {
            passedTime *= timeScale;
            foreach (var s in _states.ToArray())
                if (!s.removed) s.Advance(passedTime);
        }

        internal void RemoveState(AnimationState s)
        {
            _states.Remove(s);
        }

        internal void Dispatch(string type, AnimationState state, string name = null)
        {
            var proxy = _armature.proxy;
            if (proxy == null || !proxy.HasDBEventListener(type)) return;
            proxy.DispatchDBEvent(type, new EventObject { name = name, animationState = state });
        }
    }

    public class AnimationState
    {
        public float timeScale = 1;
        public int layer;
        public string group;
        /// <summary>0 loops forever.</summary>
        public int playTimes;
        readonly Animation _animation;
        readonly AnimationData _data;
        readonly List<string> _boneMask = new List<string>();
        int _loop;
        float _time;
        bool _started, _completed, _fadingOut, _fadeEventSent;
        float _fadeInTime, _fadeOutTime, _fadeTime;
        int _seeks;
        internal bool removed;

        internal AnimationState(Animation animation, AnimationData data, int playTimes, int layer, string group, float fadeInTime)
        {
            _animation = animation;
            _data = data;
            this.playTimes = playTimes;
            this.layer = layer;
            this.group = group;
            _fadeInTime = fadeInTime;
        }

        public string name { get { return _data.name; } }
        public bool isPlaying { get { return !_completed && !_fadingOut && !removed; } }

        /// <summary>The time within the current loop; setting it seeks (no events for the skipped part) and lets a completed state play on.</summary>
        public float currentTime
        {
            get { return _time; }
            set
            {
                _time = value < 0 ? 0 : value > _data.duration ? _data.duration : value;
                _completed = false;
                _seeks++;
            }
        }

        /// <summary>
        /// The recursive argument is ignored, and the bone name is only kept in _boneMask, which
        /// nothing here reads. The DragonBones runtime also adds the bone's child bones when
        /// recursive is true, and lets the state drive only the masked bones.
        /// </summary>
        public void AddBoneMask(string boneName, bool recursive = true)
        {
            if (!_boneMask.Contains(boneName)) _boneMask.Add(boneName);
        }

        /// <summary>
        /// The pausePlayhead argument is ignored. A fading-out state's time never moves here, since
        /// Advance returns before playing it. The DragonBones runtime keeps the playhead running
        /// through the fade when pausePlayhead is false.
        /// </summary>
        public void FadeOut(float fadeOutTime, bool pausePlayhead = true)
        {
            if (_fadingOut || removed) return;
            _fadingOut = true;
            _fadeEventSent = false;
            _fadeOutTime = fadeOutTime < 0 ? 0 : fadeOutTime;
            _fadeTime = 0;
        }

        internal void Remove()
        {
            removed = true;
            _animation.RemoveState(this);
        }

        internal void Advance(float passedTime)
        {
            if (_fadingOut)
            {
                if (!_fadeEventSent) { _fadeEventSent = true; _animation.Dispatch(EventObject.FADE_OUT, this); }
                _fadeTime += passedTime;
                if (_fadeTime >= _fadeOutTime && !removed)
                {
                    Remove();
                    _animation.Dispatch(EventObject.FADE_OUT_COMPLETE, this);
                }
                return;
            }
            if (!_started)
            {
                _started = true;
                _animation.Dispatch(EventObject.START, this);
                if (_fadeInTime > 0) _animation.Dispatch(EventObject.FADE_IN, this);
                if (!isPlaying) return;
            }
            else if (_fadeInTime > 0)
            {
                _fadeTime += passedTime;
                if (_fadeTime >= _fadeInTime) { _fadeInTime = 0; _fadeTime = 0; _animation.Dispatch(EventObject.FADE_IN_COMPLETE, this); }
            }
            if (!isPlaying) return;
            float left = passedTime * timeScale;
            float duration = _data.duration;
            while (left > 0 || duration <= 0)
            {
                // Events strictly after the previous time (or at 0 when a loop starts) up to the new time.
                float from = _time, to;
                if (_time + left < duration) { to = _time + left; left = 0; }
                else { to = duration; left -= duration - _time; }
                _time = to;
                int seeks = _seeks;
                foreach (var e in _data.events)
                {
                    if (e.time > to || e.time < from || e.time == from && from > 0) continue;
                    _animation.Dispatch(e.sound ? EventObject.SOUND_EVENT : EventObject.FRAME_EVENT, this, e.name);
                    if (seeks != _seeks || !isPlaying) return;
                    if (timeScale == 0) { _time = e.time; return; }
                }
                if (_time < duration) return;
                _loop++;
                if (playTimes > 0 && _loop >= playTimes)
                {
                    _loop = playTimes - 1;
                    _completed = true;
                    _animation.Dispatch(EventObject.LOOP_COMPLETE, this);
                    if (seeks == _seeks) _animation.Dispatch(EventObject.COMPLETE, this);
                    return;
                }
                _time = 0;
                _animation.Dispatch(EventObject.LOOP_COMPLETE, this);
                if (seeks != _seeks || !isPlaying || duration <= 0) return;
            }
        }
    }
}
