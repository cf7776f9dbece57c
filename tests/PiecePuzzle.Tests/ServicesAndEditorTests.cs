// Tests of jobs 18-25: notifications and the rate alert, coins display, sound, save data, cross promotion, stage editor, sheets, test mode.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using PiecePuzzle.GSFU;
using PiecePuzzle.Host;
using PiecePuzzle.Sdb;
using PiecePuzzle.StageBuild;
using PiecePuzzle.Structs;
using PaperPlaneTools;
using UnityEngine;
using VoxelBusters.NativePlugins;
using Xunit;

namespace PiecePuzzle.Tests
{
    public class ServicesAndEditorTests : GameTest
    {
        static CommonSetting Setting => Resources.Load<CommonSetting>("Sdb/CommonSetting");
        static List<CrossPlatformNotification> Pushes => NPBinding.NotificationService.ScheduledNotifications;
        static List<string> Sounds => AudioSource.PlayedLog;
        static string ShownCoins => Regex.Match(Run("show"), @"coins: \d+ \(shown (\d+)\)").Groups[1].Value;

        // a new player whose progress starts at the given level (the default save data, read at start)
        static Action StartAt(int stage, int level) => () => Setting.defualtUserInfo.lastStageLevel = new StageLevel(stage, level);

        // the special level 0/2 cleared: its popups closed, Next pressed
        static void ClearSpecialLevelAndGoOn()
        {
            OpenLevel(0, 2);
            SolveLevel();
            Run("press GetCollectionPopup.OnPressedCloseButton", "wait 2", "press CollectionCompletePopup.OnPressedCloseButton", "wait 2",
                "press ResultScreen.OnPrssedNextButton", "wait 3");
        }

        [Fact]
        public void Notifications_ScheduledOnPauseAndQuit_CancelledOnResume_RateAlertAfterStageClear()
        {
            Start(StartAt(0, 2));
            Run("pause on");
            Assert.Equal(new[] { 1.0, 3, 7 }, Pushes.Select(n => Math.Round((n.FireDate - DateTime.Now).TotalDays)));
            Run("pause off");
            Assert.Empty(Pushes);

            ClearSpecialLevelAndGoOn();
            Assert.Equal(new[] { PopupType.StageClearPopup }, Popups);
            Assert.Null(Alert.LastShown);
            Run("press StageClearPopup.OnPressedCloseButton", "wait 1");
            var alert = Alert.LastShown;
            Assert.True(alert.IsShowing);
            alert.Press(alert.PositiveButton);
            Assert.Equal("https://play.google.com/store/apps/details?id=com.mp.thepiece", Application.OpenedUrls.Last());

            Run("quit");
            Assert.Equal(3, Pushes.Count);
        }

        [Fact]
        public void CoinsDisplay_FollowsLevelClearAndHint()
        {
            Start(StartAt(0, 1));
            OpenLevel(0, 1);
            SolveLevel();
            Run("wait 1");
            Assert.Equal("105", ShownCoins);

            Run("press ResultScreen.OnPrssedNextButton", "wait 4", "press IngameScreen.OnPressedHintButton", "wait 1",
                "press HintInfoPopup.OnPressedCloseButton", "wait 2");
            Assert.Equal(75, User.coin);
            Assert.Equal("75", ShownCoins);
        }

        [Fact]
        public void Sound_BgmAndDelayedEffectsPlay_NothingWhenSwitchedOff()
        {
            Start(StartAt(0, 2));
            Assert.Contains("play Main", Sounds);
            Run("press SelectStageScreen.OnPressedPlayButton", "wait 1", "press Level3.OnPressedLevelButton");
            var heardAt = new Dictionary<string, int>(); // sound -> first tenth of a second it was heard
            for (int tenth = 0; tenth < 15; tenth++, Run("wait 0.1"))
                foreach (var sound in Sounds) heardAt.TryAdd(sound, tenth);
            Assert.Contains("oneshot ButtonClick", heardAt.Keys);
            Assert.InRange(heardAt["oneshot SpecialNoti2"] - heardAt["oneshot SpecialNoti"], 3, 5);

            Run("back", "wait 1", "back", "wait 1", "press SelectStageScreen.OnPressedSettingButton", "wait 1",
                "press SettingPopup.OnChangedBgmToggle false", "press SettingPopup.OnChangedSoundToggle false");
            Assert.Equal("stop Main", Sounds.Last());
            var before = Sounds.Count;
            Run("press SettingPopup.OnPressedCloseButton", "wait 1");
            OpenLevel(0, 2);
            Assert.Equal(ScreenType.Ingame, Screen);
            Assert.Equal(before, Sounds.Count);
        }

