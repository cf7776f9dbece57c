/*
 * Runs a horizontal paged carousel with one page per stage plus a trailing "coming soon" page.
 * PreInit must run first: it computes normalised page positions, cell positions and content width,
 * pools three StageCell instances and builds the cell models. InitStageScrollView then snaps to a
 * start page. While dragging, OnChangedScrollView tracks the normalised scroll position. On drag
 * end, StartScrollLerping picks the target page and FixedUpdate lerps the content there.
 * SetContentPos keeps cells only on the target page and its neighbours, and ApplyOtherObjects
 * updates the title, progress, play button and IsCanPlay for that page.
 */
using System.Collections.Generic;
using DG.Tweening;
using PiecePuzzle.Base;
using PiecePuzzle.Data;
using PiecePuzzle.Sdb;
using PiecePuzzle.Structs;
using PiecePuzzle.UI.Popup;
using PiecePuzzle.Util;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using RenneVio.Extensions.Unity;
using RenneVio.Sdb;
using RenneVio.Util;

namespace PiecePuzzle.UI
{
    public class StageScrollView : MonoBehaviour, IPreInit, IPointerDownHandler, IEndDragHandler, IBeginDragHandler
    {
        [SerializeField] private float _snappingTime;
        /// <summary>
        /// This threshold is in normalised scroll units (0 to 1). A drag must move farther than
        /// this from the current page before it snaps to another page.
        /// </summary>
        [SerializeField] private float _toNextDistance;
        [SerializeField] private RectTransform _content;
        [SerializeField] private Button[] _arrows;
        [SerializeField] private Image[] _arrowIcons;
        [SerializeField] private Text _stageNameText;
        [SerializeField] private Text _stageProressText;
        [SerializeField] private StageCell _stageCellPrefab;
        [SerializeField] private Text _playText;
        [SerializeField] private PlayButton _playButton;
        [SerializeField] private Color _playTextColor;
        [SerializeField] private Color _lockTextColor;

        /// <summary>
        /// Only three cells ever exist, which is enough because at most the pivot page and its two
        /// neighbours are shown at once.
        /// </summary>
        private Stack<StageCell> _stageCellPool;
        private List<StageCellInfo> _usingStageCellList;
        private List<StageCellModel> _stageCellDataList;
        /// <summary>
        /// This holds the normalised scroll position of each page, i / stageCount, for stageCount +
        /// 1 pages.
        /// </summary>
        private float[] _wayXPoints;
        
        /// <summary>
        /// _currIdx is the page last settled on; _nextIdx is the page being snapped to, and they
        /// are equal when idle.
        /// </summary>
        private int _currIdx;
        private int _nextIdx;
        /// <summary>
        /// The anchored x that shows the last page is minus this value, so page i sits at
        /// -_anchoredMaxPosX * _wayXPoints[i].
        /// </summary>
        private float _anchoredMaxPosX;
        private float _currVal;
        private int _objectSpace;
        
        private bool _isLerping;
        private float _lerpCurrTime;
        private float _lerpStartPosX;
        private float _lerpEndPosX;
        
        private StageColorDictionary _stageColorDic;
        private List<Vector2> _cellLocalPosList = new List<Vector2>(); 
        
        /// <summary>
        /// This exposes the target page, so play acts on the destination even while a snap is still
        /// running.
        /// </summary>
        public int CurrStageIdx => _nextIdx;
        public bool IsCanPlay { get; private set; }
        
