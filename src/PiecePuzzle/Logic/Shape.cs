using System;
using System.Collections.Generic;

using DG.Tweening;

using PiecePuzzle.Grid;
using PiecePuzzle.Sound;
using PiecePuzzle.Structs;
using PiecePuzzle.Util;

using UnityEngine;

using RenneVio.Extensions.Unity;
using RenneVio.Patterns;
using RenneVio.Util;

namespace PiecePuzzle.Logic
{
    /// <summary>
    /// This holds what is needed to build one shape. shapeCellList and gridTriPointList are
    /// parallel by index, and InitShape rejects them if their counts differ.
    /// </summary>
    public class CellSpawnInfo
    {
        /// <summary>
        /// 보드 전체를 나타내는 board 변수 
        /// </summary>
        public ITriGrid iTriGrid;

        /// <summary>
        /// 쉐입을 형성하는 셀 리스트
        /// </summary>
        public List<RightTriGridCell> shapeCellList = null;

        /// <summary>
        /// 쉐입을 형성하는 점 리스트
        /// shapeCellList과 개수 동일.
        /// </summary>
        public List<RightTriPoint> gridTriPointList = null;

        /// <summary>
        /// x is the width and y is the height of the shape's own grid.
        /// </summary>
        public Vector2Int shapeSize;

        public GridColorDictionary gridColorDic;

        /// <summary>
        /// 쉐입 식별용 ID
        /// </summary>
        public int shapeId;
    }

    /// <summary>
    /// This holds where and at what scale a shape appears, and whether it is a fake shape.
    /// </summary>
    public class ShapeSpawnInfo
    {
        /// <summary>
        /// 쉐입의 스폰 시 월드 위치
        /// </summary>
        public Vector2 spawnWorldPos;

        /// <summary>
        /// 쉐입의 스폰 시 Local Scale 
        /// </summary>
        public float spawnLocalScale;

        /// <summary>
        /// 가짜 쉐입인지 
        /// </summary>
        public bool isFake = false;

        /// <summary>
        /// 테스트용 스테이지에서 가짜 쉐입들의 고유한 Idx 
        /// </summary>
        public int fakeIdx;
    }

    /// <summary>
    /// 유저가 드래그해서 옮길 수 있는 쉐입 객체 
    /// </summary>
    public class Shape : MonoBehaviour, IManagedObject
    {
        //-------------------
        // 변수 
        //-------------------
        /// <summary>
        /// 숏컷 솔빙 에리어(모든 쉐입을 가지고 있는 컨테이너 클래스 )
        /// </summary>             
        private SolvingArea _solvingArea = null;

        /// <summary>
        /// 쉐입의 원래 높이
        /// </summary>
        private float _shapeHeight;

        /// <summary>
        /// 쉐입의 원래 크기
        /// </summary>
        private Vector2 _oriScale = Vector2.zero;

        /// <summary>
        /// 원래 쉐입의 위치
        /// </summary>
        private Vector3 _oriPos = Vector3.zero;
        
        /// <summary>
        /// 쉐입이 눌려질 시 실행되는 이벤트
        /// </summary>
        private Action<Shape> _onPointerDownShape = null;

        /// <summary>
        /// 쉐입을 눌려졌다가 때어질 때 체크할 때 실행되는 이벤트
        /// </summary>
        private Action<Shape> _onCheckingBoard = null;

        /// <summary>
        /// 쉐입이 드래깅 중일 때 실행되는 이벤트
        /// </summary>
        private Action<Shape> _onDraggingShape = null;

        /// <summary>
        /// Screen Space - Overlay 사이즈
        /// </summary>
        private Vector2 _canvasSize;

        /// <summary>
        /// SCreen-Space Overlay 스케일
        /// </summary>
        private Vector2 _canvasScale;

        /// <summary>
        /// 고정 높이 
        /// 쉐입을 터치했을 때 쉐입의 중심이 아니라 높이를 고정 시킴
        /// 값이 너무 커지면, 보드 내 블럭으로 인식되는 비정상현상 발생 
        /// </summary>
        private const float FixedHeight = 1.15f;

        /// <summary>
        /// 쉐입 그리드에 들어있는 쉐입셀들의 리스트
        /// </summary>
        public List<RightTriGridCell> ShapeCellList { get; private set; } = null;

