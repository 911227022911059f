// Stand-in for DOTween (DG.Tweening): the tween engine (tweens, sequences, settings, eases) run on the stand-in frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    /// <summary>
    /// This stub has only Restart and Yoyo. DOTween also has Incremental, which is not available
    /// here.
    /// </summary>
    public enum LoopType { Restart, Yoyo }
    /// <summary>
    /// This stub has only Fast. DOTween also has FastBeyond360, WorldAxisAdd and LocalAxisAdd.
    /// </summary>
    public enum RotateMode { Fast }
    /// <summary>The eases the scripts name, the default (OutQuad) and the sequences' (Linear).</summary>
    public enum Ease
    {
        Linear, InQuad, OutQuad, OutQuint, OutExpo
    }

    public static class DOTween
    {
        static readonly List<Tween> active = new List<Tween>();

        static DOTween()
        {
            // Tweens advance in the late tick in this stub, whereas DOTween's default update type
            // advances them in Update.
            EngineLoop.onLateTick += LateTick;
            EngineLoop.onReset += () => active.Clear();
        }

        internal static void Add(Tween t) { active.Add(t); }
        internal static void Remove(Tween t) { active.Remove(t); }

        public static Sequence Sequence() { return new Sequence(); }

        public static Core.TweenerCore<float, float, Plugins.Options.FloatOptions> To(Core.DOGetter<float> getter, Core.DOSetter<float> setter, float endValue, float duration)
        {
            return new Core.TweenerCore<float, float, Plugins.Options.FloatOptions>(null, getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t);
        }

        // Advances every live, playing tween by this frame's scaled (or unscaled) time.
        static void LateTick()
        {
            foreach (var t in active.ToArray())
            {
                if (t.killed || !t.isPlaying || t.completed) continue;
                if (t.TargetGone()) { t.killed = true; Remove(t); continue; }
                t.elapsed += t.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime;
                try { t.Goto(t.elapsed); }
                catch (Exception e) { Debug.LogException(e); t.Kill(); continue; }
                if (t.completed && t.autoKill) t.Kill();
            }
        }
    }

    public abstract class Tween
    {
        internal object target;
        internal float delay, duration, elapsed;
        internal int loops = 1, lastLoop = -1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool isIndependentUpdate, autoKill = true, isPlaying = true, started, completed, killed;
        internal TweenCallback onComplete;

        protected Tween() { DOTween.Add(this); }

        protected abstract void Startup();
        protected abstract void Apply(float position, int loop);

        internal bool TargetGone() { return target is UnityEngine.Object o && o == null; }

        // Puts the tween at `time` seconds after its start (delay included); the first time past the
        // delay it reads its start value; fires OnComplete once all loops are done.
        internal void Goto(float time)
        {
            float p = time - delay;
            if (p < 0 || TargetGone()) return;
            if (!started) { started = true; Startup(); }
            bool done = loops >= 0 && p >= duration * loops;
            int loop = 0; float pos = 0;
            if (done) { loop = loops - 1; pos = duration; }
            else if (duration > 0) { loop = (int)(p / duration); pos = p - loop * duration; }
            Apply(pos, loop);
            lastLoop = loop;
            if (done && !completed) { completed = true; if (onComplete != null) onComplete(); }
        }

        internal void Rewind()
        {
            if (started && !TargetGone()) Apply(0, 0);
            elapsed = 0; lastLoop = -1; completed = false;
        }

        protected float Eased(float pos, int loop)
        {
            float t = duration > 0 ? pos / duration : 1;
            if (loopType == LoopType.Yoyo && loop % 2 == 1) t = 1 - t;
            return EaseManager.Evaluate(ease, t);
        }
    }

    public abstract class Tweener : Tween { }

    public sealed class Sequence : Tween
    {
        readonly List<Tween> children = new List<Tween>();
        readonly List<float> starts = new List<float>();

        internal Sequence() { ease = Ease.Linear; }

        internal void Append(Tween t)
        {
            DOTween.Remove(t);
            starts.Add(duration);
            children.Add(t);
            duration += t.delay + t.duration * Math.Max(t.loops, 1);
        }

        protected override void Startup() { }

        protected override void Apply(float pos, int loop)
        {
            float sp = loopType == LoopType.Yoyo && loop % 2 == 1 ? duration - pos : pos;
            bool wrap = loopType == LoopType.Restart && lastLoop >= 0 && loop != lastLoop;
            for (int i = children.Count - 1; i >= 0; i--)
                if (children[i].started && (wrap || sp < starts[i])) children[i].Rewind();
            for (int i = 0; i < children.Count; i++)
                if (sp >= starts[i]) children[i].Goto(sp - starts[i]);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.isIndependentUpdate = isIndependentUpdate; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween { t.autoKill = autoKillOnCompletion; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops < 0 ? -1 : Math.Max(loops, 1);
            t.loopType = loopType;
            return t;
        }

    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t.killed) return;
            if (complete && t.loops >= 0) t.Goto(t.delay + t.duration * t.loops);
            t.killed = true;
            DOTween.Remove(t);
        }

        public static void Play(this Tween t) { t.isPlaying = true; }
        public static void Pause(this Tween t) { t.isPlaying = false; }

        public static void Restart(this Tween t)
        {
            if (t.killed) return;
            t.Rewind();
            t.isPlaying = true;
        }
    }

    static class EaseManager
    {
        public static float Evaluate(Ease e, float t)
        {
            switch (e)
            {
                case Ease.Linear: return t;
                case Ease.InQuad: return Pow(t, 2);
                case Ease.OutQuad: return 1 - Pow(1 - t, 2);
                case Ease.OutQuint: return 1 - Pow(1 - t, 5);
                case Ease.OutExpo: return t >= 1 ? 1 : 1 - Pow(2, -10 * t);
            }
            return t;
        }

        static float Pow(float a, float b) { return (float)Math.Pow(a, b); }
    }
}
