/*
 * Builds 15 shared sprite frames of a round emblem on first construction, then moves, spins, fades
 * and animates each instance. Each frame has a green ring of fading dots and a red square whose
 * four sides bow inward, filled with red that fades outward from the centre. A yellow line through
 * the centre turns from frame to frame. Update moves by Velocity, spins in proportion to speed
 * and, while Absorbing, fades and returns true at zero alpha. Draw renders the current frame and
 * steps the animation only while the object is moving.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Amoeba
{
    class NeuronTimeStopper : NeuronObject
    {
        /// <summary>
        /// Set to 0.5 in the constructor, so a 64-pixel frame is drawn at 32 by 32.
        /// </summary>
        public float Scale; //draw size scalar

        /// <summary>
        /// Advanced only while Velocity is nonzero, and reset to 0 at Animation.Length (15).
        /// </summary>
        private int Frame;
        /// <summary>
        /// Static, so all instances share the frames built by the first constructor call.
        /// </summary>
        private static Texture2D[] Animation; //collection of sprites

        private GraphicsDevice graphics;
        private Random random;

        /// <summary>
        /// Position truncated to whole pixels, with the frame size scaled by Scale.
        /// </summary>
        public Rectangle Rect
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
                Texture2D t;

                while (true)
                {
                    try { t = Animation[Frame]; break; }
                    catch { }
                }


                return t;
            }
        }

        public float AccelConstant = 0.2f;
        float Alpha = 1f;


        public NeuronTimeStopper(GraphicsDevice graphics, int Seed)
        {
         
            this.graphics = graphics;
            random = new Random(Seed);

            if (Animation == null) Animation = Generate(64);

           

            Scale = 0.5f;

            MaxVeloc = 8;
         


        }

        public bool Update(bool TimeStopping)
        {

            if (!TimeStopping)
            {
                Position += Velocity;


                // At top speed MaxVeloc (8), Rotation drops by 0.1 per update; at speed 4 it drops
                // by 0.05, and a stopped object doesn't turn.
                Rotation -= (Velocity.Length() / MaxVeloc) * 0.1f; //rotation is synchronised to velocity, hence faster rotation if it is faster

                if (Absorbing)
                {
                    // Lowers alpha by 1/30 per update, reaching 0 after about 30 updates.
                    Alpha -= 0.033333333333333333333f;

                    if (Alpha <= 0) return true;
                }


                return false;
            }
            else return false;
        }


        public void Draw(SpriteBatch sb)
        {

            // Rotates about the texture centre, 32 by 32 for a 64-pixel frame.
            sb.Draw(Texture, Rect, null, new Color(Color.White, Alpha), Rotation, new Vector2(Texture.Width / 2, Texture.Height / 2), SpriteEffects.None, 1);

            // There is no time-stop check here; the animation pauses only when Velocity is exactly
            // zero.
            if (Velocity != Vector2.Zero) Frame++;

            if (Frame == Animation.Length) Frame = 0;

        }

        public Texture2D[] Generate(int size)
        {
            Texture2D[] Tex = new Texture2D[15];

            for (int i = 0; i < Tex.Length; i++)
            {
                Texture2D T = new Texture2D(graphics, size, size);

                Color[] C = new Color[T.Width * T.Height];

                Color Green = new Color(0.5f, 1f, 0.0f, 1f);
                Color Red = new Color(1f, 0.2f, 0.0f, 1f);
                Color Yellow = new Color(1f, 1f, 0.0f, 1f);

                // x steps by 0.1, so each column is visited ten times. High is the upper half of a
                // circle of radius size/2, measured from the centre.
                for (float x = 0; x < size; x += 0.1f)
                {
                    OddsNEnds.DualAnswer Y;

                    Y.High = (int)(Math.Sqrt(Math.Pow(size / 2, 2) - Math.Pow((x - size / 2), 2)));
                    Y.Low = -(int)(Math.Sqrt(Math.Pow(size / 2, 2) - Math.Pow((x - size / 2), 2)));




                    //trail effektingz
                    Vector2 TM = new Vector2(x - size / 2, Y.High);
                    // TM starts on that circle and shrinks by 0.98 before each of 12 plots, so
                    // dots run from radius about 31.4 in to about 25.1 (32·0.98¹²). Alpha rises
                    // from 0 to 1 at h 6 and falls back to 1/6 at h 11, and each dot is mirrored
                    // below the centre.
                    for (int h = 0; h < 12; h++)
                    {


                        TM *= 0.98f;


                        float Alpha;

                        if (h <= 6) Alpha = (float)h / 6; else Alpha = (float)(12 - h) / 6;

                        C[(int)TM.X + size / 2 + ((int)TM.Y + size / 2) * T.Width] = new Color(Green.R / 255f, Green.G / 255f, Green.B / 255f, Alpha);
                        C[(int)TM.X + size / 2 + ((int)(-TM.Y) + size / 2) * T.Width] = new Color(Green.R / 255f, Green.G / 255f, Green.B / 255f, Alpha);

                    }


                    // Half the side of a square inscribed in the ring's inner radius: for size 64,
                    // about 0.707·25 ≈ 17, so the red shape spans columns 15 to 48.
                    int TimeStopRectLength = (int)(Math.Cos(Math.PI / 4) * TM.Length());


                    if (x >= size / 2 - TimeStopRectLength && x < size / 2 + TimeStopRectLength)
                    {


                        //sine wave
                        if ((int)x == size / 2 - TimeStopRectLength)
                        {
                            //the start wave-shape time stop line

                            for (int j = 0; j < TimeStopRectLength * 2; j++)
                            {
                                // The index is column + row·width, so this loop puts Y in the
                                // column slot and draws the left and right sides in one pass. Each
                                // side bows inward by TimeStopRectLength/2 (8.5) at its middle; at
                                // j 17, High is 40 and Low is 23.
                                Y.High = (int)(size / 2 + TimeStopRectLength - (float)(Math.Sin(((float)j / (float)(TimeStopRectLength * 2) * Math.PI))) * TimeStopRectLength / 2);
                                Y.Low = (int)(size / 2 - TimeStopRectLength + (float)(Math.Sin(((float)j / (float)(TimeStopRectLength * 2) * Math.PI))) * TimeStopRectLength / 2);

                                C[(int)Y.High + (j + size / 2 - TimeStopRectLength) * T.Width] = Red;
                                C[(int)Y.Low + (j + size / 2 - TimeStopRectLength) * T.Width] = Red;

                                C[(int)Y.High + 1 + (j + size / 2 - TimeStopRectLength) * T.Width] = new Color(Red.R / 255f, Red.G / 255f, Red.B / 255f, 0.5f);
                                C[(int)Y.Low - 1 + (j + size / 2 - TimeStopRectLength) * T.Width] = new Color(Red.R / 255f, Red.G / 255f, Red.B / 255f, 0.5f);
                                C[(int)Y.High - 1 + (j + size / 2 - TimeStopRectLength) * T.Width] = new Color(Red.R / 255f, Red.G / 255f, Red.B / 255f, 0.5f);
                                C[(int)Y.Low + 1 + (j + size / 2 - TimeStopRectLength) * T.Width] = new Color(Red.R / 255f, Red.G / 255f, Red.B / 255f, 0.5f);
                            }

                        }
                        else
                        {
                            //the regular shape


                            Y.High = (int)(size / 2 + TimeStopRectLength - (float)(Math.Sin(((x - (size / 2 - TimeStopRectLength)) / (TimeStopRectLength * 2)) * Math.PI)) * TimeStopRectLength / 2);
                            // The same curve taken over column x gives the top and bottom sides,
                            // so all four sides of the square bow inward.
                            Y.Low = (int)(size / 2 - TimeStopRectLength + (float)(Math.Sin(((x - (size / 2 - TimeStopRectLength)) / (TimeStopRectLength * 2)) * Math.PI)) * TimeStopRectLength / 2);
                            // Each side gets a full red pixel, with half-alpha red on the pixels
                            // either side of it across the line.
                            C[(int)x + (int)Y.High * T.Width] = Red;
                            C[(int)x + (int)Y.Low * T.Width] = Red;

                            C[(int)x + ((int)Y.High + 1) * T.Width] = new Color(Red.R / 255f, Red.G / 255f, Red.B / 255f, 0.5f);
                            C[(int)x + ((int)Y.Low - 1) * T.Width] = new Color(Red.R / 255f, Red.G / 255f, Red.B / 255f, 0.5f);
                            C[(int)x + ((int)Y.High - 1) * T.Width] = new Color(Red.R / 255f, Red.G / 255f, Red.B / 255f, 0.5f);
                            C[(int)x + ((int)Y.Low + 1) * T.Width] = new Color(Red.R / 255f, Red.G / 255f, Red.B / 255f, 0.5f);


                            // Fills only columns more than size/10 (6 pixels) inside both ends of
                            // the span.
                            if (x - (size / 2 - TimeStopRectLength) > size / 10 && (size / 2 + TimeStopRectLength) - x > size / 10)
                            {
                                //these reds in between should fade into the center here

                                for (int j = (int)Y.Low + 2; C[(int)x + j * T.Width] == new Color(); j++)
                                {
                                    // Each walk moves away from its edge until it meets a pixel
                                    // that isn't all zero, so it stops at earlier paint. When x
                                    // revisits a column, that pixel is already set and the walk
                                    // ends at once.
                                    Vector2 M = new Vector2(x - size / 2, j - size / 2);
                                    // Alpha is 1 at the texture centre and reaches 0 at
                                    // TimeStopRectLength away.
                                    float b = 1 - (M.Length() / TimeStopRectLength);
                                    C[(int)x + j * T.Width] = new Color(Red.R / 255f, Red.G / 255f, Red.B / 255f, b);
                                }
                                for (int j = (int)Y.High - 2; C[(int)x + j * T.Width] == new Color(); j--)
                                {
                                    // If the upward walk already reached the top edge, this walk
                                    // stops at its first step.
                                    Vector2 M = new Vector2(x - size / 2, j - size / 2);
                                    float b = 1 - (M.Length() / TimeStopRectLength);
                                    C[(int)x + j * T.Width] = new Color(Red.R / 255f, Red.G / 255f, Red.B / 255f, b);
                                }
                            }
                        }





                    }
                }

                // The line's angle is 2π at frame 0 and drops by 2π/15 (24°) per frame, completing
                // a full turn over the cycle.
                float Inc = (1 - ((float)i / (float)Tex.Length)) * (float)Math.PI * 2;

                // h spans both sides of the centre, so the line is a full diameter. Only the four
                // neighbours of each point are painted, in half-alpha yellow. At frame 0, sin is 0
                // and cos is 1, giving a vertical line at column 32. This pass runs last, so it
                // overwrites the shape beneath.
                for (int h = (size / 2 - 1); h > -size / 2; h--)
                {
                    int X = (int)(Math.Sin(Inc) * (h)) + size / 2;
                    int Y = (int)(Math.Cos(Inc) * (h)) + size / 2 - 1;


                    C[X + 1 + Y * T.Width] = new Color(Yellow.R / 255f, Yellow.G / 255f, Yellow.B / 255f, 0.5f);
                    C[X - 1 + Y * T.Width] = new Color(Yellow.R / 255f, Yellow.G / 255f, Yellow.B / 255f, 0.5f);
                    C[X + (Y + 1) * T.Width] = new Color(Yellow.R / 255f, Yellow.G / 255f, Yellow.B / 255f, 0.5f);
                    C[X + (Y - 1) * T.Width] = new Color(Yellow.R / 255f, Yellow.G / 255f, Yellow.B / 255f, 0.5f);

                }


                // C starts as all-zero Colors, so pixels that were never painted stay fully
                // transparent.
                T.SetData(C);


                Tex[i] = T;
            }


            return Tex;
        }


    }
}
