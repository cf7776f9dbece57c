using System;
using System.Collections;
using System.Collections.Generic;

using DG.Tweening;

using RedBlueGames.LiteFSM;

using PiecePuzzle.Data;
using PiecePuzzle.GSFU;
using PiecePuzzle.Native;
using PiecePuzzle.Sdb;
using PiecePuzzle.Sound;
using PiecePuzzle.Structs;
using PiecePuzzle.UI;
using PiecePuzzle.UI.Popup;
using PiecePuzzle.Util;

using I2.Loc;

using UnityEngine;
using UnityEngine.UI;

using RenneVio.Extensions.Unity;
using RenneVio.Patterns;
using RenneVio.Sdb;

namespace PiecePuzzle.Logic
{
    /// <summary>
    /// 인게임에서 전체 진행을 담당하는 컨트롤러 입니다.
    /// 인게임 전체 진행을 관리하며, 블럭 보드와 솔빙 에리어에서 영역을 나눠 제어를 담당합니다.
    /// 주된 역할은 게임 진행 상태 조작과, 블럭 보드 <-> 솔빙 에리어 상호작용입니다. 
    /// </summary>
    public class IngameController : Singleton<IngameController>, Base.IPreInit
    {
        //------------------------------------
        // 변수
        //------------------------------------
        /// <summary>
        /// 게임 보드 인스턴스
        /// </summary>
        [SerializeField] private GameBoard _gameBoard = null;

        /// <summary>
        /// 블럭들을 담고 있는 솔빙 에리어 인스턴스
        /// </summary>
        [SerializeField] private SolvingArea _solvingArea = null;

        /// <summary>
        /// 튜토리얼 컨트롤러
        /// </summary>
        [SerializeField] private TutorialController _tutoController = null;

        /// <summary>
        /// 셰이프 입력 컨트롤러
        /// </summary>
        [SerializeField] private ShapeInputController _shapeInputController = null;

        //------------------------------------
        // Debug 변수들
        //------------------------------------

        [SerializeField] private Text _difficultyText = null;

        [SerializeField] private Text _checkText = null;

        /// <summary>
        /// 레벨 넘버 표시
        /// </summary>
        [SerializeField] private Text _levelText = null;

        //--------------------------------
        // UI 변수들 
        //--------------------------------

        /// <summary>
        /// 남은 힌트 개수 텍스트
        /// </summary>
        [SerializeField] private Text _remainHintCountText = null;

        /// <summary>
        /// 힌트 버튼
        /// </summary>
        [SerializeField] private UI.HintButton _hintButton = null;

        /// <summary>
        /// 리셋(다시하기) 버튼
        /// </summary>
        [SerializeField] private MP.Base.ButtonBase _resetButton = null;

        /// <summary>
        /// 게임에서 빠져나가는 버튼
        /// </summary>
        [SerializeField] private Button _backButton = null;

        //--------------------------------
        // 전역 변수들
        //--------------------------------

        /// <summary>
        /// 게임 진행 스테이트 머신
        /// </summary>
        public StateMachine<GameState> GameFsm { get; private set; }

        /// <summary>
        /// 스테이지 세팅 캐시
        /// </summary>
        private StageSetting _stageSetting = null;

        /// <summary>
        /// 게임 세팅 캐시
        /// </summary>
        private CommonSetting _commonSetting = null;

        /// <summary>
        /// 현재 보여지는 힌트의 Cell Group Idx
        /// </summary>
        private int _showHintIdx = 0;

        /// <summary>
        /// 게임 시작 시점에 결정되는 스테이지 이름
        /// </summary>
        private string _curStageName = null;

        /// <summary>
        /// 유저가 최근에 진행하는 미션인지
        /// </summary>
        private bool _isUserLastStage = false;

        /// <summary>
        /// 스테이지가 특별 스테이지인지
        /// </summary>
        private bool _isSpecialStage = false;

        /// <summary>
        /// 컬렉션을 얻었는지
        /// </summary>
        private bool _isGetCollection = false;

        /// <summary>
        /// 해당 컬렉션 카테고리를 모두 가지고 있는지
        /// </summary>
        private bool _isCompleteCategory = false;

