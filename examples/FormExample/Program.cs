/*
 * Hosts an XNAForm with two buttons and a label in a minimal game loop. Update hands the form the
 * pad and keyboard states saved at the end of the previous frame, then reads fresh ones. The form
 * therefore sees input one frame late, and on the first frame it sees default states with nothing
 * held. A click resets the label to the clicked button's text, and any command the form returns is
 * appended to that text.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Amoeba
{
    /// <summary>
    /// An XNAForm with two buttons and a label; the label shows (and the console prints) the button
    /// and the ButtonCommand the form returned.
    /// </summary>
    class FormExample : Game
    {
        SpriteBatch sb;
        XNAForm form;
        XNALabel label;
        GamePadState gps;
        KeyboardState ks;

        FormExample()
        {
            // Not kept in a field: in XNA the manager's constructor registers it with the game
            // itself.
            new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            Components.Add(new GamerServicesComponent(this)); // the pad stand-in
        }

        protected override void LoadContent()
        {
            sb = new SpriteBatch(GraphicsDevice);
            form = new XNAForm(Content, 0, new Vector2(200, 90), new Vector2(400, 300), "XNAForm");
            // A button's ID is its index in Controls.
            form.Controls.Add(new XNAButton(Content, 0, new Vector2(128, 50), new Vector2(144, 34), "Start"));
            form.Controls.Add(new XNAButton(Content, 1, new Vector2(128, 100), new Vector2(144, 34), "Exit"));
            form.Controls.Add(label = new XNALabel(Content, 2, new Vector2(50, 170), new Vector2(300, 80), "Down/Up, then A/Enter or B/Escape", true));
            label.FontColor = Color.White;
            // Covers only indices 0 and 1, the two buttons; the label at index 2 gets no handler.
            for (int i = 0; i < 2; i++)
                form.Controls[i].click += (sender, id) => label.Text = ((XNAControl)sender).Text + ": ";
        }

        protected override void Update(GameTime gameTime)
        {
            ButtonCommand command = form.Update(gps, ks, PlayerIndex.One);
            if (command != ButtonCommand.None)
                Console.WriteLine(label.Text += command);
            gps = GamePad.GetState(PlayerIndex.One);
            ks = Keyboard.GetState();
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.CornflowerBlue);
            sb.Begin();
            form.Draw(sb, null);
            sb.End();
            base.Draw(gameTime);
        }

        static void Main()
        {
            using (FormExample game = new FormExample())
                game.Run();
        }
    }
}
