// The host that plays Unity's part: what the scene files held (SplashScene, MainScene, StageBuild), built by code.
using System.Linq;
using GarmeRen;
using PiecePuzzle.Effect;
using PiecePuzzle.Grid;
using PiecePuzzle.Logic;
using PiecePuzzle.Native;
using PiecePuzzle.Sound;
using PiecePuzzle.StageBuild;
using PiecePuzzle.Structs;
using PiecePuzzle.UI;
using PiecePuzzle.UI.Popup;
using PiecePuzzle.UI.SpecialNoti;
using MP.BoomThrow.Native;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static PiecePuzzle.Host.SceneKit;

namespace PiecePuzzle.Host
{
    public static class Scenes
    {
        public static void Register()
        {
            // Controls is static and is cleared on each boot so it holds no entries for the
            // previous run's objects.
            Controls.Clear();
            EngineHost.RegisterScene("SplashScene", Splash);
            EngineHost.RegisterScene("MainScene", BuildMain);
            EngineHost.RegisterScene("StageBuild", StageBuild);
        }

        // world units are screen pixels: the camera looks at the screen's centre, orthographicSize as the game sets it (960)
        static void Camera() => Make<Camera>("Main Camera", null).transform.position = new Vector3(540, 960, -10);

        // a Screen Space canvas: its root sits at the screen's centre, 1 unit = 1 pixel
        static Transform Canvas(string name)
        {
            // A root with no parent is made as a UI object with a RectTransform; placing it at
            // (540, 960) with size 1080 by 1920 puts its centre at the screen's centre.
            var rt = (RectTransform)Go(name, null, typeof(Canvas), typeof(CanvasScaler)).transform;
            rt.position = new Vector3(540, 960, 0);
            rt.sizeDelta = new Vector2(1080, 1920);
            return rt;
        }

        static void Splash()
        {
            Camera();
            // SplashScene's private wait is set to 1.5 s.
            Set(Make<SplashScene>("SplashScene", null), "_baseWaitTime", 1.5f);
        }

        static void BuildMain()
        {
            Camera();
            Make<MainScene>("MainScene", null);
            // Screens and popups go on separate canvases; managers sit under a plain root object.
            var canvas = Canvas("Canvas");
            var popups = Canvas("PopupCanvas");
            var managers = Go("Managers", null).transform;

            // screens
            var selectStage = Make<SelectStageScreen>("SelectStageScreen", canvas);
            var stageScroll = Make<StageScrollView>("StageScrollView", selectStage.transform);
            ScrollView(stageScroll);
            // The stage cell is built at the scene root and turned into a prefab, which also fills
            // its plain fields.
            Set(stageScroll, "_stageCellPrefab", Prefab(StageCell(null)));
            Set(stageScroll, "_playButton", Make<PlayButton>("PlayButton", stageScroll.transform));
            Set(stageScroll, "_playTextColor", Color.white);
            Set(stageScroll, "_lockTextColor", new Color(0.5f, 0.5f, 0.5f, 1f));
            Set(selectStage, "_stageScrollView", stageScroll);
            Set(selectStage, "_collectionButton", Make<CollectionButton>("CollectionButton", selectStage.transform));
            // The remove button is recorded as the control for
            // SelectStageScreen.OnPressedRemoveAdsButton, so Press checks this button's
            // reachability rather than the screen's.
            Set(selectStage, "removeButton", Control(Make<Button>("removeButton", selectStage.transform), selectStage, nameof(SelectStageScreen.OnPressedRemoveAdsButton)).gameObject);

            var selectLevel = Make<SelectLevelScreen>("SelectLevelScreen", canvas);
            Set(selectLevel, "_levelButtonPrefab", Prefab(Make<LevelButton>("LevelButton", null)));

            var specialNoti = Make<SpecialNotiScreen>("SpecialNotiScreen", canvas);
            // Clips with lengths and no events: In 1.5 s, Out 0.3 s.
            Clips(specialNoti.gameObject, Clip("In", 1.5f), Clip("Out", 0.3f));
            Set(specialNoti, "_topStatusGruop", Make<CanvasRootObject>("TopStatus", specialNoti.transform));

            var ingame = Ingame(canvas, managers);

            var result = Make<ResultScreen>("ResultScreen", canvas);
            var bannerArea = Make<ResultBannerArea>("ResultBannerArea", result.transform);
            var mpBanner = Banner<MPRewardBanner>(bannerArea, result);
            var videoBanner = Banner<RewardVideoResultBanner>(bannerArea, result);
            // The remove-ads banner gets no result screen.
            var removeAdsBanner = Banner<RemoveAdsBanner>(bannerArea, null);
            Set(bannerArea, "_resultbannerDic", new ResultBannerDictionary
            {
                { ResultBannerType.MpFreeCoin, mpBanner }, { ResultBannerType.AdFreeCoin, videoBanner }, { ResultBannerType.RemoveAds, removeAdsBanner }
            });
            Set(result, "_resultBannerArea", bannerArea);

            // The five screens are keyed by ScreenType, and this dictionary is what
            // GameScreenManager is given to hold them.
            Set(Make<GameScreenManager>("GameScreenManager", managers), "_screenDic", new ScreenDictionary
            {
                { ScreenType.SelectStage, selectStage }, { ScreenType.SelectLevel, selectLevel }, { ScreenType.SpecialNoti, specialNoti },
                { ScreenType.Ingame, ingame }, { ScreenType.Result, result }
            });

            // popups (CoinArea lives among them: popups that show coins put it on top)
            var popupManager = Make<PopupManager>("PopupManager", managers);
            Set(popupManager, "_scaler", popups.GetComponent<CanvasScaler>());
            Set(popupManager, "_dimmingPrefab", Prefab(Make<Dimming>("Dimming", null)));
            Set(popupManager, "_popupDic", Popups(popups));
            // Local y 880 above the popup canvas centre at 960 puts CoinArea at world y 1840, 80
            // px below the top of the 1920 px screen.
            Make<CoinArea>("CoinArea", popups).transform.localPosition = new Vector3(0, 880, 0);

            // managers
            Make<SoundManager>("SoundManager", managers);
            var effects = Make<EffectManager>("EffectManager", managers);
            // One particle prefab, named after EffectType.ClearBlockLand.
            Set(effects, "_normalParticlePrefabs", new[] { Prefab(Make<ParticleSystem>(nameof(EffectType.ClearBlockLand), null)) });
            Make<BackKeyManager>("BackKeyManager", managers);
            Make<AdManager>("AdManager", managers);
            Make<NotificationManager>("NotificationManager", managers);
            Make<ShareManager>("ShareManager", managers);
            // CrossPromotionManager_new sits at the scene root, outside the three roots that
            // FillAll walks below, so its fields are not filled.
            Make<CrossPromotionManager_new>("CrossPromotionManager_new", null);

            // FillAll runs after every Set, so it only fills serialized fields that are still
            // null.
            foreach (var root in new[] { canvas, popups, managers }) FillAll(root.gameObject);
        }