        /// <summary>
        /// 모양만 체크하는 쉐도우 Grid
        /// </summary>
        public ITriGrid IShapeGrid { get; private set; }

        /// <summary>
        /// 가짜 쉐입 여부
        /// </summary>
        public bool IsFakeShape { get; private set; }

        /// <summary>
        /// 테스트용 토글, 가짜 쉐입의 고정된 Idx
        /// </summary>
        public int FakeIdx { get; private set; } 

        /// <summary>
        /// 쉐입의 현재 상태(선택된 상태, 드래그 상태, 놔둔 상태 등등)
        /// </summary>
        public ShapeState CurrShapeState { get; private set; }

        /// <summary>
        /// 쉐입 고유의 인덱스
        /// </summary>
        public int ShapeId { get; set; }

        // ------------------
        // 함수
        // ------------------
        public void PreInit()
        {
            // Both values come from the 1080x1920 reference resolution. The single scale is
            // applied to both axes.
            _canvasSize = DeviceUtil.GetResolutionCanvasSize(new Vector2(1080, 1920));
            var canvasScale = DeviceUtil.GetCanvasScale(new Vector2(1080, 1920));
            _canvasScale = new Vector2(canvasScale, canvasScale);
        }

        public void Release()
        {
            // Killing the tweens on the transform stops a pending move or scale back from running
            // after release.
            DOTween.Kill(transform);
        }

        /// <summary>
        /// 시작시 초기화(준비) 작업 
        /// </summary>
        /// <param name="solvingArea">솔빙 에리어 인스턴스</param>
        /// <param name="cellSpawnInfo">쉐입셀 정보</param>
        /// <param name="shapeSpawnInfo">쉐입 스폰 정보</param>
        /// <param name="onPointerDownShape">터치 시 이벤트</param>
        /// <param name="onDraggingShape">드래그 시 이벤트</param>
        /// <param name="onCheckingBoard">놓을 때 이벤트</param>
        public void InitShape(SolvingArea solvingArea, CellSpawnInfo cellSpawnInfo, ShapeSpawnInfo shapeSpawnInfo, Action<Shape> onPointerDownShape,
                              Action<Shape> onDraggingShape, Action<Shape> onCheckingBoard)
        {
            // 셀 그리드 개수 체크 
            if (cellSpawnInfo.shapeCellList.Count != cellSpawnInfo.gridTriPointList.Count)
            {
                // The count check throws before any cell is reparented or changed.
                throw new UnityException($"Count is Wrong!!, ShapeCellList: {cellSpawnInfo.shapeCellList.Count}, gridTriPointList: {cellSpawnInfo.gridTriPointList.Count}");
            }

            InitCells(cellSpawnInfo);

            _solvingArea = solvingArea;

            transform.name = $"Shape ( {cellSpawnInfo.shapeSize.x}, {cellSpawnInfo.shapeSize.y})";
            // spawnWorldPos is applied as the local position. _oriPos then records the resulting
            // world position as the target for a failed drop.
            transform.localPosition = shapeSpawnInfo.spawnWorldPos;
            transform.SetScaleXYZ(shapeSpawnInfo.spawnLocalScale);
            _oriScale = transform.localScale;
            _oriPos = transform.position;

            IsFakeShape = shapeSpawnInfo.isFake;
            ShapeId = cellSpawnInfo.shapeId;

            if (IsFakeShape)
            {
                // 테스트용 디버깅 툴
                FakeIdx = shapeSpawnInfo.fakeIdx;
            }

            // The callbacks are replaced on every init, so a reused shape never keeps handlers
            // from its previous use.
            _onPointerDownShape = null;
            _onPointerDownShape = onPointerDownShape;

            _onCheckingBoard = null;
            _onCheckingBoard = onCheckingBoard;

            _onDraggingShape = null;
            _onDraggingShape = onDraggingShape;

            // The shape starts Landed, so Update does not drag it until it is touched.
            CurrShapeState = ShapeState.Landed;
        }