        [Fact]
        public void SaveData_SurvivesARestart_AllDataRemoveStartsAfresh()
        {
            Start(StartAt(0, 2));
            Run("press SelectStageScreen.OnPressedSettingButton", "wait 1", "press SettingPopup.OnChangedBgmToggle false",
                "press SettingPopup.OnPressedCloseButton", "wait 1");
            ClearSpecialLevelAndGoOn();

            Start();
            Assert.Equal(new StageLevel(1, 0), User.lastStageLevel);
            Assert.Equal(225, User.coin);
            Assert.Equal("Rabbit", User.collectionDic["Animals"].Single().name);
            Assert.False(User.isBgmOn);
            Assert.DoesNotContain("play Main", Sounds);
            Assert.Contains("Stage 2", Run("show"));

            Start(() => Setting.isAllDataRemove = true);
            Assert.Equal(new StageLevel(0, 0), User.lastStageLevel);
            Assert.Equal(100, User.coin);
            Assert.Empty(User.collectionDic);
            Assert.True(User.isBgmOn);
        }

        [Fact]
        public void CrossPromotion_BannerShowsThePromotedApp_PressOpensItAndPays_ThenPaced()
        {
            Start(StartAt(0, 1));
            OpenLevel(0, 1);
            SolveLevel();
            Assert.Contains("MPRewardBanner/appNameText: Color Pop", Run("show"));
            var pressed = Run("press MPRewardBanner.OnPressedBanner", "wait 2");
            Assert.Contains("* opened https://play.google.com/store/apps/details?id=com.mp.colorpop", pressed);
            Assert.Equal(105 + 30, User.coin);
            Assert.Equal("135", ShownCoins);

            Start();
            OpenLevel(0, 1);
            SolveLevel();
            Assert.Equal(ScreenType.Result, Screen);
            Assert.DoesNotContain("MPRewardBanner", Run("show"));
        }

        [Fact]
        public void StageEditor_NewGridWithGroupsIsTrimmedSavedAndLoadedBack()
        {
            Start();
            Environment.SetEnvironmentVariable("PIECEPUZZLE_SHEETS", Path.Combine(DataFolder, "Sheets"));
            Run("scene StageBuild", "press StageBuildController.ForceAwake", "press StageBuildController.SetStageName 7_Owl",
                "press StageBuildController.set_Width 2", "press StageBuildController.set_Height 1", "press StageBuildController.OnCreateNewButton Triangle");
            for (int z = 0; z < 4; z++)
                Run($"press StageBuildController.SetGroupPoint (1,0,{z}) -1", $"press StageBuildController.SetGroupPoint (0,0,{z}) {1 + z / 2}");
            Run("press StageBuildController.SetColorPoint (0,0,0) Red", "press StageBuildController.SaveStageToSheet true", "wait 0.5");

            var editor = UnityEngine.Object.FindObjectOfType<StageBuildController>();
            Run("press StageBuildController.SetStageName 8_Other", "press StageBuildController.OnCreateNewButton Diamond");
            StageInfoSheetUtil.LoadStage(7, editor.OnLoadStageButton);
            Game.Wait(0.2f);
            Assert.Equal(("7_Owl", 1, 1, GridType.Triangle), (editor.stageFullName, editor.Width, editor.Height, editor.CurrGridType));
            Assert.Equal(new[] { 1, 1, 2, 2 }, editor._iTriGrid.Select(p => p.group));
            Assert.Equal(GridColorType.Red, editor._iTriGrid.points[0].gridColorType);
            Assert.Equal(4, editor.rightTriGridCellList.Count);
        }

