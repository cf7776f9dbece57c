// The rules beneath the jobs: grid maths, shape fitting, replayed levels, hints, interstitials.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PiecePuzzle.Grid;
using PiecePuzzle.GSFU;
using PiecePuzzle.Logic;
using PiecePuzzle.Sdb;
using PiecePuzzle.Structs;
using PiecePuzzle.Util;
using UnityEngine;
using Xunit;

namespace PiecePuzzle.Tests
{
    public class GridRuleTests
    {
        /// <summary>
        /// Builds a grid from width, height and type alone; every other StageGridData field keeps
        /// its default.
        /// </summary>
        static ITriGrid NewGrid(GridType type, int width, int height) =>
            GameUtil.InitGridByGridTypeOrNull(type, new StageGridData { width = width, height = height, gridType = type.ToString() });

        /// <summary>
        /// Triangles per grid square as the tests expect them: 8 for Diamond and 4 for Triangle. A
        /// 3×2 grid therefore holds 24 or 48 points.
        /// </summary>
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
                // Each index maps to a unique (x, y, z) inside the bounds, where z picks the
                // triangle within its square. PosToIndex maps back to the same index, and the
                // indexer returns the same point.
                Assert.True(pos.x < 3 && pos.y < 2 && pos.z < n && seen.Add(pos) && grid.PosToIndex(pos) == i && grid[pos] == grid.points[i], pos.ToString());
            }
            // One step past any bound, in x, y or z, gives null instead of throwing.
            Assert.True(grid[new Vector3Int(3, 0, 0)] == null && grid[new Vector3Int(0, 2, 0)] == null && grid[new Vector3Int(0, 0, n)] == null);
        }

        [Theory, InlineData(GridType.Triangle), InlineData(GridType.Diamond)]
        public void Grid_LocalPositionsAreCentredAndRebasingKeepsTheLayout(GridType type)
        {
            var grid = NewGrid(type, 4, 3);
            // The local positions sum to zero on both axes, so the layout is centred on the grid's
            // origin.
            Assert.True(Mathf.Abs(grid.localPosList.Sum(p => p.x)) < 1e-3f && Mathf.Abs(grid.localPosList.Sum(p => p.y)) < 1e-3f);

            // every 2x2 window of the grid, re-based as a shape's own grid, keeps its layout
            var shape = NewGrid(type, 2, 2);
            Vector2 Local(ITriGrid g, Vector3Int p) => g.localPosList[g.PosToIndex(p)];
            // The origins o % 3, o / 3 run over (0,0) (1,0) (2,0) (0,1) (1,1) (2,1), which is
            // every place a 2×2 window fits in a 4×3 grid. For example, o = 4 gives (1,1).
            for (int o = 0; o < 6; o++)
            {
                var origin = new Vector3Int(o % 3, o / 3, 0);
                for (int i = 0; i < shape.points.Length; i++)
                {
                    var p = shape.GetCellPointByIdx(i);
                    // Compares p's offset from the origin in the big grid with its offset from
                    // (0,0,0) in the 2×2 grid. A zero difference means the relative layout is the
                    // same.
                    var moved = Local(grid, p + origin) - Local(grid, origin) - Local(shape, p) + Local(shape, new Vector3Int(0, 0, 0));
                    Assert.True(moved.magnitude < 1e-4f, $"{p} at {origin}");
                }
            }
        }

        [Fact]
        public void Grid_DiamondTrianglesShareRotationsInFixedPairsTriangleOnesNone()
        {
            var dia = NewGrid(GridType.Diamond, 2, 1);
            // Triangle indices that share one rotation. Index b + 8 is triangle b of the second
            // square, so the check also shows that rotation depends only on z. For example, a = 2,
            // b = 4 match.
            var pairs = new[] { (0, 6), (1, 7), (2, 4), (3, 5) };
            for (int a = 0; a < 8; a++)
            for (int b = 0; b < 8; b++)
                Assert.Equal(a == b || pairs.Contains((Math.Min(a, b), Math.Max(a, b))), dia.GetRotationZ(a) == dia.GetRotationZ(b + 8));
            var tri = NewGrid(GridType.Triangle, 1, 1);
            // In the triangle grid each of the 4 triangles has its own rotation.
            Assert.Equal(4, Enumerable.Range(0, 4).Select(tri.GetRotationZ).Distinct().Count());
        }

        [Theory, InlineData(GridType.Triangle), InlineData(GridType.Diamond)]
        public void TrimSize_CutsToGroupedCellsKeepingStageInfoAndLists(GridType type)
        {
            var grid = GameUtil.InitGridByGridTypeOrNull(type, new StageGridData { index = 4, stageName = "Owl", width = 5, height = 4, difficulty = "Hard", checkDone = "Ok" });
            foreach (var point in grid) point.group = -1;
            // With no cell grouped (all -1), TrimSize returns the same grid instead of a copy.
            Assert.Same(grid, grid.TrimSize());

            grid[new Vector3Int(1, 1, 2)].group = 1;
            // Group 0 counts as grouped. The cells at x 1 and 3 and y 1 and 2 give a box 3 wide
            // and 2 high, offset by (1, 1).
            grid[new Vector3Int(3, 2, 0)].group = 0;
            var shapes = grid.shapeTrsInfoList = new List<ShapeTrsInfo> { new ShapeTrsInfo() };
            var fakes = grid.fakeShapeInfoList = new List<FakeShapeInfo>();
            var trimmed = grid.TrimSize();

            Assert.Equal((type, 3, 2), (trimmed.gridType, trimmed.width, trimmed.height));
            Assert.Equal((4, "Owl", "Hard", "Ok"), (trimmed.stageIdx, trimmed.stageName, trimmed.difficulty, trimmed.checkDone));
            // The shape and fake lists are passed on by reference, not copied.
            Assert.True(trimmed.shapeTrsInfoList == shapes && trimmed.fakeShapeInfoList == fakes);
            Assert.Equal(6 * CellCount(grid), trimmed.points.Length);
            for (int i = 0; i < trimmed.points.Length; i++)
            {
                var pos = trimmed.GetCellPointByIdx(i);
                // Points are renumbered from 0 in the trimmed grid, and each one takes the group
                // of the cell shifted by (1, 1) in the source grid.
                Assert.Equal((i, grid[new Vector3Int(pos.x + 1, pos.y + 1, pos.z)].group), (trimmed.points[i].idx, trimmed.points[i].group));
            }
        }

        [Fact]
        public void StageToGroupList_GivesGroupsOneToMaxInOrderWithAllTheirCells()
        {
            var grid = NewGrid(GridType.Triangle, 2, 1);
            // The 2×1 triangle grid has 8 points. Group 1 is at index 5, group 2 at 0, 3 and 7,
            // and group 3 at 2 and 6. Groups 0 and -1 are left out.
            int[] groups = { 2, -1, 3, 2, 0, 1, 3, 2 };
            for (int i = 0; i < groups.Length; i++) grid.points[i].group = groups[i];

            var list = GameUtil.StageToGroupList(grid);

            Assert.Equal(3, list.Count);
            for (int g = 1; g <= 3; g++)
                Assert.Equal(Enumerable.Range(0, groups.Length).Where(i => groups[i] == g).Select(grid.GetCellPointByIdx), list[g - 1]);
        }
    }

    public class RuleTests : GameTest
    {
        /// <summary>
        /// Within one world unit, which is loose enough to absorb snapping and float error.
        /// </summary>
        static bool Near(Vector2 a, Vector2 b) => (a - b).magnitude < 1f;

        [Fact]
        public void ShapeFitting_SnapsOntoItsGroupLiftsOffAndFliesBack()
        {
            StartAt(1, 0);
            OpenLevel(1, 0);
            var shape = Shapes[0];
            Vector2 spawn = shape.transform.position;
            // The drop is 20 and -15 away from the target, and the shape is still expected to snap
            // onto its group.
            Drag(shape, Target(shape) + new Vector2(20, -15));
            // The board grid is read from the private field by reflection. Group lists start at
            // group 1, so ShapeId k matches group k + 1.
            var group = GameUtil.StageToGroupList((ITriGrid)typeof(GameBoard).GetField("_iTriGrid", BindingFlags.Instance | BindingFlags.NonPublic)
                .GetValue(UnityEngine.Object.FindObjectOfType<GameBoard>()))[shape.ShapeId];
            Assert.Equal(group.Count, shape.ShapeCellList.Count);
            for (int i = 0; i < group.Count; i++)
                Assert.True(shape.ShapeCellList[i].IsLanded && Near(BoardCell(group[i]), shape.ShapeCellList[i].transform.position), group[i].ToString());
            Assert.Contains($"board: {group.Count}/32 filled", Run("show"));

            var at = shape.ShapeCellList[0].transform.position;
            // Lifting a placed shape by 10 units takes all its cells off the board at once.
            Run($"touch {at.x} {at.y}", $"move {at.x} {at.y + 10}");
            Assert.Contains("board: 0/32 filled", Run("show"));
            Run("move 540 700", "release", "wait 0.5"); // far from every board cell
            Assert.True(Near(spawn, shape.transform.position));
            Assert.All(shape.ShapeCellList, c => Assert.False(c.IsLanded));
        }

        [Fact]
        public void Replay_OfAnOwnedSpecialLevelKeepsProgressAndGivesNoPopupsOrCoins()
        {
            // Rabbit is already owned, and level (0, 2) is replayed while progress is at (1, 0).
            StartAt(1, 0, s => s.defualtUserInfo.collectionDic["Animals"] = new List<CollectionStageData> { new CollectionStageData { name = "Rabbit" } });
            OpenLevel(0, 2);
            SolveLevel();
            Assert.Empty(Popups);
            Assert.Equal(ScreenType.Result, Screen);
            // Nothing changes on replay: the progress point, zero cleared levels, 100 coins, and a
            // single Animals entry.
            Assert.Equal((new StageLevel(1, 0), 0, 100, 1), (User.lastStageLevel, User.clearLevels, User.coin, User.collectionDic["Animals"].Count));
        }

        [Fact]
        public void Hint_CostsHintCostEachAndStopsAtTheNumberOfShapes()
        {
            StartAt(0, 1, s => { s.defualtUserInfo.coin = 200; s.defualtUserInfo.isPlayedHintTuto = true; });
            OpenLevel(0, 1);
            // One press more than there are shapes. For example, with 3 shapes the fourth press
            // charges nothing, leaving 200 − 90 = 110.
            for (int i = 0; i <= Shapes.Count; i++) Run("press IngameScreen.OnPressedHintButton", "wait 0.5");
            Assert.Equal(200 - 30 * Shapes.Count, User.coin);
        }

        [Fact]
        public void Interstitial_NoneBeforeTheStartLevel_ThenTheIntervalWhereNoStageSetsOne()
        {
            // With no interval stages the general interval of 1 applies. Since interstitials start
            // at (0, 1), clearing (0, 0) shows none and clearing (0, 1) shows one.
            StartAt(0, 0, s => { s.interStartLevel = new StageLevel(0, 1); s.interIntervalStages = new IntervalInfo[0]; s.interInterval = 1; });
            OpenLevel(0, 0);
            SolveLevel();
            Run("press ResultScreen.OnPrssedNextButton", "wait 3");
            Assert.Empty(IronSource.InterstitialsShown);
            SolveLevel();
            Run("press ResultScreen.OnPrssedNextButton", "wait 0.5");
            Assert.Single(IronSource.InterstitialsShown);
        }
    }
}
