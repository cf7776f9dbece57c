// Stand-in for DOTween (DG.Tweening): Tween/Tweener, eases, loop types and the per-frame advance of one tween.
using System;
using System.Collections;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only six eases exist in this stub. DOTween's Ease enum has many more, such as sine, elastic
    /// and bounce curves.
    /// </summary>
    public enum Ease { Linear, InOutCubic, OutBack, OutExpo, InOutQuad, OutQuad }

    /// <summary>
    /// DOTween also has LoopType.Incremental, which this stub lacks.
    /// </summary>
    public enum LoopType { Restart, Yoyo }

    public abstract class Tween
    {
        internal const float DefaultOvershoot = 1.70158f;
        internal object target;
        internal float duration, delay, overshoot = DefaultOvershoot;
        internal Ease ease = Ease.OutQuad;
        internal int loops = 1;
        internal LoopType loopType;
        internal TweenCallback onComplete;
        internal bool active = true, complete;
        private bool _started;
        private float _elapsed, _delayElapsed;
        private int _completedLoops;

        // 시작값을 잡고(딜레이 후), 진행도(ease 적용)를 값에 반영
        internal abstract void Begin();
        internal abstract void Apply(float easedProgress);

        internal void Advance(float dt)
        {
            if (!_started)
            {
                _delayElapsed += dt;
                if (_delayElapsed < delay) return;
                dt = _delayElapsed - delay;
                _started = true;
                Begin();
            }
            _elapsed += dt;
            while (duration <= 0f || _elapsed >= duration)
            {
                _completedLoops++;
                if (duration <= 0f || (loops >= 0 && _completedLoops >= Math.Max(1, loops)))
                {
                    bool backward = loopType == LoopType.Yoyo && (_completedLoops - 1) % 2 == 1;
                    Apply(Evaluate(backward ? 0f : 1f));
                    complete = true;
                    active = false;
                    onComplete?.Invoke();
                    return;
                }
                _elapsed -= duration;
            }
            float p = _elapsed / duration;
            Apply(Evaluate(loopType == LoopType.Yoyo && _completedLoops % 2 == 1 ? 1f - p : p));
        }

        private float Evaluate(float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InOutCubic: return t < 0.5f ? 4f * t * t * t : 1f + 4f * (t - 1f) * (t - 1f) * (t - 1f);
                case Ease.OutBack: { float u = t - 1f; return u * u * ((overshoot + 1f) * u + overshoot) + 1f; }
                case Ease.OutExpo: return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
                default: return t * (2f - t); // OutQuad
            }
        }
    }

    public sealed class Tweener : Tween
    {
        private readonly Func<Action<float>> _begin;
        private Action<float> _apply;

        // begin: 시작 시 현재값을 잡아 진행도 → 값 설정 함수를 돌려준다
        internal Tweener(object target, float duration, Func<Action<float>> begin)
        {
            this.target = target;
            this.duration = duration;
            _begin = begin;
        }

        internal override void Begin() => _apply = _begin();
        internal override void Apply(float easedProgress) => _apply(easedProgress);
    }

    // yield 하면 트윈이 살아 있고 끝나지 않은 동안 기다린다
    internal sealed class WaitForTweenCompletion : YieldInstruction, IEnumerator
    {
        private readonly Tween _tween;
        internal WaitForTweenCompletion(Tween tween) { _tween = tween; }
        public object Current => null;
        public bool MoveNext() => _tween.active && !_tween.complete;
        public void Reset() { }
    }
}
