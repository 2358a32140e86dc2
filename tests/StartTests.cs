using System.Linq;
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
                    for (int i = 0; i < 225; i++)
                        game.RunOneFrame();
                    Assert.Empty(game.Components.OfType<Awakening>());
                    Assert.Single(game.Components.OfType<StartUpScreen>());
                }
            });
        }
    }
}
