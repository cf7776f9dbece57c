// Stand-in for DOTween (DG.Tweening): shortcut tweens on Transform, Image (module UI), AudioSource (module Audio) and DOKill.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        private static Tweener Make(object target, float duration, Func<Action<float>> begin) => DOTween.Add(new Tweener(target, duration, begin));

        private static float Lerp(float a, float b, float e) => a + (b - a) * e;

        /// <summary>
        /// No snapping flag in this stub. DOTween's move shortcuts take an optional one that rounds
        /// values to whole numbers.
        /// </summary>
        public static Tweener DOMove(this Transform t, Vector3 to, float duration) =>
            Make(t, duration, () => { var from = t.position; return e => t.position = Vector3.LerpUnclamped(from, to, e); });

        public static Tweener DOLocalMove(this Transform t, Vector3 to, float duration) =>
            Make(t, duration, () => { var from = t.localPosition; return e => t.localPosition = Vector3.LerpUnclamped(from, to, e); });

        public static Tweener DOLocalMoveX(this Transform t, float to, float duration) =>
            Make(t, duration, () =>
            {
                float from = t.localPosition.x;
                return e => { var p = t.localPosition; p.x = Lerp(from, to, e); t.localPosition = p; };
            });

        public static Tweener DOLocalMoveY(this Transform t, float to, float duration) =>
            Make(t, duration, () =>
            {
                float from = t.localPosition.y;
                return e => { var p = t.localPosition; p.y = Lerp(from, to, e); t.localPosition = p; };
            });

        public static Tweener DOScale(this Transform t, Vector3 to, float duration) =>
            Make(t, duration, () => { var from = t.localScale; return e => t.localScale = Vector3.LerpUnclamped(from, to, e); });

        public static Tweener DOScale(this Transform t, float to, float duration) => t.DOScale(new Vector3(to, to, to), duration);

        // 시작 스케일 주위로 감쇠 진동하고 시작 스케일로 돌아온다 (반대 방향은 elasticity 배)
        public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            int halfWaves = Math.Max(1, (int)(vibrato * duration));
            var tween = Make(t, duration, () =>
            {
                var from = t.localScale;
                return p =>
                {
                    float s = (float)Math.Sin(Math.PI * halfWaves * p);
                    if (s < 0f) s *= Mathf.Clamp01(elasticity);
                    t.localScale = from + punch * (s * (1f - p));
                };
            });
            tween.ease = Ease.Linear;
            return tween;
        }

        public static Tweener DOFade(this Image img, float to, float duration) =>
            Make(img, duration, () =>
            {
                float from = img.color.a;
                return e => { var c = img.color; c.a = Lerp(from, to, e); img.color = c; };
            });

        public static Tweener DOFade(this CanvasGroup group, float to, float duration) =>
            Make(group, duration, () => { float from = group.alpha; return e => group.alpha = Lerp(from, to, e); });

        public static Tweener DOPitch(this AudioSource src, float to, float duration) =>
            Make(src, duration, () => { float from = src.pitch; return e => src.pitch = Lerp(from, to, e); });

        /// <summary>
        /// No complete flag here. DOTween's DOKill can first jump the killed tweens to their end
        /// values.
        /// </summary>
        public static int DOKill(this Component target) => DOTween.Kill(target);
    }
}
