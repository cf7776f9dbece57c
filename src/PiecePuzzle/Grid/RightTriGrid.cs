/*
 * Builds a triangle grid from StageGridData. It either parses stored points or fills default
 * points, reads the shape and fake-shape lists, and precomputes each triangle's position relative
 * to the grid centre. GetCellPointByIdx and PosToIndex convert between a flat index and (x, y, z),
 * and all lookups rely on them. Subclasses change the cell shape only through the virtual members
 * below. TrimSize crops the grid to the cells that hold grouped triangles.
 */
using System.Collections;
using System.Collections.Generic;
using PiecePuzzle.GSFU;
using PiecePuzzle.Logic;
using PiecePuzzle.Structs;
using PiecePuzzle.Util;
using UnityEngine;

namespace PiecePuzzle.Grid
{
    /// <summary>
    /// 정사각형 한 칸(x, y)을 두 대각선으로 자른 직각삼각형 4개(z: 0 위, 1 왼쪽, 2 오른쪽, 3 아래)의 그리드.
    /// idx = (y * width + x) * 칸당 삼각형 수 + z, y는 아래쪽으로 증가.
    /// 삼각형은 빗변 1, 높이 0.5 (회전 0일 때 꼭짓점이 위), 위치는 삼각형 중심(칸 단위).
    /// </summary>
    public class RightTriGrid : ITriGrid
    {
        /// <summary>
        /// Indexed by z: where the centre of each triangle sits relative to its cell centre.
        /// </summary>
        static readonly Vector2[] TriOffsets = { new Vector2(0f, 0.25f), new Vector2(-0.25f, 0f), new Vector2(0.25f, 0f), new Vector2(0f, -0.25f) };
        /// <summary>
        /// Indexed by z: how far each triangle is turned from the point-up base shape.
        /// </summary>
        static readonly float[] TriRotations = { 180f, 270f, 90f, 0f };
        static readonly int[] TriColorIndexs = { 0, 1, 2, 3 };

        public int width { get; set; }
        public int height { get; set; }
        public int stageIdx { get; set; }
        public string difficulty { get; set; }
        public string checkDone { get; set; }
        public string stageName { get; set; }
        public GridType gridType { get; set; }
        public int[] colorIndexs { get; set; }
        public RightTriPoint[] points { get; set; }
        public List<Vector2> localPosList { get; set; }

        public List<ShapeTrsInfo> shapeTrsInfoList { get; set; }
        public List<FakeShapeInfo> fakeShapeInfoList { get; set; }

        #region Cell Shape

        /// <summary>
        /// The base constructor reads these virtual members, and C# already uses a subclass's
        /// override while the base constructor is running, so overrides must not depend on subclass
        /// instance fields.
        /// </summary>
        protected virtual int CellCount => 4;
        protected virtual Vector2[] Offsets => TriOffsets;
        protected virtual float[] Rotations => TriRotations;
        protected virtual int[] DefaultColorIndexs => TriColorIndexs;

        // 칸 중심 (칸 단위, 격자만 - 줄마다 어긋나지 않음)
        protected virtual Vector2 CellCenter(int x, int y) => new Vector2(x, -y);

        #endregion

        public RightTriGrid(StageGridData data) : this(data, GridType.Triangle)
        {
        }

        protected RightTriGrid(StageGridData data, GridType type)
        {
            gridType = type;
            width = data.width;
            height = data.height;
            stageIdx = data.index;
            stageName = data.stageName;
            difficulty = data.difficulty;
            checkDone = data.checkDone;
            // Cloned so that edits to one grid's colours never change the shared static table.
            colorIndexs = (int[])DefaultColorIndexs.Clone();

            if (!string.IsNullOrEmpty(data.points))
            {
                // Stored points replace the defaults completely, so the stored array must hold
                // width * height * CellCount entries in index order.
                points = GameUtil.PointJsonTo(data.points);
            }
            else
            {
                points = new RightTriPoint[width * height * CellCount];
                for (int i = 0; i < points.Length; i++)
                {
                    // Defaults repeat the colour pattern cell by cell: with CellCount 4, idx 6
                    // gets colorIndexs[2].
                    points[i] = new RightTriPoint { idx = i, group = 0, colorIdx = colorIndexs[i % CellCount] };
                }
            }

            // A missing or empty JSON string gives an empty list rather than null.
            var shapes = string.IsNullOrEmpty(data.shapeTrss) ? null : JsonUtility.FromJson<ShapeTrsWrapper>(data.shapeTrss).shapes;
            shapeTrsInfoList = shapes != null ? new List<ShapeTrsInfo>(shapes) : new List<ShapeTrsInfo>();

            var fakes = string.IsNullOrEmpty(data.fakeShapes) ? null : JsonUtility.FromJson<FakeShapeWrapper>(data.fakeShapes).fakeShapeInfos;
            fakeShapeInfoList = fakes != null ? new List<FakeShapeInfo>(fakes) : new List<FakeShapeInfo>();

            // 그리드 가운데가 (0, 0)
            var middle = (CellCenter(0, 0) + CellCenter(width - 1, height - 1)) * 0.5f;
            // Example with a 2 x 1 square grid: the centres are (0,0) and (1,0), so middle is
            // (0.5,0); idx 2 is cell (0,0) with z 2, giving (0,0) - (0.5,0) + (0.25,0) =
            // (-0.25,0).
            localPosList = new List<Vector2>(points.Length);
            for (int i = 0; i < points.Length; i++)
            {
                var pos = GetCellPointByIdx(i);
                localPosList.Add(CellCenter(pos.x, pos.y) - middle + Offsets[pos.z]);
            }
        }

