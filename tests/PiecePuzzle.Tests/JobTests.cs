// The start and a level played through, as the user starts and plays the game.
using System.Linq;
using PiecePuzzle.Structs;
using VoxelBusters.NativePlugins;
using Xunit;

namespace PiecePuzzle.Tests
{
    /// <summary>
    /// Each test starts the game through the shared helpers and then drives it with screen
    /// commands, in the order a user would act.
    /// </summary>
    public class StartAndPlayTests : GameTest
    {
        [Fact]
        public void Start_ShowsTheStageScreenOnTheCurrentStage()
        {
            // Stage index 1 is expected to show as "Stage 2", so stage indices here are zero-based
            // and the displayed names are one-based.
            StartAt(1, 0);
            Assert.Equal(ScreenType.SelectStage, Screen);
            Assert.Contains("stageNameText: Stage 2", Run("show"));
        }

        [Fact]
        public void PlayLevel_FakeShapeStaysOffTheFullBoard_CoinsScoreAndNextLevelSaved()
        {
            // The tutorial flag is set before the start so that level (1, 1) opens as a normal
            // level.
            StartAt(1, 1, s => s.defualtUserInfo.isPlayedTutorial = true);
            OpenLevel(1, 1);
            Assert.Equal(ScreenType.Ingame, Screen);
            var fake = Shapes.Single(s => s.IsFakeShape);
            Assert.Matches($"shape {fake.ShapeId} fake: ", Run("show"));
            SolveLevel();
            Assert.Equal(ScreenType.Result, Screen);
            // Solving the level completes the board without the fake shape: none of its cells has
            // landed.
            Assert.All(fake.ShapeCellList, c => Assert.False(c.IsLanded));
            // A starting balance of 100 is expected, plus the setting's level-clear coins.
            Assert.Equal(100 + Setting.levelClearGetCoin, User.coin);
            Assert.Equal(new long[] { 1 }, NPBinding.GameServices.ReportedScores["clear_stage"]);
            // Backslashes are stripped so that the escaped quotes in the saved user text match
            // plain JSON. After clearing (1, 1), level index 2 is saved as the next level.
            Assert.Contains("\"lastStageLevel\":{\"stageIdx\":1,\"levelIdx\":2}", SavedUser.Replace("\\", ""));
        }
    }
}