        static IngameScreen Ingame(Transform canvas, Transform managers)
        {
            var screen = Make<IngameScreen>("IngameScreen", canvas);
            var top = Make<CanvasRootObject>("TopStatus", screen.transform);
            var buttons = Make<CanvasRootObject>("TopButtons", screen.transform);
            // The board canvas holds the board group, shapes, solving area and tutorial.
            var boardCanvas = Go("GameBoardCanvas", screen.transform, typeof(CanvasScaler));
            var group = Make<CanvasRootObject>("GameBoardGroup", boardCanvas.transform);
            var board = Make<GameBoard>("GameBoard", group.transform);
            // The Clear clip lasts 1 s and calls PlayParticleBlocks at 0.3 s.
            Clips(board.gameObject, Clip("Clear", 1f, "0.3:PlayParticleBlocks"));
            var shapes = Go("Shapes", boardCanvas.transform).transform;

            // board, border and hint cells: a triangle 100 wide, 50 high
            var cell = Make<RightTriGridCellBase>("Cell", null, typeof(CanvasMesh));
            ((RectTransform)cell.transform).sizeDelta = new Vector2(100, 50);
            // The border cell is the same object that was passed to Prefab for the board cell.
            Set(board, "_boardCellPrefab", Prefab(cell));
            Set(board, "_borderCellPrefab", cell);
            Set(board, "_borderParentPrefab", Prefab(Go("BorderParent", null)).transform);

            var solving = Make<SolvingArea>("SolvingArea", boardCanvas.transform);
            // Shape cells match the board cell's 100 by 50 size and also get a PolygonCollider2D.
            var shapeCell = Make<RightTriGridCell>("ShapeCell", null, typeof(CanvasMesh), typeof(PolygonCollider2D));
            ((RectTransform)shapeCell.transform).sizeDelta = new Vector2(100, 50);
            Set(solving, "_cellPrefab", Prefab(shapeCell));
            Set(solving, "_shapePrefab", Prefab(Make<Shape>("Shape", null)));
            Set(solving, "_gameBoard", board);
            // The solving area and the screen are given the same Shapes transform.
            Set(solving, "_shapeTrs", shapes);

            var tutorial = Make<TutorialController>("TutorialController", boardCanvas.transform);
            Set(tutorial, "_finger", Make<TutorialFinger>("TutorialFinger", tutorial.transform));

            var coinReward = Make<CoinRewardAndTag>("CoinRewardAndTag", buttons.transform);
            Set(coinReward, "_coverImages", new[] { Make<Image>("Cover", coinReward.transform) });
            // The reward button is recorded as the control for
            // CoinRewardAndTag.OnPressedCoinButton.
            Set(coinReward, "_rewardButton", Control(Make<Button>("RewardButton", coinReward.transform), coinReward, nameof(CoinRewardAndTag.OnPressedCoinButton)));
            Set(screen, "_gameBoardParent", boardCanvas);
            Set(screen, "_topStatusGruop", top);
            Set(screen, "_gameBoardGroup", group);
            Set(screen, "_gameBoardShadow", Go("GameBoardShadow", boardCanvas.transform).transform);
            Set(screen, "_topButtonsGroup", buttons);
            Set(screen, "_shapeTrs", shapes);
            Set(screen, "_coinRewardAndTag", coinReward);

            var controller = Make<IngameController>("IngameController", screen.transform);
            var hint = Make<HintButton>("HintButton", buttons.transform);
            Set(controller, "_gameBoard", board);
            Set(controller, "_solvingArea", solving);
            Set(controller, "_tutoController", tutorial);
            Set(controller, "_levelText", Make<Text>("LevelText", top.transform));
            // The hint handler is on IngameScreen, so the hint button is recorded as its control.
            Set(controller, "_hintButton", Control(hint, screen, nameof(IngameScreen.OnPressedHintButton)));
            Set(controller, "_remainHintCountText", Make<Text>("RemainHintCount", hint.transform));
            Set(controller, "_resetButton", Control(Make<MP.Base.ButtonBase>("ResetButton", buttons.transform), screen, nameof(IngameScreen.OnPressedResetButton)));
            Set(controller, "_backButton", Make<Button>("BackButton", buttons.transform));
            // Set returns its target, so the ShapeInputController built under managers is given
            // the solving area and then handed to the controller.
            Set(controller, "_shapeInputController", Set(Make<ShapeInputController>("ShapeInputController", managers), "_solvingArea", solving));
            return screen;
        }