        static void WriteTable(string folder, string table, params object[] rows)
        {
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, table + ".json"), JsonConvert.SerializeObject(rows));
        }

        [Fact]
        public void SheetLoading_LoadsAStageATableAllTablesAndAllCollections()
        {
            Start();
            var sheets = Path.Combine(DataFolder, "Sheets");
            Environment.SetEnvironmentVariable("PIECEPUZZLE_SHEETS", sheets);
            WriteTable(sheets, "StageInfo", new { index = "3", stageName = "Fox", width = "2", height = "1", gridType = "Diamond" },
                new { index = "4", stageName = "Owl", width = "3", height = "2", gridType = "Triangle" });
            WriteTable(sheets, "StageInfo_0", new { index = "5", stageName = "Cat", width = "1", height = "1", gridType = "Triangle" });
            WriteTable(sheets, "SpecialStageInfo_0", new { index = "6", stageName = "Bee", width = "1", height = "1", gridType = "Diamond" });
            WriteTable(sheets, "Quest", new { category = "Forest", name = "Fox", stageScale = "1.5", frameIndex = "2" });

            StageGridData stage = null;
            StageInfoSheetUtil.LoadStage("Owl", d => stage = d);
            Game.Wait(0.1f);
            Assert.Equal((4, 3, 2, "Triangle"), (stage.index, stage.width, stage.height, stage.gridType));

            StageGridData[] table = null;
            StageInfoSheetUtil._loadAllStagesAction = d => table = d;
            StageInfoSheetUtil.LoadAllStagesAtTable(TableState.StageInfo);
            Game.Wait(0.1f);
            Assert.Equal("Cat", table.Single().stageName);

            List<StageGridDataArray> stages = null, specials = null;
            StageInfoSheetUtil.LoadAllTables((s, sp) => (stages, specials) = (s, sp));
            Game.Wait(0.1f);
            Assert.Equal(new[] { "Fox", "Owl", "Cat" }, stages.SelectMany(t => t.dataArray).Select(d => d.stageName));
            Assert.Equal("Bee", specials.Single().dataArray.Single().stageName);

            StageInfoSheetUtil._loadAllStagesAction = null; // both loaders hear every table answer
            CollectionDownData[] collections = null;
            CollectionSheetUtil.loadAllCollectionsAction = d => collections = d;
            CollectionSheetUtil.LoadAllCollections();
            Game.Wait(0.1f);
            Assert.Equal(("Forest", "Fox", 1.5f, 2), (collections[0].category, collections[0].name, collections[0].stageScale, collections[0].frameIndex));
        }

        // the host's name for the cell of a stage in the stage scroll view (cells left to right are the stages)
        static string StageCellOf(int stage)
        {
            var cells = UnityEngine.Object.FindObjectsOfType<PiecePuzzle.UI.StageCell>()
                .Where(c => c.transform.parent.name == "content" && c.GetComponent<CanvasGroup>().alpha > 0.01f).ToList();
            return "StageCell#" + cells.IndexOf(cells.OrderBy(c => c.transform.localPosition.x).ElementAt(stage));
        }

        [Fact]
        public void TestMode_ShowsCheckTexts_PlaysLockedLevels_SetsProgressToTheLevelPlayed()
        {
            Start(() => Setting.isTestMode = true);
            Run("press StageScrollView.OnPressedArrowButton true", "wait 1");
            Assert.Contains("playText: Locked", Run("show"));
            Run($"press {StageCellOf(1)}.OnPressedStageCell", "wait 1", "press Level2.OnPressedLevelButton", "wait 3");
            Assert.Equal(ScreenType.Ingame, Screen);
            var shown = Run("show");
            Assert.Matches("난이도: \\S+", shown);
            Assert.Matches("확인여부 : \\S+", shown);
            SolveLevel();
            Assert.Equal(ScreenType.Result, Screen);
            Assert.Equal((new StageLevel(1, 2), 0), (User.lastStageLevel, User.clearLevels));
        }
    }
}
