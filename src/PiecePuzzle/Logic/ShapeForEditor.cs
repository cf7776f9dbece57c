/*
 * Builds an editor-side shape from parallel lists of cells and grid points. A new grid is made
 * with the source grid's type and the given size, and each cell is reparented under this object.
 * Each cell is then placed at its grid slot, rotated for its triangle index and colored from the
 * color dictionary. PreInit and Release do nothing, so InitShape does all the setup and must run
 * before the shape is used.
 */
using System;
using System.Collections.Generic;
using PiecePuzzle.GSFU;
using UnityEngine;
using RenneVio.Extensions.Unity;
using RenneVio.Patterns;

namespace PiecePuzzle.Logic
{
    using Structs;
    using Grid;
    using Util;

    [RequireComponent(typeof(BoxCollider2D))]
    public class ShapeForEditor : MonoBehaviour, IManagedObject
    {
        ITriGrid _shapeGrid;
        BoxCollider2D boxColl;
        public bool IsFakeShape { get; private set; }
        public int FakeIdx { get; private set; }


        public void PreInit() { }

        public void Release() { }

        public void InitShape(ITriGrid iTriGrid, List<RightTriGridCellForEditor> shapeCellList,
                        List<RightTriPoint> gridTriPointList, int width, int height,
                        GridColorDictionary gridColorDic, bool isFakeShape, int fakeIdx)
        {
            boxColl = GetComponent<BoxCollider2D>();

            // The lists are paired by index, cell i with point i, so unequal counts throw before
            // any cell is moved.
            if (shapeCellList.Count != gridTriPointList.Count)
                throw new UnityException($"Count is Wrong!!, ShapeCellList: {shapeCellList.Count}, gridTriPointList: {gridTriPointList.Count}");

            _shapeGrid = GameUtil.InitGridByGridTypeOrNull(iTriGrid.gridType, new StageGridData
            {
                height = height,
                width = width,
                gridType = iTriGrid.gridType.ToString()
            });
            for (int i = 0; i < shapeCellList.Count; i++)
            {
                RightTriGridCellForEditor cell = shapeCellList[i];
                RightTriPoint cellPoint = gridTriPointList[i];

                _shapeGrid[cell.CellPos] = (RightTriPoint)cellPoint.Clone();
                var cellTrs = cell.transform;

                cellTrs.SetParent(transform);
                // The cell position is turned into a flat index into the grid's list of
                // precomputed local positions. The cell is then offset to z -0.01.
                cellTrs.localPosition = _shapeGrid.localPosList[_shapeGrid.PosToIndex(cell.CellPos)];
                cellTrs.localScale = Vector3.one;
                cellTrs.SetLocalRotationZ(iTriGrid.GetRotationZ(cellPoint.idx));
                cellTrs.SetZ(-0.01f);

                cell.ChangeColorForEditor(gridColorDic[cellPoint.gridColorType].colors[cellPoint.colorIdx]);
                cell.SetTextForEditor(string.Empty, false);
                cell.GetComponent<PolygonCollider2D>().enabled = true;
                // A cell whose point group is negative is not drawn, but its polygon collider
                // stays enabled. Groups of 0 or above are drawn.
                cell.MeshRenderer.enabled = cellPoint.group >= 0;
            }

            // The box collider is switched off once the cells are built, leaving the per-cell
            // colliders on.
            boxColl.enabled = false;
            IsFakeShape = isFakeShape;
            // FakeIdx is written only for fake shapes, so a non-fake shape keeps whatever value it
            // held before.
            if (isFakeShape) FakeIdx = fakeIdx;
        }
    }
}
