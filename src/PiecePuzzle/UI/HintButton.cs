/*
 * Plays a scale punch every three seconds in an endless loop once StartAniRoutine is called.
 * StopAniRoutine ends the loop, kills any punch in progress and restores normal scale.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

namespace PiecePuzzle.UI
{
    /// <summary>
    /// 힌트 버튼: 플레이 중 주기적으로 통통 튀어 눈에 띄게 함
    /// </summary>
    public class HintButton : MP.Base.ButtonBase
    {
        private const float AniInterval = 3f;

        private Coroutine _aniRoutine;

        public void StartAniRoutine()
        {
            // Stopping first keeps a second call from running two loops at once.
            StopAniRoutine();
            _aniRoutine = StartCoroutine(AniRoutine());
        }

        public void StopAniRoutine()
        {
            if (_aniRoutine != null)
            {
                StopCoroutine(_aniRoutine);
                _aniRoutine = null;
            }
            transform.DOKill();
            transform.localScale = Vector3.one;
        }

        private IEnumerator AniRoutine()
        {
            while (true)
            {
                yield return new WaitForSeconds(AniInterval);
                yield return transform.DOPunchScale(new Vector3(0.15f, 0.15f, 0.15f), 0.5f, 8, 0.5f).WaitForCompletion();
            }
        }
    }
}
