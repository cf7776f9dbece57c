// One test a job of shared/JOBS.md, started as the user starts the game.
using System.IO;
using System.Linq;
using PiecePuzzle.Structs;
using Xunit;

namespace PiecePuzzle.Tests
{
    public class StartAndPlayTests : GameTest
    {
        [Fact]
        public void Start_ShowsTheStageScreenOnTheCurrentStage()
        {
            Start();
            Assert.Equal(ScreenType.SelectStage, Screen);
            Assert.Contains("Stage 1", Run("show"));
        }

        [Fact]
        public void PlayLevel_FillsTheBoardAndSavesProgress()
        {
            Start();
            OpenLevel(0, 0);
            Assert.Equal(ScreenType.Ingame, Screen);
            SolveLevel();
            Assert.Equal(ScreenType.Result, Screen);
            Assert.Equal(new StageLevel(0, 1), User.lastStageLevel);
            Assert.Contains("\"lastStageLevel\":{\"stageIdx\":0,\"levelIdx\":1}", SavedUser.Replace("\\", ""));
        }
    }
}
