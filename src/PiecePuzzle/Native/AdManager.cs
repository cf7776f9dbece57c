/*
 * Wraps the IronSource SDK for banners, interstitials and rewarded videos. InitAdManager
 * subscribes the SDK event handlers and, unless the user removed ads, starts loading a bottom
 * banner and an interstitial. Banner and interstitial showing is skipped before init or once ads
 * are removed. For rewarded videos, the rewarded event marks the reward and pays coins through
 * adListener, and the close event then runs at most one of the stored callbacks. The wanted banner
 * visibility is tracked apart from whether a banner has loaded, so a late load is shown or hidden
 * to match.
 */
using System.Collections;
using PiecePuzzle.Data;
using PiecePuzzle.Sdb;
using UnityEngine;
using RenneVio.Patterns;
using RenneVio.Sdb;

namespace PiecePuzzle.Native
{
    public class AdManager : Singleton<AdManager>
    {
        /// <summary>
        /// The listener exists as soon as the manager does, so handlers can subscribe to its events
        /// before InitAdManager runs.
        /// </summary>
        public AdListener adListener = new AdListener();

        public Transform centerTrs = null;

        /// <summary>
        /// Blocks a second rewarded video while one is open. The close event clears it.
        /// </summary>
        [HideInInspector] public bool isRewardVideoShown = false;
        public bool isRewarded = false;

        System.Action _interEndAction;

        System.Action _rewardSucess;
        System.Action _rewardFail;

        bool isLoadedBanner = false;
        bool isShownBanner = false;

        bool _isShowBannerDuringBackground = false;
        public bool IsShowBannerDuringBackground
        {
            get => _isShowBannerDuringBackground;
            // Any pending delayed show is cancelled first. True schedules ShowDelayBanner 0.1
            // seconds later, while false hides the banner at once. The flag also decides whether
            // OnApplicationPause hides and re-shows the banner.
            set
            {
                _isShowBannerDuringBackground = value;
                CancelInvoke(nameof(ShowDelayBanner));
                if (_isShowBannerDuringBackground) Invoke(nameof(ShowDelayBanner), 0.1f);
                else ShowBanner(false);
            }
        }

        public bool IsInit { get; private set; }

        Coroutine ChangeDelayCo = null;
        
        UserInfo _userInfo = null;

        public void InitAdManager()
        {
            adListener.coinUpTrs = centerTrs;
            _userInfo = GameDataManager.userInfoCache;

            IronSource.Agent.init("IRONSOURCE_APP_KEY", IronSourceAdUnits.REWARDED_VIDEO, IronSourceAdUnits.INTERSTITIAL, IronSourceAdUnits.BANNER);

            // DEBUGGING //
            if (SdbManager.GetSdbOrNull<CommonSetting>().isAdDebug)
            {
                IronSource.Agent.validateIntegration();
                IronSource.Agent.setAdaptersDebug(true);
            }
            
            IronSource.Agent.shouldTrackNetworkState(true);

            // Init listener
            IronSourceEvents.onInterstitialAdClosedEvent += InterstitialAdClosedEvent;
            IronSourceEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
            IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += RewardedVideoAvailabilityChangedEvent;
            IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
            IronSourceEvents.onBannerAdLoadedEvent += OnLoadedBannerEvent;

            // Load
            if (!_userInfo.isRemovedAd)
            {
                // Users who removed ads never start a banner or interstitial load here, while
                // rewarded video is still initialized for them.
                IronSource.Agent.loadBanner(IronSourceBannerSize.BANNER, IronSourceBannerPosition.BOTTOM);
                IronSource.Agent.loadInterstitial();
            }
            
            // IsInit is set last, so banner and interstitial calls made earlier return without
            // effect.
            IsInit = true;
        }

        /// <summary>
        /// Waits until the accumulated frame time exceeds delay, ending early as soon as the device
        /// reports no internet.
        /// </summary>
        IEnumerator ChangeDelay(float delay)
        {
            float currTime = 0f;
            while (currTime <= delay)
            {
                currTime += Time.deltaTime;

                if (Application.internetReachability == NetworkReachability.NotReachable) yield break;
                yield return null;
            }
        }

