/*
 * Checks XNAForm's pad navigation and XNALabel's word-wrapped drawing inside a live Game1, with
 * each test run through GameThread.Run so that the window and graphics device stay on one thread.
 * Input is fed in three steps. A button is set on VirtualGamePad, the game is stepped a frame so
 * SDL delivers the change, and then the form's Update is called with the pad state read earlier.
 * Calls that could loop forever go through Ends, so a hang shows up as a failed assertion rather
 * than a stuck run.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Amoeba.Tests
{
    public class FormTests
    {
        [Fact]
        public void DownMovesFocusPastTheLabelAndAOnTheFocusedButtonGivesAorStart()
        {
            GameThread.Run(() =>
            {
                using (Game1 game = new Game1())
                {
                    // Two frames let SDL report the pad and the game run before any control loads
                    // content from game.Content.
                    GameThread.Frames(game, 2);
                    XNAForm form = new XNAForm(game.Content, 0, Vector2.Zero, new Vector2(400, 300), "Form");
                    form.Controls.Add(new XNAButton(game.Content, 0, new Vector2(0, 50), new Vector2(144, 34), "One"));
                    form.Controls.Add(new XNALabel(game.Content, 1, new Vector2(0, 100), new Vector2(144, 34), "Label", false));
                    form.Controls.Add(new XNAButton(game.Content, 2, new Vector2(0, 150), new Vector2(144, 34), "Two"));
                    // Stays -1 unless a click handler fires, so the final assertion shows which
                    // button's id was delivered.
                    int clicked = -1;
                    form.Controls[0].click += (sender, id) => clicked = id;
                    form.Controls[2].click += (sender, id) => clicked = id;
                    // Update is given the state read before the latest frame, and it is refreshed
                    // only after each Update, so it trails the pad by one frame.
                    GamePadState gps = GamePad.GetState(PlayerIndex.One);
                    KeyboardState ks = Keyboard.GetState();
                    // Down held: the first update focuses the first button, a move repeats after 15 more.
                    VirtualGamePad.SetButton(Buttons.DPadDown, true);
                    // Seventeen updates with Down held. The checks after the loop expect exactly
                    // one move, past the label (id 1) onto the second button (id 2).
                    for (int i = 0; i < 17; i++)
                    {
                        GameThread.Frames(game, 1);
                        form.Update(gps, ks, PlayerIndex.One);
                        gps = GamePad.GetState(PlayerIndex.One);
                        // Only the first pass is checked: focus lands on id 0 before any repeat
                        // can happen.
                        if (i == 0)
                            Assert.Equal(0, form.FocusedID);
                    }
                    VirtualGamePad.SetButton(Buttons.DPadDown, false);
                    // Down is released and A pressed before the same frame, so this Update sees A
                    // as newly down.
                    VirtualGamePad.SetButton(Buttons.A, true);
                    GameThread.Frames(game, 1);
                    ButtonCommand command = form.Update(gps, ks, PlayerIndex.One);
                    VirtualGamePad.SetButton(Buttons.A, false);
                    // Moving focus must clear the first button's own focus flag, not only change
                    // FocusedID.
                    Assert.False(form.Controls[0].focus);
                    Assert.Equal(2, form.FocusedID);
                    Assert.Equal(ButtonCommand.AorStart, command);
                    // The click id is 2, so the click came from the focused second button and not
                    // from the first.
                    Assert.Equal(2, clicked);
                }
            });
        }

        [Fact]
        public void FormWithoutButtonsTakesDownAndUpAndAButtonWithoutHandlerTakesA()
        {
            GameThread.Run(() =>
            {
                using (Game1 game = new Game1())
                {
                    GameThread.Frames(game, 2);
                    XNAForm labels = new XNAForm(game.Content, 0, Vector2.Zero, new Vector2(400, 300), "Form");
                    labels.Controls.Add(new XNALabel(game.Content, 0, new Vector2(0, 100), new Vector2(144, 34), "Label", false));
                    // The form holds only a label, so Down and Up have nothing to land on and must
                    // still return, leaving FocusedID at -1.
                    foreach (Buttons direction in new[] { Buttons.DPadDown, Buttons.DPadUp })
                    {
                        VirtualGamePad.SetButton(direction, true);
                        GameThread.Frames(game, 1);
                        Assert.True(Ends(() => labels.Update(GamePad.GetState(PlayerIndex.One), Keyboard.GetState(), PlayerIndex.One)));
                        VirtualGamePad.SetButton(direction, false);
                        Assert.Equal(-1, labels.FocusedID);
                    }

                    // One button with no click handler attached.
                    XNAForm form = new XNAForm(game.Content, 0, Vector2.Zero, new Vector2(400, 300), "Form");
                    form.Controls.Add(new XNAButton(game.Content, 0, new Vector2(0, 50), new Vector2(144, 34), "One"));
                    VirtualGamePad.SetButton(Buttons.DPadDown, true);
                    GameThread.Frames(game, 1);
                    // This Down focuses the only button.
                    form.Update(GamePad.GetState(PlayerIndex.One), Keyboard.GetState(), PlayerIndex.One);
                    VirtualGamePad.SetButton(Buttons.DPadDown, false);
                    // Read after Down is released and before A is set, so A counts as a new press.
                    GamePadState gps = GamePad.GetState(PlayerIndex.One);
                    VirtualGamePad.SetButton(Buttons.A, true);
                    GameThread.Frames(game, 1);
                    // AorStart is still returned when no handler is subscribed to click.
                    Assert.Equal(ButtonCommand.AorStart, form.Update(gps, Keyboard.GetState(), PlayerIndex.One));
                    VirtualGamePad.SetButton(Buttons.A, false);
                }
            });
        }

        [Fact]
        public void WrappingLabelDrawsWithoutTextAndWithAWordWiderThanItself()
        {
            GameThread.Run(() =>
            {
                using (Game1 game = new Game1())
                {
                    GameThread.Frames(game, 2);
                    SpriteBatch sb = new SpriteBatch(game.GraphicsDevice);
                    // Draw is called inside Begin and End, as SpriteBatch requires.
                    sb.Begin();
                    // Null text with wrapping on must draw without throwing.
                    new XNALabel(game.Content, 0, Vector2.Zero, new Vector2(144, 34), null, true).Draw(sb, Vector2.Zero);
                    XNALabel wide = new XNALabel(game.Content, 1, Vector2.Zero, new Vector2(40, 34), "Incomprehensibilities", true);
                    // A single word that cannot fit in 40 pixels must not keep the wrapping from
                    // ending.
                    Assert.True(Ends(() => wide.Draw(sb, Vector2.Zero)));
                    sb.End();
                }
            });
        }

        /// <summary>
        /// Whether the call returns within ten seconds (it runs on a thread of its own, so a call
        /// that never ends fails the test and does not stop the test run).
        /// </summary>
        static bool Ends(Action action)
        {
            // If the action throws, Wait rethrows it inside an AggregateException, so a failing
            // call fails the test rather than returning false.
            return Task.Run(action).Wait(TimeSpan.FromSeconds(10));
        }
    }
}
