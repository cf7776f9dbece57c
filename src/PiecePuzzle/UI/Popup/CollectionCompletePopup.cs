/*
 * Announces a finished collection category. On show it fills in the category name from GlobalValue
 * and the reward amount from CommonSetting, plays the completion sound, and then runs the base
 * animator show. Two public handlers start the particle burst and the coin count-up. HidePopup
 * clears and deactivates the particles before the base hide.
 */
using System.Collections;

using PiecePuzzle.Data;
using PiecePuzzle.Sdb;
using PiecePuzzle.Sound;
using PiecePuzzle.Structs;

using UnityEngine;
using UnityEngine.UI;

using RenneVio.Patterns;
using RenneVio.Sdb;

namespace PiecePuzzle.UI.Popup
{
    public class CollectionCompletePopup : AnimatorPopup
    {
        [SerializeField]
        private Text _categoryText = null;
        [SerializeField]
        private Text _rewardCoinText = null;
        [SerializeField]
        private Transform _coinEffectStartTrs = null;

        [SerializeField]
        private ParticleSystem _ps = null;

        /// <summary>
        /// Cached in PreInit and read by ShowPopup for the reward text, so PreInit must run before
        /// any show.
        /// </summary>
        private CommonSetting _commonSetting = null;

        public override void PreInit()
        {
            base.PreInit();

            _commonSetting = SdbManager.GetSdbOrNull<CommonSetting>();
        }

        public override IEnumerator ShowPopup(bool isShowCoinArea)
        {
            _categoryText.text = GlobalValue.completeCategory;
            _rewardCoinText.text = _commonSetting.categoryCompleteCoin.ToString();
            Singleton<SoundManager>.Instance.PlayEffect(EffectSound.CollectionComplete);
            yield return base.ShowPopup(isShowCoinArea);
        }

        public override IEnumerator HidePopup()
        {
            ClearParticle();
            _ps.gameObject.SetActive(false);
            yield return base.HidePopup();
        }

        public void OnStartedParticle()
        {
            _ps.gameObject.SetActive(true);

            // Clearing before Play restarts the burst from empty, so particles left over from an
            // earlier show do not carry into this one.
            ClearParticle();
            _ps.Play();
        }

        public void OnStartedCoinAnimation()
        {
            // The target defaults to the cached user coin total, and a positive
            // completeCategoryCoin replaces it. For example, a value of 0 keeps the cached total
            // as the count-up target.
            var toCoin = GameDataManager.userInfoCache.coin;
            if (GlobalValue.completeCategoryCoin > 0) toCoin = GlobalValue.completeCategoryCoin;

            Singleton<CoinArea>.Instance.ChangeCoinValueWithParticle(toCoin,
                _coinEffectStartTrs.position, GoodsChangeType.CountUp, 0.3f); 
        }

        private void ClearParticle()
        {
            // Clear removes the live particles and Stop halts emission, so nothing is left drawing
            // once the object is deactivated.
            _ps.Clear();
            _ps.Stop();
        }
    }
}
