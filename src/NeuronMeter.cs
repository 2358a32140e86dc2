/*
 * Draws a horizontal meter split into six colored bands, with an arrow marking a value that eases
 * toward a target on each update instead of jumping. The constructor builds the bar texture before
 * the arrow because the arrow's height depends on the bar's height. Update moves Count. Draw maps
 * Count / MaxCount to a pixel along the bar and tints the arrow with the band it sits in.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Amoeba
{
    class NeuronMeter
    {
        public Texture2D Tex;
        Texture2D Arrow;
        public float Count;
        public int MaxCount;
        GraphicsDevice graphics;
        public Vector2 Position;
        private bool above;

        public NeuronMeter(GraphicsDevice graphics, int MaxElectroStrength)
        {
            MaxCount = MaxElectroStrength;
            this.graphics = graphics;
            Tex = GenerateMeter(1024);
            Arrow = GenerateArrow(50);

        }
        public void Update(float ElectroStrength)
        {
            // Count moves only when it is at least 0.04 from the target, by 0.0375 per call, and
            // is clamped so it never passes the target. Going from 0 toward 1, it steps 26 times
            // and rests at 0.975, inside the 0.04 dead zone.
            if (Count <= ElectroStrength - 0.04f)
            {
                Count += 0.0375f;
                if (Count > ElectroStrength)
                    Count = ElectroStrength;
                above = false;
            }
            else if (Count >= ElectroStrength + 0.04f)
            {
                Count -= 0.0375f;
                if (Count < ElectroStrength)
                    Count = ElectroStrength;
                above = true;
            }
        }
        public void Draw(SpriteBatch sb)
        {
            sb.Draw(Tex, Position, Color.White);
            Color ArrowColor = Color.White;
            // Pixel offset of the value along the bar: with the 1024-wide bar and MaxCount 10,
            // Count 5 gives 512.
            float arrowX = Count / MaxCount * Tex.Width;
            int w = Tex.Width;
            // Band edges match GenerateMeter, and an arrow exactly on an edge takes the lower
            // band's color. For 1024 wide, 0 to 170 is red and 171 to 341 is orange. Past the
            // bar's right end no branch matches and the arrow stays white.
            if ((int)arrowX < w / 6 || (above = (int)arrowX == w / 6))
                ArrowColor = Color.Red;
            else if ((int)arrowX < w * 2 / 6 || (above = (int)arrowX == w * 2 / 6))
                ArrowColor = Color.Orange;
            else if ((int)arrowX < w * 3 / 6 || (above = (int)arrowX == w * 3 / 6))
                ArrowColor = Color.Yellow;
            else if ((int)arrowX < w * 4 / 6 || (above = (int)arrowX == w * 4 / 6))
                ArrowColor = Color.Green;
            else if ((int)arrowX < w * 5 / 6 || (above = (int)arrowX == w * 5 / 6))
                ArrowColor = Color.Blue;
            else if ((int)arrowX < w * 6 / 6 || (above = (int)arrowX == w * 6 / 6))
                ArrowColor = Color.Indigo;

            // Centers the arrow on the value horizontally and on the bar vertically. With the
            // 30-high bar and 80-high arrow, the arrow starts 25 pixels above the bar.
            sb.Draw(Arrow, new Vector2(Position.X + (Count / MaxCount * Tex.Width - Arrow.Width / 2)
                , Position.Y + Tex.Height / 2 - Arrow.Height / 2), ArrowColor);
        }
        public Texture2D GenerateMeter(int width)
        {
            Texture2D Tex = new Texture2D(graphics, width, 30);
            Color[] colors = new Color[Tex.Width * Tex.Height];
            // The first and last columns are skipped and stay transparent.
            for (int x = 1; x < width - 1; x++)
            {
                for (int y = 0; y < Tex.Height; y++)
                {
                    // Alpha falls off from the middle row: 1 at y 15, 0 at row 0, and about 0.42
                    // at y 10 (1 - sqrt(5/15)).
                    float scale = 1 - (float)Math.Pow(Math.Abs((float)(Tex.Height / 2 - y)) / (float)(Tex.Height / 2), 0.5);
                    float xscale = 1;
                    // The outer twentieth at each end fades in quadratically; for 1024 wide that
                    // is 51 columns, and x 25 gets about 0.74.
                    if (x < width / 20)
                    {
                        xscale = 1 - (float)Math.Pow(1 - ((float)x / ((float)width / 20)), 2);
                    }
                    else if (x > width - width / 20)
                    {
                        xscale = 1 - (float)Math.Pow(1 - (width - (float)x) / ((float)width / 20), 2);
                    }

                    if (x < width / 6)
                    {
                        colors[x + y * Tex.Width] = new Color(Color.Red, scale * xscale);
                    }
                    else if (x < width * 2 / 6)
                    {
                        colors[x + y * Tex.Width] = new Color(Color.Orange, scale * xscale);
                    }
                    else if (x < width * 3 / 6)
                    {
                        colors[x + y * Tex.Width] = new Color(Color.Yellow, scale * xscale);
                    }
                    else if (x < width * 4 / 6)
                    {
                        colors[x + y * Tex.Width] = new Color(Color.Green, scale * xscale);
                    }
                    else if (x < width * 5 / 6)
                    {
                        colors[x + y * Tex.Width] = new Color(Color.Blue, scale * xscale);
                    }
                    else if (x < width * 6 / 6)
                    {
                        colors[x + y * Tex.Width] = new Color(Color.Indigo, scale * xscale);
                    }
                }
            }

            Tex.SetData(colors);
            return Tex;
        }
        public Texture2D GenerateArrow(int width)
        {

            // Tall enough for a point above and below the bar: the 50-wide arrow plus the 30-high
            // bar gives 80 rows. This reads the bar texture, so the bar must be generated first.
            Texture2D Tex = new Texture2D(graphics, width, width + this.Tex.Height);
            Color[] colors = new Color[Tex.Width * Tex.Height];
            for (int x = -width / 2; x < width / 2; x++)
            {
                // Column alpha is 1 at the center column and drops toward 0 at the edges.
                float scale = 1 - (float)Math.Pow((float)Math.Abs(x) / (float)(width / 2), 0.25);
                // Dif is how far down the point reaches in this column: 25 at the center, 0 at |x|
                // 15, and negative beyond, which leaves those columns empty. The top rows 0 to Dif
                // and the mirrored bottom rows form two points aimed at the bar, leaving rows 26
                // to 53 clear at the center.
                int Dif = (int)(width / 2 - Math.Abs(x) * 1.66f);
                for (int y = 0; y <= Dif; y++)
                {
                    colors[x + width / 2 + y * Tex.Width] = new Color(Color.White, scale);
                }
                Dif = Tex.Height - Dif - 1;
                for (int y = Tex.Height - 1; y >= Dif; y--)
                {
                    colors[x + width / 2 + y * Tex.Width] = new Color(Color.White, scale);
                }
            }

            Tex.SetData(colors);
            return Tex;
        }
    }
}
