/*
 * An animated plaque blob whose 15 frames are painted pixel by pixel once and kept in static
 * arrays shared by every instance: 200 px frames for drawing and 32 px frames read through
 * CollideText. The constructor seeds the blob's Random, builds the frames on first use and turns
 * the sprite up or down. Each Update either advances the frame or, while shrinking, halves Scale
 * until it reports the blob can go; Draw shows the current frame centred on Position minus an
 * offset.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Amoeba
{
    class LargePlaqueBlob : GameObject
    {
        protected float Frame = 0;
        /// <summary>
        /// Filled by the first instance constructed, through that instance's graphics device; later
        /// instances reuse the same frames.
        /// </summary>
        public static Texture2D[] Animation = null, CollideAnim = null;
        private ContentManager Content;
        
        public Rectangle CollideRect
        {
            get
            {
                // Position is taken as the corner and the size is the frame's size times Scale, so
                // a 200 px frame at Scale 2 gives 400 by 400.
                return new Rectangle((int)Position.X, (int)Position.Y, (int)(Texture.Width * Scale), (int)(Texture.Height * Scale));
            }
        }
        public Texture2D Texture
        {
            get
            {
                // Frame is fractional; the cast truncates it and Update keeps it below
                // Animation.Length, which also suits CollideAnim since both hold 15 frames.
                return Animation[(int)Frame];
            }
        }
        public Texture2D CollideText
        {
            get
            {
                return CollideAnim[(int)Frame];
            }
        }

        public LargePlaqueBlob(GraphicsDevice graphics, int Seed, bool Upwards, ContentManager Content)
        {
            this.Content = Content;
            Scale = 2;
            this.graphics = graphics;
            random = new Random(Seed);
            forward = random.Next(0, 2) == 1;
            if (Animation == null)
            {
                Animation = GenerateLargePlaqueBlob(200);
                CollideAnim = GenerateLargePlaqueBlob(32);
            }
            if (Upwards)
                Rotation = (float)Math.PI / 2;
            else
                Rotation = -(float)Math.PI / 2;
        }

        public bool Update(bool TimeStopping)
        {
            if (shrinking)
            {
                // From Scale 2 this gives 1, 0.5, 0.25, then 0.125, so the fourth shrinking call
                // returns true.
                Scale *= 0.5f;
                if (Scale < 0.2f)
                    return true;
            }
            if ((!Frozen  && !TimeStopping) && Animations.gameMenu != GameMenu.Paused)
            {
                // At 0.35 per update each frame shows for about three updates and the 15-frame
                // loop takes about 43; the wrap drops any fraction.
                Frame += 0.35f;
                if (Frame >= Animation.Length)
                    Frame = 0;
            }
            return false;
        }

        public void Draw(SpriteBatch sb, Vector2 Offset)
        {
            // The origin is the texture centre, so the sprite is centred on Position and rotated
            // about that point.
            sb.Draw(Texture, new Rectangle((int)(Position.X - Offset.X), (int)(Position.Y - Offset.Y),
                (int)(Texture.Width * Scale), (int)(Texture.Height * Scale)), null, Color.White, Rotation, new Vector2(Texture.Width / 2, Texture.Height / 2), SpriteEffects.None, 0);
        }

        /// <summary>
        /// Builds 15 size-by-size frames: the right half is the same half ellipse in every frame,
        /// while the left edge changes with the frame index t. Pixels never written keep the Color
        /// array's default, fully transparent.
        /// </summary>
        public Texture2D[] GenerateLargePlaqueBlob(int size)
        {
            OddsNEnds.DualAnswer LowHighY;
            Texture2D[] textures = new Texture2D[15];
            for (int t = 0; t < textures.Length; t++)
            {
                Texture2D texture = new Texture2D(graphics, size, size);
                Color[] colors = new Color[texture.Width * texture.Height];
                Color OuterColor = new Color(1f, 1f, 0f, 1f);
                Color BorderColor = new Color(255 / 255f, 200 / 255f, 0 / 255f, 1);
                float BlobSize = 0.7f;

                // Right half: for each column from the centre out, the top and bottom of an
                // ellipse 0.7 as tall as it is wide are drawn at alpha 0.5 and the span between is
                // filled. For size 200 the centre column runs from row 30 to 170. Colour blends
                // from BorderColor at the centre to OuterColor at the edge.
                for (int border = size / 2; border < size; border++)
                {
                    float distancePercent = (border - size / 2) / (float)(size / 2);
                    LowHighY.High = (int)(Math.Sqrt(Math.Pow(size / 2, 2) - Math.Pow(border - size / 2, 2)) * BlobSize + size / 2);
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
                        // Alpha falls from 1 at the centre to 0 at distance size/2.
                        float percent = 1f - (Position.Length() / (size / 2));
                        colors[border + y * texture.Width] = new Color
                        (OuterColor.R / 255f * distancePercent + BorderColor.R / 255f * (1 - distancePercent),
                        OuterColor.G / 255f * distancePercent + BorderColor.G / 255f * (1 - distancePercent),
                        OuterColor.B / 255f * distancePercent + BorderColor.B / 255f * (1 - distancePercent), percent);
                    }
                }
                // Left half: for each row of the ellipse height (rows 30 to 169 for size 200), the
                // left edge x comes from one of three bands covering the first sixth, middle two
                // thirds and last sixth; a row in no band keeps x at the centre. The weights
                // (sin(2πt/15)+1)/2 and (sin(2π(1 - t/15))+1)/2 always sum to 1, so over the
                // frames the edge cross-fades between a lobed outline and a circle.
                for (int border = (int)(size / 2 - size / 2 * BlobSize); border < size / 2 + size / 2 * BlobSize; border++)
                {
                    int x = size / 2;
                    if (border - (size / 2 - size * BlobSize / 2) < size * BlobSize / 6)
                        x = -(int)(0.5 * Math.Sqrt(Math.Pow(size * BlobSize / 6, 2) - Math.Pow(border - (int)(size / 2 - size * BlobSize / 2) - size * BlobSize / 6, 2)) *
                            ((Math.Sin(((float)t / textures.Length) * Math.PI * 2) + 1) / 2) + Math.Sqrt(Math.Pow((int)(size / 2 * BlobSize + 1), 2) - Math.Pow(border - size / 2, 2)) *
                            ((Math.Sin((1 - ((float)t / textures.Length)) * Math.PI * 2) + 1) / 2)) + size / 2;
                    else if (border - (size / 2 - size * BlobSize / 2) < size * BlobSize / 6 + size * BlobSize / 3 * 2)
                    {
                        x = (int)Math.Sqrt(Math.Pow(size * BlobSize / 6, 2) - Math.Pow(border - (int)(size / 2 - size * BlobSize / 2) -
                            (size * BlobSize/6 + size * BlobSize / 3), 2));
                        x = (int)(Math.Cos(((border - size * BlobSize / 6) / (size * BlobSize / 3 * 2)) * Math.PI * 2 + 1) / 2 *
                            (size * BlobSize / 6) * ((Math.Sin(((float)t / textures.Length) * Math.PI * 2) + 1) / 2) -
                            Math.Sqrt(Math.Pow((int)(size / 2 * BlobSize + 1), 2) - Math.Pow(border - size / 2, 2)) *
                            ((Math.Sin((1 - ((float)t / textures.Length)) * Math.PI * 2) + 1) / 2)) + size / 2;
                    }
                    else if (border - (size / 2 - size * BlobSize / 2) < size * BlobSize / 3 * 3)
                    {
                        x = -(int)(0.5 * Math.Sqrt(Math.Pow(size * BlobSize / 6, 2) - Math.Pow(border - (int)(size / 2 - size * BlobSize / 2) -
                            (size * BlobSize/6 + size * BlobSize / 3 * 2), 2)) *
                            ((Math.Sin(((float)t / textures.Length) * Math.PI * 2) + 1) / 2) + Math.Sqrt(Math.Pow((int)(size / 2 * BlobSize + 1), 2) - Math.Pow(border - size / 2, 2)) *
                            ((Math.Sin((1 - ((float)t / textures.Length)) * Math.PI * 2) + 1) / 2)) + size / 2;
                    }
                    colors[x + border * texture.Width] = new Color(BorderColor.R / 255f, BorderColor.G / 255f, BorderColor.B / 255f, 0.5f);
                    // When the edge lies left of the centre, the gap up to the centre is filled
                    // with alpha fading from the centre; when it lies at or right of the centre,
                    // pixels back to the centre are cleared to transparent.
                    if (x < size / 2)
                    {
                        for (int width = x + 1; width < size / 2; width++)
                        {
                            Vector2 Position = new Vector2(width - size / 2, border - size / 2);
                            float percent = 1f - (Position.Length() / (size / 2));
                            colors[width + border * texture.Width] = new Color(BorderColor.R / 255f, BorderColor.G / 255f, BorderColor.B / 255f, percent);
                        }
                    }
                    else
                    {
                        for (int width = x - 1; width >= size / 2; width--)
                        {
                            colors[width + border * texture.Width] = new Color(0, 0, 0, 0);

                        }
                    }
                }
                texture.SetData<Color>(colors);
                textures[t] = texture;
            }
            return textures;
        }
    }
}
