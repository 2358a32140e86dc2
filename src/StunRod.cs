/*
 * Moves a procedurally drawn, animated stun rod leftward and reports when its shrink-out has
 * finished. The constructor seeds random and then builds the shared static Animation once with
 * GenerateStunRod. That method draws from random and graphics, so both must be set before the
 * call. Update advances Position, halves Scale while shrinking and steps the float Frame by 0.5,
 * so each of the 15 generated frames shows for two updates.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Amoeba
{
    class StunRod : GameObject
    {
        protected float Frame;
        public static Texture2D[] Animation;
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
                // The cast truncates, so Frame values 3.0 and 3.5 both show frame 3.
                return Animation[(int)Frame];
            }
        }

        public StunRod(GraphicsDevice graphics, int Seed)
        {
            this.graphics = graphics;
            random = new Random(Seed);
            forward = random.Next(0, 2) == 0;
            if (Animation == null)
            {
                Animation = new Texture2D[30];
                Animation = GenerateStunRod(32);
            }

            // The rod moves 5 pixels left per update. At Scale 2 a 32-pixel frame is drawn 64
            // pixels wide.
            Velocity.X = -5;

            Scale = 2;
        }

        public bool Update(bool TimeStopping)
        {
            if (!TimeStopping)
            {
                Position += Velocity;
            }

            if (shrinking)
            {
                Scale *= 0.5f;
                // Starting from 2, Scale goes 1, 0.5, 0.25, 0.125, so the fourth shrinking update
                // returns true.
                if (Scale < 0.2f) return true;
            }

            if (!TimeStopping && Animations.gameMenu != GameMenu.Paused)
            {
                Frame += 0.5f;
                // Frame reaches Animation.Length after 2 × 15 updates with the generated frames,
                // then the loop restarts at 0.
                if (Frame >= Animation.Length) Frame = 0;

            }

            return false;
        }

        public void Draw(SpriteBatch sb, Vector2 Offset)
        {
            sb.Draw(
                Texture,
                new Rectangle((int)(Position.X - Offset.X), (int)(Position.Y - Offset.Y), (int)(Texture.Width * Scale), (int)(Texture.Height * Scale)),
                null, 
                Color.White, 
                Rotation, 
                new Vector2(Texture.Width / 2, Texture.Height / 2), 
                SpriteEffects.None,
                0
                );

        }

        /// <summary>
        /// Builds 15 size-by-size frames of a capsule with rounded end caps and two horizontal
        /// rails, fading toward the middle row and crossed by a mirrored random lightning bolt.
        /// Pixels left at default(Color) are transparent, and the lightning uses that to tell empty
        /// pixels apart.
        /// </summary>
        public Texture2D[] GenerateStunRod(int size)
        {
            Texture2D[] output = new Texture2D[15];
            // newOffset holds one lightning row offset per column and is kept across frames. Odd
            // frames reuse the path drawn by the even frame before them, on the columns it stepped on.
            int[] newOffset = new int[size];
            bool[] stepped = new bool[size];
            for (int z = 0; z < output.Length; z++)
            {
                // size / 4 is integer division: for size 32, radius is 8, so the caps span rows 12
                // to 20 around middle row 16.
                float radius = size / 4;
                Texture2D texture = new Texture2D(graphics, size, size);
                Color[] value = new Color[texture.Width * texture.Height];
                Color color = new Color(0.6f, 0.6f, 1, 1);

                // Top and Bottom Edges

                for (int Yoffset = -(int)(radius / 2); Yoffset <= 0; Yoffset++)
                {
                    float squaredRadius = (float)Math.Pow(radius / 2, 2);
                    float squaredDistFromCenter = (float)Math.Pow(Yoffset, 2);
                    // The int cast applies before halving. For size 32: at Yoffset -4, sqrt(16 -
                    // 16) = 0, so xOffset = 2 - 0 + 1 = 3; at Yoffset 0, sqrt(16) = 4, halved 2,
                    // so xOffset = 1, making the cap bulge outward at the middle row.
                    int xOffset = (int)Math.Sqrt(squaredRadius - squaredDistFromCenter) / 2;
                    xOffset = (int)(radius / 4 - xOffset + 1);

                    // Each Yoffset paints solid pixels at mirrored rows above and below the
                    // middle.
                    value[xOffset + (Yoffset + size / 2) * texture.Width] = color;
                    value[xOffset + (size / 2 - Yoffset) * texture.Width] = color;

                    for (int i = size / 2 + Yoffset + 1; i < size / 2 - Yoffset - 1; i++)
                    {
                        // Alpha falls from 1 at the middle row toward 0 at radius / 2 rows away;
                        // for size 32, row 14 gets 1 - 2 / 4 = 0.5.
                        float alpha = (1 - (Math.Abs(size / 2 - i) / (radius / 2)));
                        value[xOffset + i * texture.Width] = 
                            new Color((float)color.R / 255, (float)color.G / 255, (float)color.B / 255, alpha);
                    }

                    xOffset = (int)Math.Sqrt(
                        Math.Pow(radius / 2, 2) -
                        Math.Pow(Yoffset, 2)) / 2;

                    // Mirrors the left cap as size minus its column minus 1, so column 1 maps to
                    // 30 and column 3 to 28 for size 32.
                    xOffset = (int)(size - (radius / 4 - xOffset + 1)) - 1;

                    value[xOffset + (Yoffset + size / 2) * texture.Width] = color;
                    value[xOffset + (size / 2 - Yoffset) * texture.Width] = color;

                    for (int i = size / 2 + Yoffset + 1; i < size / 2 - Yoffset - 1; i++)
                    {
                        float alpha = (1 - (Math.Abs(size / 2 - i) / (radius / 2)));
                        value[xOffset + i * texture.Width] =
                            new Color((float)color.R / 255, (float)color.G / 255, (float)color.B / 255, alpha);
                    }
                }

                // Left and Right Edges

                for (int xOffset = (int)(radius / 4); xOffset < size - (radius / 4); xOffset++)
                {
                    OddsNEnds.DualAnswer points;
                    // For size 32, High = 16 + 4 - 2 = 18 and Low = 16 - 4 + 1 = 13. Each rail row
                    // gets a solid pixel with half-alpha rows on either side.
                    points.High = size / 2 + (radius / 2) - 2;
                    points.Low = size / 2 - (radius / 2) + 1;

                    value[xOffset + (int)points.High * texture.Width] = color;
                    value[xOffset + (int)(points.High - 1) * texture.Width] = new Color((float)color.R / 255, (float)color.G / 255, (float)color.B / 255, 0.5f);
                    value[xOffset + (int)(points.High + 1) * texture.Width] = new Color((float)color.R / 255, (float)color.G / 255, (float)color.B / 255, 0.5f);

                    value[xOffset + (int)points.Low * texture.Width] = color;
                    value[xOffset + (int)(points.Low - 1) * texture.Width] = new Color((float)color.R / 255, (float)color.G / 255, (float)color.B / 255, 0.5f);
                    value[xOffset + (int)(points.Low + 1) * texture.Width] = new Color((float)color.R / 255, (float)color.G / 255, (float)color.B / 255, 0.5f);

                    for (int i = (int)points.Low + 2; i <= (int)points.High - 2; i++)
                    {
                        // Fills the rows between the rails with the same centre fade, e.g. 0.75 at
                        // row 15 and 1 at row 16.
                        float alpha = (1 - (Math.Abs(size / 2 - i) / (radius / 2)));
                        value[xOffset + i * texture.Width] =
                            new Color((float)color.R / 255, (float)color.G / 255, (float)color.B / 255, alpha);
                    }
                }

                // Lightning

                float Speed = 1;
                int Direction = 1;
                if (z % 2 == 0)
                {
                    newOffset = new int[size];
                    stepped = new bool[size];
                }
                bool overwrite = true;
                int previousOffset = 0;
                // i steps by Speed, which becomes a random 0.5 to 1.49 on direction changes, so a
                // column can be visited twice or skipped. Skipped columns keep stepped false.
                for (float i = 0; i < size - 1; i += Speed)
                {
                    if (z % 2 == 0)
                    {
                        // On a 1-in-10 chance per step, the bolt reverses vertical direction and
                        // picks a new Speed. overwrite toggles only if the value stored for this
                        // column already lies beyond radius / 2 from the middle.
                        if (random.Next(0, 10) == 0)
                        {
                            Direction = -Direction;
                            if (newOffset[(int)i] > radius / 2 || newOffset[(int)i] < -radius / 2)
                                overwrite = !overwrite;
                            Speed = random.Next(50, 150) / 100f;
                        }
                        newOffset[(int)i] = previousOffset + Direction;
                        // The offset moves one row per step and is clamped to ±(size / 2 - 2),
                        // i.e. ±14 for size 32. That keeps the bolt pixel and its row neighbours
                        // inside the texture.
                        if (newOffset[(int)i] >= size / 2 - 1)
                            newOffset[(int)i] = size / 2 - 2;
                        else if (newOffset[(int)i] <= -size / 2 + 1)
                            newOffset[(int)i] = -size / 2 + 2;
                        previousOffset = newOffset[(int)i];
                        stepped[(int)i] = true;
                    }
                    else if (!stepped[(int)i])
                        continue;

                    // The bolt is a white pixel with coloured neighbours. When overwrite is false,
                    // it only writes pixels that are still empty.
                    if ((overwrite || value[(int)i + (newOffset[(int)i] + size / 2) * texture.Width] == default(Color)))
                    {
                        value[(int)i + (newOffset[(int)i] + size / 2) * texture.Width] = Color.White;
                        if (((overwrite && value[(int)(i - 1) + (newOffset[(int)i] + size / 2) * texture.Width] != Color.White) || value[(int)(i - 1) + (newOffset[(int)i] + size / 2) * texture.Width] == default(Color)))
                            value[(int)(i - 1) + (newOffset[(int)i] + size / 2) * texture.Width] = color;
                        if (((overwrite && value[(int)(i + 1) + (newOffset[(int)i] + size / 2) * texture.Width] != Color.White) || value[(int)(i + 1) + (newOffset[(int)i] + size / 2) * texture.Width] == default(Color)))
                            value[(int)(i + 1) + (newOffset[(int)i] + size / 2) * texture.Width] = color;
                        if (((overwrite && value[(int)i + (newOffset[(int)i] + 1 + size / 2) * texture.Width] != Color.White) || value[(int)i + (newOffset[(int)i] + 1 + size / 2) * texture.Width] == default(Color)))
                            value[(int)i + (newOffset[(int)i] + 1 + size / 2) * texture.Width] = color;
                        if (((overwrite && value[(int)i + (newOffset[(int)i] - 1 + size / 2) * texture.Width] != Color.White) || value[(int)i + (newOffset[(int)i] - 1 + size / 2) * texture.Width] == default(Color)))
                            value[(int)i + (newOffset[(int)i] - 1 + size / 2) * texture.Width] = color;
                    }

                    // Negating draws the mirror image about the middle row. The stored value stays
                    // negated, so an odd frame reading it draws the same pair of rows in the
                    // opposite order.
                    newOffset[(int)i] = -newOffset[(int)i];

                    if ((overwrite || value[(int)i + (newOffset[(int)i] + size / 2) * texture.Width] == default(Color)))
                    {
                        value[(int)i + (newOffset[(int)i] + size / 2) * texture.Width] = Color.White;
                        if (((overwrite && value[(int)(i - 1) + (newOffset[(int)i] + size / 2) * texture.Width] != Color.White) || value[(int)(i - 1) + (newOffset[(int)i] + size / 2) * texture.Width] == default(Color)))
                            value[(int)(i - 1) + (newOffset[(int)i] + size / 2) * texture.Width] = color;
                        if (((overwrite && value[(int)(i + 1) + (newOffset[(int)i] + size / 2) * texture.Width] != Color.White) || value[(int)(i + 1) + (newOffset[(int)i] + size / 2) * texture.Width] == default(Color)))
                            value[(int)(i + 1) + (newOffset[(int)i] + size / 2) * texture.Width] = color;
                        if (((overwrite && value[(int)i + (newOffset[(int)i] + 1 + size / 2) * texture.Width] != Color.White) || value[(int)i + (newOffset[(int)i] + 1 + size / 2) * texture.Width] == default(Color)))
                            value[(int)i + (newOffset[(int)i] + 1 + size / 2) * texture.Width] = color;
                        if (((overwrite && value[(int)i + (newOffset[(int)i] - 1 + size / 2) * texture.Width] != Color.White) || value[(int)i + (newOffset[(int)i] - 1 + size / 2) * texture.Width] == default(Color)))
                            value[(int)i + (newOffset[(int)i] - 1 + size / 2) * texture.Width] = color;
                    }
                }

                // Each frame becomes its own texture; consecutive even and odd frames share only
                // the lightning path.
                texture.SetData(value);

                output[z] = texture;
            }

            return output;
        }
    }
}
