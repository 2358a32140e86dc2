/*
 * A light particle that moves by a fixed velocity each update and is drawn light yellow, centered
 * on its position minus the camera offset, using a soft 8 by 8 disc texture that each instance
 * generates for itself.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Amoeba
{
    class Photon
    {
        public Rectangle Rect
        {
            get { return new Rectangle((int)Position.X, (int)Position.Y, Texture.Width, Texture.Height); }
        }
        public Vector2 Position;
        public Vector2 Velocity;
        public Texture2D Texture;
        GraphicsDevice graphics;

        public Photon(int Seed, GraphicsDevice graphics)
        {
            this.graphics = graphics;
            Texture = Generate(8);
        }

        public void Update()
        {
            Position += Velocity;
        }

        public void Draw(SpriteBatch sb, Vector2 Offset)
        {
            sb.Draw(Texture, new Rectangle((int)(Position.X - Offset.X), (int)(Position.Y - Offset.Y), Rect.Width, Rect.Height), null, Color.LightYellow, 0, new Vector2(Texture.Width / 2, Texture.Height / 2), SpriteEffects.None, 1);
        }

        private Texture2D Generate(int width)
        {
            Texture2D tex = new Texture2D(graphics, width, width);

            Color[] data = new Color[width * width];

            Color borders = Color.White;

            for (int x = 0; x < width; x++)
            {
                // high is the half-height of the circle at column x; with width 8, column 4 gives
                // high 4 and fills rows 0 to 7, while column 0 gives high 0 and fills nothing.
                int high = (int)Math.Sqrt(Math.Pow(width / 2, 2) - Math.Pow(x - width / 2, 2));
                int low = -high + width / 2;
                for (int y = low; y < high + width / 2; y++)
                {
                    // Alpha fades with distance from the center and is then squared, so a pixel 4
                    // away gets .25.
                    float alpha = 1 - new Vector2(x - width / 2, y - width / 2).Length() / width;
                    data[x + y * tex.Width] = new Color(borders, (float)Math.Pow(alpha, 2));
                }
            }

            tex.SetData(data);

            return tex;
        }
    }
}