        public RightTriPoint this[Vector3Int point]
        {
            get
            {
                // Any coordinate outside the grid or the cell gives null, so neighbour lookups can
                // step off the edge without checking first.
                if (point.x < 0 || point.x >= width || point.y < 0 || point.y >= height || point.z < 0 || point.z >= CellCount)
                    return null;
                return points[PosToIndex(point)];
            }
            // The setter skips the range test and writes at the computed index.
            set => points[PosToIndex(point)] = value;
        }

        /// <summary>
        /// Inverse of PosToIndex: with width 3 and CellCount 4, idx 17 is cell 4, which gives x 1,
        /// y 1, z 1.
        /// </summary>
        public Vector3Int GetCellPointByIdx(int idx)
        {
            var cell = idx / CellCount;
            return new Vector3Int(cell % width, cell / width, idx % CellCount);
        }

        public int PosToIndex(Vector3Int pos)
        {
            // Example: (1, 1, 1) with width 3 and CellCount 4 gives (1*3+1)*4+1 = 17.
            return (pos.y * width + pos.x) * CellCount + pos.z;
        }

        public RightTriPoint[] GetCellPoints(Vector2Int pos)
        {
            var cellPoints = new RightTriPoint[CellCount];
            // A cell's triangles sit next to each other from z 0 upward, so a copy starting at z 0
            // covers the whole cell.
            var startIdx = PosToIndex(new Vector3Int(pos.x, pos.y, 0));
            for (int z = 0; z < CellCount; z++)
            {
                cellPoints[z] = points[startIdx + z];
            }

            return cellPoints;
        }

        public float GetRotationZ(int gridPointIdx)
        {
            // Depends only on z, so every cell uses the same rotation table.
            return Rotations[gridPointIdx % CellCount];
        }

        // 회전된 셀 안에서도 글자는 똑바로
        public float GetEditorTextRotation(int idx)
        {
            return -GetRotationZ(idx);
        }

        // 그룹이 있는(-1이 아닌) 칸만 남긴 새 그리드
        public ITriGrid TrimSize()
        {
            // Minimums start past the grid and maximums at -1, so the first grouped triangle sets
            // all four bounds.
            int minX = width, maxX = -1, minY = height, maxY = -1;
            for (int i = 0; i < points.Length; i++)
            {
                if (points[i].group < 0)
                    continue;

                var pos = GetCellPointByIdx(i);
                minX = Mathf.Min(minX, pos.x);
                maxX = Mathf.Max(maxX, pos.x);
                minY = Mathf.Min(minY, pos.y);
                maxY = Mathf.Max(maxY, pos.y);
            }

            // maxX still -1 means no triangle has a group, and the same grid is returned instead
            // of a copy.
            if (maxX < 0)
                return this;

            // Without points data the new grid starts with default points, which the loop below
            // overwrites.
            var trimmed = GameUtil.InitGridByGridTypeOrNull(gridType, new StageGridData
            {
                index = stageIdx,
                stageName = stageName,
                width = maxX - minX + 1,
                height = maxY - minY + 1,
                difficulty = difficulty,
                checkDone = checkDone,
                gridType = gridType.ToString()
            });

            for (int i = 0; i < trimmed.points.Length; i++)
            {
                var pos = trimmed.GetCellPointByIdx(i);
                // Example: with grouped cells x 2..3 and y 1, trimmed idx 0 reads source cell (2,
                // 1, 0).
                var point = (RightTriPoint)this[new Vector3Int(pos.x + minX, pos.y + minY, pos.z)].Clone();
                // The index is renumbered to match the triangle's slot in the smaller grid.
                point.idx = i;
                trimmed.points[i] = point;
            }

            // The shape lists are the same objects as in this grid, not copies, so changing one
            // grid's lists changes the other's.
            trimmed.shapeTrsInfoList = shapeTrsInfoList;
            trimmed.fakeShapeInfoList = fakeShapeInfoList;
            return trimmed;
        }

        public IEnumerator<RightTriPoint> GetEnumerator()
        {
            // Enumerates points in flat index order.
            return ((IEnumerable<RightTriPoint>)points).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
