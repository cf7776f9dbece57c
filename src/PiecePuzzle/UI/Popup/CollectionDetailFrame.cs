/*
 * Draws the full grid picture of one collection inside its decorative frame. PreInit records the
 * grid root's base scale and position, builds a pool of triangle cells and loads the grid color
 * table. InitCollectionFrame places the root from the passed info and applies frame sprites,
 * particle material and hanger. It then builds the grid from the stage data and takes one pooled
 * cell per drawn triangle. AllClear hands every cell back to the pool, so it belongs between two
 * fills of the frame.
 */
using PiecePuzzle.Data;
using PiecePuzzle.Grid;
using PiecePuzzle.GSFU;
using PiecePuzzle.Sdb;
using PiecePuzzle.Structs;
using PiecePuzzle.Util;

using UnityEngine;
using UnityEngine.UI;

using RenneVio.Extensions.Unity;
using RenneVio.Patterns;
using RenneVio.Sdb;

namespace PiecePuzzle.UI.Popup
{
    public class CollectionDetailFrame : GridFrame
    {
        [SerializeField]
        private UITriGridCell _uiTriGridCellPrefab = null;
        [SerializeField]
        private Transform _gridRoot = null;
        [SerializeField]
        private UiParticles.UiParticles _mainParticle = null;
        [SerializeField]
        private Image _hangerImage = null;

        /// <summary>
        /// Starts with 200 inactive cells and is allowed to grow when more are popped.
        /// </summary>
        private ObjectPool<UITriGridCell> _uiGridCellPool = null;

        private ITriGrid _iTriGrid = null;

        private GridColorDictionary _gridColorDic = null;
        /// <summary>
        /// The base scale and _oriPos are captured once, so each InitCollectionFrame computes from
        /// the originals instead of compounding earlier adjustments.
        /// </summary>
        private float _gridRootOriScale = 0f;
        private Vector2 _oriPos;

        public override void PreInit()
        {
            base.PreInit();
            _gridRootOriScale = _gridRoot.localScale.x;
            _uiGridCellPool = new ObjectPool<UITriGridCell>(_uiTriGridCellPrefab, "UITri", _gridRoot, initCnt: 200, capacity: 100, forceToExpand: true, isActive: false);
            _gridColorDic = SdbManager.GetSdbOrNull<ColorSetting>().gridColorDic;
            _oriPos = _gridRoot.localPosition;
        }

        public void InitCollectionFrame(CollectionDetailFrameInfo info)
        {
            // Only half of the extra scale is applied. For example, a base of 1 with info.scale
            // 1.4 gives 1 + 0.4 * 0.5 = 1.2.
            _gridRoot.SetScaleXYZ(_gridRootOriScale + (info.scale - 1f) * 0.5f);
            _gridRoot.localPosition = _oriPos + info.offset;

            var sprites = info.frameSprites;
            for (int i = 0; i < frames.Length; ++i)
            {
                var frame = frames[i];
                var size = sprites[i].rect.size;
                var pivot = sprites[i].pivot;
                // The sprite pivot is in pixels, and dividing by the rect size gives the
                // normalized pivot a RectTransform uses. For example, pivot (50, 100) on a 100x200
                // sprite becomes (0.5, 0.5). The sprite array needs at least as many entries as
                // frames.
                var newPivot = new Vector2(pivot.x / size.x, pivot.y / size.y);
                frame.rectTransform.pivot = newPivot;
                frame.sprite = sprites[i];
                frame.SetNativeSize();
            }

            StageGridData currStageGridData = info.gridData;

            var gt = GameUtil.ParseGridType(currStageGridData.gridType);
            _iTriGrid = GameUtil.InitGridByGridTypeOrNull(gt, currStageGridData);

            _mainParticle.material = info.mainParticleMat;
            _hangerImage.sprite = info.hanger;
            SpawnGridObjectsByRightTriGrid(_gridColorDic);
        }

        private void SpawnGridObjectsByRightTriGrid(GridColorDictionary gridColorDic)
        {
            // Starting at -1 and incrementing first keeps idx equal to the enumeration position
            // even for skipped points. This keeps GetCellPointByIdx and localPosList aligned with
            // the point.
            int idx = -1;
            foreach (RightTriPoint rightTriPoint in _iTriGrid)
            {
                ++idx;
                // Points with a negative group are not drawn and take no pooled cell.
                if (rightTriPoint.group < 0) continue;

                var newUITri = _uiGridCellPool.Pop();
                Transform newUITriTrs = newUITri.transform;
                Vector3Int cellPoint = _iTriGrid.GetCellPointByIdx(idx);

                // Grid local positions are multiplied by 100 to place the cell under the UI grid
                // root.
                newUITriTrs.localPosition = _iTriGrid.localPosList[idx] * 100f;
                newUITriTrs.localScale = Vector3.one;
                newUITriTrs.name = GameUtil.PointToString(cellPoint);
                newUITriTrs.SetRotationZ(_iTriGrid.GetRotationZ(rightTriPoint.idx));
                // Negative groups were skipped above, so this always enables the cell here.
                newUITri.CellEnabled = rightTriPoint.group >= 0;
                // Color is chosen by the point's color type and then by its index in that type's
                // color array.
                var color = gridColorDic[rightTriPoint.gridColorType].colors[rightTriPoint.colorIdx];
                newUITri.SetCellColor(color);
            }
        }

        public void AllClear()
        {
            // Returns every cell popped by SpawnGridObjectsByRightTriGrid to the pool.
            _uiGridCellPool.PushAll(true);
        }
    }
}