        public void PreInit()
        {
            var stageSetting = SdbManager.GetSdbOrNull<StageSetting>();
            var stageGridList = stageSetting.allStageList;


            _stageColorDic = SdbManager.GetSdbOrNull<ColorSetting>().stageColorDic;

            _stageCellPool = new Stack<StageCell>();
            _usingStageCellList = new List<StageCellInfo>();
            _stageCellDataList = new List<StageCellModel>();
            // The extra slot is the coming-soon page.
            _wayXPoints = new float[stageGridList.Count + 1 ];
            _objectSpace = (int)DeviceUtil.GetResolutionCanvasSize(new Vector2(1080, 1920), -1f).x;
            // Example: with 4 stages and a 1080-unit page width, the max offset is 4320 and the
            // content is 5400 wide.
            _anchoredMaxPosX = _objectSpace * stageGridList.Count;
            _content.sizeDelta = new Vector2(_objectSpace * (stageGridList.Count + 1), _content.sizeDelta.y);

            var curr = 1;

            for (var i = 0; i < stageGridList.Count + 1; i++)
            {
                // With 4 stages this gives 0, 0.25, 0.5, 0.75 and 1.
                _wayXPoints[i] = (float)i / stageGridList.Count;

                // curr runs 1, 3, 5, …, so pos is the centre of each of the N+1 equal slots. With
                // 4 stages that is 0.1, 0.3, …, 0.9 of the content width, which is 540, 1620 and
                // so on for 5400.
                var pos = (float)curr / ((stageGridList.Count + 1) * 2);
                var localPos = new Vector2(pos * _content.sizeDelta.x, 0);
                _cellLocalPosList.Add(localPos);
                
                curr += 2;
            }
            
            for (var i = 0; i < 3; i++)
            {
                var cell = Instantiate(_stageCellPrefab, _content, false);
                cell.PreInit(this);
                _stageCellPool.Push(cell);
            }
            
            RefreshData();
        }

        public void InitStageScrollView(int startIdx = 0)
        {
            // The models are rebuilt here because progress may have changed since PreInit.
            RefreshData();

            _currIdx = startIdx;
            _nextIdx = startIdx;
            _currVal = _wayXPoints[startIdx]; 
            // The content jumps to the start page with no lerp; isFirst on the next line then
            // releases all old cells.
            _content.anchoredPosition = new Vector2(_anchoredMaxPosX * _currVal * -1f, 0);
            SetContentPos(_nextIdx,true);
            UpdateArrowEnable();
            // ApplyOtherObjects takes a one-based stage number.
            ApplyOtherObjects(_currIdx + 1);
        }

        private void RefreshData()
        {
            var stageSetting = SdbManager.GetSdbOrNull<StageSetting>();
            var stageGridList = stageSetting.allStageList;
            var collectionData = SdbManager.GetSdbOrNull<CollectionSetting>();
            var currStageLevel = GameDataManager.userInfoCache.lastStageLevel;
            
            _stageCellDataList.Clear();
            
            for (var i = 0; i < stageGridList.Count + 1; i++)
            {
                if (i < stageGridList.Count)
                {
                    var stage = stageGridList[i];
                    float fillAmount;
                    // The fill is 0 for locked stages and 1 for passed ones; the current stage is
                    // levelIdx / count. For example, level 3 of 10 gives 0.3.
                    if (currStageLevel.stageIdx < i) fillAmount = 0;
                    else if (currStageLevel.stageIdx == i)
                    {
                        fillAmount = (float) currStageLevel.levelIdx / stage.Count;
                    }
                    else
                    {
                        fillAmount = 1;
                    }

                    // The name of the stage's last special level is the key for both its
                    // collection data and its portrait.
                    var colData = collectionData.GetCollectionData(stageSetting.lastSpecialLevelList[i].name);
                    var themeColors = _stageColorDic[GameUtil.GetStageColor(i)];
                    _stageCellDataList.Add(new StageCellModel()
                    {
                        portraitSprite = collectionData.GetPortrait(stageSetting.lastSpecialLevelList[i].name),
                        themeColor = themeColors.textColor,
                        isLocked = currStageLevel.stageIdx < i,
                        stageCount = stage.Count,
                        bubbleFillAmount = fillAmount,
                        imageScale = colData.stageScale,
                        imageOffset = colData.stageOffset,
                        mainMaterial = themeColors._particleMaterial,
                        isComingSoon = false
                    });
                }
                else
                {
                    // The trailing page is locked, marked coming soon, has no portrait, and reuses
                    // the last stage's level count.
                    _stageCellDataList.Add(new StageCellModel()
                    {
                        portraitSprite = null,
                        themeColor = new Color(0,0,0,0),
                        isLocked = true,
                        stageCount = stageGridList[stageGridList.Count - 1].Count,
                        bubbleFillAmount = 0,
                        imageOffset = Vector2.zero,
                        imageScale = 1,
                        mainMaterial = null,
                        isComingSoon = true
                    });
                }
            }
        }