        /// <summary>
        /// 쉐입 안에 있는 셀 초기화 
        /// </summary>
        /// <param name="cellSpawnInfo">쉐입을 형성하는 Grid, 모양, 색상 정보</param>
        private void InitCells(CellSpawnInfo cellSpawnInfo)
        {
            // 더블 체크~
            IShapeGrid = GameUtil.InitGridByGridTypeOrNull(cellSpawnInfo.iTriGrid.gridType, new GSFU.StageGridData() { height = cellSpawnInfo.shapeSize.y, width = cellSpawnInfo.shapeSize.x });

            var maxHeight = 0f;

            for (var i = 0; i < cellSpawnInfo.shapeCellList.Count; i++)
            {
                var cell = cellSpawnInfo.shapeCellList[i];
                var triPoint = cellSpawnInfo.gridTriPointList[i];

                // 쉐입 그리드에 삽입 
                IShapeGrid[cell.CellPos] = (RightTriPoint)triPoint.Clone();

                // 쉐입 그리드에 쉐입 셀을 삽입 
                var cellTrans = cell.transform;
                cellTrans.SetParent(transform);
                // The cell's local position comes from the shape grid, scaled by 100 pixels per
                // unit.
                cellTrans.localPosition = IShapeGrid.localPosList[IShapeGrid.PosToIndex(cell.CellPos)].ToVector3() * 100f; // (i) * 100(PPU)
                cellTrans.localScale = Vector3.one;
                // Rotation depends on the triangle index within the grid.
                cellTrans.SetLocalRotationZ(cellSpawnInfo.iTriGrid.GetRotationZ(triPoint.idx));

                // 쉐입셀 초기화 작업 
                cell.SetLayer(CellLayerEnum.Shape);
                // The color is looked up by the point's grid color type, then by its color index.
                cell.SetCellColor(cellSpawnInfo.gridColorDic[triPoint.gridColorType].colors[triPoint.colorIdx]);
                cell.ParentShape = this;
                cell.ShapeId = cellSpawnInfo.shapeId;

                // This keeps the lowest cell y, which is never above 0. For example, a lowest cell
                // at -200 gives _shapeHeight 200 + 115 = 315, so the shape is held that far above
                // the finger.
                maxHeight = Mathf.Min(maxHeight, cellTrans.localPosition.y);
            }

            // 보정값 추가. Input 연결 때 빈번한 마우스 입력 오류가 나서 보정함
            _shapeHeight = Mathf.Abs(maxHeight) + FixedHeight * 100f;

            // The shape keeps the passed list itself and does not copy it.
            ShapeCellList = cellSpawnInfo.shapeCellList;
        }

        /// <summary>
        /// 쉐입을 건드렸을 때 
        /// </summary>
        /// <param name="point"></param>
        public void OnPointerDownShape(Vector2 point)
        {
            // Only one shape can hold the drag slot. A second touch is ignored while another shape
            // is dragged.
            if (!IngameController.Instance.IsPlaying) return;

            if (_solvingArea.DragingShape != null)
            {
                return;
            }

            // The drag slot is claimed before FirstTouchedShape so other shapes reject touches
            // from now on.
            _solvingArea.DragingShape = this;

            FirstTouchedShape();
        }

        private void Update()
        {
            // While Dragging, Update moves the shape every frame, in addition to the calls from
            // the input controller.
            if (CurrShapeState != ShapeState.Dragging)
            {
                return;
            }

            OnDraggingShape();
        }

        /// <summary>
        /// 쉐입을 드래깅할 때
        /// </summary>
        public void OnDraggingShape()
        {
            if (!IngameController.Instance.IsPlaying) return;

            // Only the shape holding the drag slot follows the pointer.
            if (_solvingArea.DragingShape != null)
            {
                if (_solvingArea.DragingShape != this)
                {
                    return;
                }
            }
            else
            {
                return;
            }

            /* 보정값을 추가해서 위쪽으로 이동 */
            transform.position = GetCurrMousePoint(new Vector2(0, _shapeHeight));

            _onDraggingShape(this);
        }

        /// <summary>
        /// 쉐입을 놓았을 때<br/>
        /// 놓았을 때 처리되는 건 체크 방식에 따라 나뉨
        /// </summary>
        public void OnPointerUpShape()
        {
            if (!IngameController.Instance.IsPlaying) return;

            // The drag slot is freed before the check callback runs.
            _solvingArea.DragingShape = null;

            // With no check callback, the shape always returns to its original place.
            if (_onCheckingBoard != null)
            {
                _onCheckingBoard(this);
            }
            else
            {
                EndTouchedShape(false);
            }
        }

