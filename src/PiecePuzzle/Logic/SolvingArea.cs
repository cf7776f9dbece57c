/*
 * Spawns the draggable pieces for a stage. The stage grid is split into cell groups, fake groups
 * from the stage's fake shape info are appended, and each group becomes a pooled Shape built from
 * pooled cells. PreInit must run first to create the pools, the shape list and the color
 * dictionary. InitSolvingArea then spawns, and Release returns the pooled cells and shapes and
 * clears the list. Each shape's id is its spawn order, which LockShapeById matches, and each shape
 * receives the GameBoard's pointer-down, drag and check callbacks.
 */
using System;
using System.Collections.Generic;
using PiecePuzzle.Base;
using PiecePuzzle.Grid;
using PiecePuzzle.Sdb;
using PiecePuzzle.Structs;
using PiecePuzzle.Util;
using UnityEngine;
using RenneVio.Sdb;
using RenneVio.Patterns;
using RenneVio.Util;

namespace PiecePuzzle.Logic
{
    using GSFU;
    using StageBuild;

    public class SolvingArea : MonoBehaviour, IPreInit
    {
        [SerializeField] RightTriGridCell _cellPrefab = default;
        [SerializeField] Shape _shapePrefab = default;
        [SerializeField] Transform _poolRoot = default;
        [SerializeField] GameBoard _gameBoard = default;

        [SerializeField] Transform _shapeTrs = default;

        ObjectPool<RightTriGridCell> _cellObjectPool;
        ObjectPool<Shape> _shapeObjectPool;
        List<Shape> _currShapeList;

        GridColorDictionary _gridColorDic;

        public Shape DragingShape { get; set; }
        public int ShapeCount => _currShapeList.Count;

        public void PreInit()
        {
            _cellObjectPool = new ObjectPool<RightTriGridCell>(
                _cellPrefab, "Cell", _poolRoot, 400, 40);
            _shapeObjectPool = new ObjectPool<Shape>(
                _shapePrefab, "Shape", _poolRoot, 20, 5);
            _currShapeList = new List<Shape>();
            _gridColorDic = SdbManager.GetSdbOrNull<ColorSetting>().gridColorDic;
        }

        public void InitSolvingArea(ITriGrid curStageGrid)
        {
            // Fake
            List<List<Vector3Int>> groupList = GameUtil.StageToGroupList(curStageGrid);
            // Fake groups go after the real ones, so the last fakeShapeInfoList.Count entries of
            // groupList are fakes. SpawnShapes relies on that order.
            groupList.AddRange(GetFakeList(curStageGrid));

            SpawnShapes(curStageGrid, groupList);
        }

        /// <summary>
        /// After Release, ShapeCount is 0 until InitSolvingArea spawns again.
        /// </summary>
        public void Release()
        {
            _cellObjectPool.PushAll();
            _shapeObjectPool.PushAll();
            _currShapeList.Clear();
        }

        private void AllClearShapes()
        {

        }

        public void ReturnAllBlocks()
        {
            foreach (var shape in _currShapeList)
                shape.EndTouchedShape(false);
        }

        /// <summary>
        /// Each fake entry yields one group. Its points JSON is parsed and a grid of the entry's
        /// type and size is built. Then, for every point index i, the grid's cell position for i is
        /// collected. The entry's gridType must name a GridType member or Enum.Parse throws.
        /// </summary>
        private List<List<Vector3Int>> GetFakeList(ITriGrid curStageGrid)
        {
            var list = new List<List<Vector3Int>>();

            foreach (var fakeInfo in curStageGrid.fakeShapeInfoList)
            {
                var points = GameUtil.PointJsonTo(fakeInfo.points);
                var gridType = (GridType)Enum.Parse(typeof(GridType), fakeInfo.gridType);
                var grid = GameUtil.InitGridByGridTypeOrNull(gridType, new StageGridData
                {
                    width = fakeInfo.width,
                    height = fakeInfo.height,
                    points = fakeInfo.points,
                });

                var fakeList = new List<Vector3Int>();
                for (int i = 0; i < points.Length; i++)
                {
                    var fakePoint = points[i];
                    // A parsed fake point with group 0 is set to -1.
                    if (fakePoint.group == 0) fakePoint.group = -1;

                    // 처음 그룹이 1로 시작하기 때문
                    fakeList.Add(grid.GetCellPointByIdx(i));
                }
                list.Add(fakeList);
            }

            return list;
        }

