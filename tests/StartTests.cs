/*
 * Checks the game's opening: the intro component giving way to the title screen, and where the
 * loading screen places its balls.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Xunit;

namespace Amoeba.Tests
{
    public class StartTests
    {
        [Fact]
        public void IntroPlaysThenTitleScreenShows()
        {
            GameThread.Run(() =>
            {
                using (Game1 game = new Game1())
                {
                    game.RunOneFrame();
                    Assert.Single(game.Components.OfType<Awakening>());
                    // After 1 + 225 frames the Awakening intro must be gone and exactly one
                    // StartUpScreen present.
                    for (int i = 0; i < 225; i++)
                        game.RunOneFrame();
                    Assert.Empty(game.Components.OfType<Awakening>());
                    Assert.Single(game.Components.OfType<StartUpScreen>());
                }
            });
        }

        [Fact]
        public void LoadingScreenBallsStartOnTheirCircle()
        {
            GameThread.Run(() =>
            {
                using (Game1 game = new Game1())
                {
                    // Two frames let the game load its content before the loading screen is built
                    // from it.
                    GameThread.Frames(game, 2);
                    LoadingScreen screen = new LoadingScreen(game.GraphicsDevice, game.Content);
                    // Each ball's position plus its size, taken as a vector from the origin, must
                    // be 0.8 long to three decimals, so every ball starts on a circle of radius
                    // 0.8.
                    foreach (Ball ball in GameThread.Field<Ball[]>(screen, "Balls"))
                        Assert.Equal(.8f, new Vector2(ball.Position.X + ball.BallSize, ball.Position.Y + ball.BallSize).Length(), 3);
                }
            });
        }
    }
}
