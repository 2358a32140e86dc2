/*
 * Draws and moves a glowing disc sprite whose scale pulses up and back down each time the sublevel
 * rises, and whose opacity follows an electro-strength ratio. The texture is built once in code
 * and shared by every instance. Update changes scale, position and rotation, while Draw renders
 * the sprite and advances the frame index; both leave motion and frame unchanged while time is
 * stopping.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Amoeba
{
    class CenterMass
    {
        public float Scale;
        /// <summary>
        /// Growing runs the scale up to a peak; shrinking then brings it back down to the
        /// sublevel's base size.
        /// </summary>
        bool growing, shrinking;

        int Frame = 0;
        public Vector2 Position;
        Vector2 velocity;
        public Vector2 Velocity
        {
            get { return velocity; }
            // Over-length input is scaled by MaxVeloc/length minus .1, e.g. length 20 with
            // MaxVeloc 16 gives factor .7 and length 14.
            set
            {
                velocity = value;
                if (velocity.Length() > MaxVeloc) velocity *= MaxVeloc / velocity.Length() -.1f;
            }
        }
        public float Rotation;

        public Rectangle Rect { get { return new Rectangle((int)Position.X, (int)Position.Y, (int)(Texture.Width * Scale), (int)(Texture.Height * Scale)); } }

        public float AccelConstant = .1f;
        public float MaxVeloc = 16;

        /// <summary>
        /// Static, so it is filled by the first instance's device and reused by all later ones.
        /// </summary>
        static Texture2D[] Animation;

        public Texture2D Texture { get { while (true) { try { return Animation[Frame]; } catch { } } } }

        GraphicsDevice graphics;
        Random random;
        public CenterMass(GraphicsDevice graphics, int Seed)
        {
            this.graphics = graphics;
            random = new Random(Seed);
            if (Animation == null)
                Animation = Generate(128);
            Scale = .25f;
        }

        public void Update(float CurrentSubLevel, float SubLevels, bool TimeStopping)
        {
            // Base size is (CurrentSubLevel+1)/SubLevels*.75+.25, e.g. sublevel 1 of 4 gives .625;
            // the peak doubles the first term, giving 1.0.
            if (Scale < (CurrentSubLevel + 1) / SubLevels * .75f + .25f)
                growing = true;

            if (growing && Scale < (CurrentSubLevel + 1) / SubLevels * 2 * .75f + .25f)
            {
                Scale += .06f;
                if (Scale > (CurrentSubLevel + 1) / SubLevels * 2 * .75f + .25f)
                { growing = false; shrinking = true; }
            }
            else if (shrinking)
            {
                Scale -= .04f;
                if (Scale < (CurrentSubLevel + 1) / SubLevels * .75f + .25f)
                { Scale = (CurrentSubLevel + 1) / SubLevels * .75f + .25f; growing = false; }
            }

            if (!TimeStopping)
            {
                Position += Velocity;
                // At full speed the sprite turns .1 radians per update, and less in proportion to
                // speed.
                Rotation -= Velocity.Length() / MaxVeloc * .1f;
            }
        }
        public void Draw(SpriteBatch sb, float ElectroStrength, float MaxElectroStrength, bool TimeStopping)
        {
            // Alpha is the strength ratio plus .2, and the origin at the texture centre makes
            // rotation pivot there.
            sb.Draw(Texture, Rect, null, new Color(Color.White, ElectroStrength / MaxElectroStrength + .2f), Rotation, new Vector2(Texture.Width / 2, Texture.Height / 2), SpriteEffects.None, 1);
            if (!TimeStopping)
            {
                Frame++;
                // Generate builds a one-element array, so the frame index returns to 0 on every
                // draw.
                if (Frame == Animation.Length) Frame = 0;
            }
        }
        public Texture2D[] Generate(int width)
        {
            Color color = new Color(1, 1, 0.8f);
            Texture2D[] r = new Texture2D[1];
            //Frame1 effect !no animation! --Not animted!
            Texture2D edge = new Texture2D(graphics, width, width);
            Color[] Edge = new Color[edge.Width * edge.Height];
            // Each radius x sweeps columns from -x to x in .01 steps, plotting the upper and lower
            // circle rows sqrt(x²-y²) about the centre.
            for (int x = 1; x < width / 2; x++)
            {
                for (float y = -x; y < x; y += .01f)
                {
                    OddsNEnds.DualAnswer answer = new OddsNEnds.DualAnswer()
                    {
                        High = (int)(Math.Sqrt(Math.Pow(x,2)-Math.Pow(y,2))+width/2),
                        Low = (int)(-Math.Sqrt(Math.Pow(x, 2) - Math.Pow(y, 2)) + width / 2),
                    };
                    Vector2 center = new Vector2(y, answer.High - width / 2);
                    // Opacity falls with distance from the centre, e.g. width 128 at radius 32
                    // gives ((64-32)/64)² = .25.
                    float opacity = (float)Math.Pow(((width / 2 - center.Length()) / (width / 2)), 2);
                    if (opacity <= .001f) opacity = 1;
                    Edge[(int)y + width / 2 + (int)answer.High * width] = new Color(color, opacity);
                    Edge[(int)y + width / 2 + (int)answer.Low * width] = new Color(color, opacity);
                }
                edge.SetData(Edge);
                r[0] = edge;
            }
            return r;
        }
    }
}