        private void SpawnShapes(ITriGrid curStageGrid, List<List<Vector3Int>> groupList)
        {
            // realCount is the number of real stage groups. With 5 groups of which 2 are fake,
            // indexes 0 to 2 are real and 3 and 4 are fake.
            int realCount = groupList.Count - curStageGrid.fakeShapeInfoList.Count;

            int groupCount = 0;
            int fakeCount = 0;            
            foreach (var group in groupList)
            {
                var shape = _shapeObjectPool.Pop();
                shape.transform.SetParent(_shapeTrs);

                // The bounds start at 99 and 0, so they only shrink and grow correctly for
                // coordinates from 0 to 99. They give the group's bounding box in grid units.
                int minX = 99, maxX = 0, minY = 99, maxY = 0;
                var shapeCells = new List<RightTriGridCell>();
                var shapeGridPoints = new List<RightTriPoint>();

                RightTriPoint[] fakePoints = null;
                bool isFake = false;
                // Once groupCount reaches realCount the group is fake, and its point data comes
                // from the matching fake entry. For example, groupCount 3 with realCount 3 reads
                // entry 0. Fake points are then read by position i, so the entry's point array
                // must be at least as long as the group.
                if (realCount <= groupCount)
                {
                    fakePoints = GameUtil.PointJsonTo(curStageGrid.fakeShapeInfoList[groupCount - realCount].points);
                    isFake = true;
                }

                for (int i = 0; i < group.Count; i++)
                {
                    var point = group[i];
                    // fake point processing
                    var shapeGridPoint = fakePoints != null ? fakePoints[i] : curStageGrid[point];

                    shapeGridPoints.Add((RightTriPoint)shapeGridPoint.Clone());
                    var shapeCell = _cellObjectPool.Pop();
                    shapeCell.PreInit();

                    // Get Size
                    minX = Mathf.Min(point.x, minX);
                    maxX = Mathf.Max(point.x, maxX);
                    minY = Mathf.Min(point.y, minY);
                    maxY = Mathf.Max(point.y, maxY);
                    shapeCells.Add(shapeCell);
                }

                // Set Cell Pos
                for (int i = 0; i < group.Count; i++)
                {
                    var point = group[i];
                    // Cell positions are made relative to the bounding-box corner, and z is kept.
                    // A group spanning x 3..5 and y 2..4 gets local x 0..2, y 0..2 and shape size
                    // 3 by 3.
                    shapeCells[i].CellPos = new Vector3Int(point.x - minX, point.y - minY, point.z);
                }

                // Set spawn pos & scale
                var shapeSpawnPos = new Vector3(0, -400f, 0); // 기본값
                float scale = 1f; // 1 : Spawn size 
                // Stored transforms are looked up by spawn index, and a stored world position is
                // multiplied by 100, so 1.5 becomes 150. A shape without a stored transform uses
                // (0,-400,0) and scale 1. That default is appended to the stage's list, so the
                // list grows to cover every spawned shape.
                if (groupCount < curStageGrid.shapeTrsInfoList.Count)
                {
                    shapeSpawnPos = curStageGrid.shapeTrsInfoList[groupCount].worldPos * 100f;
                    scale = curStageGrid.shapeTrsInfoList[groupCount].scale;
                }
                else
                {
                    curStageGrid.shapeTrsInfoList.Add(new ShapeTrsInfo { worldPos = shapeSpawnPos, scale = scale });
                }
               
                // A scale-match value below 0.1 moves the spawn 50 units lower. The board's local
                // y is then subtracted from the spawn y.
                if (DeviceUtil.GetScaleMatch() < 0.1f) shapeSpawnPos.y -= 50f;

                shapeSpawnPos.y -= _gameBoard.transform.localPosition.y;

                // Init shape
                shape.InitShape(this, new CellSpawnInfo()
                {
                    iTriGrid = curStageGrid,
                    shapeCellList = shapeCells,
                    gridTriPointList = shapeGridPoints,
                    shapeSize = new Vector2Int((maxX - minX + 1), (maxY - minY + 1)),
                    gridColorDic = _gridColorDic,
                    shapeId = groupCount
                }, new ShapeSpawnInfo
                {
                    fakeIdx = fakeCount,
                    isFake = isFake,
                    spawnWorldPos = shapeSpawnPos,
                    spawnLocalScale = scale
                }, _gameBoard.OnPointerDownShape, _gameBoard.OnDraggingBoard, _gameBoard.OnCheckingBoard);

                // groupCount advances for every shape and served as its shapeId. fakeCount
                // advances only for fakes, giving them fake indexes 0, 1, 2 in order.
                _currShapeList.Add(shape);
                groupCount++;
                if (isFake) fakeCount++;
            }
        }

        /// <summary>
        /// Each shape whose id appears in ids is locked or unlocked. Ids that match no shape are
        /// ignored, and an empty ids array changes nothing.
        /// </summary>
        public void LockShapeById(bool isLock, params int[] ids)
        {
            foreach (var shape in _currShapeList)
            {
                foreach (var id in ids)
                {
                    if (shape.ShapeId == id) shape.LockShape(isLock);
                }
            }
        }
    }
}