        /// <summary>
        /// 처음 쉐입을 터치할 때 
        /// </summary>
        private void FirstTouchedShape()
        {
            // Tweens left from an earlier return are killed so they don't fight the drag. The
            // scale is set to 1 while the shape is held.
            CurrShapeState = ShapeState.Dragging;

            // Anim 비정상적인 상태가 된 것 원상 복귀 작업
            DOTween.Kill(transform);

            transform.localScale = Vector3.one;
            transform.position = GetCurrMousePoint(new Vector2(0, _shapeHeight));

            // 쉐입 터치 시 발생되는 이벤트 
            _onPointerDownShape(this);

            // 터치된 쉐입에 맨 마지막 인덱스로 만듬
            transform.SetAsLastSibling();

            // 개별 쉐입셀 레이어 변경 
            foreach (var cell in ShapeCellList)
            {
                // The picking layer applies only while the shape is held. EndTouchedShape sets it
                // back.
                cell.SetLayer(CellLayerEnum.PickingShape);
            }

            SoundManager.Instance.PlayEffect(EffectSound.BlockGrab);
        }

        /// <summary>
        /// 쉐입을 놓을 때 
        /// </summary>
        public void EndTouchedShape(bool isLanded)
        {
            // 처음 인덱스로 만듬
            transform.SetAsFirstSibling();
            // The state becomes Landed first, so Update stops moving the shape before the return
            // tween starts.
            CurrShapeState = ShapeState.Landed;

            // Anim 비정상적인 상태가 된 것 원상 복귀 작업
            DOTween.Kill(transform);

            // 보드 위에 놨을 때 
            if (isLanded)
            {
                // 쉐입셀 레이어 변경
                foreach (var cell in ShapeCellList)
                {
                    cell.SetLayer(CellLayerEnum.ShapeOnBoard);
                }

                SoundManager.Instance.PlayEffect(EffectSound.BlockPutOn);
            }
            else
            {
                // 쉐입셀 레이어 변경
                foreach (var cell in ShapeCellList)
                {
                    cell.SetLayer(CellLayerEnum.Shape);
                }

                // 쉐입의 위치를 원래 위치로 되돌림
                transform.DOMove(_oriPos, 0.2f).OnComplete(() =>
                {
                    // 터치된 쉐입을 처음 인덱스에 배치함
                    transform.SetAsFirstSibling();
                });

                // The scale and position both return over 0.2 s. The sibling order is reset again
                // when the move completes.
                transform.DOScale(_oriScale, 0.2f);
            }
        }

        /// <summary>
        /// 쉐입을 잠구는지
        /// </summary>
        /// <param name="isLock"></param>
        public void LockShape(bool isLock)
        {
            foreach (var cell in ShapeCellList)
            {
                cell.SetLock(isLock);
            }
        }

        /// <summary>
        /// 현재 마우스(터치) 위치값을 가져옴 
        /// </summary>
        /// <param name="overPos">쉐입이 보정해야하는 위치값</param>
        /// <returns>보정값이 추가된 현재 마우스(터치) 위치값</returns>
        private Vector2 GetCurrMousePoint(Vector2 overPos = default)
        {
            // The pointer is turned into viewport 0..1, then scaled to canvas pixels, and the
            // offset is scaled the same way. For example, viewport (0.5, 0.5) on 1080x1920 at
            // scale 1 gives (540, 960), and an offset (0, 315) makes it (540, 1275).
            var viewPos = Camera.main.ScreenToViewportPoint(Input.mousePosition);
            var canvasSize = new Vector2(_canvasSize.x * _canvasScale.x, _canvasSize.y * _canvasScale.y);
            var origin = new Vector2(viewPos.x * canvasSize.x, viewPos.y * canvasSize.y);

            overPos = new Vector2(overPos.x * _canvasScale.x, overPos.y * _canvasScale.y);
            origin += overPos;

            return origin;
        }
    }

    [Serializable]
    public class ShapeTrsInfo
    {
        public Vector3 worldPos;
        public float scale;

        public ShapeTrsInfo()
        {
            // By default the shape sits at (0, -4) with scale 1.
            worldPos = new Vector2(0f, -4f);
            scale = 1f;
        }
    }
}