        private void SetContentPos(int pivotIdx, bool isFirst = false)
        {
            // A first placement returns every active cell to the pool before placing cells again.
            if (isFirst)
            {
                foreach (var stageCellInfo in _usingStageCellList)
                {
                    stageCellInfo.stageCell.Release();
                    _stageCellPool.Push(stageCellInfo.stageCell);
                }

                _usingStageCellList.Clear();
            }
            else
            {
                // Otherwise, cells within one page of the pivot are kept and all others are
                // released back to the pool.
                _usingStageCellList.RemoveAll(info =>
                {
                    var isNearPivot = false;
                    for (var i = pivotIdx - 1; i <= pivotIdx + 1; i++)
                    {
                        if (i < 0 || i > _stageCellDataList.Count - 1) continue;
                        if (i != info.cellIdx) continue;
                        isNearPivot = true;
                        break;
                    }

                    if (isNearPivot)
                    {
                        return false;
                    }

                    info.stageCell.Release();
                    _stageCellPool.Push(info.stageCell);
                    return true;
                });
            }

            // Only missing indices in pivot±1, clamped to valid pages, are filled. At most three
            // cells are needed, matching the pool size, so Pop always has a cell.
            for (var i = pivotIdx - 1; i <= pivotIdx + 1; i++)
            {
                if (i < 0 || i > _stageCellDataList.Count - 1) continue;

                var hasIdx = false;
                foreach (var cellInfo in _usingStageCellList)
                {
                    if (cellInfo.cellIdx != i) continue;
                    hasIdx = true;
                    break;
                }

                if (hasIdx) continue;
                
                var stageCell = _stageCellPool.Pop();
                stageCell.InitStageCell(_stageCellDataList[i], _cellLocalPosList[i]);
                _usingStageCellList.Add(new StageCellInfo() { cellIdx = i, stageCell = stageCell });
            }
        }
        
        private void FixedUpdate()
        {
            // In FixedUpdate, Time.deltaTime returns the fixed timestep, so the snap advances by
            // that step each tick.
            if (_isLerping)
            {
                LerpToObject();
                if (IsStopScrollLerp()) StopScrollLerping();
            }
        }

        /// <summary>
        /// x is the normalised horizontal scroll position, compared directly against _wayXPoints.
        /// </summary>
        public void OnChangedScrollView(Vector2 val)
        {
            _currVal = val.x;
        }

        // 왔다 갔다 하기 버튼 눌렀을 시 호출
        public void OnPressedArrowButton(bool isNext)
        {
            //스크롤 강제로 멈춰준 다음 자연스럽게 이어지게 해주기 위함
            if (_isLerping) StopScrollLerping();
            //강제로 바뀌면서 StopLerping에서 Curr가 Next인 택 되는 걸 방지
            _currIdx = _nextIdx;
            
            // The target is clamped so the arrows cannot move past the first page or the
            // coming-soon page.
            _nextIdx = Mathf.Clamp(isNext ? _nextIdx + 1 : _nextIdx - 1, 0, _stageCellDataList.Count - 1);
            _currVal = _wayXPoints[_nextIdx];
            // Passing true skips the nearest-page search, because the target is already chosen.
            StartScrollLerping(true);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            // Any running snap is dropped so the user's drag takes over.
            StopScrollLerping();
            SetVisibleArrows(false);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            StartScrollLerping();
        }

        private void LerpToObject()
        {
            _lerpCurrTime += Time.deltaTime;
            // per can exceed 1 on the last tick; Mathf.Lerp clamps it, so the content ends exactly
            // on the target.
            var per = _lerpCurrTime / _snappingTime;
            _content.anchoredPosition = new Vector2(Mathf.Lerp(_lerpStartPosX, _lerpEndPosX, per), 0);
        }