        /// <summary>
        /// 튜토리얼 진행중인지
        /// </summary>
        private bool _isTutorial = false;

        /// <summary>
        /// 게임 클리어 루틴 캐시
        /// </summary>
        public Coroutine gameClearRoutine = null;

        /// <summary>
        /// 현재 플레이 중인(진행중인) 상태
        /// </summary>
        public bool IsPlaying
        {
            get
            {
                // The tutorial counts as playing, so shapes still take touches while it runs.
                var currState = GetCurrState();
                return currState == GameState.Playing || currState == GameState.Tutorial;
            }
        }

        //------------------------------------
        // 함수 
        //------------------------------------

        public void PreInit()
        {
            // These settings are cached once and used later without null checks, so both must be
            // loaded before PreInit runs.
            _stageSetting = SdbManager.GetSdbOrNull<StageSetting>();
            _commonSetting = SdbManager.GetSdbOrNull<CommonSetting>();

            // The child components are prepared before the state machine is built, because every
            // state callback reaches into them.
            _gameBoard.PreInit();
            _solvingArea.PreInit();
            _tutoController.PreInit();
            _shapeInputController.PreInit();

            InitStateMachine();
        }

        /// <summary>
        /// 게임 진행 FSM 초기화 
        /// </summary>
        private void InitStateMachine()
        {
            // Each GameState has an enter callback. Only Tutorial also has an exit callback, so
            // the tutorial is stopped whenever the machine leaves that state.
            var stateList = new List<State<GameState>>()
            {
                new State<GameState>(GameState.None, OnNoneStateGame),
                new State<GameState>(GameState.Tutorial, OnStartedTutorial, OnEndedTutorial),
                new State<GameState>(GameState.Playing, OnStartedGame),
                new State<GameState>(GameState.Cleared, OnCleardGame),
                new State<GameState>(GameState.Result, OnResultState)
            };

            GameFsm = new StateMachine<GameState>(stateList.ToArray(), GameState.None);
        }

        private void OnStartedTutorial()
        {
            // The tutorial reuses the full game setup and then overrides parts of it.
            // OnStartedGame resets _isTutorial to false, so the flag must be set after this call.
            OnStartedGame();
            // 튜토용 스탠스
            SetTopButtonEnable(false);
            _hintButton.StopAniRoutine();
            _isTutorial = true;
        }

        private void OnEndedTutorial()
        {
            _tutoController.StopTutorial();
        }

        /// <summary>
        /// 게임이 실행됐을시 호출되는 메서드 
        /// </summary>
        private void OnStartedGame()
        {
            // The previous board and shapes are released first, so starting again never builds on
            // leftovers from the last stage.
            ReleaseGame();
            
            var selectSL = GlobalValue.selectSL;

            // ----------------------------------------------
            // 게임보드 생성
            // ----------------------------------------------
            StageGridData stageGridData = _stageSetting.allStageList[selectSL.stageIdx][selectSL.levelIdx];
            _curStageName = stageGridData.stageName;
            // This is true when the selected level is at or past the saved progress, which means
            // the user is on their newest level.
            _isUserLastStage = GameDataManager.userInfoCache.lastStageLevel <= GlobalValue.selectSL;
            _isSpecialStage = _stageSetting.IsSpecialStage(GlobalValue.selectSL);

            // These per-stage flags are reset here because GameClearRoutine reads them after the
            // clear is saved.
            _isGetCollection = false;
            _isCompleteCategory = false;
            _isTutorial = false;
            
            // 힌트 초기화
            _showHintIdx = 0;

            // The board grid is built first, because the solving area makes its shapes from that
            // grid.
            var iTriGrid = _gameBoard.InitGameBoard(stageGridData);
            
            // ---------------------------------------------
            // 솔빙 에리어 생성
            // ---------------------------------------------
            _solvingArea.InitSolvingArea(iTriGrid);

            // Debug Level Text
            if (GlobalValue.isTestMode)
            {
                _difficultyText.text = $"난이도: { stageGridData.difficulty }";
                _checkText.text = $"확인여부 : { (!string.IsNullOrEmpty(stageGridData.checkDone) ? stageGridData.checkDone : "None")}";
            }

            GlobalValue.isUserLastStage = _isUserLastStage;

            // This must come after InitGameBoard and the _showHintIdx reset, because the count is
            // capped by MaxGroupIdx minus the hints already shown.
            UpdateRemainHintCount();

            // levelIdx is zero-based and is shown one-based, so index 0 is displayed as level 1.
            _levelText.text = GameUtil.ReplaceXX(ScriptLocalization.level, GlobalValue.selectSL.levelIdx + 1);

            // 힌트, 리셋 버튼 상태 조정
            SetTopButtonEnable(false);

            // The hint and reset buttons stay disabled until OnShowDoneGameScreen turns them on.
            _hintButton.StartAniRoutine();
        }

