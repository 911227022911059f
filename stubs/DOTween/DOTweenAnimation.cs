// Stand-in for DOTween (DG.Tweening): the DOTweenAnimation component, a tween set up in the inspector on its own transform's scale.
using UnityEngine;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

namespace DG.Tweening
{
    public class DOTweenAnimation : MonoBehaviour
    {
        public DOTweenAnimationType animationType;
        public float duration = 1;
        public bool autoPlay = true;
        public bool autoKill = true;
        public Vector3 endValueV3;
        public Tween tween;

        void Awake()
        {
            tween = CreateTween();
            if (tween == null) return;
            tween.SetAutoKill(autoKill);
            if (!autoPlay) tween.Pause();
        }

        void OnDestroy()
        {
            if (tween != null) tween.Kill();
        }

        Tween CreateTween()
        {
            var t = transform;
            // Only the Scale type builds a tween here, and any other animationType leaves tween
            // null. DOTween's component also builds move, rotate, colour and fade tweens.
            switch (animationType)
            {
                case DOTweenAnimationType.Scale:
                    return new TweenerCore<Vector3, Vector3, VectorOptions>(t, () => t.localScale, v => t.localScale = v, endValueV3, duration, ShortcutExtensions.Lerp);
            }
            return null;
        }

        public void DOPlay()
        {
            if (tween != null) tween.Play();
        }

        public void DORestart()
        {
            if (tween != null) tween.Restart();
        }
    }
}
