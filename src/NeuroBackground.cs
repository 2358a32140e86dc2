/*
 * Generates a fixed backdrop once, as a w by h texture. The outer margin around a central mw by mh
 * area is sprinkled with red dots, about one pixel in 32, whose alpha rises toward the central
 * area. A solid line runs along the inner edge of the side, top and bottom margins. The Random
 * passed in decides where the dots fall, and Draw places the texture at the origin.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Amoeba
{
    class NeuroBackground
    {
        public Texture2D Background;
        private GraphicsDevice graphics;

        Random random;

        public NeuroBackground(Random random, GraphicsDevice graphics, int width, int height, int mwidth, int mheight)
        {
            this.random = random;
            this.graphics = graphics;
            Background = Generate(width, height, mwidth, mheight);
        }

        public void Draw(SpriteBatch sb)
        {
            sb.Draw(Background, Vector2.Zero, Color.White);
        }

        public Texture2D Generate(int w, int h, float mw, float mh)
        {
            Texture2D Scene = new Texture2D(graphics, w, h);
            Color[] colors = new Color[Scene.Width * Scene.Height];

            // Diagonal of one corner margin, used to scale corner brightness; with w 800, mw 600,
            // h 600 and mh 400, both margins are 100 and this is about 141.
            float marginDiagonal = (float)Math.Sqrt(Math.Pow((w - mw) / 2, 2) + Math.Pow((h - mh) / 2, 2));

            // Loops start at 1 because each dot is mirrored to w - x and h - y, and an x or y of 0
            // would index one past the right edge or past the last row.
            for (int x = 1; x < (w - mw) / 2; x++)
                for (int y = 1; y < (h - mh) / 2; y++)
                    if (random.Next(0, 32) == 0)
                    {
                        float dist = (float)Math.Sqrt(Math.Pow(x, 2) + Math.Pow(y, 2));
                        // With the numbers above, a dot at (50, 50) is about 71 from the corner,
                        // half the diagonal, so its alpha is sqrt(0.5), about 0.71.
                        float brightness = (float)Math.Sqrt(dist / marginDiagonal);
                        colors[x + y * w] = new Color(257f / 256f, 0, 0, brightness);
                        colors[(w - x) + y * w] = new Color(257f / 256f, 0, 0, brightness);
                        colors[x + (h - y) * w] = new Color(257f / 256f, 0, 0, brightness);
                        colors[(w - x) + (h - y) * w] = new Color(257f / 256f, 0, 0, brightness);
                    }

            for (int x = 1; x <= (w - mw) / 2; x++)
            {
                for (int y = (int)((h - mh) / 2); y < (h - mh) / 2 + mh; y++)
                    if (random.Next(0, 32) == 0 || x == (w - mw) / 2)
                    {
                        float brightness = (float)Math.Sqrt(x / ((w - mw) / 2));
                        colors[x + y * w] = new Color(257f / 256f, 0, 0, brightness);
                        colors[(w - x) + y * w] = new Color(257f / 256f, 0, 0, brightness);
                    }
            }

            for (int y = 1; y <= (h - mh) / 2; y++)
            {
                for (int x = (int)((w - mw) / 2); x < (w - mw) / 2 + mw; x++)
                    if (random.Next(0, 32) == 0 || y == (h - mh) / 2)
                    {
                        float brightness = (float)Math.Sqrt(y / ((h - mh) / 2));
                        colors[x + y * w] = new Color(257f / 256f, 0, 0, brightness);
                        colors[x + (h - y) * w] = new Color(257f / 256f, 0, 0, brightness);
                    }
            }

            Scene.SetData<Color>(colors);
            return Scene;
        }
    }
}