        static T Banner<T>(ResultBannerArea area, ResultScreen result) where T : ResultBannerBase
        {
            // Each banner is named after its type and sized 900 by 200; only banners given a
            // result screen get one set.
            var banner = Make<T>(typeof(T).Name, area.transform);
            ((RectTransform)banner.transform).sizeDelta = new Vector2(900, 200);
            if (result != null) Set(banner, "_resultScreen", result);
            return banner;
        }

        /// <summary>
        /// Builds the nine popups under the popup canvas and returns them keyed by PopupType.
        /// </summary>
        static PopupDictionary Popups(Transform parent)
        {
            var collection = Make<CollectionPopup>("CollectionPopup", parent);
            var collectionScroll = Make<CollectionScrollView>("CollectionScrollView", collection.transform);
            ScrollView(collectionScroll);
            Set(collectionScroll, "_frameScale", 1f);
            var cell = Make<CollectionCell>("CollectionCell", null);
            // Four frames, Frame0 to Frame3, each with its four border images.
            Set(cell, "_collectionFrames", Enumerable.Range(0, 4).Select(i => CollectionFrame(cell.transform, "Frame" + i)).ToArray());
            Set(collectionScroll, "_collectionCellPrefab", Prefab(cell));
            Set(collection, "_scrollView", collectionScroll);

            var getCollection = Make<GetCollectionPopup>("GetCollectionPopup", parent);
            // In lasts 1 s with OnStartedFrameParticle at 0.5 s; Out lasts 0.3 s.
            Clips(getCollection.gameObject, Clip("In", 1f, "0.5:OnStartedFrameParticle"), Clip("Out", 0.3f));
            Set(getCollection, "_collectionFrame", CollectionFrame(getCollection.transform, "CollectionFrame"));

            var detail = Make<CollectionDetailPopup>("CollectionDetailPopup", parent);
            var gridFrame = Make<CollectionDetailFrame>("GridFrame", detail.transform);
            Set(gridFrame, "frames", Frames(gridFrame.transform));
            Set(gridFrame, "_uiTriGridCellPrefab", Prefab(Make<UITriGridCell>("UITriCell", null, typeof(CanvasMesh))));
            Set(detail, "_gridFrame", gridFrame);
            // Clips returns the Animator it sets up, which becomes the detail popup's frame
            // animator.
            Set(detail, "_frameAnimator", Clips(Go("FrameAnimator", detail.transform), Clip("Idle", 2f)));

            var complete = Make<CollectionCompletePopup>("CollectionCompletePopup", parent);
            // In lasts 1.5 s with the particle event at 0.3 s and the coin event at 0.8 s.
            Clips(complete.gameObject, Clip("In", 1.5f, "0.3:OnStartedParticle", "0.8:OnStartedCoinAnimation"), Clip("Out", 0.3f));

            var shop = Make<ShopPopup>("ShopPopup", parent);
            Set(shop, "_shopCellPrefab", Prefab(Make<ShopCell>("ShopCell", null)));
            var freeCoin = Make<ShopFreeCoinButton>("FreeCoinButton", shop.transform);
            Set(freeCoin, "_rectTrs", freeCoin.transform);
            // The free-coin button is recorded as the control for
            // ShopFreeCoinButton.OnPressedCoinButton.
            Set(freeCoin, "_button", Control(Make<Button>("Button", freeCoin.transform), freeCoin, nameof(ShopFreeCoinButton.OnPressedCoinButton)));
            Set(shop, "_shopFreeCoin", freeCoin);
            Set(shop, "_eachSizeY", 180f);
            Set(shop, "_spawnStartY", 250f);
            // Three 100 by 100 sprites with a centred pivot.
            Set(shop, "_coinSprites", Enumerable.Range(0, 3).Select(i => Sprite.Create(new Texture2D(100, 100), new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f))).ToArray());

