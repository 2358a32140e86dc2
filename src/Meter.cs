/*
 * Draws a vertical capsule-shaped bar whose shaded fill rises from the bottom by
 * displayCount/Total. GenerateMeter rasterises the rounded bottom cap, straight sides and rounded
 * top cap into a new texture. Draw eases displayCount toward count, builds a fresh texture and
 * frees the old one each frame until they match, and pulses the tint. Setting Count starts the
 * pulse: FillColor brightens until a channel saturates, then darkens until a channel drops to 128
 * or lower, then snaps back to StartColor.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using static Amoeba.OddsNEnds;

namespace Amoeba
{
    class Meter
    {
        public Color FillColor;
        /// <summary>
        /// The colour to return to after a pulse, and the basis for each channel's per-frame step.
        /// </summary>
        protected Color StartColor;
        public Vector2 Position;
        public Texture2D Texture;
        protected GraphicsDevice graphics;
        protected float count;
        /// <summary>
        /// The animated level the texture is built from; it trails count and catches up through
        /// Draw.
        /// </summary>
        protected float displayCount;
        public float Scale = 1f;
        public int Total = 100;
        public float Count
        {
            get { return count; }
            // Every assignment restarts the brighten phase, even if the value is unchanged.
            set { count = value; brighten = true; }
        }
        public bool brighten = false;
        public bool darken = false;
        public Meter(GraphicsDevice graphics, Color FillColor)
        {
            this.FillColor = FillColor;
            StartColor = FillColor;
            this.graphics = graphics;
            if (Texture == null)
                Texture = GenerateMeter(512);
        }
        public virtual void Draw(SpriteBatch sb)
        {
            if (displayCount != count)
            {
                // Eases by 5% of the gap to the truncated display value. For example, from 0
                // toward 100: 5, 9.75, 14.3. Only upward overshoot is clamped.
                displayCount += (count - (int)displayCount) * .05f;
                if (displayCount > count) displayCount = count;
                // The texture is rebuilt at the same height while the level moves, and the old one
                // is disposed so GPU memory does not pile up over the animation.
                Texture2D old = Texture;
                Texture = GenerateMeter(Texture.Height);
                old.Dispose();
            }

            int R, G, B;
            // Channels of 128 or more step by 11 per frame; darker ones step by a share of that.
            // For example, a channel of 64 steps by (int)5.5 = 5.
            if (StartColor.R >= 128)
                R = 11;
            else
                R = (int)(11f * (StartColor.R / 128f));
            if (StartColor.G >= 128)
                G = 11;
            else
                G = (int)(11f * (StartColor.G / 128f));
            if (StartColor.B >= 128)
                B = 11;
            else
                B = (int)(11f * (StartColor.B / 128f));
            if (brighten)
            {
                // The float Color constructor clamps to 0..1, so channels saturate at 255. For
                // example, green 200 with step 11 reaches 255 after 5 frames.
                FillColor = new Color((FillColor.R+R) / (255f + 1), (FillColor.G+G) / 255f, (FillColor.B+B) / 255f, 1f);
                if (FillColor.R >= 255 || FillColor.G >= 255 || FillColor.B >= 255)
                {
                    brighten = false;
                    darken = true;
                }
            }
            else if (darken)
            {
                FillColor = new Color((FillColor.R-R) / (255f + 1), (FillColor.G-G) / 255f, (FillColor.B-B) / 255f, 1f);
                // Darkening stops once any channel reaches 128 or below. Then FillColor resets to
                // StartColor and the pulse ends until Count is set again.
                if (FillColor.R <= 128 || FillColor.G <= 128 || FillColor.B <= 128)
                {
                    FillColor = StartColor;
                    brighten = false;
                    darken = false;
                }
            }

            // The whole white-and-grey texture is tinted by FillColor, so the pulse recolours
            // outline and fill together.
            sb.Draw(Texture, new Rectangle((int)Position.X, (int)Position.Y, (int)(Texture.Width * Scale), (int)(Texture.Height * Scale)), FillColor);
        }

        public Texture2D GenerateMeter(int height)
        {
            // The width is height/40, so the 512 used by the constructor gives a 12×512 texture.
            Texture2D texture = new Texture2D(graphics, height / 40, height);
            Color[] data = new Color[texture.Width * texture.Height];
            // Steps of 0.3 sample the bottom arc densely enough to leave no gaps where it is
            // steep. The centre is width/2 and the radius one less.
            for (float x = 0; x < texture.Width - 1; x += .3f)
            {
                // The arc point sits below the cap's centre row, height − width/2 − 1. The next
                // two lines add half-opacity copies shifted one column either way to soften the
                // outline.
                int y = (int)Math.Sqrt(Math.Pow((texture.Width / 2) - 1, 2) - Math.Pow((x - (texture.Width / 2)), 2)) + texture.Height - (texture.Width / 2) - 1;
                data[(int)x + y * texture.Width] = Color.White;
                y = (int)Math.Sqrt(Math.Pow((texture.Width / 2) - 1, 2) - Math.Pow((x - 1 - (texture.Width / 2)), 2)) + texture.Height - (texture.Width / 2) - 1;
                data[(int)x + y * texture.Width] = new Color(1f, 1f, 1f, .5f);
                y = (int)Math.Sqrt(Math.Pow((texture.Width / 2) - 1, 2) - Math.Pow((x + 1 - (texture.Width / 2)), 2)) + texture.Height - (texture.Width / 2) - 1;
                data[(int)x + y * texture.Width] = new Color(1f, 1f, 1f, .5f);
                // A row is filled when its height from the bottom, as a fraction of the texture
                // height, is under displayCount/Total. For example, height 512 at 50 of 100 fills
                // rows below y = 256.
                if ((float)(texture.Height - y) / texture.Height < displayCount / Total && y != 0)
                    for (int i = (int)x + 1; i < texture.Width - 2 - x; i++)
                        data[i + y * texture.Width] = new Color(.5f + .5f * (1f - (float)Math.Abs((texture.Width / 2) - i) / (texture.Width / 2)), .5f + .5f * (1f - (float)Math.Abs((texture.Width / 2) - i) / (texture.Width / 2)), .5f + .5f * (1f - (float)Math.Abs((texture.Width / 2) - i) / (texture.Width / 2)), 1f);
            }
            // Walks the straight part from the bottom upward, between 0.9 of the cap radius from
            // each end, so the sides overlap the caps slightly.
            for (int y = (int)(texture.Height - (texture.Width/2)*.9f); y >= (int)((texture.Width / 2) * .9f); y--)
            {
                // Each side gets a three-column border: half-opacity outer and inner columns
                // around an opaque middle one.
                data[2 + y * texture.Width] = new Color(1f, 1f, 1f, .5f);
                data[texture.Width - 3 + y * texture.Width] = new Color(1f, 1f, 1f, .5f);

                data[1 + y * texture.Width] = Color.White;
                data[texture.Width - 2 + y * texture.Width] = Color.White;

                data[0 + y * texture.Width] = new Color(1f, 1f, 1f, .5f);
                data[texture.Width - 1 + y * texture.Width] = new Color(1f, 1f, 1f, .5f);

                for (int x = 2; x < texture.Width - 2; x++)
                {
                    // Since y decreases, every row above this one is higher still, so the first
                    // row at or over the fill level ends the fill for this row and all later ones.
                    if ((float)(texture.Height - y) / texture.Height >= displayCount / Total)
                        break;
                    // Shading runs from white at the centre column to mid-grey at the edges. For
                    // example, width 12 gives 1.0 at column 6 and 0.75 at column 3.
                    data[x + y * texture.Width] = new Color(.5f + .5f * (1f - (float)Math.Abs((texture.Width / 2) - x) / (texture.Width / 2)), .5f + .5f * (1f - (float)Math.Abs((texture.Width / 2) - x) / (texture.Width / 2)), .5f + .5f * (1f - (float)Math.Abs((texture.Width / 2) - x) / (texture.Width / 2)), 1f);
                }
            }
            // The top cap reuses the bottom arc's formula with the root negated. The finer 0.1
            // step samples it more densely.
            for (float x = 0; x < texture.Width; x += .1f)
            {
                int y = -(int)Math.Sqrt(Math.Pow((texture.Width / 2) - 1, 2) - Math.Pow((x - (texture.Width / 2)), 2)) + (texture.Width / 2) + 1;
                data[(int)x + y * texture.Width] = Color.White;
                y = -(int)Math.Sqrt(Math.Pow((texture.Width / 2) - 1, 2) - Math.Pow((x - 1 - (texture.Width / 2)), 2)) + (texture.Width / 2) + 1;
                data[(int)x + y * texture.Width] = new Color(1f, 1f, 1f, .5f);
                y = -(int)Math.Sqrt(Math.Pow((texture.Width / 2) - 1, 2) - Math.Pow((x + 1 - (texture.Width / 2)), 2)) + (texture.Width / 2) + 1;
                data[(int)x + y * texture.Width] = new Color(1f, 1f, 1f, .5f);
                if ((float)(texture.Height - y) / texture.Height < displayCount / Total && y != texture.Height - 1)
                    for (int i = (int)x + 1; i < texture.Width - 2 - x; i++)
                        data[i + y * texture.Width] = new Color(.5f + .5f * (1f - (float)Math.Abs((texture.Width / 2) - i) / (texture.Width / 2)), .5f + .5f * (1f - (float)Math.Abs((texture.Width / 2) - i) / (texture.Width / 2)), .5f + .5f * (1f - (float)Math.Abs((texture.Width / 2) - i) / (texture.Width / 2)), 1f);
            }
            texture.SetData<Color>(data);
            return texture;
        }
    }
}
