/*
 * Animates a moving particle drawn as a yellow glowing core inside an expanding blue ring, using
 * 24 frames built once and shared by all instances. Update moves and spins the object from its
 * velocity and, while absorbing, fades it until it reports it is gone. Draw renders the current
 * frame centered on the position and advances the frame only while moving. A true time-stop flag
 * freezes movement, fading and animation together.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace Amoeba
{
    class ProtoElectron : NeuronObject
    {
        /// <summary>
        /// Static, so the frames are generated with the first instance's device and reused by later
        /// instances.
        /// </summary>
        static Texture2D[] Animation;
        public Rectangle Rect
        {
            get
            {
                // Size is the 96-pixel frame times Scale, so 48 by 48 at the default 0.5.
                return new Rectangle((int)Position.X, (int)Position.Y
                    , (int)(Texture.Width * Scale), (int)(Texture.Height * Scale));
            }
        }

        float Alpha = 1;
        public float Scale;

        GraphicsDevice graphics;
        private int Frame;
        private Random random;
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
                    catch { }
                }
                return ret;
            }
        }
        public float AccelConstant = 0.2f;
        public ProtoElectron(GraphicsDevice graphics, int Seed)
            : base()
        {
            this.graphics = graphics;
            random = new Random(Seed);
            if (Animation == null)
                Animation = Generate(96);
            Scale = 0.5f;
            MaxVeloc = 8;

        }


        public bool Update(bool TimeStopping)
        {
            if (!TimeStopping)
            {
                Position += Velocity;
                // Spin is proportional to speed: with MaxVeloc 8, a speed of 8 turns 0.1 radians
                // per call.
                Rotation -= Velocity.Length() / MaxVeloc * 0.1f;
                if (Absorbing)
                {
                    // Fades over about 30 updates and returns true once alpha reaches zero.
                    Alpha -= 1f / 30f;
                    if (Alpha <= 0)
                        return true;
                    return false;
                }
                return false;
            }
            return false;
        }
        public void Draw(SpriteBatch sb, bool TimeStopping)
        {
            // The origin is the frame's center, so the sprite is centered on Position rather than
            // hanging from it.
            sb.Draw(Texture, Rect, null, new Color(Color.White, Alpha), Rotation, new Vector2(Texture.Width / 2, Texture.Height / 2), SpriteEffects.None, 1f);
            if (!TimeStopping)
            {
                // The frame advances once per draw, not per update, and wraps after the 24th
                // frame.
                if (Velocity != Vector2.Zero)
                    Frame++;
                if (Frame == Animation.Length)
                    Frame = 0;
            }
        }

        public Texture2D[] Generate(int width)
        {
            Color YellowColor = new Color(1, 0.9f, 0);
            Color EdgeColor = new Color(0, 0.3f, 1);
            Texture2D[] Animation = new Texture2D[24];
            for (int z = 0; z < Animation.Length; z++)
            {
                Texture2D Tex = new Texture2D(graphics, width, width);
                Color[] colors = new Color[Tex.Width * Tex.Height];
                float y;
                // Ring radius grows with the square root of frame progress: 0 at frame 0, so
                // nothing is drawn, 24 at frame 6 and about 47 at frame 23. Meanwhile its alpha, 1
                // - z/24, fades.
                float R = width / 2 * (float)Math.Sqrt((float)z / (float)Animation.Length);
                // y steps in hundredths across the circle and serves as the column; High and Low
                // are the rows where that column meets the circle.
                for (y = -R; y < R; y += 0.01f)
                {
                    OddsNEnds.DualAnswer da;
                    da.High = (float)Math.Sqrt(Math.Pow(R, 2) - Math.Pow(y, 2)) + width / 2;
                    da.Low = -(float)Math.Sqrt(Math.Pow(R, 2) - Math.Pow(y, 2)) + width / 2;

                    float scale = 1 - (float)z / (float)Animation.Length;

                    colors[(int)(y + width / 2) + (int)da.Low * Tex.Width] = new Color(EdgeColor, scale);
                    OddsNEnds.ThickenBoarder(ref colors, (int)(y + width / 2), (int)da.Low, EdgeColor, Tex, scale / 2, 1);
                    colors[(int)(y + width / 2) + (int)da.High * Tex.Width] = new Color(EdgeColor, scale);
                    OddsNEnds.ThickenBoarder(ref colors, (int)(y + width / 2), (int)da.High, EdgeColor, Tex, scale / 2, 1);
                }
                // Core radius pulses as 16 + 8 * cos over the cycle: 24 at frame 0, 8 at frame 12,
                // and back toward 24 at the end.
                float OY = width / 6 + (width / 12 * (float)(Math.Cos(((float)z / (float)Animation.Length * 2) * Math.PI)));
                for (y = -OY; y < OY; y += 0.01f)
                {
                    OddsNEnds.DualAnswer da;
                    da.High = (float)Math.Sqrt(Math.Pow(OY, 2) - Math.Pow(y, 2)) + width / 2;
                    da.Low = -(float)Math.Sqrt(Math.Pow(OY, 2) - Math.Pow(y, 2)) + width / 2;
                    for (int y2 = (int)da.Low + 2; y2 < (int)da.High - 1; y2++)
                    {
                        // The fill fades from full alpha at the center to 0 at the core's rim, and
                        // the rim itself is drawn opaque below.
                        float scale = 1 - new Vector2(y, y2 - width / 2).Length() / OY;
                        colors[(int)(y + width / 2) + y2 * Tex.Width] = new Color(YellowColor, scale);
                    }
                    colors[(int)(y + width / 2) + (int)da.Low * Tex.Width] = YellowColor;
                    OddsNEnds.ThickenBoarder(ref colors, (int)(y + width / 2), (int)da.Low, YellowColor, Tex, 1f / 2, 1);
                    colors[(int)(y + width / 2) + (int)da.High * Tex.Width] = YellowColor;
                    OddsNEnds.ThickenBoarder(ref colors, (int)(y + width / 2), (int)da.High, YellowColor, Tex, 1f / 2, 1);
                }
                Tex.SetData(colors);
                Animation[z] = Tex;
            }
            return Animation;
        }

    }
}
