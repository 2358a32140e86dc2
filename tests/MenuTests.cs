using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Amoeba.Tests
{
    public class MenuTests
    {
        [Fact]
        public void StartThenAOnGrowthThenAOnDifficultyStartsStageOne()
        {
            GameThread.Run(() =>
            {
                using (Game1 game = GameThread.ToTitle(0))
                {
                    GameThread.Press(game, Buttons.Start);
                    GameThread.Frames(game, 3);
                    GameThread.Press(game, Buttons.A);
                    Assert.Empty(game.Components.OfType<AmoebaStage>());
                    GameThread.Press(game, Buttons.A);
                    Assert.Single(game.Components.OfType<AmoebaStage>());
                    Assert.Empty(game.Components.OfType<StartUpScreen>());
                    Assert.Equal(1, Animations.Stage);
                    // Lets the stage's loader thread finish before the game goes.
                    GameThread.Loaded(game);
                }
            });
        }

        [Fact]
        public void InTrialStagesPastViralShowTheNoticeAndDoNotStart()
        {
            GameThread.Run(() =>
            {
                Guide.SimulateTrialMode = true;
                using (Game1 game = GameThread.ToTitle(3))
                {
                    GameThread.Press(game, Buttons.Start);
                    GameThread.Frames(game, 3);
                    // The cursor starts on the highest unlocked stage, Split.
                    GameThread.Press(game, Buttons.A);
                    StartUpScreen title = game.Components.OfType<StartUpScreen>().Single();
                    Assert.True(GameThread.Field<AmoebaForm>(title, "frmTrial").Visible);
                    Assert.Empty(game.Components.OfType<AmoebaStage>());
                }
            });
        }
    }
}
