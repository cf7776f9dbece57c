/*
 * Edits a stage grid of triangle cells inside the Unity editor. An ITriGrid model is built from a
 * stage name and size, or from loaded StageGridData, and one editor cell object is spawned under
 * Root for each grid point. Group, color type and color index edits on clicked cells are written
 * back into that model. A second copy of the grid, drawn under GroupRoot, is used to edit group
 * numbers. Piece-edit mode spawns one ShapeForEditor per group and per stored fake shape, and
 * keeps each shape's position and scale in the grid's shapeTrsInfoList at the same list index. A
 * separate small grid under PieceGeneratorRoot draws shapes that can be added to the stage as fake
 * shapes. ForceAwake must run before anything else, because it loads the prefab, color settings
 * and scene roots that every later spawn and clear uses.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PiecePuzzle.Grid;
using PiecePuzzle.Sdb;
using PiecePuzzle.GSFU;
using PiecePuzzle.Logic;
using PiecePuzzle.Structs;
using PiecePuzzle.Util;
using RenneVio.Attribute;
using RenneVio.Extensions.Unity;
using RenneVio.Sdb;
using RenneVio.Util;

namespace PiecePuzzle.StageBuild
{
    /// <summary>
    /// Runs in edit mode, which is why every removal goes through DestroyImmediate rather than
    /// Destroy.
    /// </summary>
    [ExecuteInEditMode]
    public class StageBuildController : MonoBehaviour
    {
        #region #1. Stage Information and Create

        /// <summary>
        /// Expected in the form index_name. For example, "12_Forest" gives stage index 12 and name
        /// "Forest"; any text after a second underscore is dropped.
        /// </summary>
        [Header("Stage Setting")]
        [Space(10)]
        [ReadOnly]
        public string stageFullName;
        /// <summary>
        /// Backing fields for Width and Height. RefreshGridData writes them directly, because going
        /// through the properties would call OnChangedSize and replace the loaded stage with an
        /// empty grid.
        /// </summary>
        [ReadOnly][SerializeField] private int _width;
        [ReadOnly][SerializeField] private int _height;
        /// <summary>
        /// Copied from the loaded grid and written back on save, where an empty value is stored as
        /// "None".
        /// </summary>
        [ReadOnly] public string levelDifficulty;
        [ReadOnly] public string levelCheckDone;
		
        /// <summary>
        /// Applied to every main-grid cell through SetPolygonScale whenever BrushSize is set.
        /// </summary>
        private int            _brushSize;
		
        private ColorSetting _colorSetting;
        private GridColorDictionary _gridColorDic;
		
        /// <summary>
        /// Setting a different value clears the scene and creates a fresh empty grid through
        /// OnChangedSize, so unsaved cell edits are lost. Setting the same value does nothing
        /// visible.
        /// </summary>
        public int Width
        {
            get => _width;
            set
            {
                if (_width != value)
                {
                    _width = value;
                    OnChangedSize();
                }

                _width = value;
            }
        }
		
        /// <summary>
        /// Same rule as Width: a changed height rebuilds an empty grid of the new size.
        /// </summary>
        public int Height
        {
            get => _height;
            set
            {
                if (_height != value)
                {
                    _height = value;
                    OnChangedSize();
                }

                _height = value;
            }
        }
        
        #endregion
        
        #region #2. RightTriGrid Settings

        /// <summary>
        /// The model that all main-grid edits read and write. Cells are spawned in the order the
        /// grid enumerates, so rightTriGridCellList[i] is the cell for grid index i, and PosToIndex
        /// lookups into that list depend on this.
        /// </summary>
        public ITriGrid _iTriGrid;
        [HideInInspector]
        public List<RightTriGridCellForEditor> rightTriGridCellList = new List<RightTriGridCellForEditor>();
        /// <summary>
        /// Cells of the group-editing copy, parented under GroupRoot. Both ClearAllGroupObjects and
        /// AllClearPiece empty it.
        /// </summary>
        public Boo.Lang.List<RightTriGridCellForEditor> rightGroupCellList = new Boo.Lang.List<RightTriGridCellForEditor>();
        
        private RightTriGridCellForEditor _rightTriGridCellForEditor;
        private Transform _root;
        private Transform _groupRoot;

        /// <summary>
        /// The setter always reapplies the scale to every cell, even when the value is unchanged.
        /// </summary>
        public int BrushSize
        {
            get => _brushSize;
            set
            {
                _brushSize = value;
                OnChangedBrushSize();
            }
        }

        public StageEditMode CurrEditMode { get; set; }
        public GridType      CurrGridType { get; set; }

        /// <summary>
        /// Loads the color settings, the cell prefab and the Root and GroupRoot transforms, then
        /// creates a placeholder RightTriGrid of the current size without spawning any cells.
        /// GameObject.Find throws here if either root object is missing from the scene, and
        /// AwakeShapeController additionally needs PieceGeneratorRoot.
        /// </summary>
        public void ForceAwake()
        {
            Debug.Log("FORCE UPDAQTE");
            _colorSetting              = SdbManager.GetSdbOrNull<ColorSetting>();
            _gridColorDic              = _colorSetting.gridColorDic;
            _rightTriGridCellForEditor = Resources.Load<RightTriGridCellForEditor>("Prefabs/Ingame/Cell/RightTriCellForEditor");
            _root                      = GameObject.Find("Root").transform;
            _groupRoot                 = GameObject.Find("GroupRoot").transform;
            levelDifficulty            = "None";
            levelCheckDone             = "None";
            CurrGridType               = GridType.Triangle;
            _iTriGrid                  = new RightTriGrid(new StageGridData{index = 0, stageName = string.Empty, width = Width, height = Height});
            AwakeShapeController();
        }

        /// <summary>
        /// Clears the scene first, so even a rejected name leaves the scene empty. Examples:
        /// "3_Cave" passes with index 3, "Cave" fails because there are fewer than two parts, and
        /// "x_Cave" fails because "x" does not parse as an integer.
        /// </summary>
        public void OnCreateNewButton(GridType gridType)
        {
            ClearAllObjects();
            AllClearPiece();
            if (string.IsNullOrEmpty(stageFullName))
            {
                Debug.Log($"<color=red>이름 형식이 올바르지 않습니다!</color>");
                return;
            }

            var splitedName = stageFullName.Split('_');
            if (splitedName.Length < 2 || !int.TryParse(splitedName[0], out var index) || splitedName[1] == null)
            {
                Debug.Log($"<color=red>이름 형식이 올바르지 않습니다!</color>");
                return;
            }
            CurrGridType = gridType;
            // The grid class comes from the grid type. The new grid then gets its cells, and the
            // current brush size is reapplied to them.
            _iTriGrid    = GameUtil.InitGridByGridTypeOrNull(CurrGridType, new StageGridData(){index = index, stageName = splitedName[1], width = Width, height = Height, gridType = CurrGridType.ToString()});
            SpawnGridObjectsByRightTriGrid();
            OnChangedBrushSize();
        }

        /// <summary>
        /// Enum.Parse throws on a gridType string that is not a GridType member. Members other than
        /// Triangle and Diamond fall back to RightTriGrid. The switch expression also stores the
        /// parsed type in CurrGridType.
        /// </summary>
        public void OnLoadStageButton(StageGridData stageGridData)
        {
            var parsedGridType = (GridType)Enum.Parse(typeof(GridType), stageGridData.gridType);
            switch (CurrGridType= parsedGridType)
            {
                case GridType.Triangle:
                    _iTriGrid = new RightTriGrid(stageGridData);
                    break;
                case GridType.Diamond:
                    _iTriGrid = new DiaTriGrid(stageGridData);
                    break;
                default:
                    _iTriGrid = new RightTriGrid(stageGridData);
                    break;
            }
            
            RefreshGridData();
        }

        /// <summary>
        /// Rebuilds every scene object from the current model and copies its name, size, difficulty
        /// and check fields back into the inspector fields. In EditPiece mode it also respawns the
        /// shapes; otherwise it resets the brush to 1.
        /// </summary>
        public void RefreshGridData()
        {
            ClearAllObjects();
            AllClearPiece();
            
            SpawnGridObjectsByRightTriGrid();
            
            stageFullName   = _iTriGrid.stageIdx + "_" + _iTriGrid.stageName;
            _width          = _iTriGrid.width;
            _height         = _iTriGrid.height;
            levelDifficulty = _iTriGrid.difficulty;
            levelCheckDone  = _iTriGrid.checkDone;
            
            if (CurrEditMode == StageEditMode.EditPiece)
            {
                InitForEditPiece();
            }
            else
            {
                BrushSize = 1;
            }
        }
        
        /// <summary>
        /// Shape transforms are stored into the grid before the optional trim and before the grid
        /// is passed to StageInfoSheetUtil, so the current shape layout is saved with it.
        /// Afterwards the scene is rebuilt from the saved grid.
        /// </summary>
        public void SaveStageToSheet(bool isTrim)
        {
            SaveCurrShapeTrs();
            if (isTrim)
            {
                _iTriGrid = _iTriGrid.TrimSize();
            }

            // Empty inspector values are saved as "None", matching the defaults that ForceAwake
            // sets.
            _iTriGrid.difficulty = string.IsNullOrEmpty(levelDifficulty) ? "None" : levelDifficulty;
            _iTriGrid.checkDone = string.IsNullOrEmpty(levelCheckDone) ? "None" : levelCheckDone;
            StageInfoSheetUtil.CheckRowAndUpdateData(_iTriGrid);
            AllClearPiece();
            RefreshGridData();
        }

        /// <summary>
        /// Replaces the model with its trimmed result and rebuilds the scene, without saving.
        /// </summary>
        public void TrimGrid()
        {
            _iTriGrid = _iTriGrid.TrimSize();
            RefreshGridData();
        }

        /// <summary>
        /// The running counter i follows the grid's enumeration order, so GetCellPointByIdx(i) and
        /// localPosList[i] refer to the same point as the point currently being enumerated.
        /// </summary>
        public void SpawnGridObjectsByRightTriGrid()
        {
            int i = 0;
            foreach (var point in _iTriGrid)
            {
                var newCell = Instantiate(_rightTriGridCellForEditor);
                var tr      = newCell.transform;
                newCell.InitforSpawn();
                var posV3Int = _iTriGrid.GetCellPointByIdx(i);
                tr.SetParent(_root);
                tr.localPosition = _iTriGrid.localPosList[i].ToV3();
                tr.localScale    = Vector3.one;
                tr.name          = GameUtil.PointToString(posV3Int);
                tr.SetRotationZ(_iTriGrid.GetRotationZ((point.idx)));
                newCell.SetTextForEditor(point.group.ToString(), false);
                newCell.Text.transform.SetLocalRotationZ(_iTriGrid.GetEditorTextRotation((point.idx)));
                newCell.CellPos = posV3Int;
                newCell.ChangeColorForEditor(_colorSetting.gridColorDic[point.gridColorType].colors[point.colorIdx]);
                // A group of -1 marks an empty point. Its cell is still spawned and listed so that
                // list indexes stay aligned with grid indexes; it is only hidden.
                newCell.MeshRenderer.enabled    = point.group >= 0;      //Empty해제
                rightTriGridCellList.Add(newCell);
                i++;
            }
        }
        
        /// <summary>
        /// Called only from the Width and Height setters. It clears the scene and recreates a blank
        /// grid of the new size with the current grid type.
        /// </summary>
        private void OnChangedSize()
        {
            ClearAllObjects();
            OnCreateNewButton(CurrGridType);
        }
        
        private void OnChangedBrushSize()
        {
            foreach (var cell in rightTriGridCellList)
            {
                cell.SetPolygonScale(_brushSize);
            }
        }

        /// <summary>
        /// Each cell list is destroyed first, then any remaining children of Root and
        /// PieceGeneratorRoot, which also catches objects that are not in the lists. The group grid
        /// is cleared last. _root and _pieceRoot come from ForceAwake.
        /// </summary>
        public void ClearAllObjects()
        {
            foreach (var cell in rightTriGridCellList)
            {
                if (cell != null)
                {
                    DestroyImmediate(cell.gameObject);
                }
            }
            rightTriGridCellList.Clear();
            
            var childern = _root.GetChildren();
            foreach (var child in childern)
            {
                if (child != null)
                {
                    DestroyImmediate(child.gameObject);
                }
            }

            foreach (var cell in _rightTriGridCellList_Shape)
            {
                if (cell != null)
                {
                    DestroyImmediate(cell.gameObject);
                }
            }
            _rightTriGridCellList_Shape.Clear();
            var childern2 = _pieceRoot.GetChildren();
            foreach (var child in childern2)
            {
                if (child != null)
                {
                    DestroyImmediate(child.gameObject);
                }
            }
            ClearAllGroupObjects();
        }

        public int GetGroupPoint(RightTriGridCellForEditor cellForEditor)
        {
            return _iTriGrid[cellForEditor.CellPos].group;
        }

        /// <summary>
        /// A group of -1 erases the point: its color type becomes None, its cell is repainted with
        /// the None color and hidden. Any other value only shows the cell and leaves its color
        /// unchanged.
        /// </summary>
        public void SetGroupPoint(RightTriGridCellForEditor cellForEditor, int group)
        {
            _iTriGrid[cellForEditor.CellPos].group = group;
            if (group == -1)
            {
                _iTriGrid[cellForEditor.CellPos].gridColorType = GridColorType.None;
            }

            if (group == -1)
                cellForEditor.ChangeColorForEditor(GetCellColor(GridColorType.None, _iTriGrid[cellForEditor.CellPos].colorIdx));
            cellForEditor.MeshRenderer.enabled = group >= 0;
            
        }

        /// <summary>
        /// Has no effect on erased points (group -1), so color can only be set on cells that are
        /// part of the stage.
        /// </summary>
        public void SetColorPoint(RightTriGridCellForEditor cellForEditor, GridColorType colorType)
        {
            if (_iTriGrid[cellForEditor.CellPos].group == -1) return;
            _iTriGrid[cellForEditor.CellPos].gridColorType = colorType;
            cellForEditor.ChangeColorForEditor(GetCellColor(colorType, _iTriGrid[cellForEditor.CellPos].colorIdx));
        }

        /// <summary>
        /// In forced mode, only the clicked point's colorIdx advances (0, 1, 2, 3, then back to 0),
        /// and only its cell is repainted. Otherwise every point sharing the clicked cell's x,y is
        /// changed. If the four colorIdx counts are equal, each point advances by one. If they are
        /// not equal, each point is reset to colorIndexs[i]. For example, points with colorIdx
        /// 0,1,2,3 give counts [1,1,1,1] and become 1,2,3,0. Points with 0,0,2,3 give counts
        /// [2,0,1,1] and are reset.
        /// </summary>
        public void RotateRightColorPoint(RightTriGridCellForEditor cellForEditor, bool isForcedColor)
        {
            var posV3Int = cellForEditor.CellPos;
            var pointIdxes = _iTriGrid.GetCellPoints(new Vector2Int(posV3Int.x, posV3Int.y));
            var editorList = new List<RightTriGridCellForEditor>();
            
            //가지고 있는이유 : 강제색칠할때 해당색상 적용하는때 mcc5 b 타입일경우 에러 방지용.
            var headPoint = _iTriGrid[posV3Int];

            if (isForcedColor)
            {
                headPoint.colorIdx = headPoint.colorIdx + 1 > 3 ? 0 : headPoint.colorIdx + 1;
                editorList.Add(rightTriGridCellList[_iTriGrid.PosToIndex(posV3Int)]);

            }
            else
            {
                var hasDepulicatedMccColor = false;
                var cnts = new int[] { 0, 0, 0, 0 };

                // colorIdx is used directly as an array index here, so it must be between 0 and 3.
                foreach (var rightTriPoint in pointIdxes)
                {
                    cnts[rightTriPoint.colorIdx] += 1;
                }

                var temp = cnts[0];
                foreach (var c in cnts)
                {
                    if (c != temp)
                    {
                        hasDepulicatedMccColor = true;
                        break;
                    }
                }

                for (int i = 0; i < pointIdxes.Length; i++)
                {
                    var tempPoint = pointIdxes[i];

                    if (hasDepulicatedMccColor)
                    {
                        tempPoint.colorIdx = _iTriGrid.colorIndexs[i];
                    }
                    else
                    {
                        tempPoint.colorIdx = tempPoint.colorIdx + 1 > 3 ? 0 : tempPoint.colorIdx + 1;
                    }
                    
                    // Finds the cell for point i by building the position (x, y, i), which assumes
                    // the i-th returned point has z equal to i.
                    editorList.Add(rightTriGridCellList[_iTriGrid.PosToIndex(new Vector3Int(posV3Int.x, posV3Int.y, i))]);
                }
            }
            
            for (int i = 0; i < editorList.Count; i++)
            {
                var editor = editorList[i];
                // Hidden (erased) cells are not repainted, but their points' colorIdx was still
                // changed above.
                if (!editor.MeshRenderer.enabled) continue;
                editor.ChangeColorForEditor(isForcedColor ? GetCellColor(headPoint.gridColorType,headPoint.colorIdx) :
                    GetCellColor(pointIdxes[i].gridColorType, pointIdxes[i].colorIdx));
                

            }
        }

        /// <summary>
        /// Uses the same name check as OnCreateNewButton. On failure nothing changes. On success it
        /// renames the model in place without rebuilding the grid.
        /// </summary>
        public void SetStageName(string newStageName)
        {
            var splitedName = newStageName.Split('_');
            var index       = 0;
            if (splitedName.Length < 2 || !int.TryParse(splitedName[0], out index) || splitedName[1] == null)
            {
                Debug.Log($"<color=red>이름 형식이 올바르지 않습니다!</color>");
                return;
            }

            stageFullName       = newStageName;
            _iTriGrid.stageIdx  = index;
            _iTriGrid.stageName = splitedName[1];
        }

        /// <summary>
        /// Looks up the palette for the color type and returns its color at colorIdx. A color type
        /// missing from the dictionary throws KeyNotFoundException.
        /// </summary>
        Color GetCellColor(GridColorType gridColorType,int colorIdx)
        {
            return _gridColorDic[gridColorType].colors[colorIdx];
        }
        
        
        public GridColorType GetColorType(RightTriGridCellForEditor cellForEditor)
        {
            return _iTriGrid[cellForEditor.CellPos].gridColorType;
        }

        /// <summary>
        /// The new fake shape is only spawned the next time InitForEditPiece runs.
        /// </summary>
        public void AddFakeShape(FakeShapeInfo fakeShapeInfo)
        {
            _iTriGrid.fakeShapeInfoList.Add(fakeShapeInfo);
        }

        // 피스 제너레이터에서 만든 모양을 가짜 쉐입으로 추가
        public void AddFakeShapeFromPieceGenerator()
        {
            // Stores the piece generator grid's points as JSON through GridPointWrapper, which is
            // the string that InitForEditPiece later passes to GameUtil.PointJsonTo.
            // InitPieceGenerator must have run first, or iTriGrid_Shape is null.
            AddFakeShape(new FakeShapeInfo
            {
                points   = JsonUtility.ToJson(new GridPointWrapper { points = iTriGrid_Shape.points }),
                gridType = iTriGrid_Shape.gridType.ToString(),
                width    = iTriGrid_Shape.width,
                height   = iTriGrid_Shape.height
            });
        }

        #endregion

        #region #4. GroupGrid
        /// <summary>
        /// Separate grid used only for editing group numbers. SetGroupPointOnGroupGrid writes each
        /// change to both this grid and _iTriGrid, keeping them in step.
        /// </summary>
        private ITriGrid _groupGrid;
        private bool _isEnableGroupEnable;
        /// <summary>
        /// Setting this property also changes the alpha of every visible group cell. OnGroupFocused
        /// sets the backing field directly, so that alpha pass does not run there.
        /// </summary>
        public bool IsEnableGroupEnable
        {
            get => _isEnableGroupEnable;
            set
            {
                _isEnableGroupEnable = value;
                SetEnableGroupGrid(value);
            }
        }
        /// <summary>
        /// The points are copied through a JSON round trip, so the group grid starts with the main
        /// grid's contents as a separate object. Its size comes from Width and Height.
        /// </summary>
        public void OnGroupFocused()
        {
            _groupGrid = GameUtil.InitGridByGridTypeOrNull(CurrGridType, new StageGridData()
            {
                width = Width,
                height = Height, 
                points = JsonUtility.ToJson(new GridPointWrapper(){points = _iTriGrid.points}),
                gridType = CurrGridType.ToString()
            });
            SpawnGroupGridObjectsByGrid();
            _isEnableGroupEnable = true;
        }

        public void OnGroupFocusOut()
        {
            ClearAllGroupObjects();
        }

        /// <summary>
        /// Group cells are shifted to a fixed local z so they sit at a different depth from the
        /// main cells. Unlike the main grid, cells with group 0 are hidden here and their label is
        /// not shown. Cells with group 0 or above are colored from groupColorDic using the group
        /// number as the key.
        /// </summary>
        void SpawnGroupGridObjectsByGrid()
        {
            int idx = 0;
            foreach (var point in _groupGrid)
            {
                var cellForEditor = Instantiate(_rightTriGridCellForEditor);
                var tr            = cellForEditor.transform;
                cellForEditor.InitforSpawn();
                var posV3Int = _groupGrid.GetCellPointByIdx(idx);
                tr.SetParent(_groupRoot);
                tr.localPosition = _groupGrid.localPosList[idx].ToV3();
                tr.SetLocalZ(-0.02f);
                tr.localScale    = Vector3.one;
                tr.name          = GameUtil.PointToString(posV3Int);
                tr.SetRotationZ(_groupGrid.GetRotationZ(point.idx));
                cellForEditor.SetTextForEditor(point.group.ToString(), point.group > 0);
                cellForEditor.Text.transform.SetLocalRotationZ(_groupGrid.GetEditorTextRotation(point.idx));
                cellForEditor.CellPos = posV3Int;
                if (point.group >= 0)
                {
                    cellForEditor.ChangeColorForEditor(_colorSetting.groupColorDic[point.group]);
                }
                cellForEditor.MeshRenderer.enabled    = point.group > 0;      //Empty해제
                rightGroupCellList.Add(cellForEditor);
                idx++;
            }
        }

        /// <summary>
        /// Destroys the listed group cells and then any leftover children of GroupRoot.
        /// </summary>
        private void ClearAllGroupObjects()
        {
            foreach (var cell in rightGroupCellList)
            {
                if (cell != null)
                {
                    DestroyImmediate(cell.gameObject);
                }
            }
            rightGroupCellList.Clear();
            
            var childern = _groupRoot.GetChildren();
            foreach (var child in childern)
            {
                if (child != null)
                {
                    DestroyImmediate(child.gameObject);
                }
            }
        }

        /// <summary>
        /// Only acts on cells parented under GroupRoot, and ignores points that are erased in the
        /// main grid. A negative group also clears the color type in both grids. Cells are shown
        /// only when group is above 0; for example, group 0 is recolored but then hidden.
        /// </summary>
        public void SetGroupPointOnGroupGrid(RightTriGridCellForEditor cellForEditor, int group)
        {
            if (cellForEditor.transform.parent.name != "GroupRoot") return;
            if(_iTriGrid[cellForEditor.CellPos].group < 0) return;
           
            _iTriGrid[cellForEditor.CellPos].group = group;
            _groupGrid[cellForEditor.CellPos].group = group;
            
            if (group < 0)
            {
                _iTriGrid[cellForEditor.CellPos].gridColorType = GridColorType.None;
                _groupGrid[cellForEditor.CellPos].gridColorType = GridColorType.None;
            }

            if (group >= 0)
            {
                cellForEditor.ChangeColorForEditor(_colorSetting.groupColorDic[group]);
                cellForEditor.SetAlphaForEditor(_isEnableGroupEnable ? 1 : 0.2f);
                cellForEditor.SetTextForEditor(group.ToString(), group > 0);
            }
            cellForEditor.MeshRenderer.enabled = group > 0;


        }

        /// <summary>
        /// Visible group cells get full alpha when enabled and 0.2 when disabled. Hidden cells are
        /// skipped.
        /// </summary>
        public void SetEnableGroupGrid(bool isEnable)
        {
            foreach (var cell in rightGroupCellList)
            {
                if (!cell.MeshRenderer.enabled) continue;
                cell.SetAlphaForEditor(isEnable ? 1f : 0.2f);
            }
        }
        #endregion

        #region #5. Group PieceGenerator
        /// <summary>
        /// Parent under which InitForEditPiece places each spawned shape.
        /// </summary>
        [SerializeField] private Transform _shapeRoot;
        private ShapeForEditor _shapePrefab; 
        private int _shapeWidth;
        private int _shapeHeight;

        /// <summary>
        /// Like Width, a changed value rebuilds the piece generator grid at the new size.
        /// </summary>
        public int ShapeWidth
        {
            get => _shapeWidth;
            set
            {
                if (_shapeWidth != value)
                {
                    _shapeWidth = value;
                    OnChangedSize_Shape();
                }

                _shapeWidth = value;
            }
        }
        
        public int ShapeHeight
        {
            get => _shapeHeight;
            set
            {
                if (_shapeHeight != value)
                {
                    _shapeHeight = value;
                    OnChangedSize_Shape();
                }

                _shapeHeight = value;
            }
        }

        /// <summary>
        /// Every cell instance created for shapes, kept so that AllClearPiece can destroy them.
        /// </summary>
        private List<RightTriGridCellForEditor> _cellEditorForShapes = new List<RightTriGridCellForEditor>();
        private Transform _pieceRoot;
        /// <summary>
        /// Position given to shapes that have no stored transform entry yet, together with a scale
        /// of 1.
        /// </summary>
        private Vector2 _defaultPos = new Vector2(0,-4);
        private List<ShapeForEditor> _shapeList = new List<ShapeForEditor>(); 
        /// <summary>
        /// Needs a scene object named PieceGeneratorRoot, and is called from ForceAwake.
        /// </summary>
        void AwakeShapeController()
        {
            _shapePrefab = Resources.Load<ShapeForEditor>("Prefabs/Ingame/ShapeForEditor");
            _pieceRoot   = GameObject.Find("PieceGeneratorRoot").transform;
            AllClearPiece();
        }

        /// <summary>
        /// Destroys the shape cells, the shapes and the group cells, then empties their lists.
        /// Main-grid cells under Root are left alone.
        /// </summary>
        private void AllClearPiece()
        {
            foreach (var cell in _cellEditorForShapes)
            {
                if (cell != null)
                {
                    DestroyImmediate(cell.gameObject);
                }
            }
            foreach (var shape in _shapeList)
            {
                if (shape != null)
                {
                    DestroyImmediate(shape.gameObject);
                }
            }

            foreach (var cell in rightGroupCellList)
            {
                if (cell != null)
                {
                    DestroyImmediate(cell.gameObject);
                }
            }
            _cellEditorForShapes.Clear();
            _shapeList.Clear();
            rightGroupCellList.Clear();
        }

        /// <summary>
        /// Real groups from StageToGroupList come first, and one entry per stored fake shape is
        /// appended after them. spawnCnt is the boundary between the two.
        /// </summary>
        public void InitForEditPiece()
        {
            #region -- Init Shape Grids 
            
            var groupIndexList = GameUtil.StageToGroupList(_iTriGrid);
            
            var spawnCnt = groupIndexList.Count;
            var fakePointsList = new List<RightTriPoint[]>();
            foreach (var info in _iTriGrid.fakeShapeInfoList)
            {
                var stageGridData = new StageGridData()
                {
                    width = info.width, 
                    height = info.height, 
                    points = info.points
                };
                
                
                // A temporary grid of the fake shape's own type, used only to turn each point
                // index into a cell position.
                ITriGrid tempGrid ;
                switch ((GridType)Enum.Parse(typeof(GridType), info.gridType))
                {
                    case GridType.Triangle:
                        tempGrid = new RightTriGrid(stageGridData);
                        
                        break;
                    case GridType.Diamond:
                        tempGrid = new DiaTriGrid(stageGridData);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                var pointInfoList = GameUtil.PointJsonTo(info.points);
                var fakeShapePointList = new List<Vector3Int>();

                for (int i = 0; i < pointInfoList.Length; i++)
                {
                    var point = pointInfoList[i];
                    // Fake-shape points with group 0 are marked as empty (-1) before being used
                    // for the shape.
                    if (point.group == 0)
                    {
                        point.group = -1;
                    }
                    fakeShapePointList.Add(tempGrid.GetCellPointByIdx(i));
                }
                fakePointsList.Add(pointInfoList);
                groupIndexList.Add(fakeShapePointList);
            }

            #endregion

            var arrIndex = 0;
            var fakeCnt = 0;
            
            foreach (var groupIndexs in groupIndexList)
            {
                var newShape = Instantiate(_shapePrefab);
                newShape.transform.SetParent(_shapeRoot);
                // The loop below finds the bounding box of the group's cells, starting from a
                // minimum of 99 and a maximum of 0.
                int minX = 99;
                int maxX = 0;
                int minY = 99;
                int maxY = 0;
                var tempCellInstanceList = new List<RightTriGridCellForEditor>();
                var tempPoints = new List<RightTriPoint>();
                int idx = 0;
                RightTriPoint[] fakePoints = null;
                var isFakeShape = false;
                
                // Entries from spawnCnt onward are fake shapes. For example, with 3 real groups
                // and 2 fakes, arrIndex 3 and 4 use fakePointsList[0] and [1], and fakeCnt gives
                // them 0 and 1.
                if (spawnCnt <= arrIndex)
                {
                    fakePoints = fakePointsList[arrIndex - spawnCnt];
                    isFakeShape = true;
                }
                
                
                foreach (var v in groupIndexs)
                {
                    // Fake shapes take their points in list order, while real shapes look each
                    // point up in the stage grid by position. Both are cloned before being handed
                    // to the shape.
                    var temp = fakePoints != null ? fakePoints[idx] : _iTriGrid[v];
                    
                    tempPoints.Add((RightTriPoint)temp.Clone());
                    
                    var editor = Instantiate(_rightTriGridCellForEditor);
                    idx++;
                    editor.InitforSpawn();

                    minX = Mathf.Min(v.x, minX);
                    maxX = Mathf.Max(v.x, maxX);
                    minY = Mathf.Min(v.y, minY);
                    maxY = Mathf.Max(v.y, maxY);
                    
                    tempCellInstanceList.Add(editor);
                    _cellEditorForShapes.Add(editor);
                }

                // Shifts each cell so the bounding box starts at 0. For example, cells spanning x
                // 3..5 and y 2..4 map to 0..2, and the shape is 3 wide and 3 high.
                for (int i = 0; i < groupIndexs.Count; i++)
                {
                    var pos = groupIndexs[i];
                    tempCellInstanceList[i].CellPos = new Vector3Int(pos.x - minX, pos.y - minY, pos.z);
                }

                newShape.InitShape(_iTriGrid, tempCellInstanceList, tempPoints,
                    maxX - minX + 1, maxY - minY + 1, _gridColorDic, isFakeShape, fakeCnt);
                
                
                // shapeTrsInfoList is indexed in shape order. Shapes without an entry are placed
                // at the default position and get a default entry appended, so the list is at
                // least as long as _shapeList afterwards.
                if (arrIndex < _iTriGrid.shapeTrsInfoList.Count)
                {
                    newShape.transform.position = _iTriGrid.shapeTrsInfoList[arrIndex].worldPos;
                    newShape.transform.SetScaleXYZ(_iTriGrid.shapeTrsInfoList[arrIndex].scale);
                }
                else
                {
                    newShape.transform.position = _defaultPos;
                    newShape.transform.SetScaleXYZ(1f);
                    
                    _iTriGrid.shapeTrsInfoList.Add(new ShapeTrsInfo
                    {
                        scale = 1,
                        worldPos = _defaultPos
                    });
                }
                _shapeList.Add(newShape);
                arrIndex++;
                if (isFakeShape)
                {
                    fakeCnt++;
                }
            }
        }

        /// <summary>
        /// Returns early when no shapes exist, so the stored transforms are not touched. Otherwise
        /// it saves the current transforms before destroying the shapes.
        /// </summary>
        public void ReleaseEditPiece()
        {
            if (_shapeList.Count == 0) return;
            SaveCurrShapeTrs();
            AllClearPiece();
        }
        

        /// <summary>
        /// Adds scaleDiff to each shape's current x scale, clamps the result, and applies it to all
        /// three axes. For example, with limits of 0.5 to 2, a scale of 1.95 plus 0.1 becomes 2.
        /// </summary>
        private void ChangedGlobalShapeScale(float scaleDiff,float minimalScale, float maximumScale)
        {
            foreach (var shape in _shapeList)
            {
                var clamped = Mathf.Clamp(shape.transform.localScale.WithIncXYZ(scaleDiff).x, minimalScale, maximumScale);
                shape.transform.SetScaleXYZ(clamped);
            }
        }

        public void IncGlobalShapeScale(float inc,float minimalScale, float maximumScale)
        {
            ChangedGlobalShapeScale(inc,minimalScale,maximumScale);
        }

        /// <summary>
        /// Snaps every shape whose y is strictly within range of the pivot's y onto the pivot's y,
        /// including the pivot itself. For example, with range 0.5 and a pivot at y 1.0, a shape at
        /// 1.3 moves but one at 1.5 does not.
        /// </summary>
        public void AlignNearY(ShapeForEditor pivotShape, float range)
        {
            var aligneds = new List<ShapeForEditor>();
            
            foreach (var shape in _shapeList)
            {
                var absY = Mathf.Abs(pivotShape.transform.position.y - shape.transform.position.y);
                if (absY < range)
                {
                    aligneds.Add(shape);
                }
            }

            foreach (var aligned in aligneds)
            {
                aligned.transform.SetY(pivotShape.transform.position.y);
            }
        }

        /// <summary>
        /// Writes by index, so shapeTrsInfoList must be at least as long as _shapeList. Only the x
        /// component of the scale is stored.
        /// </summary>
        public void SaveCurrShapeTrs()
        {
            for (int i = 0; i < _shapeList.Count; i++)
            {
                var shape = _shapeList[i];
                _iTriGrid.shapeTrsInfoList[i] = new ShapeTrsInfo()
                {
                    worldPos = shape.transform.position,
                    scale    = shape.transform.localScale.x
                };
            }
        }

        #endregion
        #region #5. Shape PieceGenerator
        /// <summary>
        /// Grid for drawing a single piece. It is null until InitPieceGenerator runs.
        /// </summary>
        public ITriGrid iTriGrid_Shape { get; private set; }

        private List<RightTriGridCellForEditor> _rightTriGridCellList_Shape = new List<RightTriGridCellForEditor>();
        public int BrushSize_Shape
        {
            get => _brushSize_Shape;
            set
            {
                _brushSize_Shape = value;
                OnChangedBrushSize_Shape();
            }
        }
        private int _brushSize_Shape;

        /// <summary>
        /// Applies the piece generator's brush size to every cell of that grid.
        /// </summary>
        private void OnChangedBrushSize_Shape()
        {
            foreach (var cell in _rightTriGridCellList_Shape)
            {
                cell.SetPolygonScale(_brushSize_Shape);
            }
        }

        /// <summary>
        /// Grid types other than Triangle and Diamond leave the previous grid in place. The grid's
        /// size comes from the backing fields, not from the properties.
        /// </summary>
        public void InitPieceGenerator()
        {
            switch (CurrGridType)
            {
                case GridType.Triangle:
                    iTriGrid_Shape = new RightTriGrid(new StageGridData(){index = 0, stageName = "EditShape_RightTri", width = _shapeWidth, height = _shapeHeight});
                    break;
                case GridType.Diamond:
                    iTriGrid_Shape = new DiaTriGrid(new StageGridData(){index = 0, stageName = "EditShape_Dia", width = _shapeWidth, height = _shapeHeight});
                    break;
            }
            SpawnGridObjectsByPieceGrid();
        }
        void SpawnGridObjectsByPieceGrid()
        {
            int i = 0;
            // Only empties the list. The old cell objects are destroyed through
            // PieceGeneratorRoot's children by ClearAllObjects_Shape.
            _rightTriGridCellList_Shape.Clear();
            foreach (var point in iTriGrid_Shape)
            {
                var newCell = Instantiate(_rightTriGridCellForEditor);
                var tr      = newCell.transform;
                newCell.InitforSpawn();
                var posV3Int = iTriGrid_Shape.GetCellPointByIdx(i);
                tr.SetParent(_pieceRoot);
                tr.localPosition = iTriGrid_Shape.localPosList[i].ToV3();
                tr.localScale    = Vector3.one;
                tr.name          = GameUtil.PointToString(posV3Int);
                tr.SetRotationZ(iTriGrid_Shape.GetRotationZ((point.idx)));
                newCell.SetTextForEditor(point.group.ToString(), false);
                newCell.Text.transform.SetLocalRotationZ(iTriGrid_Shape.GetEditorTextRotation((point.idx)));
                newCell.CellPos = posV3Int;
                newCell.ChangeColorForEditor(_colorSetting.gridColorDic[point.gridColorType].colors[point.colorIdx]);
                newCell.MeshRenderer.enabled    = point.group >= 0;      //Empty해제
                _rightTriGridCellList_Shape.Add(newCell);
                i++;
            }
        }

        private void ClearAllObjects_Shape()
        {
            var childern = _pieceRoot.GetChildren();
            foreach (var child in childern)
            {
                if (child != null)
                {
                    DestroyImmediate(child.gameObject);
                }
            }
        }

        /// <summary>
        /// Destroys the old piece cells, builds a new grid of the current shape size, and resets
        /// the brush to 1.
        /// </summary>
        private void OnChangedSize_Shape()
        {
            ReleasePieceGenerator();
            InitPieceGenerator();
            BrushSize_Shape = 1;
        }
        
        /// <summary>
        /// After redrawing, writes the trimmed size into the backing fields rather than the
        /// properties, which would otherwise rebuild an empty grid.
        /// </summary>
        private void RefreshGridData_Shape()
        {
            ClearAllObjects_Shape();
            SpawnGridObjectsByPieceGrid();
            _shapeWidth = iTriGrid_Shape.width;
            _shapeHeight = iTriGrid_Shape.height;
        }
      

        public void ReleasePieceGenerator()
        {
            ClearAllObjects_Shape();
        }
        
        
        /// <summary>
        /// Same erase rule as SetGroupPoint, applied to the piece generator grid.
        /// </summary>
        public void SetGroupPoint_Shape(RightTriGridCellForEditor cellForEditor, int group)
        {
            iTriGrid_Shape[cellForEditor.CellPos].group = group;
            if (group == -1)
            {
                iTriGrid_Shape[cellForEditor.CellPos].gridColorType = GridColorType.None;
            }

            if (group == -1)
                cellForEditor.ChangeColorForEditor(GetCellColor(GridColorType.None, iTriGrid_Shape[cellForEditor.CellPos].colorIdx));
            cellForEditor.MeshRenderer.enabled = group >= 0;
        }

        /// <summary>
        /// Same color cycling and reset rules as RotateRightColorPoint, applied to the piece
        /// generator grid and its cell list.
        /// </summary>
        public void RotateRightColorPoint_Shape(RightTriGridCellForEditor cellForEditor, bool isForcedColor)
        {
            var posV3Int  = cellForEditor.CellPos;
            var pointIdxes = iTriGrid_Shape.GetCellPoints(new Vector2Int(posV3Int.x, posV3Int.y));
            var editorList = new List<RightTriGridCellForEditor>();
            
            //가지고 있는이유 : 강제색칠할때 해당색상 적용하는때 mcc5 b 타입일경우 에러 방지용.
            var headPoint = iTriGrid_Shape[posV3Int];

            if (isForcedColor)
            {
                headPoint.colorIdx = headPoint.colorIdx + 1 > 3 ? 0 : headPoint.colorIdx + 1;
                editorList.Add(_rightTriGridCellList_Shape[iTriGrid_Shape.PosToIndex(posV3Int)]);

            }
            else
            {
                var hasDepulicatedMccColor = false;
                var cnts = new int[] { 0, 0, 0, 0 };

                foreach (var rightTriPoint in pointIdxes)
                {
                    cnts[rightTriPoint.colorIdx] += 1;
                }

                var temp = cnts[0];
                foreach (var c in cnts)
                {
                    if (c != temp)
                    {
                        hasDepulicatedMccColor = true;
                        break;
                    }
                }

                for (int i = 0; i < pointIdxes.Length; i++)
                {
                    var tempPoint = pointIdxes[i];

                    if (hasDepulicatedMccColor)
                    {
                        tempPoint.colorIdx = iTriGrid_Shape.colorIndexs[i];
                    }
                    else
                    {
                        tempPoint.colorIdx = tempPoint.colorIdx + 1 > 3 ? 0 : tempPoint.colorIdx + 1;
                    }
                    
                    editorList.Add(_rightTriGridCellList_Shape[iTriGrid_Shape.PosToIndex(new Vector3Int(posV3Int.x, posV3Int.y, i))]);
                }
            }
            
            for (int i = 0; i < editorList.Count; i++)
            {
                var editor = editorList[i];
                if (!editor.MeshRenderer.enabled) continue;
                editor.ChangeColorForEditor(isForcedColor ? GetCellColor(headPoint.gridColorType,headPoint.colorIdx) :
                    GetCellColor(pointIdxes[i].gridColorType, pointIdxes[i].colorIdx));
                

            }
        }

        /// <summary>
        /// Besides setting the color, this sets the group: the None color type sets group 0, and
        /// any other type sets group 1. Painting a cell therefore adds it to the drawn shape.
        /// Erased points are ignored.
        /// </summary>
        public void SetColorPoint_Shape(RightTriGridCellForEditor cellForEditor, GridColorType colorType)
        {
            var point = iTriGrid_Shape[cellForEditor.CellPos];
            if (point.group == -1) return;
            
            point.gridColorType = colorType;
            point.group = point.gridColorType == GridColorType.None ? 0 : 1;
            cellForEditor.ChangeColorForEditor(GetCellColor(colorType, iTriGrid_Shape[cellForEditor.CellPos].colorIdx));
        }

        /// <summary>
        /// Points with group 0 or below are marked empty before trimming, so cells that were never
        /// painted are treated as empty. The grid is then replaced with its trimmed result and
        /// redrawn.
        /// </summary>
        public void TrimGrid_Shape()
        {
            //상태 그룹도 정리
            foreach (var point in iTriGrid_Shape)
            {
                if (point.group <= 0)
                {
                    point.group = -1;
                }
            }
            iTriGrid_Shape = iTriGrid_Shape.TrimSize();
            RefreshGridData_Shape();
        }

        /// <summary>
        /// Real shapes are ignored. The fake info is removed at the shape's FakeIdx, while the
        /// shape and its transform entry are removed at the same list index so the two lists stay
        /// aligned. The remaining transforms are then saved before the scene is rebuilt.
        /// </summary>
        public void DeleteFakeShape(ShapeForEditor shape)
        {
            if(!shape.IsFakeShape) return;
            var shapeListIndex = _shapeList.IndexOf(shape);

            _iTriGrid.fakeShapeInfoList.RemoveAt(shape.FakeIdx);
            _shapeList.RemoveAt(shapeListIndex);
            _iTriGrid.shapeTrsInfoList.RemoveAt(shapeListIndex);
            DestroyImmediate(shape.gameObject);
            SaveCurrShapeTrs();
            RefreshGridData();
        }

        /// <summary>
        /// Returns the shape's own IsFakeShape flag.
        /// </summary>
        bool IsFakeShape(ShapeForEditor shape)
        {
            return shape.IsFakeShape;
        }


        #endregion
    }
}
