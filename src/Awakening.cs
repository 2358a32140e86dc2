/*
 * Shows an intro screen that cross-fades from a line of text to a centered picture. Timing comes
 * from counting Update calls, and Finish is raised at the end.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Amoeba {
    public class Awakening : DrawableGameComponent {
        public delegate void OnFinish(); public event OnFinish Finish;

        Texture2D sprite;
        SpriteFont  sf;
        SpriteBatch sb;

        int Frames;
        float Fade;

        public Awakening(Game game) : base(game) {
        }

        protected override void LoadContent() {
            sprite = Game.Content.Load<Texture2D>("Awakening");
            sf = Game.Content.Load<SpriteFont>("MessageFont");

            sb = new SpriteBatch(Game.GraphicsDevice);
        }

        public override void Update(GameTime gameTime) {
            // Once Frames passes 220, Finish is raised on every call for as long as the component
            // keeps updating.
            if (Frames > 220) { if (Finish != null) Finish(); }
            // Fade grows by 0.01 for each Frames value from 46 to 144, 99 steps in all, and ends
            // at about 0.99.
            if (Frames > 45 && Frames < 145) Fade += 0.01f;
            Frames += 1;
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime) {
            GraphicsDevice.Clear(Color.Black);
            sb.Begin();
            sb.Draw(sprite, new Rectangle(sb.GraphicsDevice.Viewport.TitleSafeArea.X + sb.GraphicsDevice.Viewport.TitleSafeArea.Width / 2 - sprite.Width / 2, sb.GraphicsDevice.Viewport.TitleSafeArea.Y + sb.GraphicsDevice.Viewport.TitleSafeArea.Height / 2 - sprite.Height / 2, sprite.Width, sprite.Height), new Color(1f, 1f, 1f, Fade));
            // The text's alpha is 1 - Fade, so it fades out as the picture fades in. It is
            // centered horizontally in the title-safe area, with its bottom edge on the vertical
            // center.
            sb.DrawString(sf, "A New Age Is Dawning . . .", new Vector2(sb.GraphicsDevice.Viewport.TitleSafeArea.X + sb.GraphicsDevice.Viewport.TitleSafeArea.Width / 2 - sf.MeasureString("A New Age Is Dawning . . .").X / 2, sb.GraphicsDevice.Viewport.TitleSafeArea.Y + sb.GraphicsDevice.Viewport.TitleSafeArea.Height / 2 - sf.MeasureString("A New Age Is Dawning . . .").Y),new Color(1f,1f,1f,1f-Fade));
            sb.End();
            base.Draw(gameTime);
        }
    }
}
