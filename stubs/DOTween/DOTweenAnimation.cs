// Stand-in for DOTween (DG.Tweening): the DOTweenAnimation component, a tween set up in the inspector on its own transform or graphic.
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

namespace DG.Tweening
{
    public class DOTweenAnimation : MonoBehaviour
    {
        public DOTweenAnimationType animationType;
        public float duration = 1;
        public float delay;
        public Ease easeType = Ease.OutQuad;
        public int loops = 1;
        public LoopType loopType;
        public bool isIndependentUpdate;
        public bool autoPlay = true;
        public bool autoKill = true;
        public Vector3 endValueV3;
        public float endValueFloat;
        public Color endValueColor = new Color(1, 1, 1, 1);
        public Tween tween;

        void Awake()
        {
            tween = CreateTween();
            if (tween == null) return;
            tween.SetDelay(delay).SetEase(easeType).SetLoops(loops, loopType).SetUpdate(isIndependentUpdate).SetAutoKill(autoKill);
            if (!autoPlay) tween.Pause();
        }

        void OnDestroy()
        {
            if (tween != null) tween.Kill();
        }

        Tween CreateTween()
        {
            var t = transform;
            switch (animationType)
            {
                case DOTweenAnimationType.Move:
                    return new TweenerCore<Vector3, Vector3, VectorOptions>(t, () => t.position, v => t.position = v, endValueV3, duration, ShortcutExtensions.Lerp);
                case DOTweenAnimationType.LocalMove:
                    return new TweenerCore<Vector3, Vector3, VectorOptions>(t, () => t.localPosition, v => t.localPosition = v, endValueV3, duration, ShortcutExtensions.Lerp);
                case DOTweenAnimationType.LocalRotate:
                    return t.DOLocalRotate(endValueV3, duration);
                case DOTweenAnimationType.Scale:
                    return new TweenerCore<Vector3, Vector3, VectorOptions>(t, () => t.localScale, v => t.localScale = v, endValueV3, duration, ShortcutExtensions.Lerp);
                case DOTweenAnimationType.Color:
                    var g = GetComponent<Graphic>();
                    return g != null ? g.DOColor(endValueColor, duration) : null;
                case DOTweenAnimationType.Fade:
                    var gf = GetComponent<Graphic>();
                    if (gf != null) return gf.DOFade(endValueFloat, duration);
                    var cg = GetComponent<CanvasGroup>();
                    return cg != null ? cg.DOFade(endValueFloat, duration) : null;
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
