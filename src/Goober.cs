/*
 * Builds one shared set of 20 procedurally drawn sprite frames the first time a Goober is
 * constructed, then moves, turns, fades and animates each instance with that set. Update moves
 * Position by Velocity and sets Rotation from Velocity. While Absorbing is set, Update also lowers
 * the alpha and returns true once it reaches zero. Draw renders the current frame about its centre
 * and then steps the frame, unless time is stopping. Generate creates its textures on the graphics
 * field, so the constructor stores the device before building the frames.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Amoeba
{
    class Goober : NeuronObject
    {
        /// <summary>
        /// Rect multiplies the frame size by this; the constructor sets 0.5, so a 64-pixel frame
        /// covers 32 by 32.
        /// </summary>
        public float Scale; //draw size scalar

        /// <summary>
        /// Draw advances this index into Animation and resets it to 0 when it reaches
        /// Animation.Length, so it cycles from 0 to 19.
        /// </summary>
        private int Frame;
        /// <summary>
        /// Static, so every Goober shares one set of frames: the first constructor call builds it,
        /// and later instances reuse it.
        /// </summary>
        private static Texture2D[] Animation; //collection of sprites

        private GraphicsDevice graphics;
        private Random random;

        public bool Centered;

        /// <summary>
        /// The top-left corner is Position truncated to whole pixels, and the size is the current
        /// frame's size times Scale.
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

       
        public Goober(GraphicsDevice graphics, int Seed)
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

                // Adds a quarter turn (PiOver2) to the angle that OddsNEnds.ATan returns for
                // Velocity.
                Rotation = OddsNEnds.ATan(Velocity) + MathHelper.PiOver2;

                if (Absorbing)
                {
                    // Lowers alpha by 1/30 per update, so a Goober starting at full alpha reaches
                    // 0 after about 30 updates.
                    Alpha -= 0.033333333333333333333f;

                    if (Alpha <= 0) return true;
                }

                
                return false;
            }
            else return false;
        }


        public void Draw(SpriteBatch sb, bool TimeStopping)
        {

            // The origin is the texture centre (32, 32 for a 64-pixel frame), so rotation pivots
            // there. The frame steps only after drawing, so a new Goober first shows frame 0.
            sb.Draw(Texture, Rect, null, new Color(Color.White, Alpha), Rotation, new Vector2(Texture.Width / 2, Texture.Height / 2), SpriteEffects.None, 1);

            if (TimeStopping == false)
            {
                Frame++;

                if (Frame == Animation.Length) Frame = 0;
            }

        }


        /// <summary>
        /// Builds 20 square frames of width pixels. Frame i bends the body by sin(i/20·2π), so the
        /// last frame leads smoothly back to the first.
        /// </summary>
        public Texture2D[] Generate(int width)
        {
            Color Pink = new Color(1f, 0f, 1f);
            Color Yellow = new Color(1f, 1f, 0f);

            Texture2D[] Tex = new Texture2D[20];

            for (int i = 0; i < Tex.Length; i++)
            {
                Texture2D Tx = new Texture2D(graphics, width, width);

                Color[] Cx = new Color[Tx.Width * Tx.Height];

                //the gooberz
                for (float x = 0; x < width; x += 0.5f)
                {
                    OddsNEnds.DualAnswer Yy;

                    // The outline is an envelope sqrt(x/w)·(w/2)·(1−x/w) mirrored about the middle
                    // row, plus a bend (x/w)²·sin(phase)·w/2 that is zero at the left edge and
                    // largest at the right. For width 64, x 16 and phase π/2, the envelope is 12
                    // and the bend 2, so High is 46 and Low is 22.
                    Yy.High = (float)(Math.Sqrt(x / width) * (width / 2)) * (1 - (x / width)) + (float)Math.Pow((x / width), 2) * (float)Math.Sin(((float)i / (float)Tex.Length * 2 * Math.PI)) * width / 2 + Tx.Height / 2;
                    Yy.Low = (float)-(Math.Sqrt(x / width) * (width / 2)) * (1 - (x / width)) + (float)Math.Pow((x / width), 2) * (float)Math.Sin(((float)i / (float)Tex.Length * 2 * Math.PI)) * width / 2 + Tx.Height / 2;

                    // Each outline pixel is full pink with half-alpha pink on its four neighbours.
                    // Because x steps by 0.5, each column is visited twice.
                    Cx[(int)x + (int)Yy.High * Tx.Width] = Pink;
                    if (x > 1) Cx[(int)x - 1 + (int)Yy.High * Tx.Width] = new Color(Pink, 0.5f);
                    if (x < Tx.Width - 1) Cx[(int)x + 1 + (int)Yy.High * Tx.Width] = new Color(Pink, 0.5f);
                    if (Yy.High < Tx.Width - 1) Cx[(int)x + (int)(Yy.High + 1) * Tx.Width] = new Color(Pink, 0.5f);
                    if (Yy.High > 1) Cx[(int)x + (int)(Yy.High - 1) * Tx.Width] = new Color(Pink, 0.5f);

                    Cx[(int)x + (int)Yy.Low * Tx.Width] = Pink;
                    if (x > 1) Cx[(int)x - 1 + (int)Yy.Low * Tx.Width] = new Color(Pink, 0.5f);
                    if (x < Tx.Width - 1) Cx[(int)x + 1 + (int)Yy.Low * Tx.Width] = new Color(Pink, 0.5f);
                    if (Yy.Low < Tx.Width - 1) Cx[(int)x + (int)(Yy.Low + 1) * Tx.Width] = new Color(Pink, 0.5f);
                    if (Yy.Low > 1) Cx[(int)x + (int)(Yy.Low - 1) * Tx.Width] = new Color(Pink, 0.5f);


                    // Fills between the outlines with pink whose alpha falls with distance from
                    // the bent midpoint: 1.1 at the middle, and 0.1 at w/2 away.
                    for (int h = (int)Yy.Low + 1; h < (int)Yy.High; h++)
                    {
                        Vector2 VecPoint = new Vector2(x - width / 2, h - width / 2 - ((float)Math.Pow((x / width), 2) * (float)Math.Sin(((float)i / (float)Tex.Length * 2 * Math.PI)) * width / 2));
                        float Alpha = 1 - (VecPoint.Length() / (width / 2)) + 0.1f;

                        Cx[(int)x + h * Tx.Width] = new Color(Pink, Alpha);
                    }
                }

                //the slime
                for (float x = -width / 5; x < width / 5; x += 0.5f)
                {
                    OddsNEnds.DualAnswer Yy;

                    Yy.High = (int)(Math.Sqrt(Math.Pow(width / 5, 2) - Math.Pow(x, 2))) + (float)Math.Pow(((float)(width / 3) / (float)width), 2) * (float)Math.Sin(((float)i / (float)Tex.Length * 2 * Math.PI)) * width / 2 + Tx.Height / 2;
                    Yy.Low = -(int)(Math.Sqrt(Math.Pow(width / 5, 2) - Math.Pow(x, 2))) + (float)Math.Pow(((float)(width / 3) / (float)width), 2) * (float)Math.Sin(((float)i / (float)Tex.Length * 2 * Math.PI)) * width / 2 + Tx.Height / 2;

                    for (int h = (int)Yy.Low; h <= (int)Yy.High; h++)
                    {
                        Vector2 VecPoint = new Vector2(x, h - ((Yy.High + Yy.Low) / 2));
                        // Lerp is the distance from the disc centre divided by the radius: 0 gives
                        // yellow, and 1 gives pink.
                        float Lerp = VecPoint.Length() / (width / 5);
                        // Alpha comes from the pixel already there, so the disc shows only where
                        // the body pass painted and stays transparent elsewhere.
                        Cx[(int)(x + width / 3) + h * Tx.Width] = new Color(((Pink.R * Lerp + Yellow.R * (1 - Lerp))) / 255, ((Pink.G * Lerp + Yellow.G * (1 - Lerp))) / 255, ((Pink.B * Lerp + Yellow.B * (1 - Lerp))) / 255, Cx[(int)(x + width / 3) + h * Tx.Width].A / 255f);
                    }
                }


                Tx.SetData<Color>(Cx);

                Tex[i] = Tx;

            }

            return Tex;
        }
     

        
    }
}
