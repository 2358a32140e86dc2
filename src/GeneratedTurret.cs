/*
 * Pixel3D is a value-type float triple with component-wise arithmetic against a scalar or another
 * Pixel3D. GeneratedTurret builds a ring base and a V-shaped shaft texture procedurally; both are
 * static, built by the first instance with its own FillColor and seed. Each Update may create a
 * PoisonCircle held at the shaft's tip, adds heat for every circle created, and cools down. Shoot
 * launches the held circle and starts a short reload wait. Draw renders the held circle, then the
 * fixed base and the rotated shaft, both centred on Position.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using static Amoeba.OddsNEnds;

namespace Amoeba
{
    struct Pixel3D
    {
        /// <summary>
        /// The operand arrives as a copy, so changing d leaves the caller's value untouched.
        /// Brightness, R, G and B pass through from the left operand in every operator.
        /// </summary>
        public static Pixel3D operator *(Pixel3D d, float m)
        {
            d.x *= m;
            d.y *= m;
            d.z *= m;

            return d;
        }
        public static Pixel3D operator /(Pixel3D d, float m)
        {
            d.x /= m;
            d.y /= m;
            d.z /= m;

            return d;
        }
        public static Pixel3D operator +(Pixel3D d, float m)
        {
            d.x += m;
            d.y += m;
            d.z += m;

            return d;
        }
        public static Pixel3D operator -(Pixel3D d, float m)
        {
            d.x -= m;
            d.y -= m;
            d.z -= m;

            return d;
        }

        /// <summary>
        /// Only x, y and z combine. The colour and brightness fields of the result come from d
        /// alone.
        /// </summary>
        public static Pixel3D operator -(Pixel3D d, Pixel3D m)
        {
            d.x -= m.x;
            d.y -= m.y;
            d.z -= m.z;

            return d;
        }
        public static Pixel3D operator +(Pixel3D d, Pixel3D m)
        {
            d.x += m.x;
            d.y += m.y;
            d.z += m.z;

            return d;
        }
        public float x, y, z;
        public float Brightness;
        public float R, G, B;
    }
    class GeneratedTurret
    {
        public Vector2 Position;
        public Rectangle BaseRect
        {
            // The base and shaft are drawn with their texture centres as origin, so Position is
            // where both are centred, not their top-left corner.
            get { return new Rectangle((int)Position.X, (int)Position.Y, (int)(Base.Width * Scale), (int)(Base.Height * Scale)); }
        }
        public Rectangle ShaftRect
        {
            get { return new Rectangle((int)Position.X, (int)Position.Y, (int)(Shaft.Width * Scale), (int)(Shaft.Height * Scale)); }
        }
        public float Rotation;
        public float Overheat;
        bool Overheated = false;
        System.Random random;
        float Scale = .25f;
        /// <summary>
        /// Static and built only when null, so every turret shares the textures coloured with the
        /// first turret's FillColor.
        /// </summary>
        static Texture2D Shaft, Base;
        GraphicsDevice graphics;
        Color FillColor;
        PoisonCircle p = null;
        int WaitFrame = 0;
        public GeneratedTurret(int Seed, GraphicsDevice graphics, Color FillColor)
        {
            this.FillColor = FillColor;
            random = new Random(Seed);
            this.graphics = graphics;
            if(Base == null)
            Base = GenerateBase(384);
            if (Shaft == null)
                Shaft = GenerateShaft(384);
        }
        public void Update(float TurretOverheatAmount)
        {
            // A new circle forms only when none is held, the reload wait has run out and the
            // turret is not overheated.
            if (p == null && WaitFrame <= 0 && !Overheated)
            {
                p = new PoisonCircle();
                DualAnswer bounds = Animations.SizeBounds;
                // The shared size bounds are narrowed to 4–12 just for this Generate call and then
                // put back, so other generation keeps its own range.
                Animations.SizeBounds = new DualAnswer(4, 12);
                p.Generate(random, Vector2.Zero, graphics);
                Animations.SizeBounds = bounds;
                // Each circle adds 15 heat. For example, a threshold of 60 locks the turret after
                // the fourth circle unless cooling has kept it under.
                Overheat += 15;
                if (Overheat >= TurretOverheatAmount)
                    Overheated = true;
            }
            // The held circle sits at distance Scale times the absolute value of (Base.Height/2 +
            // Shaft.Height/2)/2 − circle height − 12, in direction (sin(−Rotation),
            // cos(−Rotation)) subtracted from Position. With 384 and 768 textures and a 20-pixel
            // circle, that is 0.25 × 256 = 64 pixels; at Rotation 0 the circle sits straight above
            // Position.
            if (p != null)
                p.Position = Position - new Vector2((float)Math.Sin(-Rotation) * Scale * new Vector2(0, (Base.Height / 2 + Shaft.Height / 2) / 2 - p.Texture.Height - 12).Length(), (float)Math.Cos(-Rotation) * Scale * new Vector2(0, (Base.Height / 2 + Shaft.Height / 2) / 2 - p.Texture.Height - 12).Length());
            if (WaitFrame > 0)
                WaitFrame--;
            if (!Overheated)
            {
                // Normal cooling takes 1 heat per Update, so at 15 per circle, firing every frame
                // still heats up.
                if (Overheat > 0)
                {
                    Overheat--;
                    if (Overheat <= 0)
                    {
                        Overheat = 0;
                        Overheated = false;
                    }
                }
            }
            else
            {
                // While locked, heat falls by 2.5% of the threshold per Update, so a threshold of
                // 100 clears in 40 calls from full, however high the threshold is.
                Overheat-=.025f*TurretOverheatAmount;
                if (Overheat <= 0)
                {
                    Overheat = 0;
                    Overheated = false;
                }
            }
        }
        public bool Shoot(out PoisonCircle pCirc, float Power)
        {
            if (p != null)
            {
                // The velocity follows the offset from the turret centre out to the circle, passed
                // through NormalizeWithoutNA and scaled by Power, so the shot leaves along the
                // shaft.
                p.velocity = OddsNEnds.NormalizeWithoutNA(p.Position - Position) * Power;
                pCirc = p;
                p = null;
                // Five Update calls must pass before Update makes the next circle.
                WaitFrame = 5;
                return true;
            }
            pCirc = null;
            p = null;
            return false;
        }
        public void Draw(SpriteBatch sb)
        {
            if (p != null)
                p.Draw(sb, Vector2.Zero);
            // The base is never rotated; only the shaft below uses Rotation.
            sb.Draw(Base, BaseRect, null, Color.White, 0, new Vector2(Base.Width / 2, Base.Height / 2), SpriteEffects.None, 1);
            sb.Draw(Shaft, ShaftRect, null, Color.White, Rotation, new Vector2(Shaft.Width / 2, Shaft.Height / 2), SpriteEffects.None, 1);

        }
        public Texture2D GenerateShaft(int width)
        {
            Texture2D texture = new Texture2D(graphics, width, width*2);
            Color[] data = new Color[texture.Width * texture.Height];
            // The band is 2×Distance rows tall, and its centre line climbs 3 rows per column away
            // from the middle.
            int Distance = 32;
            int Slope = 3;
            // Starting and stopping Distance/Slope (10) columns from the edges limits the deepest
            // row. With width 384, x = 10 gives centre 578, so rows reach 609, inside the 768-row
            // texture.
            for (int x = Distance / Slope; x < width - (Distance / Slope); x++)
            {
                int y = 0;
                if(x >= width/2)
                y = (x - (width / 2)) * Slope + Distance;
                else y = ((width / 2) - x) * Slope + Distance;
                for (int Y = y-Distance; Y < y+ Distance; Y++)
                {
                    // Opacity falls off linearly from 1 on the centre line to 1/32 at the band's
                    // edge.
                    data[x + Y * texture.Width] = new Color(FillColor, 1f-(float)Math.Abs((Y-y))/(float)(Distance));
                }
            }
            texture.SetData<Color>(data);
            return texture;
        }
        public Texture2D GenerateBase(int width)
        {
            Texture2D texture = new Texture2D(graphics, width, width);
            Color[] data = new Color[texture.Width * texture.Height];
            // generate circle
            int diameter = width - 48;
            float step = 0;
            for (float x = -diameter / 2; x < diameter / 2; x += step)
            {
                float y = (float)Math.Sqrt(Math.Pow(diameter / 2, 2) - Math.Pow(x, 2));
                // The step is about y/(2|x|): large near the middle, where the circle is flat, and
                // small near the sides, where it is steep. The tiny addends avoid dividing by zero
                // at x = 0 and a zero step.
                step = (float)Math.Sqrt(Math.Pow(diameter / 2, 2) - Math.Pow(x, 2)) / (2f * Math.Abs(x) + .000001f) + .00001f;

                // create normalized vector
                Vector2 DownwardVector = OddsNEnds.NormalizeWithoutNA(new Vector2(1f / step, step));

                if (x < 0)
                    DownwardVector.X *= -1;
                for (float gradient = -24; gradient < 24; gradient+=.01f)
                {
                    // Each sample writes the same band at +y and −y, filling the lower and upper
                    // halves at once. Opacity is 1 − sqrt(|g|/24): 1 on the circle and 0 at 24
                    // pixels out.
                    data[(int)(x + (DownwardVector.X * gradient)) + width / 2 + ((int)(y + (DownwardVector.Y * gradient)) + width / 2) * texture.Width] = new Color(FillColor, 1 - (float)Math.Sqrt(Math.Abs(gradient) / 24f));
                    data[(int)(x + (DownwardVector.X * gradient)) + width / 2 + ((int)(-(y + (DownwardVector.Y * gradient))) + width / 2) * texture.Width] = new Color(FillColor, 1 - (float)Math.Sqrt(Math.Abs(gradient) / 24f));
                }
                // The step is capped at 1 only after use, so the loop's increment never skips more
                // than one column.
                if (step > 1)
                    step = 1;
            }
            texture.SetData<Color>(data);
            return texture;
        }
    }
}
