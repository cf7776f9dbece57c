// The rules beneath the jobs: grid maths, levels, shape fitting, progress, collections, hints, interstitials, purchases.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PiecePuzzle.Data;
using PiecePuzzle.Grid;
using PiecePuzzle.GSFU;
using PiecePuzzle.Logic;
using PiecePuzzle.Sdb;
using PiecePuzzle.Structs;
using PiecePuzzle.Util;
using RenneVio.Sdb;
using UnityEngine;
using Xunit;

namespace PiecePuzzle.Tests
{
    public class GridRuleTests
    {
        static ITriGrid NewGrid(GridType type, int width, int height) =>
            GameUtil.InitGridByGridTypeOrNull(type, new StageGridData { width = width, height = height, gridType = type.ToString() });

        static int CellCount(ITriGrid grid) => grid.gridType == GridType.Diamond ? 8 : 4;

        [Theory, InlineData(GridType.Triangle), InlineData(GridType.Diamond)]
        public void Grid_IndexAndPositionAreInversesUsedByTheIndexer(GridType type)
        {
            var grid = NewGrid(type, 3, 2);
            int n = CellCount(grid);
            Assert.Equal(3 * 2 * n, grid.points.Length);
            var seen = new HashSet<Vector3Int>();
            for (int i = 0; i < grid.points.Length; i++)
            {
                var pos = grid.GetCellPointByIdx(i);
                Assert.True(pos.x < 3 && pos.y < 2 && pos.z < n && seen.Add(pos) && grid.PosToIndex(pos) == i && grid[pos] == grid.points[i], pos.ToString());
                var point = new RightTriPoint();
                grid[pos] = point;
                Assert.Same(point, grid.points[i]);
            }
            Assert.True(grid[new Vector3Int(3, 0, 0)] == null && grid[new Vector3Int(0, 2, 0)] == null && grid[new Vector3Int(0, 0, n)] == null);
        }

        [Theory, InlineData(GridType.Triangle), InlineData(GridType.Diamond)]
        public void Grid_LocalPositionsAreCentredAndRebasingKeepsTheLayout(GridType type)
        {
            var grid = NewGrid(type, 4, 3);
            Assert.True(Mathf.Abs(grid.localPosList.Sum(p => p.x)) < 1e-3f && Mathf.Abs(grid.localPosList.Sum(p => p.y)) < 1e-3f);

            // every 2x2 window of the grid, re-based as a shape's own grid, keeps its layout
            var shape = NewGrid(type, 2, 2);
            Vector2 Local(ITriGrid g, Vector3Int p) => g.localPosList[g.PosToIndex(p)];
            for (int o = 0; o < 6; o++)
            {
                var origin = new Vector3Int(o % 3, o / 3, 0);
                for (int i = 0; i < shape.points.Length; i++)
                {
                    var p = shape.GetCellPointByIdx(i);
                    var moved = Local(grid, p + origin) - Local(grid, origin) - Local(shape, p) + Local(shape, new Vector3Int(0, 0, 0));
                    Assert.True(moved.magnitude < 1e-4f, $"{p} at {origin}");
                }
            }
        }

        [Fact]
        public void Grid_DiamondTrianglesShareRotationsInFixedPairsTriangleOnesNone()
        {
            var dia = NewGrid(GridType.Diamond, 2, 1);
            var pairs = new[] { (0, 6), (1, 7), (2, 4), (3, 5) };
            for (int a = 0; a < 8; a++)
            for (int b = 0; b < 8; b++)
                Assert.Equal(a == b || pairs.Contains((Math.Min(a, b), Math.Max(a, b))), dia.GetRotationZ(a) == dia.GetRotationZ(b + 8));
            var tri = NewGrid(GridType.Triangle, 1, 1);
            Assert.Equal(4, Enumerable.Range(0, 4).Select(tri.GetRotationZ).Distinct().Count());
        }

