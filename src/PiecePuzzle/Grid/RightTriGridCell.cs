/*
 * Makes a touchable triangle cell for a piece. It builds on the board cell with a polygon collider
 * shaped like the mesh and a draw depth chosen by layer, and it passes pointer-down and drag
 * events on to ParentShape. Its PreInit replaces the base hide-on-init, so a piece cell starts
 * visible, not landed and touchable. Touch is switched off by disabling the collider, and with no
 * ParentShape set, events are dropped.
 */
using PiecePuzzle.Logic;
using PiecePuzzle.Structs;
using UnityEngine;

namespace PiecePuzzle.Grid
{
    /// <summary>
    /// 쉐입을 이루는 삼각형 셀. 터치는 부모 쉐입으로 넘긴다.
    /// </summary>
    public class RightTriGridCell : RightTriGridCellBase, IPointerDownShape, IDraggingShape
    {
        // 메쉬와 같은 삼각형 (빗변 100, 높이 50, 꼭짓점 위)
        static readonly Vector2[] TrianglePoints = { new Vector2(-50f, -25f), new Vector2(0f, 25f), new Vector2(50f, -25f) };

        [SerializeField] PolygonCollider2D _polygonCollider2D;

        public Shape ParentShape { get; set; }

        /// <summary>
        /// Runs instead of the base PreInit, so the cell is shown rather than hidden, and the
        /// collider outline is set again on every call.
        /// </summary>
        public override void PreInit()
        {
            _polygonCollider2D.points = TrianglePoints;
            CellEnabled = true;
            IsLanded = false;
            SetLock(false);
        }

        // 쉐입 셀의 색은 곧 기본색
        public void SetCellColor(Color newColor)
        {
            // Passes isSetToDefaultColor as true, so a later SetDefaultColor restores this color;
            // a running blink is left going.
            SetCellColor(newColor, true);
        }

        public void SetLayer(CellLayerEnum layer)
        {
            var pos = transform.localPosition;
            // Only z changes, so the x and y placement stays put; a layer value with no case falls
            // back to the Board depth.
            pos.z = GetLayerZ(layer);
            transform.localPosition = pos;
        }

        // 잠긴 셀은 터치되지 않는다
        public void SetLock(bool isLock)
        {
            _polygonCollider2D.enabled = !isLock;
        }

        public void OnPointerDown(Vector2 point)
        {
            if (ParentShape != null)
                ParentShape.OnPointerDownShape(point);
        }

        public void OnDragging(Vector2 point)
        {
            // The drag position is not passed on; the shape gets only the notification.
            if (ParentShape != null)
                ParentShape.OnDraggingShape();
        }

        static float GetLayerZ(CellLayerEnum layer)
        {
            switch (layer)
            {
                case CellLayerEnum.Shape:
                    return CellLayer.Shape;
                case CellLayerEnum.ShapeOnBoard:
                    return CellLayer.ShapeOnBoard;
                case CellLayerEnum.HintShape:
                    return CellLayer.HintShape;
                case CellLayerEnum.PickingShape:
                    return CellLayer.PickingShape;
                default:
                    return CellLayer.Board;
            }
        }
    }
}