            var stageClear = Make<StageClearPopup>("StageClearPopup", parent);
            Clips(stageClear.gameObject, Clip("In", 1.5f, "0.5:OnStartedFrameParticle"), Clip("Out", 0.3f));
            // The next-stage cell is a live child of the popup, not a prefab.
            Set(stageClear, "_nextStageCell", StageCell(stageClear.transform));

            return new PopupDictionary
            {
                { PopupType.Collection, collection }, { PopupType.GetNewCollection, getCollection }, { PopupType.CollectionDetailPopup, detail },
                { PopupType.CollectionCompletePopup, complete }, { PopupType.ShopPopup, shop },
                { PopupType.SettingPopup, Make<SettingPopup>("SettingPopup", parent) }, { PopupType.LoadingPopup, Make<LoadingPopup>("LoadingPopup", parent) },
                { PopupType.HintInfoPopup, Make<HintInfoPopup>("HintInfoPopup", parent) }, { PopupType.StageClearPopup, stageClear }
            };
        }

        // the two scroll views share their layout: snapping, arrows (previous, next)
        static void ScrollView(MonoBehaviour scroll)
        {
            // Both scroll views are given the same snapping time of 0.3 s and the same next-page
            // distance of 0.1.
            Set(scroll, "_snappingTime", 0.3f);
            Set(scroll, "_toNextDistance", 0.1f);
            // The arrows are Prev then Next, and their icons are kept in the same order.
            var arrows = new[] { Make<Button>("PrevArrow", scroll.transform, typeof(Image)), Make<Button>("NextArrow", scroll.transform, typeof(Image)) };
            Set(scroll, "_arrows", arrows);
            Set(scroll, "_arrowIcons", arrows.Select(a => a.GetComponent<Image>()).ToArray());
        }

        static StageCell StageCell(Transform parent)
        {
            var cell = Make<StageCell>("StageCell", parent);
            // One particle system, kept as a one-element array.
            Set(cell, "_pss", new[] { Make<ParticleSystem>("Particle", cell.transform) });
            // The lock image's CanvasGroup and Image share one object.
            Set(cell, "_lockImageGroup", Make<CanvasGroup>("LockImage", cell.transform, typeof(Image)));
            return cell;
        }

        static CollectionFrame CollectionFrame(Transform parent, string name)
        {
            // Each frame is given a Button and scale 1.
            var frame = Make<CollectionFrame>(name, parent, typeof(Button));
            Set(frame, "_frameScale", 1f);
            Set(frame, "_frames", Frames(frame.transform));
            return frame;
        }

        /// <summary>
        /// Four images in the order Top, Bottom, Left, Right.
        /// </summary>
        static Image[] Frames(Transform parent) => new[] { "Top", "Bottom", "Left", "Right" }.Select(n => Make<Image>(n, parent)).ToArray();

        static void StageBuild()
        {
            Camera();
            // The three roots are plain objects at the scene root.
            foreach (var name in new[] { "Root", "GroupRoot", "PieceGeneratorRoot" }) Go(name, null);
            FillAll(Make<StageBuildController>("StageBuildController", null).gameObject);
            // The editor cell prefab is registered under this Resources path, so a Resources load
            // of the same path returns it.
            Resources.RegisterPrefab("Prefabs/Ingame/Cell/RightTriCellForEditor", Prefab(Make<RightTriGridCellForEditor>("RightTriCellForEditor", null,
                typeof(TextMeshPro), typeof(MeshRenderer), typeof(MeshFilter), typeof(PolygonCollider2D), typeof(CircleCollider2D))));
            Resources.RegisterPrefab("Prefabs/Ingame/ShapeForEditor", Prefab(Make<ShapeForEditor>("ShapeForEditor", null)));
        }
    }
}
