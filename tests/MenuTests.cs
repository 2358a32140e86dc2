/*
 * Drives the title menu of a full Game1 with pad presses through GameThread and checks which
 * components the game holds afterwards. Two further tests exercise menu forms on their own.
 * ToTitle starts each game on a fresh data folder with the chosen number of unlocked stages saved.
 * Animations.Stage and Guide.SimulateTrialMode are static and are read by the game wherever it
 * needs them.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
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
                // ToTitle(0) saves no progress, so the title starts as on a first run.
                using (Game1 game = GameThread.ToTitle(0))
                {
                    GameThread.Press(game, Buttons.Start);
                    // Three frames after Start give the stage buttons time to show, as PickStage
                    // also waits.
                    GameThread.Frames(game, 3);
                    GameThread.Press(game, Buttons.A);
                    // The first A picks the only unlocked stage, Growth, and opens the difficulty
                    // choice, so no stage exists yet.
                    Assert.Empty(game.Components.OfType<AmoebaStage>());
                    GameThread.Press(game, Buttons.A);
                    // The second A takes the difficulty under the cursor, with no tilt, and
                    // replaces the title with the stage.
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
                // Set before ToTitle so the title is built in trial mode. The setting is static
                // and stays set after this test; PickStage sets it again for itself.
                Guide.SimulateTrialMode = true;
                using (Game1 game = GameThread.ToTitle(3))
                {
                    GameThread.Press(game, Buttons.Start);
                    GameThread.Frames(game, 3);
                    // The cursor starts on the highest unlocked stage, Split.
                    GameThread.Press(game, Buttons.A);
                    StartUpScreen title = game.Components.OfType<StartUpScreen>().Single();
                    // The notice is a private field, read by reflection.
                    Assert.True(GameThread.Field<AmoebaForm>(title, "frmTrial").Visible);
                    Assert.Empty(game.Components.OfType<AmoebaStage>());
                }
            });
        }

        [Fact]
        public void KeyboardAcceptReportsTheOptionMarkedAsThePadDoes()
        {
            // Built without a game or content and not run on GameThread, since only Update is
            // called.
            AmoebaSelectionForm form = new AmoebaSelectionForm(null, null, null, null, null, "", "", "", "", "");
            int clicked = -1;
            form.OnClick += index => clicked = index;
            // No pad connected: X marks the left option (0), B the right one (2).
            form.Update(new GamePadState(), new KeyboardState(Keys.X));
            // Enter reports the option that X just marked.
            form.Update(new GamePadState(), new KeyboardState(Keys.Enter));
            Assert.Equal(0, clicked);
            form.Update(new GamePadState(), new KeyboardState(Keys.B));
            form.Update(new GamePadState(), new KeyboardState(Keys.Enter));
            Assert.Equal(2, clicked);
        }

        [Fact]
        public void AmoebaFormShownAgainWhileOpenStillClosesAndDrawsOnlyTheLinesItHolds()
        {
            GameThread.Run(() =>
            {
                using (Game1 game = new Game1())
                {
                    GameThread.Frames(game, 2);
                    SpriteFont font = game.Content.Load<SpriteFont>("MessageFont");
                    // A 200 by 40 box holds fewer lines than this text wraps into.
                    AmoebaForm form = new AmoebaForm(game.GraphicsDevice, "Many words that wrap into more lines than a box of this height can hold.", new Vector2(200, 40), false, font);
                    form.Show();
                    for (int i = 0; i < 8; i++)
                        form.Update(new GamePadState(), new KeyboardState());
                    Rectangle open = form.Rect;
                    // Show again while already open; the same Rect after eight more updates means
                    // the box was not reset or resized.
                    form.Show();
                    for (int i = 0; i < 8; i++)
                        form.Update(new GamePadState(), new KeyboardState());
                    Assert.Equal(open, form.Rect);

                    SpriteBatch sb = new SpriteBatch(game.GraphicsDevice);
                    sb.Begin();
                    // Draw must cope with more wrapped lines than the box holds without throwing.
                    form.Draw(sb);
                    sb.End();

                    // Close after the repeated Show must still hide the form within eight updates.
                    form.Close();
                    for (int i = 0; i < 8; i++)
                        form.Update(new GamePadState(), new KeyboardState());
                    Assert.False(form.Visible);
                }
            });
        }
    }
}
