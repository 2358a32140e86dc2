/*
 * Moves and draws a neuron whose 30 animation frames are painted pixel by pixel once, with the
 * first instance's random generator, and shared through a static array. Each frame has a soft
 * yellow disc with a hard rim inside a white ring whose radius wanders randomly, so flipping
 * frames makes the ring wobble. Update moves by velocity and turns in proportion to speed. While
 * absorbing it fades out and returns true at zero alpha. Draw advances the frame only while the
 * neuron moves and time runs.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Amoeba
{
    class Neuron : NeuronObject
    {
        public Rectangle Rect
        {
            get { return new Rectangle((int)Position.X, (int)Position.Y, (int)(Texture.Width * Scale), (int)(Texture.Height * Scale)); }
        }

        public Texture2D Texture
        {
            get
            {
                Texture2D ret;

                while (true)
                {
                    try
                    {
                        ret = Animation[Frame];
                        break;
                    }
                    catch { continue; }
                }

                return ret;
            }
        }

        public float AccelConstant = .2f;
        public float Scale;

        int Frame = 0;
        private float Alpha = 1;
        private static Texture2D[] Animation;
        private GraphicsDevice graphics;
        private Random random;
        Vector2 MagneticVelocity = new Vector2();

        public Neuron(GraphicsDevice graphics, int Seed)
            : base()
        {
            this.graphics = graphics;
            random = new Random(Seed);

            if (Animation == null) Animation = Generate(64);

            Scale = .5f;
            MaxVeloc = 8;
        }

        public bool Update(bool TimeStopping)
        {
            if (!TimeStopping)
            {
                Position += Velocity + MagneticVelocity;
                MagneticVelocity = Vector2.Zero;

                // Turns backwards by up to .1 radian per update: at MaxVeloc 8 and a speed of 4 it
                // turns .05.
                Rotation -= Velocity.Length() / MaxVeloc * .1f;

                if (Absorbing)
                {
                    // Alpha falls by 1/30 per update, so removal comes after about 30 absorbing
                    // updates.
                    Alpha -= 1f / 30f;
                    if (Alpha <= 0) return true;
                }
                return false;
            }
            else
                return false;
        }

        public void Draw(SpriteBatch sb, bool TimeStopping)
        {
            sb.Draw(Texture, Rect, null, new Color(Color.White, Alpha), Rotation, new Vector2(Texture.Width / 2, Texture.Height / 2), SpriteEffects.None, 1);

            if (!TimeStopping)
            {
                if (Velocity != Vector2.Zero) Frame++;
                // Frame rises by at most one per draw, so this equality test wraps it back to 0
                // after frame 29.
                if (Frame == Animation.Length) Frame = 0;
            }
        }

        public Texture2D[] Generate(int width)
        {
            Color borders = new Color(1.0f, 1.0f, 0.0f);
            Color interior = Color.White;
            Color melanoma = new Color(1.0f, 1.0f, 0.0f);

            Texture2D[] ret = new Texture2D[30];
            // With width 64, r is 21 and r / 2 is 10 in integer math, so the disc has radius 10
            // around pixel 32.
            int r = width / 3;
            for (int i = 0; i < ret.Length; i++)
            {
                Texture2D tex = new Texture2D(graphics, width, width);
                Color[] data = new Color[tex.Width * tex.Height];
                float x;

                // Sweeps x across the disc in tenths of a pixel. High and Low are the upper and
                // lower y of the circle at x, and each is marked opaque, with half-alpha
                // neighbours that only fill pixels still empty.
                for (x = tex.Width / 2 - r / 2; x < tex.Width / 2 + r / 2; x += .1f)
                {
                    OddsNEnds.DualAnswer answer;
                    answer.High = (int)(Math.Sqrt(Math.Pow(r / 2, 2) - Math.Pow(x - tex.Width / 2, 2)) + tex.Width / 2);
                    answer.Low = -(int)(Math.Sqrt(Math.Pow(r / 2, 2) - Math.Pow(x - tex.Width / 2, 2))) + tex.Width / 2;
                    data[(int)x + (int)answer.High * tex.Width] = new Color(borders, 1f);
                    if (data[(int)(x + 1) + (int)answer.High * tex.Width].A == 0)
                        data[(int)(x + 1) + (int)answer.High * tex.Width] = new Color(borders, .5f);
                    if (data[(int)(x - 1) + (int)answer.High * tex.Width].A == 0)
                        data[(int)(x - 1) + (int)answer.High * tex.Width] = new Color(borders, .5f);
                    if (data[(int)(x) + (int)(answer.High + 1) * tex.Width].A == 0)
                        data[(int)(x) + (int)(answer.High + 1) * tex.Width] = new Color(borders, .5f);
                    if (data[(int)(x) + (int)(answer.High - 1) * tex.Width].A == 0)
                        data[(int)(x) + (int)(answer.High - 1) * tex.Width] = new Color(borders, .5f);

                    data[(int)x + (int)answer.Low * tex.Width] = new Color(borders, 1f);
                    if (data[(int)(x + 1) + (int)answer.Low * tex.Width].A == 0)
                        data[(int)(x + 1) + (int)answer.Low * tex.Width] = new Color(borders, .5f);
                    if (data[(int)(x - 1) + (int)answer.Low * tex.Width].A == 0)
                        data[(int)(x - 1) + (int)answer.Low * tex.Width] = new Color(borders, .5f);
                    if (data[(int)(x) + (int)(answer.Low + 1) * tex.Width].A == 0)
                        data[(int)(x) + (int)(answer.Low + 1) * tex.Width] = new Color(borders, .5f);
                    if (data[(int)(x) + (int)(answer.Low - 1) * tex.Width].A == 0)
                        data[(int)(x) + (int)(answer.Low - 1) * tex.Width] = new Color(borders, .5f);
                    // Fills the column between the rims with alpha falling off from the center: at
                    // x 32, High is 42 and Low 22, so y runs 24 to 40, with alpha 1 at y 32 and .2
                    // at y 40.
                    for (int y = (int)answer.Low + 2; y < answer.High - 1; y++)
                    {
                        Vector2 Dist = new Vector2(x - tex.Width / 2, y - tex.Width / 2);
                        float alpha = 1 - Math.Abs(Dist.Length() / (r / 2));
                        data[(int)x + y * tex.Width] = new Color(borders, alpha);
                    }
                }

                // Per-step change in the ring's diameter, between .75 and 1.49 pixels, with a
                // random sign.
                float blotch = random.Next(75, 150) / 100.0f;
                if (random.Next(0, 2) == 1) blotch *= -1;
                // The ring starts two pixels inside full width, so its first, unchecked step stays
                // inside the texture.
                float blotchwidth = tex.Width - 2;
                // Walks the full circle in steps of .005 radian, about 1257 steps, writing a white
                // ring pixel with half-alpha yellow neighbours into empty spots.
                for (float j = 0; j < 2 * MathHelper.Pi; j += .005f)
                {
                    x = (float)Math.Cos(j) * blotchwidth / 2 + tex.Width / 2;
                    float y = (float)Math.Sin(j) * blotchwidth / 2 + tex.Width / 2;
                    data[(int)x + (int)y * tex.Width] = new Color(interior, 1f);
                    if ((int)(x + 1) < tex.Width)
                        if (data[(int)(x + 1) + (int)y * tex.Width].A == 0)
                            data[(int)(x + 1) + (int)y * tex.Width] = new Color(melanoma, .5f);
                    if (data[(int)(x - 1) + (int)y * tex.Width].A == 0)
                        data[(int)(x - 1) + (int)y * tex.Width] = new Color(melanoma, .5f);
                    if (y + 1 < tex.Width)
                        if (data[(int)x + (int)(y + 1) * tex.Width].A == 0)
                            data[(int)x + (int)(y + 1) * tex.Width] = new Color(melanoma, .5f);
                    if ((int)(y - 1) > 0)
                        if (data[(int)x + (int)(y - 1) * tex.Width].A == 0)
                            data[(int)x + (int)(y - 1) * tex.Width] = new Color(melanoma, .5f);

                    blotchwidth += blotch;
                    // When the next step would take the diameter below 3/4 of the width (48 at 64)
                    // or above the width, a new step size is drawn with the opposite sign, turning
                    // the ring back toward that range.
                    if (blotchwidth + blotch < tex.Width * 3 / 4 || blotchwidth + blotch > tex.Width)
                    { blotch = random.Next(75, 150) / 100.0f * -(Math.Abs(blotch) / blotch); }
                }

                tex.SetData(data);
                ret[i] = tex;
            }

            return ret;
        }
    }
}
