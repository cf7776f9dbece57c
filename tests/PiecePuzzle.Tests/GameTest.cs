// Test base: each test starts the game as the user does (the host's scenes and commands) with its own save-data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using PiecePuzzle.Data;
using PiecePuzzle.Grid;
using PiecePuzzle.Host;
using PiecePuzzle.Logic;
using PiecePuzzle.Sdb;
using PiecePuzzle.Structs;
using PiecePuzzle.UI;
using PiecePuzzle.UI.Popup;
using PiecePuzzle.Util;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PiecePuzzle.Tests
{
    public abstract class GameTest : IDisposable
    {
        /// <summary>
        /// Reads the game's private fields by reflection, since the tests check board and shape
        /// state that has no public accessor.
        /// </summary>
        const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;
        /// <summary>
        /// xUnit makes a new instance per test, so each test gets its own empty save folder and
        /// starts as a new player.
        /// </summary>
        protected readonly string DataFolder = Path.Combine(Path.GetTempPath(), "piece-test-" + Guid.NewGuid().ToString("N"));

        protected GameTest()
        {
            // Environment variables are process-wide, which is why the assembly turns off parallel
            // test runs. The sheet and promotion variables are cleared so the game falls back to
            // its default folders.
            Environment.SetEnvironmentVariable("PIECEPUZZLE_DATA", DataFolder);
            Environment.SetEnvironmentVariable("PIECEPUZZLE_SHEETS", null);
            Environment.SetEnvironmentVariable("PIECEPUZZLE_PROMO", null);
        }

        // an exception the game threw is a broken job, whatever the test looked at
        public void Dispose()
        {
            // The folder is deleted before the assertion so that a failing check still leaves no
            // save data behind.
            if (Directory.Exists(DataFolder)) Directory.Delete(DataFolder, true);
            Assert.Empty(UnityEngine.Debug.Exceptions);
        }

        /// <summary>Starts the game (a fresh process's start) and lets it reach its first screen.</summary>
        protected void Start(Action configure = null)
        {
            Game.Boot(configure);
            Game.Wait(3);
        }

        protected static CommonSetting Setting => Resources.Load<CommonSetting>("Sdb/CommonSetting");

        /// <summary>Starts a player whose progress is at (stage, level), the shipped settings changed first where given.</summary>
        protected void StartAt(int stage, int level, Action<CommonSetting> change = null) => Start(() =>
        {
            // This runs before the boot. The save folder is empty, so the game takes the default
            // user info, and progress starts here.
            Setting.defualtUserInfo.lastStageLevel = new StageLevel(stage, level);
            change?.Invoke(Setting);
        });

        /// <summary>Runs host commands and returns what they printed.</summary>
        protected static string Run(params string[] commands) => string.Concat(commands.Select(Game.Run));

        protected static ScreenType Screen => GameScreenManager.Instance.CurrScreenType;
        protected static PopupType[] Popups => PopupManager.Instance.PopupStack.ToArray();
        protected static UserInfo User => GameDataManager.userInfoCache;

        /// <summary>The save data as written to disk (what the next start reads).</summary>
        protected string SavedUser => File.ReadAllText(Path.Combine(DataFolder, "PlayerPrefs.json"));

        /// <summary>From the stage screen, opens level (stage, level) as the user does: arrows to the stage, Play, level button.</summary>
        protected static void OpenLevel(int stage, int level)
        {
            // Presses one arrow per stage toward the target, in the direction of the sign. It
            // presses nothing when the target stage is already in view.
            for (int i = Object.FindObjectOfType<StageScrollView>().CurrStageIdx; i != stage; i += Math.Sign(stage - i))
                Run("press StageScrollView.OnPressedArrowButton " + (stage > i ? "true" : "false"), "wait 1");
            // Level buttons are named from 1, so level index 0 is "Level1".
            Run("press SelectStageScreen.OnPressedPlayButton", "wait 1", $"press Level{level + 1}.OnPressedLevelButton", "wait 3");
        }

        /// <summary>The host's name for the cell of the stage in view, the one a finger can reach (cells sit left to right by stage).</summary>
        protected static string StageCellInView()
        {
            // Only cells that are visibly faded in count. Hidden pooled cells would shift the
            // index.
            var cells = Object.FindObjectsOfType<StageCell>().Where(c => c.GetComponent<CanvasGroup>().alpha > 0.01f).ToList();
            // At stage 0 the current cell is the leftmost visible one. After that, one neighbour
            // sits to its left, so the current cell is the second. For example, CurrStageIdx 3
            // gives the second cell from the left.
            var inView = Math.Min(1, Object.FindObjectOfType<StageScrollView>().CurrStageIdx);
            return "StageCell#" + cells.IndexOf(cells.OrderBy(c => c.transform.position.x).ElementAt(inView));
        }

        /// <summary>
        /// Returns a copy, so the game changing its own list does not alter a snapshot the test
        /// holds.
        /// </summary>
        protected static List<Shape> Shapes => ((List<Shape>)typeof(SolvingArea).GetField("_currShapeList", Private)
            .GetValue(Object.FindObjectOfType<SolvingArea>())).ToList();

        /// <summary>Screen position of the board cell at grid position pos.</summary>
        protected static Vector2 BoardCell(Vector3Int pos)
        {
            var board = Object.FindObjectOfType<GameBoard>();
            var cells = (List<RightTriGridCellBase>)typeof(GameBoard).GetField("_gridCellList", Private).GetValue(board);
            return cells.First(c => c.CellPos == pos).transform.position;
        }

        /// <summary>Where a shape's first cell must go: the first board cell of its group (shape N is group N+1).</summary>
        protected static Vector2 Target(Shape shape)
        {
            var grid = (ITriGrid)typeof(GameBoard).GetField("_iTriGrid", Private).GetValue(Object.FindObjectOfType<GameBoard>());
            // The group list starts at group 1, so ShapeId 0 takes entry 0.
            return BoardCell(GameUtil.StageToGroupList(grid)[shape.ShapeId][0]);
        }

        /// <summary>Drags a shape by a finger so that its first cell ends at the given screen position, and lifts the finger.</summary>
        protected static void Drag(Shape shape, Vector2 to)
        {
            Vector2 start = shape.ShapeCellList[0].transform.position;
            // The first 10-unit move picks the shape up. The offset is measured after that move
            // because the pickup can move the shape away from the finger.
            Run($"touch {start.x} {start.y}", $"move {start.x} {start.y + 10}");
            Vector2 offset = (Vector2)shape.ShapeCellList[0].transform.position - new Vector2(start.x, start.y + 10);
            // Moving the finger by the target minus that offset puts the first cell exactly on the
            // target.
            var finger = to - offset;
            Run($"move {finger.x} {finger.y}", "release", "wait 0.5");
        }

        /// <summary>Plays the open level to the end: every real shape dragged onto its group.</summary>
        protected static void SolveLevel()
        {
            // Fake shapes have no group and must stay off the board. Going in id order keeps every
            // run the same.
            foreach (var shape in Shapes.Where(s => !s.IsFakeShape).OrderBy(s => s.ShapeId))
                Drag(shape, Target(shape));
            // Leaves time for the clear animation to reach the result screen.
            Game.Wait(5);
        }
    }
}
