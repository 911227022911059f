// Stand-in for DOTween (DG.Tweening.Core, DG.Tweening.Plugins.Options): the typed tweener, its getter/setter delegates and plugin option tags.
using System;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public enum DOTweenAnimationType { None, Scale }

    // Reads its start value through the getter when it starts, then writes lerp(start, end, eased t)
    // through the setter every update.
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        public T1 startValue;
        public T2 endValue;
        public DOGetter<T1> getter;
        public DOSetter<T1> setter;
        readonly Func<T1, T2, float, T1> lerp;

        internal TweenerCore(object target, DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration, Func<T1, T2, float, T1> lerp)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.lerp = lerp;
        }

        protected override void Startup() { startValue = getter(); }
        protected override void Apply(float position, int loop) { setter(lerp(startValue, endValue, Eased(position, loop))); }
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions { }
    public struct VectorOptions { }
    public struct ColorOptions { }
    public struct QuaternionOptions { }
    public struct NoOptions { }
}
