// Stand-in for DOTween (DG.Tweening): the static DOTween class (Kill by target, KillAll) and the hidden driver that advances tweens.
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        private static readonly List<Tween> _tweens = new List<Tween>();
        private static DOTweenComponent _driver;

        internal static T Add<T>(T tween) where T : Tween
        {
            if (_driver == null)
            {
                var go = new GameObject("[DOTween]");
                _driver = go.AddComponent<DOTweenComponent>();
                Object.DontDestroyOnLoad(go);
            }
            _tweens.Add(tween);
            return tween;
        }

        /// <summary>
        /// This stub compares only the target. DOTween's Kill also matches tweens by id and can
        /// complete them first through its complete flag.
        /// </summary>
        public static int Kill(object target)
        {
            int count = 0;
            foreach (var t in _tweens)
            {
                if (t.active && Equals(t.target, target))
                {
                    t.active = false;
                    count++;
                }
            }
            _tweens.RemoveAll(t => !t.active);
            return count;
        }

        // 호스트의 리셋용: 모든 트윈과 드라이버를 버린다 (다음 트윈이 새 드라이버를 만든다)
        public static void KillAll()
        {
            foreach (var t in _tweens) t.active = false;
            _tweens.Clear();
            if (_driver) Object.DestroyImmediate(_driver.gameObject);
            _driver = null;
        }

        internal static void Update(float dt)
        {
            foreach (var t in _tweens.ToArray())
            {
                if (!t.active) continue;
                // 타깃이 파괴된 트윈은 조용히 제거
                if (t.target is Object o && o == null) t.active = false;
                else t.Advance(dt);
            }
            _tweens.RemoveAll(t => !t.active);
        }
    }
}

namespace DG.Tweening.Core
{
    public class DOTweenComponent : MonoBehaviour
    {
        private void Update() => DOTween.Update(Time.deltaTime);
    }
}