        /// <summary>
        /// This runs once the game screen has finished showing. A tutorial stage starts the
        /// tutorial here instead of enabling the buttons.
        /// </summary>
        public void OnShowDoneGameScreen()
        {
            // 튜토리얼 체크
            if (_isTutorial)
            {
                _tutoController.StartTutorial(_gameBoard, _solvingArea);
                return;
            }
            
            // Calls that arrive after the state has moved away from Playing are ignored.
            if (GameFsm.CurrentState.ID != GameState.Playing)
            {
                return;
            }

            // 힌트, 리셋 버튼 상태 조정
            SetTopButtonEnable(true);

            // 마지막 스테이지일 경우 
            if (_isUserLastStage)
            {
                // 유저가 이 스테이지에서 사용한 힌트 개수에 맞게 힌트를 보여줌
                _showHintIdx = GameDataManager.userInfoCache.showHintGroups;
                // Hint groups are numbered from 1. Groups 1..showHintGroups are shown again to
                // restore hints already paid for on this level. For example, showHintGroups 2
                // calls ShowHint(1) and ShowHint(2).
                for (var i = 1; i <= _showHintIdx; i++)
                {
                    _gameBoard.ShowHint(i);
                }
                // The count is refreshed because _showHintIdx has changed.
                UpdateRemainHintCount();
            }
        }

        private void OnCleardGame()
        {
            // 기존 루틴이 있으면 멈춤 
            if (gameClearRoutine != null)
            {
                // Stopping an earlier clear routine keeps two routines from both switching to the
                // Result screen.
                StopCoroutine(gameClearRoutine);
            }

            //-------------------------------
            SaveLastUserStageLevel(_isSpecialStage);
            
            // 힌트, 리셋 버튼 상태 조정
            SetTopButtonEnable(false);

            _gameBoard.HideHint();

            _hintButton.StopAniRoutine();

            // This starts last, after SaveLastUserStageLevel has set _isGetCollection and
            // _isCompleteCategory, which the routine reads.
            gameClearRoutine = StartCoroutine(GameClearRoutine());
        }

        private void OnNoneStateGame()
        {
            ReleaseGame();
        }

        private void OnResultState()
        {
            // Entering Result only moves the board up. The screen change is done by
            // GameClearRoutine.
            _gameBoard.MoveTop();
        }

        //--------------------------------------------------------
        // 컨트롤 UI 버튼 관련
        //--------------------------------------------------------

        /// <summary>
        /// 리셋 버튼에서 사용됨
        /// </summary>
        public void ResetAllBlocks()
        {
            // Only Playing passes, so reset is ignored during the tutorial and after a clear.
            if (GetCurrState() != GameState.Playing) return;

            _gameBoard.AllResetLandFlag();
            _solvingArea.ReturnAllBlocks();
        }

