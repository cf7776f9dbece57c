// Browse and choose stages and levels, the tutorial, hints, reset and the back key.
using System.Linq;
using PiecePuzzle.Host;
using PiecePuzzle.Logic;
using PiecePuzzle.Structs;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace PiecePuzzle.Tests
{
    public class SelectAndPlayTests : GameTest
    {
        [Fact]
        public void BrowseStages_ArrowsAndDragSnapBetweenStages()
        {
            // At level index 1 of stage 0 one level is cleared, hence "1/3".
            StartAt(0, 1);
            Assert.Equal(new[] { "Stage 1", "1/3", "Play" }, StageTexts());
            // The previous arrow is hidden, not removed, on the first stage; Arrow reads
            // Image.enabled.
            Assert.False(Arrow("PrevArrow"));
            Assert.True(Arrow("NextArrow"));

            Run("press StageScrollView.OnPressedArrowButton true", "wait 1");
            // Stage 2 is not reached yet, so it shows 0/3 and "Locked".
            Assert.Equal(new[] { "Stage 2", "0/3", "Locked" }, StageTexts());
            Assert.True(Arrow("PrevArrow") && Arrow("NextArrow"));

            // a short drag snaps back, a long one goes on to the next stage
            Run("press StageScrollView.OnBeginDrag", "press StageScrollView.OnChangedScrollView 0.55 0", "press StageScrollView.OnEndDrag", "wait 1");
            // A scroll to 0.55 is not far enough, and the view snaps back to Stage 2.
            Assert.Equal("Stage 2", StageTexts()[0]);
            Run("press StageScrollView.OnBeginDrag", "press StageScrollView.OnChangedScrollView 0.9 0", "press StageScrollView.OnEndDrag", "wait 1");
            // Stage 3 is the last one, shown as "Coming Soon", so the next arrow is hidden.
            Assert.Equal(new[] { "Stage 3", "0/3", "Coming Soon" }, StageTexts());
            Assert.True(Arrow("PrevArrow"));
            Assert.False(Arrow("NextArrow"));
        }

        [Fact]
        public void ChooseStage_PlayOrCellOpensItsLevels_LockedStageRefused()
        {
            Start();
            Run("press StageScrollView.OnPressedArrowButton true", "wait 1");
            Run("press SelectStageScreen.OnPressedPlayButton", "wait 1");
            // The cell of a locked stage refuses the press, and the stage screen stays.
            Assert.Contains("not interactable", Run($"press {StageCellInView()}.OnPressedStageCell", "wait 1"));
            Assert.Equal(ScreenType.SelectStage, Screen);

            Run("press StageScrollView.OnPressedArrowButton false", "wait 1", "press SelectStageScreen.OnPressedPlayButton", "wait 1");
            Assert.Equal(ScreenType.SelectLevel, Screen);
            Assert.Contains("stageTitleText: Stage 1", Run("show"));

            // Once stage index 1 is reached, its cell opens the level screen directly.
            StartAt(1, 0);
            Run($"press {StageCellInView()}.OnPressedStageCell", "wait 1");
            Assert.Equal(ScreenType.SelectLevel, Screen);
            Assert.Contains("stageTitleText: Stage 2", Run("show"));
        }

        [Fact]
        public void ChooseLevel_OpenLevelsPlay_LockedRefused_SpecialNotified()
        {
            StartAt(0, 1);
            Run("press SelectStageScreen.OnPressedPlayButton", "wait 1");
            // At (0, 1), level 1 is cleared, level 2 is current and level 3 is locked.
            Assert.Equal(new[] { "cleared", "current", "locked" }, new[] { 1, 2, 3 }.Select(LevelState));
            Run("press Level3.OnPressedLevelButton", "wait 1");
            // A locked level's press leaves the level screen open.
            Assert.Equal(ScreenType.SelectLevel, Screen);
            Run("back", "wait 1");
            Assert.Equal(ScreenType.SelectStage, Screen);
            Run("press SelectStageScreen.OnPressedPlayButton", "wait 1", "press Level1.OnPressedLevelButton", "wait 3");
            Assert.Equal(ScreenType.Ingame, Screen);
            Assert.Contains("LevelText: Level 1", Run("show"));

            StartAt(0, 2);
            Run("press SelectStageScreen.OnPressedPlayButton", "wait 1", "press Level3.OnPressedLevelButton", "wait 0.5");
            // Once reached, level 3 opens the special-level notice instead of the board.
            Assert.Equal(ScreenType.SpecialNoti, Screen);
        }

        [Fact]
        public void Tutorial_OneShapeAtATimeWithHintAndFinger_SavedOnClear()
        {
            Start();
            OpenLevel(0, 0);
            var (first, second) = (Shapes[0], Shapes[1]);
            Assert.Equal(1f, Object.FindObjectOfType<TutorialFinger>().GetComponent<CanvasGroup>().alpha);
            // In the tutorial only the first shape is hinted.
            Assert.True(Hinted(first) && !Hinted(second));

            Vector2 secondSpawn = second.ShapeCellList[0].transform.position;
            Drag(second, Target(second));
            Assert.False(second.ShapeCellList[0].IsLanded);
            // Dropping the second shape first is refused, and its cell goes back exactly to its
            // spawn.
            Assert.Equal(secondSpawn, (Vector2)second.ShapeCellList[0].transform.position);

            Drag(first, Target(first));
            Assert.True(first.ShapeCellList[0].IsLanded && Hinted(second));
            Drag(second, Target(second));
            // Gives the clear time to reach the result screen and save the tutorial flag.
            Game.Wait(5);
            Assert.Equal(ScreenType.Result, Screen);
            Assert.Contains("\"isPlayedTutorial\":true", SavedUser.Replace("\\", ""));
        }

        [Fact]
        public void Hint_CostsCoinsAndShowsTheNextGroup_ComesBackOnReplay()
        {
            StartAt(0, 1);
            OpenLevel(0, 1);
            var shapes = Shapes;
            Assert.Contains("RemainHintCount: 3", Run("show"));

            // the first use explains hints; closing the explanation uses the hint
            Run("press IngameScreen.OnPressedHintButton", "wait 1");
            Assert.Equal(new[] { PopupType.HintInfoPopup }, Popups);
            // The first press only opens the explanation, so no coins are charged yet.
            Assert.Equal(100, User.coin);
            Run("press HintInfoPopup.OnPressedCloseButton", "wait 1");
            Assert.Empty(Popups);
            // Closing the explanation spends the hint: 100 − 30 = 70.
            Assert.Equal(70, User.coin);
            Assert.True(Hinted(shapes[0]) && !Hinted(shapes[1]));
            Assert.Contains("RemainHintCount: 2", Run("show"));

            Run("press IngameScreen.OnPressedHintButton", "wait 1");
            Assert.Equal(40, User.coin);
            Assert.True(Hinted(shapes[1]) && !Hinted(shapes[2]));

            // Leaving and reopening level 2 keeps both hints shown without charging again, so the
            // balance stays at 40.
            Run("back", "wait 1", "press Level2.OnPressedLevelButton", "wait 3");
            Assert.Equal(40, User.coin);
            Assert.True(Hinted(Shapes[0]) && Hinted(Shapes[1]) && !Hinted(Shapes[2]));
        }

        [Fact]
        public void Reset_ReturnsEveryShapeAndEmptiesTheBoard()
        {
            StartAt(0, 1);
            OpenLevel(0, 1);
            // Spawn positions are recorded before any drag, so reset can be compared against them.
            var spawns = Shapes.Select(s => (Vector2)s.ShapeCellList[0].transform.position).ToList();
            Drag(Shapes[0], Target(Shapes[0]));
            Drag(Shapes[1], Target(Shapes[1]));
            Assert.True(Shapes[1].ShapeCellList[0].IsLanded);

            Run("press IngameScreen.OnPressedResetButton", "wait 1");
            // Reset returns every shape, including the one that had landed, to its spawn.
            Assert.Equal(spawns, Shapes.Select(s => (Vector2)s.ShapeCellList[0].transform.position));
            Assert.Contains("board: 0/", Run("show"));
            SolveLevel();
            Assert.Equal(ScreenType.Result, Screen);
        }

        [Fact]
        public void BackKey_ClosesThePopupElseLeavesTheScreen_QuitsOnTheStageScreen()
        {
            StartAt(0, 2);
            // Back from the special notice returns to level selection.
            Run("press SelectStageScreen.OnPressedPlayButton", "wait 1", "press Level3.OnPressedLevelButton", "wait 0.5", "back", "wait 1");
            Assert.Equal(ScreenType.SelectLevel, Screen);
            Run("press Level2.OnPressedLevelButton", "wait 3", "back", "wait 1");
            Assert.Equal(ScreenType.SelectLevel, Screen);

            // With a popup open, back closes only the popup and leaves the stage screen in place.
            Run("back", "wait 1", "press SelectStageScreen.OnPressedSettingButton", "wait 1", "back", "wait 1");
            Assert.Equal(ScreenType.SelectStage, Screen);
            Assert.Empty(Popups);
            Assert.False(EngineHost.QuitRequested);
            Run("back");
            // Back on the stage screen with no popup asks the host to quit.
            Assert.True(EngineHost.QuitRequested);
        }

        // the stage screen's title, progress and Play button texts
        static string[] StageTexts()
        {
            // The shown text is split into lines, and each label's value is the rest of its first
            // matching line.
            var shown = Run("show").Split('\n');
            return new[] { "stageNameText: ", "stageProressText: ", "playText: " }
                .Select(t => shown.First(l => l.Contains(t)).Split(t)[1].Trim()).ToArray();
        }

        /// <summary>
        /// Arrows are hidden by disabling their Image, so GameObject.Find still finds them.
        /// </summary>
        static bool Arrow(string name) => GameObject.Find(name).GetComponent<Image>().enabled;

        static string LevelState(int n)
        {
            var button = GameObject.Find("Level" + n).transform;
            // clearIcon is checked before lockIcon; a button showing neither is the current level.
            return button.Find("clearIcon").gameObject.activeSelf ? "cleared" : button.Find("lockIcon").gameObject.activeSelf ? "locked" : "current";
        }

        // whether the board shows a hint on the cells of the shape's group
        static bool Hinted(Shape shape) => GameObject.Find("hintRoot").transform.Cast<Transform>()
            .Any(t => t.gameObject.activeSelf && ((Vector2)t.position - Target(shape)).magnitude < 1f);
    }
}
