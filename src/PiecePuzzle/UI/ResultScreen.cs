/*
 * Runs the screen shown after a level ends. ShowWill resets the leave flags and shows the earned
 * coins, and ShowDone flies the coins to the coin area when any were earned. Next or back sets
 * _isLeaving, so repeated presses and presses during a screen switch are ignored. Next may first
 * show an interstitial ad, gated by a start level and per-stage intervals. LeaveResult then opens
 * the next level, or after the stage's last level goes to stage select, with a clear popup on a
 * first clear.
 */
using System.Collections;
using PiecePuzzle.Data;
using PiecePuzzle.Logic;
using PiecePuzzle.Native;
using PiecePuzzle.Sdb;
using PiecePuzzle.Sound;
using PiecePuzzle.Structs;
using PiecePuzzle.UI.Popup;
using UnityEngine;
using UnityEngine.UI;
using RenneVio.Patterns;
using RenneVio.Sdb;

namespace PiecePuzzle.UI
{
    /// <summary>
    /// 레벨 클리어 결과 화면: 얻은 코인과 결과 배너 하나를 보여주고 다음 레벨로 넘어감
    /// </summary>
    public class ResultScreen : ScreenBase
    {
        [SerializeField] private Text _getCoinText = null;
        [SerializeField] private ResultBannerArea _resultBannerArea = null;

        public ButtonPressType pressedButtonType = ButtonPressType.NotPressed;
        /// <summary>
        /// Public so other code can skip the ad for one result; ShowWill sets it back to true.
        /// </summary>
        public bool willShowInter = true;

        private CommonSetting _commonSetting;
        private StageSetting _stageSetting;

        // 마지막 전면 광고 이후 본 결과 수
        private int _resultCountAfterInter;
        private bool _isLeaving;

        public override void PreInit()
        {
            base.PreInit();
            _commonSetting = SdbManager.GetSdbOrNull<CommonSetting>();
            _stageSetting = SdbManager.GetSdbOrNull<StageSetting>();
            _resultBannerArea.PreInit();
        }

        public override void ShowWill()
        {
            base.ShowWill();
            pressedButtonType = ButtonPressType.NotPressed;
            willShowInter = true;
            _isLeaving = false;

            _getCoinText.text = "+" + GlobalValue.currLevelGetCoins;
            _resultBannerArea.InitResultBannerArea();
            Singleton<SoundManager>.Instance.PlayEffect(EffectSound.GameResult);
        }

        public override void ShowDone()
        {
            base.ShowDone();
            _resultBannerArea.ShowResultBannerArea();

            if (GlobalValue.currLevelGetCoins > 0)
            {
                // After 0.2 s the coin flies from the earned-coin text to the icon, then the count
                // runs from the displayed value to the cached total.
                Singleton<CoinArea>.Instance.ChangeCoinValueWithParticle(GameDataManager.userInfoCache.coin,
                    _getCoinText.transform.position, GoodsChangeType.CountUp, 0.2f);
            }
        }

        public override void DismissWill()
        {
            base.DismissWill();
            _resultBannerArea.HideAll();
        }

        public override void OnPressedBackKey()
        {
            // Ignored while leaving or during a switch, so one press cannot start two screen
            // changes.
            if (_isLeaving || Singleton<GameScreenManager>.Instance.IsTransition)
            {
                return;
            }

            _isLeaving = true;
            Singleton<IngameController>.Instance.GameFsm.ChangeState(GameState.None);
            Singleton<GameScreenManager>.Instance.ChangeScreen(ScreenType.SelectLevel, 0.1f);
        }

        public void OnPrssedNextButton()
        {
            // 이미 넘어가는 중
            if (_isLeaving || Singleton<GameScreenManager>.Instance.IsTransition)
            {
                return;
            }

            // Set before the ad, so presses during the ad are ignored; LeaveResult is passed to
            // the ad call to continue afterwards.
            _isLeaving = true;
            if (willShowInter && IsInterTime())
            {
                Singleton<AdManager>.Instance.ShowInterstitial(LeaveResult);
            }
            else
            {
                LeaveResult();
            }
        }

        private bool IsInterTime()
        {
            var sl = GlobalValue.selectSL;
            // Written with <= because StageLevel defines no < operator; this passes when the
            // current level is at or after interStartLevel.
            if (!(_commonSetting.interStartLevel <= sl))
            {
                return false;
            }

            // 스테이지 구간별 간격, 없으면 기본 간격
            var interval = _commonSetting.interInterval;
            // Later matching entries overwrite earlier ones: with entries starting at stages 3 and
            // 5, stage 6 uses the second entry's interval.
            foreach (var info in _commonSetting.interIntervalStages)
            {
                if (sl.stageIdx >= info.intervalStartCount)
                {
                    interval = info.interval;
                }
            }

            // The counter rises only here, so results before the start level or with willShowInter
            // false are not counted; with interval 3 the ad shows on every third counted result,
            // and an interval of 0 or less shows none.
            if (interval <= 0 || ++_resultCountAfterInter < interval)
            {
                return false;
            }

            _resultCountAfterInter = 0;
            return true;
        }

        private void LeaveResult()
        {
            Singleton<IngameController>.Instance.GameFsm.ChangeState(GameState.None);

            var sl = GlobalValue.selectSL;
            // Example: in a stage of 10 levels, index 8 advances to 9, but index 9 is the last and
            // goes to stage clear.
            if (sl.levelIdx + 1 < _stageSetting.allStageList[sl.stageIdx].Count)
            {
                // Changes the static field itself, because sl is a copy of the struct.
                GlobalValue.selectSL.levelIdx++;
                var nextScreen = _stageSetting.IsSpecialStage(GlobalValue.selectSL) ? ScreenType.SpecialNoti : ScreenType.Ingame;
                Singleton<GameScreenManager>.Instance.ChangeScreen(nextScreen);
            }
            else
            {
                StartCoroutine(StageClearRoutine(GlobalValue.isUserLastStage));
            }
        }

        // 스테이지의 마지막 레벨: 스테이지 선택 화면으로 가서 (처음 깬 경우) 다음 스테이지 팝업
        private IEnumerator StageClearRoutine(bool isFirstClear)
        {
            Singleton<GameScreenManager>.Instance.ChangeScreen(ScreenType.SelectStage);
            // The popup waits until the stage-select switch is done, so it opens over the shown
            // screen.
            yield return new WaitWhile(() => Singleton<GameScreenManager>.Instance.IsTransition);

            if (isFirstClear)
            {
                Singleton<PopupManager>.Instance.ShowPopup(PopupType.StageClearPopup);
            }
        }
    }
}