        /// <summary>
        /// 힌트 버튼에서 사용됨
        /// </summary>
        public void UseHint()
        {
            // userInfo is the shared cache. Changes made here persist only through SaveUserCache.
            var userInfo = GameDataManager.userInfoCache;
            
            // 보유 금액 체크(조각이 없을 때)
            if (userInfo.coin < _commonSetting.hintCost)
            {
                // The coin check comes first, so a user without enough coins sees the shop popup
                // even when every hint is already shown.
                PopupManager.Instance.ShowPopup(PopupType.ShopLackPopup);
                return;
            }
            
            // _showHintIdx stays within 0..MaxGroupIdx, and this check keeps it from passing the
            // last group.
            if (_showHintIdx >= _gameBoard.MaxGroupIdx)
            {
                Debug.Log("MAX HINT COUNT!");
                return;
            }
            
            // 힌트 튜토가 진행되었는지 체크 
            if (!userInfo.isPlayedHintTuto)
            {
                // The first use only shows the info popup and charges nothing, so the user must
                // press again to get a hint. The flag is saved at once so the popup appears only
                // once.
                userInfo.isPlayedHintTuto = true;
                PopupManager.Instance.ShowPopup(PopupType.HintInfoPopup);
                GameDataManager.Instance.SaveUserCache();
                return;
            }
            
            SoundManager.Instance.PlayEffect(EffectSound.Hint);
            // The pre-increment makes the first paid hint show group 1.
            _gameBoard.ShowHint(++_showHintIdx);
            
            // The coin check above guarantees coin is still zero or more after this deduction.
            userInfo.coin -= _commonSetting.hintCost;
            CoinArea.Instance.ChangeCoinValue(userInfo.coin, GoodsChangeType.CountUp, 0.3f);

            // 스테이지가 최근 지금 진행하는 스테이지면
            if (_isUserLastStage) userInfo.showHintGroups = _showHintIdx;

            // The save happens before the UI refresh, so the shown count matches the stored coins.
            GameDataManager.Instance.SaveUserCache();
            
            UpdateRemainHintCount();
        }

        private void DelayedShowHintInfoPopup()
        {
        }

        //--------------------------------------------------------
        // 기타 UI 갱신 관련
        //--------------------------------------------------------
        /// <summary>
        /// 남은 힌트(사용가능) 개수 UI 갱신
        /// </summary>
        private void UpdateRemainHintCount()
        {
            // The count is the number of hints the user can afford, capped by the groups not yet
            // shown. The division is integer. For example, coin 250, hintCost 100, MaxGroupIdx 5
            // and _showHintIdx 4 give 2, clamped to 1.
            var userInfo = GameDataManager.userInfoCache;
            // 유저가 가진 조각의 개수
            var userPieceCount = Mathf.Clamp(userInfo.coin / _commonSetting.hintCost, 0, _gameBoard.MaxGroupIdx - _showHintIdx);

            // 남은 힌트 개서 갱신
            _remainHintCountText.text = $"{ userPieceCount }";
        }

        //--------------------------------------------------------
        // 게임 클리어 관련
        //--------------------------------------------------------
        /// <summary>
        /// 클리어시 게임 진행 코루틴
        /// </summary>
        /// <returns></returns>
        private IEnumerator GameClearRoutine()
        {
            // The back button stays disabled for the whole routine and is enabled again only at
            // its end.
            _backButton.interactable = false;

            // 게임 클리어 액션
            yield return _gameBoard.PlayEndAnimation();

            // 팝업 창전에 딜레이 
            yield return new WaitForSeconds(0.5f);

            // 컬렉션 연출 증감
            // 컬렉션을 얻었으면 팝업 컨트롤러 띄움 
            if (_isGetCollection)
            {
                Debug.Log("GET COLL BEFORE");
                // Each popup is waited on until it hides, so the new-collection popup always comes
                // before the category popup.
                yield return PopupManager.Instance.ShowPopupAndWaitUntilHide(PopupType.GetNewCollection);
                Debug.Log("GET COLL After");
            }

            // 만약 해당 컬렉션 카테고리를 완성했다면 
            // 카테고리 컬렉션 완성 팝업 컨트롤러 띄움 
            if (_isCompleteCategory)
            {
                yield return PopupManager.Instance.ShowPopupAndWaitUntilHide(PopupType.CollectionCompletePopup, true);
            }
            
            // The delay before the result screen is 0.5 s after any collection popup and 0.45 s
            // otherwise.
            if (_isGetCollection || _isCompleteCategory)
            {
                yield return new WaitForSeconds(0.5f);            
            }
            else
            {
                yield return new WaitForSeconds(0.45f);
            }

            // 게임 진행 코루틴 클리어
            gameClearRoutine = null;

            // 게임 Result 스크린으로 변경 
            GameFsm.ChangeState(GameState.Result);
            // The FSM enters Result, which moves the board, before the screen is swapped.
            GameScreenManager.Instance.ChangeScreen(ScreenType.Result);

            _backButton.interactable = true;
        }

