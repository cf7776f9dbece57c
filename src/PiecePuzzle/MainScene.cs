/*
 * Boots the app in two stages. A static hook that runs before the first scene loads sets input,
 * logging and frame rate, loads settings and user data, and starts game services. The scene object
 * then sets the camera and starts Facebook, push notifications, billing, ads and cross-promotion.
 * Finally it pre-initializes the managers and opens the stage select screen. Later steps read the
 * settings and user data that the static stage loads.
 */
using MP.BoomThrow.Native;
using PiecePuzzle.Data;
using PiecePuzzle.Effect;
using PiecePuzzle.Logic;
using PiecePuzzle.Native;
using PiecePuzzle.Sdb;
using PiecePuzzle.Sound;
using PiecePuzzle.Structs;
using PiecePuzzle.UI.Popup;
using PiecePuzzle.UI;
using UnityEngine;
using RenneVio.Patterns;
using RenneVio.Sdb;
using RenneVio.Util;

namespace PiecePuzzle
{
    public class MainScene : MonoBehaviour
    {

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        static void PreSetting()
        {
            Input.multiTouchEnabled = false;

            // Unity logging is switched off globally, so Debug.Log calls produce no output.
            Debug.unityLogger.logEnabled = false;
            Application.targetFrameRate = 60;

            // BASIC SDB 
            SdbManager.InitSdbManager();
            // SdbManager must be initialized before GetSdbOrNull is called. The test-mode flag is
            // copied into a global here.
            GlobalValue.isTestMode = SdbManager.GetSdbOrNull<CommonSetting>().isTestMode;

            // DATA
            GameDataManager.Instance.PreInit();

            // 게임서비스 초기화
            GameServiceManager.Instance.InitGameServiceManager();
        }

        private void Awake()
        {
            // The orthographic size is derived from a 1080 by 1920 reference resolution.
            Camera.main.orthographicSize = DeviceUtil.GetOrthgraphicSize(new Vector2(1080, 1920));

            // Facebook
            if (!Facebook.Unity.FB.IsInitialized)
                Facebook.Unity.FB.Init(InitCallback, OnHideUnity);
            else
                Facebook.Unity.FB.ActivateApp();
        }

        // Initialize
        private void InitCallback()
        {
            if (Facebook.Unity.FB.IsInitialized)
            {
                Debug.Log("Facebook ACTIVATE!!");
                Facebook.Unity.FB.ActivateApp();
            }
            else
            {
                Debug.Log("Failed to Initialze the Facebook SDK");
            }
        }

        private void OnHideUnity(bool isGameShown)
        {

            // Game time is frozen while Facebook hides the game and resumes at normal speed when
            // the game is shown again.
            if (!isGameShown)
                Time.timeScale = 0;

            else
                Time.timeScale = 1;
        }

        void Start()
        {
            // Must Notification Init
            OneSignal.StartInit("ONESIGNAL_APP_ID").EndInit();

            MP.Native.BillingManager.Instance.InitBillingManager();

            // Builds flagged for TestFlight skip notifications, ads and cross-promotion. Billing
            // starts in every build.
            if (!SdbManager.GetSdbOrNull<CommonSetting>().isForTestFlight)
            {
                NotificationManager.Instance.InitNotificationManager();
                AdManager.Instance.InitAdManager();
                StartCoroutine(GarmeRen.CrossPromotionManager_new.Instance.InitCrossPromotionMgr(false, downInter: false));
            }

            // 초기화
            IngameController.Instance.PreInit();
            // The managers are pre-initialized in this order, before the first screen change.
            EffectManager.Instance.PreInit();
            BackKeyManager.Instance.PreInit();
            SoundManager.Instance.PreInit();
            CoinArea.Instance.PreInit();
            PopupManager.Instance.PreInit();
            GameScreenManager.Instance.PreInit();

            // 첫 시작은 스테이지 선택창
            GameScreenManager.Instance.ChangeScreen(ScreenType.SelectStage, 0.1f);
        }
    }
}
