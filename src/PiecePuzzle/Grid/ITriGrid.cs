/*
 * Contract for a grid of RightTriPoint values that can be enumerated point by point, carrying
 * stage metadata, color indices and shape layout lists. Points are reached by Vector3Int cell
 * coordinate through a readable and writable indexer, or by flat index, with GetCellPointByIdx and
 * PosToIndex mapping between the two forms.
 */
using UnityEngine;
using System.Collections.Generic;
using PiecePuzzle.Structs;
using System.Collections;
using PiecePuzzle.Logic;
using PiecePuzzle.StageBuild;

namespace PiecePuzzle.Grid
{
    public interface ITriGrid : IEnumerable<RightTriPoint>
    {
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

        public RightTriPoint this[Vector3Int point] { get; set; }

        public Vector3Int GetCellPointByIdx(int idx);
        public ITriGrid TrimSize();
        /// <summary>
        /// Takes a 2D position and returns an array, so one position can yield several triangle
        /// points.
        /// </summary>
        public RightTriPoint[] GetCellPoints(Vector2Int pos);
        public float GetRotationZ(int gridPointIdx);
        public float GetEditorTextRotation(int idx);
        public int PosToIndex(Vector3Int pos);
    }
}