        /// <summary>
        /// 밖에서 게임을 멈추고 초기화 시킴
        /// e.g: 게임 종료 버튼에서 게임 강제 종료시 사용됨 
        /// </summary>
        private void ReleaseGame()
        {
            // This is shared by the None state and every game start.
            _gameBoard.Release();
            _solvingArea.Release();

            _hintButton.StopAniRoutine();
        }

        /// <summary>
        /// 힌트, 리셋의 버튼 상호작용 조절
        /// 솔빙 에리어에서 가져옴 
        /// </summary>
        /// <param name="isEnable"></param>
        private void SetTopButtonEnable(bool isEnable)
        {
            // Hint and reset are always enabled or disabled together.
            _hintButton.IsButtonInteractable = isEnable;
            _resetButton.IsButtonInteractable = isEnable;
        }
        
        /// <summary>
        /// 현재 게임의 상태를 구함 
        /// </summary>
        /// <returns></returns>
        public GameState GetCurrState()
        {
            // GameFsm exists only after PreInit, so calling this earlier throws a
            // NullReferenceException.
            return GameFsm.CurrentState.ID;
        }

        /// <summary>
        /// 스테이지 클리어시 유저가 최근에 클리어한 스테이지 정보를 저장 시킴 
        /// </summary>
        private void SaveLastUserStageLevel(bool isSpecialStage)
        {
            // Finishing the tutorial is saved immediately, separate from the save at the end.
            if (_isTutorial)
            {
                GameDataManager.userInfoCache.isPlayedTutorial = true;
                GameDataManager.Instance.SaveUserCache();
            }

            // 획득한 코인 갯수 초기화
            GlobalValue.currLevelGetCoins = 0;
            
            var userInfo = GameDataManager.userInfoCache;
            // This coin snapshot is taken before any reward and is used to work out what this
            // level earned.
            var prevCoins = userInfo.coin;

            // 만약 최근 스테이지이면 저장 
            if (_isUserLastStage || GlobalValue.isTestMode)
            {
                // The level advances by one. Past the last level of the selected stage it wraps to
                // level 0 of the next stage. For example, with 20 levels, levelIdx 19 becomes
                // stage+1, level 0.
                var saveSlc = userInfo.lastStageLevel;
                var curStageLength = _stageSetting.allStageList[GlobalValue.selectSL.stageIdx].dataArray.Length;
                if (++saveSlc.levelIdx == curStageLength)
                {
                    saveSlc.stageIdx += 1;
                    saveSlc.levelIdx = 0;
                }

                // 유저가 달성시 얻는 코인 수만큼 증가 
                userInfo.coin += _commonSetting.levelClearGetCoin;

                // 인 게임 치트 모드일 땐 치트 모드 상황에 맞는 스테이지를 저장 
                if (GlobalValue.isTestMode)
                {
                    // In test mode, progress follows the selected level rather than the saved one.
                    var testSlc = GlobalValue.selectSL;
                    if (++testSlc.levelIdx == curStageLength)
                    {
                        testSlc.stageIdx += 1;
                        testSlc.levelIdx = 0;
                    }

                    userInfo.lastStageLevel = testSlc;
                }
                // 원래 상황이면 다음 스테이지를 저장 
                else
                {
                    userInfo.lastStageLevel = saveSlc;
                }

                // Shown hint groups are cleared because the next level starts with none.
                userInfo.showHintGroups = 0;

                if (!GlobalValue.isTestMode)
                {
                    // 게임 서비스에 점수 보고
                    userInfo.clearLevels++;
                    // Clear counts and ranking reports are skipped in test mode.
                    GameServiceManager.Instance.ReportScore(RankingBoardType.clearStage, userInfo.clearLevels);
                }
            }

            // ---------------------------------------
            // 스테이지 정보 저장
            // ---------------------------------------
            // Collection 처리 
            var isCompleteCategory = false;

            // Collections are awarded only on special stages.
            if (isSpecialStage)
            {
                // ---------------------------------
                // 컬렉션 화
                var frameDict = SdbManager.GetSdbOrNull<FrameSetting>().frameDictionary;
                var collSdb = SdbManager.GetSdbOrNull<CollectionSetting>();
                // When the stage name has no collection entry this is null, and no collection or
                // category reward is given.
                var curCollWithCategory = collSdb.GetCollectionWithCategoryByName(_curStageName);

                if (curCollWithCategory != null)
                {
                    var curCategory = curCollWithCategory.category;
                    var collData = collSdb.GetCollectionData(_curStageName, curCategory);

                    var curStageData = new CollectionStageData()
                    {
                        name = curCollWithCategory.collectionName,
                        sl = GlobalValue.selectSL
                    };

                    // A new category creates its list, a new collection is appended, and HaveAll
                    // gives no reward. Any other value throws.
                    switch (userInfo.IsHaveCollection(curCategory, curStageData))
                    {
                        case CategoryHaveState.NoHaveCategory:
                            Debug.Log("NO HAVE CATEGORY!");
                            userInfo.collectionDic.Add(curCategory, new List<CollectionStageData> { curStageData });
                            _isGetCollection = true;
                            break;
                        case CategoryHaveState.NoHaveCollection:
                            Debug.Log("NO HAVE COLLECTION!");
                            userInfo.collectionDic[curCategory].Add(curStageData);
                            _isGetCollection = true;
                            break;
                        case CategoryHaveState.HaveAll:
                            Debug.Log("HAVE ALL!");
                            _isGetCollection = false;
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    // 만약 처음 컬렉션을 얻었으면 일으키는 작업
                    if (_isGetCollection)
                    {
                        // 팝업 컨트롤러에 던져줄 데이터 저장 
                        GlobalValue.getNewCollectionFrameInfo = new CollectionInfo()
                        {
                            frameSprites = frameDict[GameUtil.GetStageColor(GlobalValue.selectSL.stageIdx)].frameInfos[collData.frameIndex].frameSprites,
                            mainSprite = collSdb.GetPortrait(_curStageName),
                            nameString = _curStageName,
                            scale = collData.collectionScale,
                            offset = collData.collectionOffset,
                            stageIdx = GlobalValue.selectSL.stageIdx
                        };

                        // 컬렉션 창을 클릭하면 해당 카테고리로 이동해야 하므로 스타트 인덱스로 저장해놓음
                        userInfo.collectionStartIdx = curCollWithCategory.collectionIdx;

                        // 컬렉션 획득 시 얻는 코인을 추가 
                        userInfo.coin += _commonSetting.getCollectionCoin;
                    }

                    // 카테고리를 완성했는지 검사
                    isCompleteCategory = _isGetCollection && userInfo.collectionDic[curCategory].Count >= collSdb.GetCategoryCount(curCategory);
                    // 카테고리를 완성하고 일으키는 이벤트
                    if (isCompleteCategory)
                    {
                        // Completion is checked only when a collection was added in this clear, so
                        // clearing an owned stage again never awards the category bonus twice.
                        _isCompleteCategory = true;

                        // 유저 보상 추가
                        userInfo.coin += _commonSetting.categoryCompleteCoin;

                        // 팝업 창에 받아야 하는 코인으로 전역변수에 저장 
                        // [카테고리 완료 보상 + 스테이지 클리어 보상]
                        GlobalValue.completeCategoryCoin = prevCoins + _commonSetting.categoryCompleteCoin;

                        // 카테고리 완료 보상을 받았을 때 표시를 하기 위해 현재 완료한 카테고리 명 저장
                        GlobalValue.completeCategory = curCategory;

                        Debug.Log("IS COMPLETE CATEGORY!: " + GlobalValue.completeCategory);
                    }
                }
            }

            // The coins earned this level are the change in coins. The category bonus is then
            // taken out because it is reported on its own. For example, clear 10, collection 20
            // and category 50 give a change of 80 and currLevelGetCoins of 30.
            GlobalValue.currLevelGetCoins = userInfo.coin - prevCoins;

            if (isCompleteCategory)
            {
                GlobalValue.currLevelGetCoins -= _commonSetting.categoryCompleteCoin;
            }

            // One save stores all of the progress, coin and collection changes above.
            GameDataManager.Instance.SaveUserCache();
        }
    }
}
