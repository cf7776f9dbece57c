/*
 * Shows the user's coin count and animates changes to it. Every change goes through
 * RestartChangeRoutine, which stops any unfinished change, hides the flying coin and starts the
 * new routine, so at most one change runs at a time. ParticleRoutine moves the flying coin to the
 * coin icon and plays a sound, then runs ChangeValueRoutine. That routine counts the text up or
 * punches the icon, then finishes by setting the target value.
 */
using System.Collections;
using DG.Tweening;
using PiecePuzzle.Base;
using PiecePuzzle.Data;
using PiecePuzzle.Sound;
using PiecePuzzle.Structs;
using UnityEngine;
using UnityEngine.UI;
using RenneVio.Patterns;

namespace PiecePuzzle.UI
{
    /// <summary>
    /// 상단의 유저 보유 코인 표시
    /// </summary>
    public class CoinArea : Singleton<CoinArea>, IPreInit
    {
        [SerializeField] private Text _coinText = null;
        [SerializeField] private Transform _coinIcon = null;
        [SerializeField] private Transform _flyingCoin = null;

        private const float CountUpTime = 0.5f;
        private const float FlyingTime = 0.5f;

        private int _currCoin;
        private Coroutine _changeRoutine;

        public void PreInit()
        {
            _flyingCoin.gameObject.SetActive(false);
            // Starts from the cached coin total, with no animation.
            SetCoinText(GameDataManager.userInfoCache.coin);
        }

        public void SetCoinLastSibling()
        {
            transform.SetAsLastSibling();
        }

        public void ChangeCoinValue(int toCoin, GoodsChangeType type, float delay)
        {
            RestartChangeRoutine(ChangeValueRoutine(toCoin, type, delay));
        }

        public void ChangeCoinValueWithParticle(int toCoin, Vector3 fromWorldPos, GoodsChangeType type, float delay = 0f)
        {
            RestartChangeRoutine(ParticleRoutine(toCoin, fromWorldPos, type, delay));
        }

        private void RestartChangeRoutine(IEnumerator routine)
        {
            // An interrupted change leaves the text at its partial count, and the new count-up
            // starts from there.
            if (_changeRoutine != null)
            {
                StopCoroutine(_changeRoutine);
                // Stopping the coroutine does not stop its tween, so the flying coin's move is
                // killed and the coin hidden here.
                _flyingCoin.DOKill();
                _flyingCoin.gameObject.SetActive(false);
            }
            _changeRoutine = StartCoroutine(routine);
        }

        // 코인이 월드 위치에서 코인 아이콘으로 날아온 뒤 값이 바뀜
        private IEnumerator ParticleRoutine(int toCoin, Vector3 fromWorldPos, GoodsChangeType type, float delay)
        {
            if (delay > 0f)
            {
                yield return new WaitForSeconds(delay);
            }

            _flyingCoin.gameObject.SetActive(true);
            _flyingCoin.position = fromWorldPos;
            // Waits for the move to finish before touching the number, so the value changes when
            // the coin arrives.
            yield return _flyingCoin.DOMove(_coinIcon.position, FlyingTime).SetEase(Ease.InOutQuad).WaitForCompletion();
            _flyingCoin.gameObject.SetActive(false);

            Singleton<SoundManager>.Instance.PlayEffect(EffectSound.CoinCollect);
            // The delay was already waited above, so the nested change gets 0.
            yield return ChangeValueRoutine(toCoin, type, 0f);
        }

        private IEnumerator ChangeValueRoutine(int toCoin, GoodsChangeType type, float delay)
        {
            if (delay > 0f)
            {
                yield return new WaitForSeconds(delay);
            }

            switch (type)
            {
                case GoodsChangeType.CountUp:
                    // Example: from 100 to 150, at 0.25 s the text shows
                    // RoundToInt(Lerp(100,150,0.5)) = 125; Lerp clamps past 1, so the last frame
                    // never overshoots.
                    var fromCoin = _currCoin;
                    var currTime = 0f;
                    while (currTime < CountUpTime)
                    {
                        currTime += Time.deltaTime;
                        SetCoinText(Mathf.RoundToInt(Mathf.Lerp(fromCoin, toCoin, currTime / CountUpTime)));
                        yield return null;
                    }
                    break;
                case GoodsChangeType.OncePunchScale:
                    _coinIcon.DOKill();
                    // Resets the scale after killing the tween, so a repeated punch starts from
                    // normal size rather than from a mid-punch scale.
                    _coinIcon.localScale = Vector3.one;
                    _coinIcon.DOPunchScale(new Vector3(0.2f, 0.2f, 0.2f), 0.3f, 8, 0.5f);
                    break;
            }

            // Sets the exact target for every type, including any type the switch does not handle,
            // and marks no change as running.
            SetCoinText(toCoin);
            _changeRoutine = null;
        }

        private void SetCoinText(int coin)
        {
            // Keeping _currCoin in step with the text is what lets the next count-up start from
            // the displayed value.
            _currCoin = coin;
            _coinText.text = coin.ToString();
        }
    }
}
