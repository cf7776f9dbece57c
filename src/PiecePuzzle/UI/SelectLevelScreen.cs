/*
 * Builds the level list for the stage held in GlobalValue.selectSL each time the screen is about
 * to show, and turns presses into screen changes. ShowWill reads the level count from
 * StageSetting. It grows a reused list of LevelButton instances as needed and gives each visible
 * button a state set by its place relative to the user's lastStageLevel. SelectLevel and
 * OnPressedBackKey do nothing while GameScreenManager is in a transition.
 */
using System.Collections.Generic;
using PiecePuzzle.Data;
using PiecePuzzle.Sdb;
using PiecePuzzle.Structs;
using PiecePuzzle.Util;
using UnityEngine;
using UnityEngine.UI;
using RenneVio.Patterns;
using RenneVio.Sdb;

namespace PiecePuzzle.UI
{
    /// <summary>
    /// 선택한 스테이지의 레벨 선택 화면
    /// </summary>
    public class SelectLevelScreen : ScreenBase
    {
        [SerializeField] private Text _stageTitleText = null;
        [SerializeField] private LevelButton _levelButtonPrefab = null;
        [SerializeField] private Transform _levelButtonRoot = null;

        /// <summary>
        /// Kept across shows and only ever added to, so it holds as many buttons as the largest
        /// stage shown so far.
        /// </summary>
        private readonly List<LevelButton> _levelButtons = new List<LevelButton>();
        private StageSetting _stageSetting;

        public override void PreInit()
        {
            base.PreInit();
            // Read only here, so ShowWill and SelectLevel rely on PreInit having run first.
            _stageSetting = SdbManager.GetSdbOrNull<StageSetting>();
        }

        public override void ShowWill()
        {
            base.ShowWill();

            Singleton<Native.AdManager>.Instance.ShowBanner(false);

            var stageIdx = GlobalValue.selectSL.stageIdx;
            var levelCount = _stageSetting.allStageList[stageIdx].Count;
            var lastStageLevel = GameDataManager.userInfoCache.lastStageLevel;

            // The title is one-based: stageIdx 0 shows as stage 1.
            _stageTitleText.text = GameUtil.ReplaceXX(I2.Loc.ScriptLocalization.stageTitle, stageIdx + 1);

            while (_levelButtons.Count < levelCount)
            {
                var newButton = Instantiate(_levelButtonPrefab, _levelButtonRoot, false);
                newButton.PreInit(this);
                _levelButtons.Add(newButton);
            }

            for (int i = 0; i < _levelButtons.Count; i++)
            {
                // Buttons past this stage's level count are hidden, not destroyed, so a later
                // larger stage can reuse them.
                _levelButtons[i].gameObject.SetActive(i < levelCount);
                if (i >= levelCount)
                {
                    continue;
                }

                // 유저의 마지막 레벨 이전은 클리어, 마지막 레벨은 도전 중, 이후는 잠김
                var sl = new StageLevel(stageIdx, i);
                // Equality is tested first, so the last level gets Challenging even though it also
                // passes the <= test.
                var state = sl == lastStageLevel ? LevelButtonState.Challenging
                    : sl <= lastStageLevel ? LevelButtonState.Cleared : LevelButtonState.Locked;
                _levelButtons[i].InitLevelButton(i, state);
            }
        }

        public void SelectLevel(int levelIdx)
        {
            if (Singleton<GameScreenManager>.Instance.IsTransition)
            {
                return;
            }

            GlobalValue.selectSL.levelIdx = levelIdx;
            // Stores the chosen level in the shared selection before StageSetting decides whether
            // play goes through the special notice screen.
            var nextScreen = _stageSetting.IsSpecialStage(GlobalValue.selectSL) ? ScreenType.SpecialNoti : ScreenType.Ingame;
            Singleton<GameScreenManager>.Instance.ChangeScreen(nextScreen, 0.1f);
        }

        public override void OnPressedBackKey()
        {
            if (Singleton<GameScreenManager>.Instance.IsTransition)
            {
                return;
            }

            Singleton<GameScreenManager>.Instance.ChangeScreen(ScreenType.SelectStage, 0.1f);
        }
    }
}
