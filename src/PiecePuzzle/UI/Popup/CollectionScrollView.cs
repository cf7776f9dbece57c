/*
 * Presents a horizontal paged view with one page per collection category, each one canvas-width
 * apart. PreInit builds a model, a normalized stop value and a local center for each page, and
 * creates a pool of three cells. Only the current page and its two neighbours hold cells, which
 * are recycled as the target page changes. The scroll value is kept in _currVal. After a drag or
 * an arrow press, StartScrollLerping picks a target page, FixedUpdate moves the content toward it
 * over _snappingTime, and StopScrollLerping commits the index and refreshes the arrows. PreInit
 * must run before Init.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PiecePuzzle.Base;
using PiecePuzzle.Data;
using PiecePuzzle.Sdb;
using PiecePuzzle.Structs;
using PiecePuzzle.Util;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using RenneVio.Sdb;
using RenneVio.Util;

namespace PiecePuzzle.UI.Popup
{
    /// <summary>
    /// Data for one page: the collections of a single category.
    /// </summary>
    public class CollectionCellModel
    {
        public CollectionInfo[] collections = null;
    }

    /// <summary>
    /// Display data for one collection tile. lockSprites come from the StageColorType.None frame
    /// set, and frameSprites come from the set for the stage's own color.
    /// </summary>
    public class CollectionInfo
    {
        public Sprite mainSprite = null;
        public Sprite[] frameSprites = null;
        public Sprite[] lockSprites = null;
        public string nameString = null;
        public float scale;
        public Vector2 offset = Vector2.zero;
        public Vector2 detailOffset = Vector2.zero;
        public int stageIdx;
    }

    /// <summary>
    /// Pairs a pooled cell with the page index it currently shows.
    /// </summary>
    public class CollectionCellInfo
    {
        public CollectionCell collectionCell = null;
        public int cellIdx;
    }

    public class CollectionScrollView : UnityEngine.MonoBehaviour, IPreInit, IPointerDownHandler, IEndDragHandler, IBeginDragHandler
    {
        /// <summary>
        /// Duration of a snap, in the same time units as Time.deltaTime. LerpToObject divides
        /// elapsed time by it.
        /// </summary>
        [SerializeField]
        private float _snappingTime = 0f;
        /// <summary>
        /// Threshold in normalized scroll units. A drag that ends farther than this from the
        /// current page's stop value moves to another page.
        /// </summary>
        [SerializeField]
        private float _toNextDistance;

        [SerializeField]
        private RectTransform _content = null;

        [SerializeField]
        private Button[] _arrows = null;
        [SerializeField]
        private Image[] _arrowIcons = null;
        [SerializeField]
        private Text _categoryNameText = null;
        [SerializeField]
        private Text _categoryPageNumberText = null;

        [SerializeField]
        private CollectionCell _collectionCellPrefab = null;
        [SerializeField]
        private float _frameScale = 0f;

        /// <summary>
        /// Holds three cells, which is enough for a target page and its two neighbours.
        /// </summary>
        private Stack<CollectionCell> _collectionCellPool = null;

        private List<CollectionCellInfo> _usingCollectionCellList = null;

        /// <summary>
        /// Built with ToList from the collection dictionary, so its order sets the page order and
        /// the page index used everywhere else.
        /// </summary>
        private List<KeyValuePair<string, CollectionDataList>> collectionList = null;

        private List<CollectionCellModel> _collectionCellDataList = null;

        /// <summary>
        /// The normalized stop value of page i is i / (count - 1). For example, with 5 pages the
        /// values are 0, 0.25, 0.5, 0.75 and 1.
        /// </summary>
        private float[] _wayXPoints = null;
        private int _currIdx = 0, _nextIdx = 0;

        /// <summary>
        /// _anchoredMaxPosX is the content x travel from the first page to the last. A normalized
        /// value v maps to content x = -_anchoredMaxPosX * v.
        /// </summary>
        private float _anchoredMaxPosX = 0f, _currVal = 0f;


        /// <summary>
        /// Page width, taken from the canvas size computed against a 1080x1920 reference.
        /// </summary>
        private int _objectSpace = 0;

        private bool _isLerping = false;
        /// <summary>
        /// Snap state: elapsed time plus the start and end content x of the current snap.
        /// </summary>
        private float _lerpCurrTime = 0f, _lerpStartPosX = 0f, _lerpEndPosX = 0f;

        /// <summary>
        /// Local center of each page within the content, passed to InitCell.
        /// </summary>
        private List<Vector2> _cellLocalPosList = new List<Vector2>();

        public void PreInit()
        {
            var collectionSetting = SdbManager.GetSdbOrNull<CollectionSetting>();
            var stageSetting = SdbManager.GetSdbOrNull<StageSetting>();
            collectionList = collectionSetting.collectionDictionary.ToList();
            var frameDic = SdbManager.GetSdbOrNull<FrameSetting>().frameDictionary;

            _collectionCellPool = new Stack<CollectionCell>();
            _usingCollectionCellList = new List<CollectionCellInfo>();

            _collectionCellDataList = new List<CollectionCellModel>();

            _wayXPoints = new float[collectionList.Count];

            _objectSpace = (int)DeviceUtil.GetResolutionCanvasSize(new Vector2(1080f, 1920f)).x;
            _anchoredMaxPosX = _objectSpace * (collectionList.Count - 1);

            // Content width equals page width times page count, so each page gets exactly one
            // width.
            _content.sizeDelta = new Vector2(_objectSpace * collectionList.Count, _content.sizeDelta.y);

            // spaceType runs over the odd numbers 1, 3, 5, ..., which puts page i's center at (2i
            // + 1) / (2n) of the content width. For example, with 3 pages of width 1080 the
            // centers are 540, 1620 and 2700.
            int spaceType = 1;
            int i = 0;
            foreach (var info in collectionList)
            {
                var collectionDataList = info.Value;
                CollectionInfo[] collections = new CollectionInfo[info.Value.collectionDatas.Count];
                for (int j = 0; j < collectionDataList.collectionDatas.Count; j++)
                {
                    var collectionData = collectionDataList.collectionDatas[j];
                    // The collection's stage index selects the stage-color frame sprites, while
                    // lock sprites always come from the None color set.
                    var stageLevel = stageSetting.GetCollectionStageLevel(collectionData.name);

                    var collectionInfo = new CollectionInfo
                    {
                        mainSprite = collectionSetting.GetPortrait(collectionData.name),
                        nameString = collectionData.name,
                        frameSprites = frameDic[GameUtil.GetStageColor(stageLevel.stageIdx)].frameInfos[collectionData.frameIndex].frameSprites,
                        lockSprites = frameDic[StageColorType.None].frameInfos[collectionData.frameIndex].frameSprites,
                        offset = collectionData.collectionOffset,
                        scale = collectionData.collectionScale,
                        detailOffset = collectionData.collectionDetailVec,
                        stageIdx = stageLevel.stageIdx
                    };

                    collections[j] = collectionInfo;
                }

                _collectionCellDataList.Add(new CollectionCellModel { collections = collections });
                _wayXPoints[i] = (float)i / (collectionList.Count - 1);

                var percentX = (float)spaceType / (collectionList.Count * 2);
                var localPosX = percentX * _content.sizeDelta.x;
                Vector2 localPos = new Vector2(localPosX, 0f);

                _cellLocalPosList.Add(localPos);

                spaceType += 2;
                ++i;
            }

            var vp = DeviceUtil.GetResolutionCanvasSize(new Vector2(1080f, 1920f));
            // Exactly three cells are created, and SetContentPos never keeps more than the target
            // page and its two neighbours in use.
            for (int j = 0; j < 3; ++j)
            {
                var newCollectionCell = Instantiate(_collectionCellPrefab, _content, false);
                newCollectionCell.PreInitCell(vp.x);
                _collectionCellPool.Push(newCollectionCell);
            }
        }

        public void Init(int startIdx = 0)
        {
            // Out-of-range indexes, such as the -1 that CollectionPopup stores after a show, are
            // clamped into the valid pages.
            startIdx = Mathf.Clamp(startIdx, 0, _collectionCellDataList.Count - 1);

            _currIdx = startIdx;
            _nextIdx = startIdx;
            _currVal = _wayXPoints[startIdx];

            // Jumps straight to the start page without a snap. For example, with width 1080 and 5
            // pages, index 2 gives -4320 * 0.5 = -2160.
            _content.anchoredPosition = new Vector2(_anchoredMaxPosX * _currVal * -1f, 0f);
            // isFirst re-initializes cells that are already assigned, so the user's current
            // collection data is shown again on every open.
            SetContentPos(_nextIdx, true);
            UpdateArrowEnable();

            ApplyOtherObjects(_currIdx);
        }

        public void Release()
        {
        }

        private void SetContentPos(int pivotIdx, bool isFirst = false)
        {
            // First, cells whose page lies outside pivot - 1 to pivot + 1 are released and pushed
            // back to the pool. Out-of-range indexes in that window are ignored.
            _usingCollectionCellList.RemoveAll(info =>
            {
                var isNearPivot = false;
                for (int i = pivotIdx - 1; i <= pivotIdx + 1; i++)
                {
                    if ((i < 0) || (i > _collectionCellDataList.Count - 1)) continue;
                    if(i == info.cellIdx)
                    {
                        isNearPivot = true;
                        break;
                    }
                }

                if (isNearPivot) return false;

                info.collectionCell.Release();
                _collectionCellPool.Push(info.collectionCell);
                return true;
            });

            var collectionDic = GameDataManager.userInfoCache.collectionDic;
            // Next, each valid neighbour page is filled. A page without a cell pops one from the
            // pool. A page that already has a cell is re-initialized only when isFirst is set.
            for(int i = pivotIdx - 1; i <= pivotIdx + 1; i++)
            {
                if ((i < 0) || (i > _collectionCellDataList.Count - 1)) continue;

                bool hasIdx = false;
                int usingIdx = 0;
                // usingIdx ends at the position of the matching entry, and the re-init branch
                // below uses it.
                foreach(var info in _usingCollectionCellList)
                {
                    if(info.cellIdx == i)
                    {
                        hasIdx = true;
                        break;
                    }
                    ++usingIdx;
                }

                if (hasIdx && !isFirst) continue;

                List<CollectionStageData> collectionData = null;
                // collectionData stays null when the user cache has no entry for this category
                // key.
                if (collectionDic.ContainsKey(collectionList[i].Key))
                {
                    collectionData = collectionDic[collectionList[i].Key];
                }

                if (!hasIdx)
                {
                    var newCollectionCell = _collectionCellPool.Pop();
                    newCollectionCell.InitCell(_collectionCellDataList[i], collectionData, _cellLocalPosList[i]);
                    _usingCollectionCellList.Add(new CollectionCellInfo { cellIdx = i, collectionCell = newCollectionCell });
                }
                else
                {
                    _usingCollectionCellList[usingIdx].collectionCell.InitCell(_collectionCellDataList[i], collectionData, _cellLocalPosList[i]);
                }
            }
        }

        private void FixedUpdate()
        {
            if (_isLerping)
            {
                // Time.deltaTime inside FixedUpdate is the fixed step, so the snap advances once
                // per physics tick.
                LerpToObject();
                if (IsStopScrollLerp())
                {
                    StopScrollLerping();
                }
            }
        }

        /// <summary>
        /// Stores the horizontal scroll value. StartScrollLerping compares it with _wayXPoints to
        /// choose the page after a drag.
        /// </summary>
        public void OnChangedScrollView(Vector2 val)
        {
            _currVal = val.x;
        }

        /// <summary>
        /// Stops any running snap, commits the previous target as current and moves the target one
        /// page, clamped to the valid range. _currVal is set to that page's stop value, so
        /// StartScrollLerping(true) skips the nearest-page search.
        /// </summary>
        public void OnPressedArrowButton(bool isNext)
        {
            if (_isLerping)
            {
                StopScrollLerping();
            }

            _currIdx = _nextIdx;
            _nextIdx = Mathf.Clamp(isNext ? _nextIdx + 1 : _nextIdx - 1, 0, _collectionCellDataList.Count - 1);
            _currVal = _wayXPoints[_nextIdx];
            StartScrollLerping(true);
        }

        public void OnPointerDown(PointerEventData eventData)
        {

        }

        /// <summary>
        /// Starting a drag halts the snap, committing its target index, and fades the arrow icons
        /// out.
        /// </summary>
        public void OnBeginDrag(PointerEventData eventData)
        {
            StopScrollLerping();
            SetVisibleArrows(false);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            StartScrollLerping();
        }

        /// <summary>
        /// t is not clamped here. Mathf.Lerp clamps it to 0..1, so a last step that overshoots
        /// still lands exactly on _lerpEndPosX.
        /// </summary>
        private void LerpToObject()
        {
            _lerpCurrTime += Time.deltaTime;
            float t = _lerpCurrTime / _snappingTime;

            _content.anchoredPosition = new Vector2(
                Mathf.Lerp(_lerpStartPosX, _lerpEndPosX, t),
                0f);
        }

        /// <summary>
        /// The drag path keeps the current page unless the scroll value moved past _toNextDistance,
        /// and then takes the nearest other page. For example, with 5 pages, current index 1
        /// (0.25), _currVal 0.6 and threshold 0.1, the distance 0.35 exceeds 0.1. The search then
        /// picks index 2 (distance 0.1) over index 3 (0.15).
        /// </summary>
        private void StartScrollLerping(bool isButton = false)
        {
            if (!isButton) SetVisibleArrows(false);

            if(!isButton)
            {
                _nextIdx = _currIdx;
                var wayXPoint = _wayXPoints[_currIdx];

                if(Mathf.Abs(wayXPoint - _currVal) > _toNextDistance)
                {
                    // The search starts from a page other than the current one, so it can never
                    // choose the current page.
                    int otherIdx = (_currIdx == 0) ? 1 : 0;
                    for(int i = 0; i < _wayXPoints.Length; ++i)
                    {
                        if (i == _currIdx) continue;
                        if (Mathf.Abs(_wayXPoints[i] - _currVal) < Mathf.Abs(_wayXPoints[otherIdx] - _currVal))
                        {
                            otherIdx = i;
                        }
                    }

                    _nextIdx = otherIdx;
                }

                _currVal = _wayXPoints[_nextIdx];
            }

            SetContentPos(_nextIdx);
            ApplyOtherObjects(_nextIdx);

            _isLerping = true;
            _lerpCurrTime = 0f;
            // The snap runs from wherever the content is now to the target page's stop value.
            _lerpStartPosX = _content.anchoredPosition.x;
            _lerpEndPosX = _anchoredMaxPosX * _currVal * -1f;
        }

        private bool IsStopScrollLerp()
        {
            // Finishes once elapsed time reaches _snappingTime or the snap has been cancelled.
            return _lerpCurrTime >= _snappingTime || !_isLerping;
        }

        private void ApplyOtherObjects(int nextIdx)
        {
            var userInfo = GameDataManager.userInfoCache;
            var collectionDic = userInfo.collectionDic;

            var collection = collectionList[nextIdx];
            int collectionCnt = collection.Value.collectionDatas.Count;

            _categoryNameText.text = collectionList[nextIdx].Key;
            // The page label is one-based. For example, index 0 of 4 categories shows "1/4".
            _categoryPageNumberText.text = (nextIdx + 1) + "/" + collectionList.Count;
        }

        private void StopScrollLerping()
        {
            // The guard keeps repeated calls from re-committing the index or re-showing the arrows
            // when no snap is running.
            if (!_isLerping) return;

            _isLerping = false;
            _currIdx = _nextIdx;

            SetVisibleArrows(true);
            UpdateArrowEnable();
        }

        private void SetVisibleArrows(bool isVisible)
        {
            foreach (var arrow in _arrowIcons)
            {
                // DOTween fades each icon's alpha to 1 or 0 over 0.1 seconds.
                arrow.DOFade(isVisible ? 1 : 0, 0.1f);
            }
        }

        private void UpdateArrowEnable()
        {
            // Element 0 moves toward lower indexes and element 1 toward higher ones. Each is
            // disabled on the first or last page respectively.
            _arrows[0].enabled = (_currIdx == 0) ? false : true;
            _arrows[1].enabled = (_currIdx == _collectionCellDataList.Count - 1) ? false : true;

            _arrowIcons[0].enabled = (_currIdx == 0) ? false : true;
            _arrowIcons[1].enabled = (_currIdx == _collectionCellDataList.Count - 1) ? false : true;
        }
    }
}
