// Notifications and the rate alert, coins display, sound, save data, cross promotion, stage editor, sheets, test mode.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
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
        /// <summary>
        /// Scheduled local notifications, read again on each use, so each assert sees the list as
        /// it stands after the last command.
        /// </summary>
        static List<CrossPlatformNotification> Pushes => NPBinding.NotificationService.ScheduledNotifications;
        /// <summary>
        /// Captures only the number in parentheses after "shown", the figure on screen, and not the
        /// stored coin count before it.
        /// </summary>
        static string ShownCoins => Regex.Match(Run("show"), @"coins: \d+ \(shown (\d+)\)").Groups[1].Value;

        // the special level 0/2 cleared: its popups closed, Next pressed
        static void ClearSpecialLevelAndGoOn()
        {
            // The waits between presses let each popup open before its close button is pressed.
            OpenLevel(0, 2);
            SolveLevel();
            Run("press GetCollectionPopup.OnPressedCloseButton", "wait 2", "press CollectionCompletePopup.OnPressedCloseButton", "wait 2",
                "press ResultScreen.OnPrssedNextButton", "wait 3");
        }

        [Fact]
        public void Notifications_ScheduledOnPauseAndQuit_CancelledOnResume_RateAlertAfterStageClear()
        {
            // a push left scheduled by the last run is cancelled at the start
            StartAt(0, 2, s => NPBinding.NotificationService.ScheduleLocalNotification(new CrossPlatformNotification { FireDate = DateTime.Now.AddDays(1) }));
            // The push scheduled in the setup callback, a day ahead, is already gone once the game
            // has started.
            Assert.Empty(Pushes);
            Run("pause on");
            // Pausing schedules three pushes; rounding to whole days absorbs the time spent
            // between scheduling and this check, so 0.9999 days counts as 1.
            Assert.Equal(new[] { 1.0, 3, 7 }, Pushes.Select(n => Math.Round((n.FireDate - DateTime.Now).TotalDays)));
            Run("pause off");
            // Resuming cancels every scheduled push, not just the oldest.
            Assert.Empty(Pushes);

            ClearSpecialLevelAndGoOn();
            Assert.Equal(new[] { PopupType.StageClearPopup }, Popups);
            // The rate alert must not appear while the stage clear popup is still open.
            Assert.Null(Alert.LastShown);
            // Closing the stage clear popup is what brings the alert up, one second later.
            Run("press StageClearPopup.OnPressedCloseButton", "wait 1");
            var alert = Alert.LastShown;
            Assert.True(alert.IsShowing);
            // The positive button opens the game's own store page.
            alert.Press(alert.PositiveButton);
            Assert.Equal("https://play.google.com/store/apps/details?id=com.mp.thepiece", Application.OpenedUrls.Last());

            // Quitting schedules the same three pushes as pausing.
            Run("quit");
            Assert.Equal(3, Pushes.Count);
        }

        [Fact]
        public void CoinsDisplay_FollowsLevelClearAndHint()
        {
            StartAt(0, 1);
            OpenLevel(0, 1);
            SolveLevel();
            Run("wait 1");
            // The player starts with 100 coins and clearing level 0/1 pays 5, so both the stored
            // and the shown figure read 105.
            Assert.Equal("105", ShownCoins);

            // The hint costs 30 coins: 105 - 30 = 75, and the display has to follow the stored
            // value down.
            Run("press ResultScreen.OnPrssedNextButton", "wait 4", "press IngameScreen.OnPressedHintButton", "wait 1",
                "press HintInfoPopup.OnPressedCloseButton", "wait 2");
            Assert.Equal(75, User.coin);
            Assert.Equal("75", ShownCoins);
        }

        [Fact]
        public void Sound_MusicAndEffectsAreHeard_DelayedOnesLater()
        {
            StartAt(0, 2);
            // The first entry holds everything heard from the play and level presses, including
            // the main music and the click.
            var heard = new List<string> { Run("press SelectStageScreen.OnPressedPlayButton", "wait 1", "press Level3.OnPressedLevelButton") };
            // Fifteen steps of 0.1 s, so an entry's index is the number of tenths of a second
            // since the level button was pressed.
            for (int tenth = 0; tenth < 15; tenth++) heard.Add(Run("wait 0.1"));
            Assert.Contains("* music: Main", heard[0]);
            Assert.Contains("* sound: ButtonClick", heard[0]);
            // Matches whole lines only, so "SpecialNoti" does not match the line for
            // "SpecialNoti2"; gives -1 if the sound is never heard.
            int HeardAt(string sound) => heard.FindIndex(h => h.Split('\n').Contains("* sound: " + sound));
            // The second notification sound comes 0.3 to 0.5 s after the first.
            Assert.InRange(HeardAt("SpecialNoti2") - HeardAt("SpecialNoti"), 3, 5);
        }

        [Fact]
        public void SaveData_SurvivesARestart_AllDataRemoveStartsAfresh()
        {
            StartAt(0, 2);
            // Turning the music off here is what the restart has to remember.
            Run("press SelectStageScreen.OnPressedSettingButton", "wait 1", "press SettingPopup.OnChangedBgmToggle false",
                "press SettingPopup.OnPressedCloseButton", "wait 1");
            ClearSpecialLevelAndGoOn();

            // A plain Start reloads what the previous run saved.
            Start();
            Assert.Equal(new StageLevel(1, 0), User.lastStageLevel);
            Assert.Equal(225, User.coin);
            Assert.Equal("Rabbit", User.collectionDic["Animals"].Single().name);
            Assert.False(User.isBgmOn);
            // With music saved as off, the main track is never played after the restart.
            Assert.DoesNotContain("play Main", AudioSource.PlayedLog);
            Assert.Contains("Stage 2", Run("show"));

            // The remove-all setting discards the saved data, so the defaults come back: level
            // 0/0, 100 coins, no collection, music on.
            Start(() => Setting.isAllDataRemove = true);
            Assert.Equal(new StageLevel(0, 0), User.lastStageLevel);
            Assert.Equal(100, User.coin);
            Assert.Empty(User.collectionDic);
            Assert.True(User.isBgmOn);
        }

        [Fact]
        public void CrossPromotion_BannerShowsThePromotedApp_PressOpensItAndPays_ThenPaced()
        {
            StartAt(0, 1);
            OpenLevel(0, 1);
            SolveLevel();
            Assert.Contains("MPRewardBanner/appNameText: Color Pop", Run("show"));
            var pressed = Run("press MPRewardBanner.OnPressedBanner", "wait 2");
            Assert.Contains("* opened https://play.google.com/store/apps/details?id=com.mp.colorpop", pressed);
            // 105 coins from clearing the level plus 30 for pressing the banner.
            Assert.Equal(105 + 30, User.coin);
            Assert.Equal("135", ShownCoins);

            // After a restart, clearing the same level shows no banner, so the reward is not
            // offered every time.
            Start();
            OpenLevel(0, 1);
            SolveLevel();
            Assert.Equal(ScreenType.Result, Screen);
            Assert.DoesNotContain("MPRewardBanner", Run("show"));

            // a new player, and a promoted app whose link file can't be had: its banner still comes
            Environment.SetEnvironmentVariable("PIECEPUZZLE_DATA", Path.Combine(DataFolder, "new"));
            // Builds a promotion folder: the list file names the app's folder, and that folder
            // holds the display name; no link file is written.
            var apps = Path.Combine(DataFolder, "Promotion", "ralvabex-us-v2", "general", "bannericon");
            Directory.CreateDirectory(Path.Combine(apps, "Gem"));
            File.WriteAllText(Path.Combine(apps, "app_name_and.txt"), "Gem");
            File.WriteAllText(Path.Combine(apps, "Gem", "app_name.txt"), "Gem Quest");
            Environment.SetEnvironmentVariable("PIECEPUZZLE_PROMO", Path.Combine(DataFolder, "Promotion"));
            StartAt(0, 1);
            OpenLevel(0, 1);
            SolveLevel();
            // The banner takes its name from the app's name file even though it has no link.
            Assert.Contains("MPRewardBanner/appNameText: Gem Quest", Run("show"));
        }

        [Fact]
        public void StageEditor_TriangleStageWithAFakePieceAndADiamondStageAreSavedAndLoadedBack()
        {
            Start();
            Environment.SetEnvironmentVariable("PIECEPUZZLE_SHEETS", Path.Combine(DataFolder, "Sheets"));
            // Starts a new 2 by 1 triangle stage named 7_Owl.
            Run("scene StageBuild", "press StageBuildController.ForceAwake", "press StageBuildController.SetStageName 7_Owl",
                "press StageBuildController.set_Width 2", "press StageBuildController.set_Height 1", "press StageBuildController.OnCreateNewButton Triangle");
            // Each cell position has four triangles; z / 2 is integer division, so z = 0 and 1 go
            // to group 1, z = 2 and 3 go to group 2, and the other column is set to -1.
            for (int z = 0; z < 4; z++)
                Run($"press StageBuildController.SetGroupPoint (1,0,{z}) -1", $"press StageBuildController.SetGroupPoint (0,0,{z}) {1 + z / 2}");
            Run("press StageBuildController.SetColorPoint (0,0,0) Red");
            // the piece generator's cell is named by its parent: a board cell has the same name
            Run("press StageBuildController.set_ShapeWidth 1", "press StageBuildController.set_ShapeHeight 1",
                "press StageBuildController.SetColorPoint_Shape PieceGeneratorRoot/(0,0,0) Red", "press StageBuildController.TrimGrid_Shape",
                "press StageBuildController.AddFakeShapeFromPieceGenerator", "press StageBuildController.set_CurrEditMode EditPiece",
                "press StageBuildController.SaveStageToSheet true", "wait 0.5");
            // The diamond stage is saved with false, unlike the triangle stage.
            Run("press StageBuildController.SetStageName 8_Gem", "press StageBuildController.OnCreateNewButton Diamond",
                "press StageBuildController.SaveStageToSheet false", "wait 0.5");

            var editor = UnityEngine.Object.FindObjectOfType<StageBuildController>();
            // Loads the saved stage by its index and passes it to the editor's load handler.
            Run("press StageInfoSheetUtil.LoadStage 7 StageBuildController.OnLoadStageButton", "wait 0.2");
            Assert.Equal(("7_Owl", 1, 1, GridType.Triangle), (editor.stageFullName, editor.Width, editor.Height, editor.CurrGridType));
            // The groups read back in the order the loop wrote them.
            Assert.Equal(new[] { 1, 1, 2, 2 }, editor._iTriGrid.Select(p => p.group));
            Assert.Equal(GridColorType.Red, editor._iTriGrid.points[0].gridColorType);
            var pieces = Run("show");
            // Group 1 and group 2 each hold two triangles; the single red cell from the piece
            // generator comes back as a fake piece.
            Assert.Contains("piece 1: 2 cells", pieces);
            Assert.Contains("piece 2 fake: 1 cells", pieces);

            // The same loader finds a stage by its name as well as by its index.
            Run("press StageInfoSheetUtil.LoadStage Gem StageBuildController.OnLoadStageButton", "wait 0.2");
            // A loaded diamond stage has 8 right-triangle cells.
            Assert.Equal(("8_Gem", GridType.Diamond, 8), (editor.stageFullName, editor.CurrGridType, editor.rightTriGridCellList.Count));
        }

        /// <summary>
        /// Writes the rows as one JSON array to a file named after the table, creating the folder
        /// if it is missing.
        /// </summary>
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
            // Every value is written as a string, the way the sheet rows hold them.
            WriteTable(sheets, "StageInfo", new { index = "3", stageName = "Fox", width = "2", height = "1", gridType = "Diamond" },
                new { index = "4", stageName = "Owl", width = "3", height = "2", gridType = "Triangle" });
            WriteTable(sheets, "StageInfo_0", new { index = "5", stageName = "Cat", width = "1", height = "1", gridType = "Triangle" });
            WriteTable(sheets, "SpecialStageInfo_0", new { index = "6", stageName = "Bee", width = "1", height = "1", gridType = "Diamond" });
            WriteTable(sheets, "Quest", new { category = "Forest", name = "Fox", stageScale = "1.5", frameIndex = "2" });

            // Loading by name returns only the matching row, not the whole table.
            Assert.Contains("* received 1 rows: 4 Owl", Run("press StageInfoSheetUtil.LoadStage Owl", "wait 0.1"));
            // each answer reaches only the loader that asked
            Assert.Equal(new[] { "* received 1 rows: 5 Cat" }, Received("press StageInfoSheetUtil.LoadAllStagesAtTable StageInfo"));
            // The three stage rows from StageInfo and StageInfo_0 arrive together, and the special
            // table's row is reported separately.
            Assert.Equal(new[] { "* received 3 rows: 3 Fox, 4 Owl, 5 Cat; 1 rows: 6 Bee" }, Received("press StageInfoSheetUtil.LoadAllTables"));
            // A collection row is reported by its frame index and name.
            Assert.Equal(new[] { "* received 1 rows: 2 Fox" }, Received("press CollectionSheetUtil.LoadAllCollections"));
        }

        /// <summary>
        /// Keeps only the loader's "* received" lines from the output of a press followed by a
        /// short wait.
        /// </summary>
        static string[] Received(string press) => Run(press, "wait 0.1").Split('\n').Where(l => l.StartsWith("* received")).ToArray();

        [Fact]
        public void TestMode_ShowsCheckTexts_PlaysLockedLevels_SetsProgressToTheLevelPlayed()
        {
            StartAt(0, 0, s => s.isTestMode = true);
            // In test mode the next stage's cell shows its locked state as text instead of
            // blocking access.
            Run("press StageScrollView.OnPressedArrowButton true", "wait 1");
            Assert.Contains("playText: Locked", Run("show"));
            // Enters level 2 of that locked stage.
            Run($"press {StageCellInView()}.OnPressedStageCell", "wait 1", "press Level2.OnPressedLevelButton", "wait 3");
            Assert.Equal(ScreenType.Ingame, Screen);
            var shown = Run("show");
            // Both check texts are on screen while playing.
            Assert.Matches("난이도: \\S+", shown);
            Assert.Matches("확인여부 : \\S+", shown);
            SolveLevel();
            Assert.Equal(ScreenType.Result, Screen);
            // Clearing a level in test mode sets progress to the level played, 1/2, with zero
            // cleared levels.
            Assert.Equal((new StageLevel(1, 2), 0), (User.lastStageLevel, User.clearLevels));
        }
    }
}
