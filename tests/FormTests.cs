using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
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
                    GameThread.Frames(game, 2);
                    XNAForm form = new XNAForm(game.Content, 0, Vector2.Zero, new Vector2(400, 300), "Form");
                    form.Controls.Add(new XNAButton(game.Content, 0, new Vector2(0, 50), new Vector2(144, 34), "One"));
                    form.Controls.Add(new XNALabel(game.Content, 1, new Vector2(0, 100), new Vector2(144, 34), "Label", false));
                    form.Controls.Add(new XNAButton(game.Content, 2, new Vector2(0, 150), new Vector2(144, 34), "Two"));
                    int clicked = -1;
                    form.Controls[0].click += (sender, id) => clicked = id;
                    form.Controls[2].click += (sender, id) => clicked = id;
                    GamePadState gps = GamePad.GetState(PlayerIndex.One);
                    KeyboardState ks = Keyboard.GetState();
                    // Down held: the first update focuses the first button, a move repeats after 15 more.
                    VirtualGamePad.SetButton(Buttons.DPadDown, true);
                    for (int i = 0; i < 17; i++)
                    {
                        GameThread.Frames(game, 1);
                        form.Update(gps, ks, PlayerIndex.One);
                        gps = GamePad.GetState(PlayerIndex.One);
                        if (i == 0)
                            Assert.Equal(0, form.FocusedID);
                    }
                    VirtualGamePad.SetButton(Buttons.DPadDown, false);
                    VirtualGamePad.SetButton(Buttons.A, true);
                    GameThread.Frames(game, 1);
                    ButtonCommand command = form.Update(gps, ks, PlayerIndex.One);
                    VirtualGamePad.SetButton(Buttons.A, false);
                    Assert.False(form.Controls[0].focus);
                    Assert.Equal(2, form.FocusedID);
                    Assert.Equal(ButtonCommand.AorStart, command);
                    Assert.Equal(2, clicked);
                }
            });
        }
    }
}