        [Theory, InlineData(GridType.Triangle), InlineData(GridType.Diamond)]
        public void TrimSize_CutsToGroupedCellsKeepingStageInfoAndLists(GridType type)
        {
            var grid = GameUtil.InitGridByGridTypeOrNull(type, new StageGridData { index = 4, stageName = "Owl", width = 5, height = 4, difficulty = "Hard", checkDone = "Ok" });
            foreach (var point in grid) point.group = -1;
            Assert.Same(grid, grid.TrimSize());

            grid[new Vector3Int(1, 1, 2)].group = 1;
            grid[new Vector3Int(3, 2, 0)].group = 0;
            var shapes = grid.shapeTrsInfoList = new List<ShapeTrsInfo> { new ShapeTrsInfo() };
            var fakes = grid.fakeShapeInfoList = new List<FakeShapeInfo>();
            var trimmed = grid.TrimSize();

            Assert.Equal((type, 3, 2), (trimmed.gridType, trimmed.width, trimmed.height));
            Assert.Equal((4, "Owl", "Hard", "Ok"), (trimmed.stageIdx, trimmed.stageName, trimmed.difficulty, trimmed.checkDone));
            Assert.True(trimmed.shapeTrsInfoList == shapes && trimmed.fakeShapeInfoList == fakes);
            Assert.Equal(6 * CellCount(grid), trimmed.points.Length);
            for (int i = 0; i < trimmed.points.Length; i++)
            {
                var pos = trimmed.GetCellPointByIdx(i);
                Assert.Equal((i, grid[new Vector3Int(pos.x + 1, pos.y + 1, pos.z)].group), (trimmed.points[i].idx, trimmed.points[i].group));
            }
        }

        [Fact]
        public void StageToGroupList_GivesGroupsOneToMaxInOrderWithAllTheirCells()
        {
            var grid = NewGrid(GridType.Triangle, 2, 1);
            int[] groups = { 2, -1, 3, 2, 0, 1, 3, 2 };
            for (int i = 0; i < groups.Length; i++) grid.points[i].group = groups[i];

            var list = GameUtil.StageToGroupList(grid);

            Assert.Equal(3, list.Count);
            for (int g = 1; g <= 3; g++)
                Assert.Equal(Enumerable.Range(0, groups.Length).Where(i => groups[i] == g).Select(grid.GetCellPointByIdx), list[g - 1]);
        }

        [Fact]
        public void ShippedLevels_GroupsCoverEveryBoardCellOnce()
        {
            var setting = SdbManager.GetSdbOrNull<StageSetting>();
            Assert.Equal(setting.stageCount, setting.allStageList.Count);
            foreach (var stage in setting.allStageList)
            {
                Assert.Equal(stage.Count, stage.isSpecialStageArray.Length);
                foreach (var data in stage.dataArray)
                {
                    var grid = GameUtil.InitGridByGridTypeOrNull(GameUtil.ParseGridType(data.gridType), data);
                    Assert.Equal(grid.width * grid.height * CellCount(grid), grid.points.Length);
                    Assert.All(grid.points.Select((p, i) => (p, i)), x => Assert.True(x.p.idx == x.i && (x.p.group == -1 || x.p.group >= 1), data.stageName));
                    var groups = GameUtil.StageToGroupList(grid);
                    Assert.Equal(grid.Max(p => p.group), groups.Count);
                    var cells = groups.SelectMany(g => g).ToList();
                    Assert.True(cells.Distinct().Count() == cells.Count && cells.Count == grid.Count(p => p.group >= 0), data.stageName);
                }
            }
        }

        [Fact]
        public void IsHaveCollection_TellsMissingCategoryMissingCollectionAndOwned()
        {
            var user = new UserInfo();
            var rabbit = new CollectionStageData { name = "Rabbit", sl = new StageLevel(0, 2) };
            Assert.Equal(CategoryHaveState.NoHaveCategory, user.IsHaveCollection("Animals", rabbit));
            user.collectionDic["Animals"] = new List<CollectionStageData> { new CollectionStageData { name = "Cat" } };
            Assert.Equal(CategoryHaveState.NoHaveCollection, user.IsHaveCollection("Animals", rabbit));
            Assert.Equal(CategoryHaveState.NoHaveCategory, user.IsHaveCollection("Forest", rabbit));
            user.collectionDic["Animals"].Add(new CollectionStageData { name = "Rabbit", sl = new StageLevel(3, 0) });
            Assert.Equal(CategoryHaveState.HaveAll, user.IsHaveCollection("Animals", rabbit));
        }
    }

    public class RuleTests : GameTest
    {
        static CommonSetting Common => Resources.Load<CommonSetting>("Sdb/CommonSetting");

        // a player who has played the tutorial and reached (stage, level); the stage screen opens on that stage
        void StartAt(int stage, int level, Action<CommonSetting> more = null) => Start(() =>
        {
            var s = Common;
            s.defualtUserInfo.lastStageLevel = new StageLevel(stage, level);
            s.defualtUserInfo.isPlayedTutorial = true;
            more?.Invoke(s);
        });