        /// <summary>
        /// Stops the given coroutine, if any, and starts the new routine. It returns the new
        /// handle, or null when startCo is null. Nulling stopCo changes only the local parameter,
        /// so the caller must store the returned handle.
        /// </summary>
        Coroutine RestartCo(Coroutine stopCo, IEnumerator startCo)
        {
            if (stopCo != null)
            {
                StopCoroutine(stopCo);
                stopCo = null;
            }

            if (startCo != null) return StartCoroutine(startCo);
            else return null;
        }

        #region Banner
        public void ShowBanner(bool isShow)
        {
            if (!IsInit) return;

            // Showing displays a loaded banner, or requests a load if none has loaded. Hiding
            // calls the SDK only once a banner has loaded. The wanted state is saved in every case
            // except a show refused because ads were removed.
            if (isShow)
            {
                if (_userInfo.isRemovedAd) return;
                if (isLoadedBanner) IronSource.Agent.displayBanner();
                else IronSource.Agent.loadBanner(IronSourceBannerSize.BANNER, IronSourceBannerPosition.BOTTOM);
            }
            else
            {
                if (isLoadedBanner) IronSource.Agent.hideBanner();
            }

            isShownBanner = isShow;
        }

        /// <summary>
        /// After a load, the banner is hidden or displayed according to the last wanted state, so a
        /// show requested before loading still takes effect.
        /// </summary>
        void OnLoadedBannerEvent()
        {
            Debug.Log("[MELMEMEX] BANNER LOADED!!!");
            isLoadedBanner = true;

            if (!isShownBanner) IronSource.Agent.hideBanner();
            else IronSource.Agent.displayBanner();
        }
        #endregion

        #region Inter
        public void ShowInterstitial(System.Action callBack = null, InterPlacement interPlacement = InterPlacement.DefaultInterstitial)
        {
            // When an interstitial cannot be shown, the callback still runs immediately, so
            // callers can continue their flow from it.
            if (!IsInit || _userInfo.isRemovedAd || IsCappedIntersitial(interPlacement))
            {
                callBack?.Invoke();
                return;
            }

            // A ready ad keeps the callback until the close event. Otherwise a new load is
            // requested and the callback runs right away.
            if (IronSource.Agent.isInterstitialReady())
            {
                _interEndAction = callBack;
                IronSource.Agent.showInterstitial(interPlacement.ToString());
            }
            else
            {
                IronSource.Agent.loadInterstitial();
                callBack?.Invoke();
            }
        }

        public bool IsCappedIntersitial(InterPlacement intersitialPlacement)
        {
            return IronSource.Agent.isInterstitialPlacementCapped(intersitialPlacement.ToString());
        }

        public void ShowInterstitial(System.DateTime oldTime, int intervalMin)
        {
            if (!IsInit) return;
            if (_userInfo.isRemovedAd) return;

            Debug.Log("TIME DIFF :" + (System.DateTime.Now - oldTime).TotalSeconds);
            // The default interstitial is shown only after intervalMin minutes. For example, 3
            // minutes requires at least 180 seconds since oldTime.
            int secs = intervalMin * 60;

            if ((System.DateTime.Now - oldTime).TotalSeconds >= secs)
                ShowInterstitial();
        }

        void InterstitialAdClosedEvent()
        {
            Debug.Log("[MELMEMEX] INTER_AD_CLOSE");
            // The stored callback runs once and is cleared. The next interstitial is then loaded
            // so one can be ready for a later request.
            if (_interEndAction != null)
            {
                _interEndAction();
                _interEndAction = null;
            }

            IronSource.Agent.loadInterstitial();
        }
        #endregion