        private void StartScrollLerping(bool isButton = false)
        {
            if (!isButton) SetVisibleArrows(false);
            
            // 버튼이 아닐 경우 어디로 갈지 확인 
            if (!isButton)
            {
                // By default the view returns to the current page.
                _nextIdx = _currIdx;
                var currPos = _wayXPoints[_currIdx];
                if (Mathf.Abs(currPos - _currVal) > _toNextDistance)
                {
                    // idx starts at any page other than the current one, and the loop then keeps
                    // the closest one. A long drag can therefore skip several pages.
                    var idx = _currIdx == 0 ? 1 : 0;
                    for (var i = 0; i < _wayXPoints.Length; i++)
                    {
                        if (i == _currIdx) continue;
                        // Example: with 4 stages, current page 1 (0.25), _currVal 0.42 and a
                        // threshold of 0.1, the distance 0.17 exceeds the threshold, and page 2
                        // (0.5, distance 0.08) is nearest.
                        if (Mathf.Abs(_wayXPoints[i] - _currVal) < Mathf.Abs(_wayXPoints[idx] - _currVal))
                        {
                            idx = i;
                        }
                    }

                    _nextIdx = idx;
                }

                _currVal = _wayXPoints[_nextIdx];
            }

            // Cells and labels switch to the target page before the lerp starts, so they are ready
            // when the snap ends.
            SetContentPos(_nextIdx);
            ApplyOtherObjects(_nextIdx + 1);
            _isLerping = true;
            _lerpCurrTime = 0;
            _lerpStartPosX = _content.anchoredPosition.x;
            // The lerp runs from wherever the drag left the content to the target page's offset.
            _lerpEndPosX = _anchoredMaxPosX * _currVal * -1f;
        }

        private bool IsStopScrollLerp()
        {
            return _lerpCurrTime >= _snappingTime || _isLerping == false;
        }
        
        private void ApplyOtherObjects(int stageNum)
        {
            // 끝났을 때 적용될 오브젝트들 
            var stageIdx = stageNum - 1;
            // stageNum is one-based, so the model index is one less.
            var stageColModel = _stageCellDataList[stageIdx];

            var themeColor = _stageColorDic[GameUtil.GetStageColor(stageIdx)].textColor;
            _stageNameText.color = themeColor;
            foreach (var img in _arrowIcons)
            {
                img.SetRgb(themeColor);
            }

            _stageNameText.text = GameUtil.ReplaceXX(I2.Loc.ScriptLocalization.stageTitle, stageNum);
            var currStage = GameDataManager.userInfoCache.lastStageLevel;
            var maxLevelIdx = stageColModel.stageCount;

            // The progress text follows the same rule as the bubble fill: 0/n when locked,
            // levelIdx/n for the current stage, and n/n for passed stages.
            if (currStage.stageIdx < stageIdx)
            {
                _stageProressText.text = "0/" + maxLevelIdx;
            }
            else if(currStage.stageIdx == stageIdx)
            {
                _stageProressText.text = currStage.levelIdx + "/" + maxLevelIdx;
            }
            else
            {
                _stageProressText.text = maxLevelIdx + "/" + maxLevelIdx;
            }
            
            _playButton.SetLock(stageColModel.isLocked);
            _playText.text = stageColModel.isLocked ? I2.Loc.ScriptLocalization.lockButton : I2.Loc.ScriptLocalization.play;
            // The coming-soon page overrides the text, but keeps the lock colour because it is
            // also locked.
            if(stageColModel.isComingSoon) _playText.text =  I2.Loc.ScriptLocalization.comingSoon;
            _playText.color = stageColModel.isLocked ? _lockTextColor : _playTextColor;

            IsCanPlay = !(stageColModel.isComingSoon || stageColModel.isLocked);
        }

        private void StopScrollLerping()
        {
            // The guard keeps a drag that starts while idle from re-showing the arrows or changing
            // _currIdx.
            if(!_isLerping) return;
            _isLerping = false;
            // This commits the snap target as the settled page.
            _currIdx = _nextIdx;
            SetVisibleArrows(true);
            UpdateArrowEnable();
        }

        private void SetVisibleArrows(bool isVisible)
        {
            foreach (var img in _arrowIcons)
            {
                img.DOFade(isVisible ? 1 : 0, 0.1f);
            }
        }

        private void UpdateArrowEnable()
        {
            // Element 0 is the backward arrow and element 1 the forward arrow. Each is disabled at
            // its end of the page range, based on the settled page.
            _arrows[0].enabled = _currIdx != 0;
            _arrows[1].enabled = _currIdx != _stageCellDataList.Count - 1;
            _arrowIcons[0].enabled = _currIdx != 0;
            _arrowIcons[1].enabled = _currIdx != _stageCellDataList.Count - 1;
        }
    }
}
