/*
 * A small plaque blob that flies on a curved path: it starts with velocity (60, ±7) and a vertical
 * acceleration of 0.2 in the opposite direction, and its sprite turns to follow the velocity. Its
 * 15 frames of 64 px are painted once into a static array shared by every instance. Update moves,
 * shrinks and animates it and reports when it has shrunk enough to remove; Draw shows the current
 * frame centred on Position minus an offset.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;

namespace Amoeba
{
    class SmallPlaqueBlob : GameObject
    {
        protected float Frame = 0;
        /// <summary>
        /// Built by the first instance constructed, with that instance's graphics device.
        /// </summary>
        public static Texture2D[] Animation = null;
        public Vector2 Acceleration;
        private ContentManager Content;

        public Rectangle CollideRect
        {
            get
            {
                return new Rectangle((int)Position.X, (int)Position.Y, (int)(Texture.Width * Scale), (int)(Texture.Height * Scale));
            }
        }
        public Texture2D Texture
        {
            get
            {
                return Animation[(int)Frame];
            }
        }

        public SmallPlaqueBlob(GraphicsDevice graphics, int Seed, bool UpWards, ContentManager Content)
        {
            this.Content = Content;
            this.graphics = graphics;
            random = new Random(Seed);
            forward = random.Next(0, 2) == 1;
            if (Animation == null)
                Animation = GenerateSmallPlaqueBlob(64);
            Scale = 2;
            // With UpWards, vertical speed goes -7, -6.8, … and reaches 0 after 35 updates, then
            // reverses; the other branch mirrors this.
            if (UpWards)
            {
                Acceleration = new Vector2(0, 0.2f);
                Velocity = new Vector2(60, -7);
            }
            else
            {
                Acceleration = new Vector2(0, -0.2f);
                Velocity = new Vector2(60, 7);
            }
        }

        public bool Update(bool TimeStopping)
        {
            if (!TimeStopping)
            {
                // Position moves by the velocity before this step's acceleration is added. While
                // time is stopped movement halts, but shrinking still runs.
                Position += Velocity;
                Velocity += Acceleration;

                Rotation = (float)(-Math.PI / 2 + OddsNEnds.ATan(Velocity));
            }
            if (shrinking)
            {
                // From Scale 2, the fourth shrinking call drops Scale to 0.125 and returns true.
                Scale *= 0.5f;
                if (Scale < 0.2f)
                    return true;
            }
            // No Frozen check here; at 0.5 per update each frame shows for two updates and the
            // loop lasts 30.
            if (!TimeStopping && Animations.gameMenu != GameMenu.Paused)
            {
                Frame += 0.5f;
                if (Frame >= Animation.Length)
                    Frame = 0;
            }
            return false;
        }

        public void Draw(SpriteBatch sb, Vector2 Offset)
        {
            sb.Draw(Texture, new Rectangle((int)(Position.X - Offset.X), (int)(Position.Y - Offset.Y),
                (int)(Texture.Width * Scale), (int)(Texture.Height * Scale)), null, Color.White, Rotation, new Vector2(Texture.Width / 2, Texture.Height / 2), SpriteEffects.None, 0);
        }

        /// <summary>
        /// Paints three layers in order, later ones overwriting earlier pixels: small discs in
        /// bands across the inside, a fixed right half ellipse, and a wavy left edge that changes
        /// with t.
        /// </summary>
        public Texture2D[] GenerateSmallPlaqueBlob(int size)
        {
            OddsNEnds.DualAnswer LowHighY;
            Texture2D[] textures = new Texture2D[15];
            for (int t = 0; t < textures.Length; t++)
            {
                Texture2D texture = new Texture2D(graphics, size, size);
                Color[] colors = new Color[texture.Width * texture.Height];
                Color OuterColor = new Color(1f, 1f, 0f, 1f);
                Color BorderColor = new Color(255 / 255f, (float)200 / 255, 0 / 255f, 1);
                float BlobSize = 0.7f;

                // For size 64 the bands sit on rows 19, 25, 31, 37 and 43, stepping size/10.
                for (int border = (int)(size / 2 - size / 2 * BlobSize) + 10; border < size / 2 + size / 2 * BlobSize - 6; border += size / 10)
                {
                    // Band rows further from the centre get wider spacing, e.g. 21 at row 31 and
                    // 44 at row 19.
                    int RingWidth = (int)(20 + 60 * (Math.Abs((border - size / 2) / (float)(size / 2))));
                    // The first disc starts at RingWidth*(1 - (t % 5)/5), moving left by a fifth
                    // of RingWidth each frame and restarting every 5 frames, so the pattern
                    // repeats three times per loop.
                    for (int Ring = (int)(RingWidth * (1 - ((float)t % (float)(textures.Length / 3) / (textures.Length / 3)))); Ring < size / 2; Ring += RingWidth)
                    {
                        // Disc diameter grows from 6 at the left edge to 10 at the centre; the
                        // alpha is x/size, rising toward the centre.
                        int width = (int)(10 - 4 * (1 - Ring / (float)(size / 2)));
                        for (int x = (int)(Ring - width / 2); x < Ring + width / 2; x++)
                        {
                            float percent = x / (float)(size / 2);
                            LowHighY.High = (int)(Math.Sqrt(Math.Pow(width / 2, 2) - Math.Pow(x - Ring, 2)) + border);
                            colors[x + (int)(LowHighY.High) * texture.Width] = new Color(BorderColor.R / 255f, BorderColor.G / 255f, BorderColor.B / 255f, percent / 2);
                            LowHighY.Low = (int)(-Math.Sqrt(Math.Pow(width / 2, 2) - Math.Pow(x - Ring, 2)) + border);
                            colors[x + (int)(LowHighY.Low) * texture.Width] = new Color(BorderColor.R / 255f, BorderColor.G / 255f, BorderColor.B / 255f, percent / 2);
                            for (int y = (int)LowHighY.Low + 1; y < LowHighY.High; y++)
                            {
                                colors[x + y * texture.Width] = new Color(BorderColor.R / 255f, BorderColor.G / 255f, BorderColor.B / 255f, percent / 2);
                            }
                        }
                    }
                }
                for (int border = size / 2; border < size; border++)
                {
                    float distancePercent = (border - size / 2) / (float)(size / 2);
                    // For size 64 the centre column spans rows 9 to 53; the -1 pulls the bottom
                    // edge up one row.
                    LowHighY.High = (int)(Math.Sqrt(Math.Pow(size / 2, 2) - Math.Pow(border - size / 2, 2)) * BlobSize + size / 2 - 1);
                    colors[border + (int)(LowHighY.High) * texture.Width] = new Color
                        (OuterColor.R / 255f * distancePercent + BorderColor.R / 255f * (1 - distancePercent),
                        OuterColor.G / 255f * distancePercent + BorderColor.G / 255f * (1 - distancePercent),
                        OuterColor.B / 255f * distancePercent + BorderColor.B / 255f * (1 - distancePercent), 0.5f);
                    LowHighY.Low = (int)(-Math.Sqrt(Math.Pow(size / 2, 2) - Math.Pow(border - size / 2, 2)) * BlobSize + size / 2);
                    colors[border + (int)LowHighY.Low * texture.Width] = new Color
                        (OuterColor.R / 255f * distancePercent + BorderColor.R / 255f * (1 - distancePercent),
                        OuterColor.G / 255f * distancePercent + BorderColor.G / 255f * (1 - distancePercent),
                        OuterColor.B / 255f * distancePercent + BorderColor.B / 255f * (1 - distancePercent), 0.5f);
                    for (int y = (int)LowHighY.Low + 1; y < LowHighY.High; y++)
                    {
                        Vector2 Position = new Vector2(border - size / 2, y - size / 2);
                        float percent = 1f - (Position.Length() / (size / 2));
                        colors[border + y * texture.Width] = new Color
                        (OuterColor.R / 255f * distancePercent + BorderColor.R / 255f * (1 - distancePercent),
                        OuterColor.G / 255f * distancePercent + BorderColor.G / 255f * (1 - distancePercent),
                        OuterColor.B / 255f * distancePercent + BorderColor.B / 255f * (1 - distancePercent), percent);
                    }
                }
                for (int border = (int)(size / 2 - size / 2 * BlobSize); border < size / 2 + size / 2 * BlobSize - 1; border++)
                {

                    // For size 64 the edge column is 32 minus 6.4 times a wobble: sin(3πp)
                    // weighted 0.5 by (sin(2πt/15)+1)/2, plus sin(πp) weighted 3 by its
                    // complement, where p is the row's fraction of the height. At the middle row
                    // of frame 0 the wobble is 1.25, giving 32 - 8 = 24.
                    int radius = (int)(size / 2 - (Math.Sin((((float)border - (size / 2 - size / 2 * BlobSize)) /
                        (size * BlobSize)) * 3 * Math.PI ) * ((Math.Sin(((float)t / textures.Length) * Math.PI * 2) + 1) / 2) * 0.5 +
                        Math.Sin(((border - (size / 2 - size / 2 * BlobSize)) / (size * BlobSize)) * Math.PI) *
                        ((Math.Sin((1 - ((float)t / textures.Length)) * Math.PI * 2) + 1) / 2) * 3) * 2 * size / 20d);
                    colors[radius + border * texture.Width] = new Color(BorderColor.R / 255f, BorderColor.G / 255f, BorderColor.B / 255f, 0.5f);
                    // Fills from the edge to the centre column, with alpha fading from 1 at the
                    // centre.
                    for (int x = radius + 1; x < size / 2; x++)
                    {
                        Vector2 Position = new Vector2(x - size / 2, border - size / 2);
                        float percent = 1f - (Position.Length() / (size / 2));
                        colors[x + border * texture.Width] = new Color(BorderColor.R / 255f, BorderColor.G / 255f, BorderColor.B / 255f, percent);
                    }
                }
                texture.SetData<Color>(colors);
                textures[t] = texture;
            }
            return textures;
        }
    }
}