        #region Reward
        public void ShowRewardVideo(RewardPlacement rewardPlacement,
            System.Action rewardSuccess, System.Action rewardFail)
        {
            // A capped placement, no available video or a video already open each return without
            // running either callback.
            if (IsCapped(rewardPlacement))
            {
                Debug.Log("[MELMEMEX] RewardVideo Capped!!, Placement: " + rewardPlacement);
                return;
            }

            if (!IronSource.Agent.isRewardedVideoAvailable())
            {
                Debug.Log("[MELMEMEX] RewardVideo Available Fail..");
                return;
            }

            if (isRewardVideoShown) return;

            // Null arguments leave any previously stored callbacks in place.
            if (rewardSuccess != null) _rewardSucess = rewardSuccess;
            if (rewardFail != null) _rewardFail = rewardFail;

            isRewardVideoShown = true;
            // isRewarded is reset here and set only by the SDK's rewarded event. Its value decides
            // which callback runs at close.
            isRewarded = false;

            IronSource.Agent.showRewardedVideo(rewardPlacement.ToString());
        }

        void RewardedVideoAvailabilityChangedEvent(bool available)
        {
            //Change the in-game rewarded video availability status according to 'available' value.
            //Enable/Disable the video button
            adListener.OnChangedRewardAvailablity?.Invoke(available);

            Debug.Log("[MELMEMEX] Reward_Ad_Can_Availablitiy : " + available);
        }

        void RewardedVideoAdClosedEvent()
        {
            // Success runs if the rewarded event set isRewarded, and failure runs otherwise. The
            // other callback is discarded so neither carries over to the next video.
            isRewardVideoShown = false;
            // run reward or fail
            if (isRewarded)
            {
                if (_rewardSucess != null)
                {
                    _rewardSucess();
                    _rewardSucess = null;
                }
                _rewardFail = null;
            }
            else
            {
                if (_rewardFail != null)
                {
                    _rewardFail();
                    _rewardFail = null;
                }
                _rewardSucess = null;
            }

            Debug.Log("[MELMEMEX] Reward_Ad_Close_Event");
        }

        /**
        * Invoked when the user completed the video and should be rewarded.
        * If using server-to-server callbacks you may ignore this events and wait for the callback from the ironSource server.
        * 
        * @param placement - the Placement user completed a video from which he should be rewarded
       */
        void RewardedVideoAdRewardedEvent(IronSourcePlacement placement)
        {
            Debug.Log("[MELMEMEX] Reward Event!: " + placement);
            isRewarded = true;
            string placementName = placement.getPlacementName();
            // SDK placement names must equal RewardPlacement member names or Enum.Parse throws.
            // Coins are credited here, apart from the success callback that runs on close.
            RewardPlacement rewardPlacement = (RewardPlacement)System.Enum.Parse(typeof(RewardPlacement), placementName);
            adListener.OnShowDoneRewardVideo(rewardPlacement);
        }

        public bool IsCapped(RewardPlacement rewardPlacement)
        {
            return IronSource.Agent.isRewardedVideoPlacementCapped(rewardPlacement.ToString());
        }

        public bool IsRewardedVideoReady(RewardPlacement rewardPlacement)
        {
            // Ready means a video is available and the placement is not capped. ShowRewardVideo
            // also refuses while another video is open.
            return IronSource.Agent.isRewardedVideoAvailable() && !IsCapped(rewardPlacement);
        }
        #endregion
        void OnApplicationPause(bool isPaused)
        {
            // The pause state is always forwarded to the SDK. With background banner handling on,
            // pausing hides the banner and resuming schedules a show after 0.5 seconds, replacing
            // any earlier pending show.
            IronSource.Agent.onApplicationPause(isPaused);

            if (IsShowBannerDuringBackground)
            {
                CancelInvoke(nameof(ShowDelayBanner));
                if (isPaused) ShowBanner(false);
                else Invoke(nameof(ShowDelayBanner), 0.5f);
            }
        }

        private void ShowDelayBanner()
        {
            // A banner already wanted shown is left alone, so repeated schedules do not call
            // ShowBanner again.
            if (isShownBanner) return;
            ShowBanner(true);
        }
    }
}
