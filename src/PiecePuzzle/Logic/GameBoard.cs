/*
 * Builds a puzzle board from stage grid data and handles placing dragged shapes on it. PreInit
 * must run first, because it creates the pools and lists. InitGameBoard then returns the old
 * objects and builds the grid. After that it spawns one board cell and one border cell for each
 * triangle whose group is not negative. During a drag, OnPointerDownShape frees the board cells a
 * shape held, and OnDraggingBoard finds the nearest fit and stores it in _lastFitGridCellList.
 * OnCheckingBoard then commits that fit, snaps the shape, and switches to the Cleared state once
 * every board cell is landed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using PiecePuzzle.Effect;
using PiecePuzzle.Grid;
using PiecePuzzle.GSFU;
using PiecePuzzle.Sdb;
using PiecePuzzle.Sound;
using PiecePuzzle.Structs;
using PiecePuzzle.Util;
using UnityEngine;
using RenneVio.Extensions.Unity;
using RenneVio.Patterns;
using RenneVio.Sdb;

namespace PiecePuzzle.Logic
{
    public class GameBoard : MonoBehaviour, Base.IPreInit
    {
        // Members
        [SerializeField] private RightTriGridCellBase _boardCellPrefab;
        [SerializeField] private RightTriGridCellBase _borderCellPrefab;
        [SerializeField] private Transform _borderParentPrefab;
        [SerializeField] private Transform _borderRoot;
        [SerializeField] private Transform _boardRoot;
        [SerializeField] private Transform _hintRoot;
        [SerializeField] private Transform _shapeTrs;
        [SerializeField] private Animator _animator;
        [SerializeField] Color _borderColor;
        [SerializeField] float _borderScale;

        // Object Pool
        ObjectPool<RightTriGridCellBase> _cellObjectPool;
        ObjectPool<RightTriGridCellBase> _borderObjectPool;
        ObjectPool<Transform> _borderParentObjectPool;
        ObjectPool<RightTriGridCellBase> _hintCellObjectPool;
        
        // Class Members
        ITriGrid _iTriGrid;
        /// <summary>
        /// Board cells in spawn order, one per triangle whose group is not negative. Drag matching,
        /// the fill check and the tutorial's first-cell flag all read this list.
        /// </summary>
        List<RightTriGridCellBase> _gridCellList;
        /// <summary>
        /// Cells chosen by the last OnDraggingBoard call. An empty list means no fit, which
        /// OnCheckingBoard treats as a failed drop. After a successful fit this field refers to the
        /// same list object as _fitBlockPosList, so clearing either one clears both.
        /// </summary>
        List<RightTriGridCellBase> _lastFitGridCellList;
        GridColorDictionary _gridColorDic;

        // Settings
        float _checkRange = 150f;

        /// <summary>
        /// Highest group index among the spawned board cells; ClearAllObjects resets it to 0.
        /// </summary>
        public int MaxGroupIdx { get; private set; }
        /// <summary>
        /// Number of shapes on the board. OnCheckingBoard raises it, picking up a landed shape
        /// lowers it, and clearing or resetting the board sets it to zero.
        /// </summary>
        public int LandedShapeCount { get; private set; }

        #region Unity Methods
        /// <summary>
        /// Creates the pools and lists that every other method uses, so it must run before
        /// InitGameBoard. The color dictionary comes from the ColorSetting data and is indexed by
        /// color type, then by color index.
        /// </summary>
        public void PreInit()
        {
            _cellObjectPool = new ObjectPool<RightTriGridCellBase>(_boardCellPrefab, "Cell", _boardRoot);
            _borderObjectPool = new ObjectPool<RightTriGridCellBase>(_borderCellPrefab, "BorderCell", _borderRoot, 400, 40, false, false);
            _borderParentObjectPool = new ObjectPool<Transform>(_borderParentPrefab, "BorderPrefab", _borderRoot, 100, 10);
            _hintCellObjectPool = new ObjectPool<RightTriGridCellBase>(_boardCellPrefab, "HintCell", _hintRoot);

            _gridCellList = new List<RightTriGridCellBase>();
            _lastFitGridCellList = new List<RightTriGridCellBase>();
            _gridColorDic = SdbManager.GetSdbOrNull<ColorSetting>().gridColorDic;
        }

        #endregion
        #region Grid Methods


        #endregion
        #region Make Board Methods

        /// <summary>
        /// Rebuilds the board for a stage. Pooled objects are returned and the transform is reset
        /// before the new grid is created, and then cells are spawned from it. The grid is returned
        /// to the caller.
        /// </summary>
        public ITriGrid InitGameBoard(StageGridData currStageGridData)
        {
            ClearAllObjects();
            ResetBoardTrs();
            
            // The stage's grid type string is parsed, and the result picks which grid
            // implementation is built from the stage data.
            _iTriGrid = GameUtil.InitGridByGridTypeOrNull(GameUtil.ParseGridType(currStageGridData.gridType), currStageGridData);
            LandedShapeCount = 0;
            
            SpawnGridObjectsByRightTriGrid();
            
            return _iTriGrid;
        }

        /// <summary>
        /// Tears the board down and also drops any pending fit, so a later OnCheckingBoard cannot
        /// land a shape on stale cells.
        /// </summary>
        public void Release()
        {
            ClearAllObjects();
            _animator.enabled = false;
            _lastFitGridCellList.Clear();
        }
        
        /// <summary>
        /// Returns every board, hint and border object to its pool and forgets the board cells, so
        /// the board stays empty until cells are spawned again.
        /// </summary>
        public void ClearAllObjects()
        {
            _cellObjectPool.PushAll(false);
            _hintCellObjectPool.PushAll(false);
            
            _borderObjectPool.PushAll(false);
            _borderParentObjectPool.PushAll(false);
            
            _gridCellList.Clear();
            MaxGroupIdx = 0;
            LandedShapeCount = 0;
        }
        
        /// <summary>
        /// Walks every triangle of the grid in index order. For each triangle whose group is not
        /// negative, it places a board cell and a dark border cell at the grid's local position
        /// scaled by 100. Only Triangle and Diamond grids are handled; any other type throws before
        /// a cell is spawned.
        /// </summary>
        public void SpawnGridObjectsByRightTriGrid()
        {
            var objIdx = -1;
            int gridMaxCount;
            switch (_iTriGrid.gridType)
            {
                case GridType.Triangle:
                    gridMaxCount = 4;
                    break;
                case GridType.Diamond:
                    gridMaxCount = 8;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            
            foreach (var tri in _iTriGrid)
            {
                // The index also advances for skipped triangles, so it stays aligned with
                // localPosList and GetCellPointByIdx.
                objIdx++;
                if (tri.group < 0)
                    continue;

                var trCell = _cellObjectPool.Pop();
                var trans = trCell.transform;
                var pos = _iTriGrid.GetCellPointByIdx(objIdx);
                trans.localPosition = _iTriGrid.localPosList[objIdx] * 100f;
                trans.localScale = Vector3.one;
                trans.name = GameUtil.PointToString(pos);
                trans.SetRotationZ(_iTriGrid.GetRotationZ(tri.idx));
                
                trCell.CellPos = pos;
                trCell.CellEnabled = true;
                trCell.IsLanded = false;
                trCell.ShapeId = -1;

                // Board cells take their color from the None palette at the triangle's color
                // index, while hint cells use the triangle's own color type.
                var color = _gridColorDic[GridColorType.None].colors[tri.colorIdx];
                trCell.SetCellColor(color, true, false);
                
                _gridCellList.Add(trCell);
                
                if (MaxGroupIdx < tri.group)
                    MaxGroupIdx = tri.group;
                
                var trBorderCell = _borderObjectPool.Pop();
                var borderTrans = trBorderCell.transform;
                Vector2 localBorderPos = _iTriGrid.localPosList[objIdx] * 100f;
                // The border sits 20 units below its cell; for example, a cell at local (100, 50)
                // gets its border at (100, 30).
                borderTrans.localPosition = localBorderPos.WithIncY(-20f); 
                borderTrans.localScale = Vector3.one;
                borderTrans.SetRotationZ(_iTriGrid.GetRotationZ(tri.idx));
 
                trBorderCell.CellEnabled = true;
                trBorderCell.SetCellColor(new Color(0f, 0f, 0f, 0.9f), false, false);
            }
        }

        /// <summary>
        /// Overlays a half-transparent, repeatedly fading cell on every triangle in the given
        /// group, colored by the triangle's own color type. HideHint returns these cells to the
        /// pool.
        /// </summary>
        public void ShowHint(int showGroup)
        {
            var objIdx = -1;
            foreach (var tri in _iTriGrid)
            {
                objIdx++;
                if (tri.group != showGroup)
                    continue;
                
                var trCell = _hintCellObjectPool.Pop();
                var trans = trCell.transform;
                var pos = _iTriGrid.GetCellPointByIdx(objIdx);
                trans.localPosition = _iTriGrid.localPosList[objIdx] * 100f;
                trans.localScale = Vector3.one;
                trans.name = GameUtil.PointToString(pos);
                trans.SetRotationZ(_iTriGrid.GetRotationZ(tri.idx));

                trCell.CellPos = pos;
                // If a negative group is requested, the hint cells are placed but disabled.
                trCell.CellEnabled = tri.group >= 0;

                var color = _gridColorDic[tri.gridColorType].colors[tri.colorIdx];
                trCell.SetCellColor(color.WithAlpha(0.5f), true, true);
                
                trCell.StartRepeatingFade();
            }
        }

        public void HideHint()
        {
            _hintCellObjectPool.PushAll();
        }


        #endregion
        #region Check Methods
        
        /// <summary>
        /// Scratch lists reused on every drag update; OnDraggingBoard clears both at its start.
        /// </summary>
        List<InRangeCellInfo> _inRangeCellList = new List<InRangeCellInfo>();
        List<RightTriGridCellBase> _fitBlockPosList = new List<RightTriGridCellBase>();

        /// <summary>
        /// A candidate snap: a board cell, the offset from the shape's first cell to that board
        /// cell, and the offset's squared length, which is used for sorting.
        /// </summary>
        private class InRangeCellInfo
        {
            public RightTriGridCellBase cell;
            public Vector3 offset;
            public float sqr;
        }

        /// <summary>
        /// Called when a shape is picked up. The shape's cells become unlanded, and every board
        /// cell holding one of its cells' shape ids is freed. LandedShapeCount drops by one only if
        /// some board cell was freed.
        /// </summary>
        public void OnPointerDownShape(Shape shape)
        {
            var wasLanded = false;
            foreach (var shapeCell in shape.ShapeCellList)
            {
                shapeCell.IsLanded = false;
                
                foreach (var gridCell in _gridCellList)
                {
                    if (gridCell.ShapeId != shapeCell.ShapeId)
                        continue;

                    gridCell.ShapeId = -1;
                    gridCell.IsLanded = false;
                    wasLanded = true;
                }
                    
            }

            if (wasLanded)
                LandedShapeCount--;
        }
        
        /// <summary>
        /// Finds where the dragged shape would snap and previews it there. A candidate is an
        /// enabled board cell near the shape's first cell with a compatible z. The shape's last
        /// cell, moved by the same offset, must also land on a compatible board cell. Candidates
        /// are tried nearest first, and the first offset that puts every shape cell on a distinct
        /// unlanded board cell wins.
        /// </summary>
        public void OnDraggingBoard(Shape shape)
        {
            var shapeFirstCell = shape.ShapeCellList[0];
            var shapeCellPos = shapeFirstCell.CellPos;
            var zVal = shapeCellPos.z;
            var originPosition = shapeFirstCell.transform.position;

            _inRangeCellList.Clear();
            _fitBlockPosList.Clear();
            
            for (int i = 0; i < _gridCellList.Count; i++)
            {
                var boardCell = _gridCellList[i];
                
                if (boardCell.CellEnabled == false)
                    continue;
                
                if (IsSameCellPosZ(_iTriGrid.gridType, boardCell.CellIdx, zVal) == false)
                    continue;
                
                var vec = boardCell.transform.position - originPosition;

                // A box test of 150 world units each way around the first cell; for example, an
                // offset of (120, -90) passes and (160, 0) does not.
                if (Mathf.Abs(vec.x) < _checkRange && Mathf.Abs(vec.y) < _checkRange)
                {
                    var isInRange = false;
                    
                    // Only cells from index i onward are searched for the last-cell match. A match
                    // counts when the squared distance is at most 0.1.
                    for (int j = i; j < _gridCellList.Count; j++)
                    {
                        var shapeLastCell = shape.ShapeCellList[shape.ShapeCellList.Count - 1];

                        if (IsSameCellPosZ(_iTriGrid.gridType, _gridCellList[j].CellIdx, shapeLastCell.CellPos.z) == false)
                            continue;

                        var calculatedPosition = (shapeLastCell.transform.position + vec);
                        var distance = (_gridCellList[j].transform.position - calculatedPosition).sqrMagnitude;

                        if (distance <= 0.1f)
                        {
                            isInRange = true;
                            break;
                        }
                    }
                    
                    if (isInRange)
                        _inRangeCellList.Add(new InRangeCellInfo(){cell = boardCell, offset = vec, sqr = vec.sqrMagnitude});
                }
            }

            // Sorting by squared offset makes the nearest candidate the first one tried.
            _inRangeCellList.Sort((info1, info2) =>
            {
                if (info1.sqr < info2.sqr)
                    return -1;
                else if (info1.sqr > info2.sqr)
                    return 1;
                return 0;
            });

            // 가장 짧은 것부터 체크
            foreach (var info in _inRangeCellList)
            {
                var offset = info.offset;

                _fitBlockPosList.Clear();
                foreach (var shapeCell in shape.ShapeCellList)
                {
                    var calculatedPosition = (shapeCell.transform.position + offset);

                    foreach (var tGridCell in _gridCellList)
                    {
                        if(tGridCell.IsLanded)
                            continue;

                        var dist = (tGridCell.transform.position - calculatedPosition).sqrMagnitude;
                        if (dist > 0.1f)
                            continue;
                        
                        // Duplicates are skipped, so one board cell cannot satisfy two shape
                        // cells.
                        if(_fitBlockPosList.Contains(tGridCell))
                            continue;
                        
                        _fitBlockPosList.Add(tGridCell);
                    }
                }

                // A full count means every shape cell found a free board cell at this offset.
                // Otherwise the next nearest candidate is tried; if none fits, the list keeps the
                // last partial result.
                if (_fitBlockPosList.Count == shape.ShapeCellList.Count)
                {
                    break;
                }
            }
            
            // All previews are cleared first, so a fit from an earlier drag frame does not stay
            // tinted.
            foreach (var boardCell in _gridCellList)
            {
                boardCell.SetDefaultColor();
            }
            
            // Without a full fit, the pending fit is dropped and a release at this point fails.
            if (_fitBlockPosList.Count < shape.ShapeCellList.Count)
            {
                _lastFitGridCellList.Clear();
                
                return;
            }
            else
            {
                // This assigns the same list object rather than a copy, so the next drag update's
                // clear of _fitBlockPosList also empties this list.
                _lastFitGridCellList = _fitBlockPosList;

                int shapeCellIdx = 0;
                
                // Fit cells were appended while walking the shape cells in order, so the n-th fit
                // cell is tinted with the n-th shape cell's color at half alpha.
                foreach (var fitCell in _lastFitGridCellList)
                {
                    fitCell.SetCellColor(shape.ShapeCellList[shapeCellIdx++].GetDefaultColor().WithAlpha(0.5f));
                }
            }
        }
        
        /// <summary>
        /// Called when a shape is released. With no pending fit, the shape is told the drop failed.
        /// Otherwise the fitted board cells are marked with the shape's id, the shape moves so its
        /// first cell sits on the first fitted cell, and the stage clears once every board cell is
        /// landed.
        /// </summary>
        public void OnCheckingBoard(Shape shape)
        {
            if (_lastFitGridCellList.Count == 0)
            {
                shape.EndTouchedShape(false);
                return;
            }

            foreach (var gridCell in _lastFitGridCellList)
            {
                gridCell.IsLanded = true;
                gridCell.ShapeId = shape.ShapeId;
                gridCell.SetDefaultColor();
            }

            foreach (var shapeCell in shape.ShapeCellList)
            {
                shapeCell.IsLanded = true;
            }
            
            LandedShapeCount++;

            // Only the x and y of the offset are applied. For example, a first fit cell at (310,
            // 120) and a first shape cell at (300, 125) shift the shape by (10, -5).
            Vector3 vec = _lastFitGridCellList[0].transform.position - shape.ShapeCellList[0].transform.position;
            shape.transform.position = shape.transform.position.WithIncXY(vec);

            shape.EndTouchedShape(true);
            // Clearing here also empties _fitBlockPosList, since both fields refer to the same
            // list after a fit.
            _lastFitGridCellList.Clear();
            
            // All Filled
            if (IsAllFilledOnBoard())
            {
                IngameController.Instance.GameFsm.ChangeState(GameState.Cleared);
            }
        }

        /// <summary>
        /// Decides whether a board value (CellIdx at the call sites) is compatible with a shape
        /// cell's z value. Triangle grids need equal values. Diamond grids also accept pairs that
        /// differ by 6 or whose product is 8 or 15, such as 1 and 7, 2 and 4, or 3 and 5.
        /// </summary>
        bool IsSameCellPosZ(GridType gridType, int boardPosZ, int cellPosZ)
        {
            switch (gridType)
            {
                case GridType.Triangle:
                    return boardPosZ == cellPosZ;
                case GridType.Diamond:
                    if(boardPosZ == cellPosZ) return true;
                    
                    if (Mathf.Abs(boardPosZ - cellPosZ) == 6)
                        return true;

                    if (boardPosZ * cellPosZ == 8 || boardPosZ * cellPosZ == 15)
                        return true;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(gridType), gridType, null);
            }

            return false;
        }

        /// <summary>
        /// True only when every spawned board cell is landed; if no cells were spawned, All returns
        /// true.
        /// </summary>
        bool IsAllFilledOnBoard()
        {
            return _gridCellList.All(gridCell => gridCell.IsLanded == true);
        }

        #endregion
        #region Animations
        
        /// <summary>
        /// Fires a landing particle along the board's outline. For each column it takes the lowest
        /// and highest grouped triangle at z 0, and for each row after row 0 the leftmost and
        /// rightmost one. A triangle at both a column end and a row end is added more than once.
        /// Each particle is raised by 2.2 in y.
        /// </summary>
        public void PlayParticleBlocks()
        {
            List<Vector2> posList = new List<Vector2>();
            
            // Left Line
            for (int xe = 0; xe < _iTriGrid.width; xe++)
            {
                for (int ye = 0; ye < _iTriGrid.height; ye++)
                {
                    Vector3Int posBoard = new Vector3Int(xe, ye, 0);
                    var tri = _iTriGrid[posBoard];
                    if (tri == null || tri.group < 0)
                        continue;

                    var objIdx = _iTriGrid.PosToIndex(new Vector3Int(xe, ye, 0));
                    
                    posList.Add(_iTriGrid.localPosList[objIdx]);
                    
                    break;
                }
            }

            // Right Line
            for (int xe = 0; xe < _iTriGrid.width; xe++)
            {
                for (int ye = _iTriGrid.height - 1; ye >= 0; ye--)
                {
                    Vector3Int posBoard = new Vector3Int(xe, ye, 0);
                    var tri = _iTriGrid[posBoard];
                    if (tri == null || tri.group < 0)
                        continue;

                    var objIdx = _iTriGrid.PosToIndex(new Vector3Int(xe, ye, 0));
                    
                    posList.Add(_iTriGrid.localPosList[objIdx]);
                    
                    break;
                }
            }

            // Left-Top Line
            for (int ye = 0; ye < _iTriGrid.height; ye++)
            {
                for (int xe = 0; xe < _iTriGrid.width; xe++)
                {
                    // Row 0 is left out of both row passes.
                    if(ye == 0)
                        break;
                    
                    Vector3Int posBoard = new Vector3Int(xe, ye, 0);
                    var tri = _iTriGrid[posBoard];
                    if (tri == null || tri.group < 0)
                        continue;

                    var objIdx = _iTriGrid.PosToIndex(new Vector3Int(xe, ye, 0));
                    
                    posList.Add(_iTriGrid.localPosList[objIdx]);
                    
                    break;
                }
            }
            
            // Bottom-Right Line
            for (int ye = _iTriGrid.height - 1; ye >= 0; ye--)
            {
                for (int xe = _iTriGrid.width - 1; xe >= 0; xe--)
                {
                    if(ye == 0)
                        break;
                    
                    Vector3Int posBoard = new Vector3Int(xe, ye, 0);
                    var tri = _iTriGrid[posBoard];
                    if (tri == null || tri.group < 0)
                        continue;

                    var objIdx = _iTriGrid.PosToIndex(new Vector3Int(xe, ye, 0));
                    
                    posList.Add(_iTriGrid.localPosList[objIdx]);
                    
                    break;
                }
            }

            foreach (var position in posList)
            {
                Singleton<EffectManager>.Instance.FireNormalParticle(EffectType.ClearBlockLand, new Vector2(position.x, position.y + 2.2f));
            }
        }

        /// <summary>
        /// Frees every board cell and restores its color, leaving the board as it was after
        /// spawning without spawning again.
        /// </summary>
        public void AllResetLandFlag()
        {
            foreach (var gridCell in _gridCellList)
            {
                gridCell.IsLanded = false;
                gridCell.ShapeId = -1;
                gridCell.SetDefaultColor();
            }

            LandedShapeCount = 0;
        }

        /// <summary>
        /// Coroutine that waits 0.3 seconds and plays the completion sound. It then runs the Clear
        /// state from its start, waits for its length, and turns the animator off again.
        /// </summary>
        public System.Collections.IEnumerator PlayEndAnimation()
        {
            yield return new WaitForSeconds(.3f);
            Singleton<SoundManager>.Instance.PlayEffect(EffectSound.BoardComplete);
            
            // Animated Clear!
            _animator.enabled = true;
            _animator.Play("Clear", -1, 0f);
            yield return null; // the state Play asks for is current from the next frame
            // The length is read after the extra frame, from layer 0's current state.
            yield return new WaitForSeconds(_animator.GetCurrentAnimatorStateInfo(0).length);
            _animator.enabled = false;
        }

        /// <summary>
        /// Shrinks the board according to its height and then slides it up. A height of 4 gives 0.8
        /// - 0.1 * 4 / 2 = 0.6, and the move to local y 600 starts only when the 0.2 second scale
        /// tween completes. A grid with zero height is left untouched.
        /// </summary>
        public void MoveTop()
        {
            if (_iTriGrid.height == 0)
                return;
            
            var endScale = 0.8f - 0.1f * _iTriGrid.height / 2f;
            
            transform.DOScale(endScale, 0.2f).SetEase(Ease.OutExpo)
                .OnComplete(() =>
                {
                    transform.DOLocalMoveY(600f, 0.5f).SetEase(Ease.OutBack);
                });
        }
        
        /// <summary>
        /// Kills running tweens first, so a pending MoveTop scale or move cannot override the reset
        /// position (0, 250) and unit scale.
        /// </summary>
        public void ResetBoardTrs()
        {
            transform.DOKill();
            transform.localPosition = new Vector2(0f, 250f);
            transform.localScale = Vector3.one;
        }
        
        #endregion
        #region Tutorial

        /// <summary>
        /// Sets only the first spawned board cell's landed flag, which affects IsAllFilledOnBoard
        /// and the fit checks for that cell.
        /// </summary>
        public void SetLandedFirstCellForTutorial(bool enable)
        {
            _gridCellList[0].IsLanded = enable;
        }
        
        #endregion
    }
}