        static bool Near(Vector2 a, Vector2 b) => (a - b).magnitude < 1f;

        [Fact]
        public void ShapeFitting_SnapsOntoItsGroupLiftsOffAndFliesBack()
        {
            StartAt(1, 0);
            OpenLevel(0, 0);
            var shape = Shapes[0];
            Vector2 spawn = shape.transform.position;
            Drag(shape, Target(shape) + new Vector2(20, -15));
            var group = GameUtil.StageToGroupList((ITriGrid)typeof(GameBoard).GetField("_iTriGrid", BindingFlags.Instance | BindingFlags.NonPublic)
                .GetValue(UnityEngine.Object.FindObjectOfType<GameBoard>()))[shape.ShapeId];
            Assert.Equal(group.Count, shape.ShapeCellList.Count);
            for (int i = 0; i < group.Count; i++)
                Assert.True(shape.ShapeCellList[i].IsLanded && Near(BoardCell(group[i]), shape.ShapeCellList[i].transform.position), group[i].ToString());
            Assert.Contains($"board: {group.Count}/32 filled", Run("show"));

            var at = shape.ShapeCellList[0].transform.position;
            Run($"touch {at.x} {at.y}", $"move {at.x} {at.y + 10}");
            Assert.Contains("board: 0/32 filled", Run("show"));
            Run("move 540 700", "release", "wait 0.5"); // far from every board cell
            Assert.True(Near(spawn, shape.transform.position));
            Assert.All(shape.ShapeCellList, c => Assert.False(c.IsLanded));
        }

        [Fact]
        public void Progress_LastLevelOpensTheNextStageAndReplayKeepsIt()
        {
            StartAt(0, 2);
            OpenLevel(0, 2);
            SolveLevel();
            Assert.Equal(new StageLevel(1, 0), User.lastStageLevel);
            Run("press GetCollectionPopup.OnPressedCloseButton", "wait 2", "press CollectionCompletePopup.OnPressedCloseButton", "wait 2");
            int coins = User.coin;

            Run("back", "wait 1", "press Level2.OnPressedLevelButton", "wait 3");
            SolveLevel();
            Assert.Equal(ScreenType.Result, Screen);
            Assert.Equal((new StageLevel(1, 0), coins, 1), (User.lastStageLevel, User.coin, User.clearLevels));
        }

        [Fact]
        public void SpecialLevel_ReplayedWithItsCollectionOwnedGivesNoPopupsOrCoins()
        {
            StartAt(1, 0, s => s.defualtUserInfo.collectionDic["Animals"] = new List<CollectionStageData> { new CollectionStageData { name = "Rabbit" } });
            Run("press StageScrollView.OnPressedArrowButton false", "wait 1");
            OpenLevel(0, 2);
            SolveLevel();
            Assert.Empty(Popups);
            Assert.Equal(ScreenType.Result, Screen);
            Assert.Equal((100, 1), (User.coin, User.collectionDic["Animals"].Count));
        }

        [Fact]
        public void Hint_CostsHintCostEachAndStopsAtTheNumberOfShapes()
        {
            StartAt(0, 1, s => { s.defualtUserInfo.coin = 200; s.defualtUserInfo.isPlayedHintTuto = true; });
            OpenLevel(0, 1);
            for (int i = 0; i <= Shapes.Count; i++) Run("press IngameScreen.OnPressedHintButton", "wait 0.5");
            Assert.Equal(200 - 30 * Shapes.Count, User.coin);
        }

        [Fact]
        public void Interstitial_NoneBeforeTheStartLevelThenEveryIntervalResults()
        {
            StartAt(0, 0, s => { s.interStartLevel = new StageLevel(0, 1); s.interIntervalStages = new IntervalInfo[0]; s.interInterval = 2; });
            OpenLevel(0, 0);
            SolveLevel();
            Run("press ResultScreen.OnPrssedNextButton", "wait 2");
            var shown = new List<int> { IronSource.InterstitialsShown.Count };
            for (int i = 0; i < 3; i++)
            {
                // level 2 again (Next goes on to level 3, left by the back key)
                SolveLevel();
                Run("press ResultScreen.OnPrssedNextButton", "wait 4");
                shown.Add(IronSource.InterstitialsShown.Count);
                if (i < 2) Run("back", "wait 1", "press Level2.OnPressedLevelButton", "wait 3");
            }
            Assert.Equal(new[] { 0, 0, 1, 1 }, shown);
        }
    }
}
