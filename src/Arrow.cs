/*
 * Builds a white arrowhead texture once, then draws it tinted with FillColor and rotated about the
 * texture center. Generate fills each column from the top down to a limit that shrinks away from
 * the middle, giving a flat top and a point below.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Amoeba {
    class Arrow {
        public Vector2 Position;
        public float Rotation = 0;
        public Texture2D Texture;

        GraphicsDevice graphics;
        Color FillColor;

        public Arrow(GraphicsDevice graphics, Color fillColor) {
            FillColor = fillColor;
            this.graphics = graphics;
            Texture = Generate(64);
        }

        public void Draw(SpriteBatch sb) {
            // For Generate(64) the texture is 64 by 128, so the pivot at (32, 64) lies 32 rows
            // below the point.
            sb.Draw(Texture, Position, null, FillColor, Rotation, new Vector2(Texture.Width / 2, Texture.Height / 2), 1, SpriteEffects.None, 0);
        }

        public Texture2D Generate(int width) {
            Texture2D t = new Texture2D(graphics, width, width * 2);

            Color[] c = new Color[t.Width * t.Height];
            for (int x = -width; x < width; x++) {
                // Opacity is 1 in the middle column and drops steeply, to about 0.16 sixteen
                // columns away.
                float v = 1 - (float)Math.Pow((float)Math.Abs(x) / (width / 2), 0.25f);
                // With width 64, the middle column gets 32 rows, and columns more than 19 from it
                // get none.
                int target = (int)(width / 2 - (Math.Abs(x) * 1.66f));
                for (int y = 0; y <= target; y++) {
                    c[x + width / 2 + (y) * t.Width] = new Color(Color.White, v);
                }
                if (target >= 0) {
                    c[x + width / 2 + (target) * t.Width] = new Color(Color.White, 0.7f);
                    OddsNEnds.ThickenBoarder(ref c, x + width / 2, target, Color.White, t, 0.7f, 2);
                }
            }

            t.SetData<Color>(c);

            return t;
        }
    }
}
