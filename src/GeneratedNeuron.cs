/*
 * Builds a shared set of 30 procedurally drawn cell frames, each a round body with eight arms, and
 * moves and draws one cell that picks its frame from its current speed. The frames are built into
 * a static array by the first instance constructed, in that instance's FillColor, and later
 * instances reuse them. Each Update either applies Acceleration or a constant drag, then moves
 * Position by Velocity plus a one-update MagneticVelocity push and spins the sprite in proportion
 * to speed. Draw shows the frame that the Texture getter selects, centred and rotated about
 * Position.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Amoeba
{
    class GeneratedNeuron
    {
        public float Scale;

        public Vector2 Acceleration;
        /// <summary>
        /// Only the drag in Update reads this here, as AccelConstant / 3 per update; Acceleration
        /// itself is added as given.
        /// </summary>
        public float AccelConstant = 0.4f;
        /// <summary>
        /// Speed cap applied by the Velocity setter, and the divisor that turns speed into a frame
        /// index and a spin rate.
        /// </summary>
        public float MaxVeloc = 16;

        public Vector2 Position;
        /// <summary>
        /// A push that is added to Position for one Update and then cleared, so it must be set
        /// again before each Update and never builds up in Velocity.
        /// </summary>
        public Vector2 MagneticVelocity;

        /// <summary>
        /// Position is the rectangle's corner, but Draw uses the texture centre as the origin, so
        /// the sprite lands centred on Position; the size is the 64-pixel frame times Scale, which
        /// gives 32 pixels at the default 0.5.
        /// </summary>
        public Rectangle Rect
        {
            get
            {
                return new Rectangle((int)Position.X, (int)Position.Y, (int)(Texture.Width * Scale), (int)(Texture.Height * Scale));
            }
        }

        Vector2 velocity;
        public Vector2 Velocity
        {
            set
            {
                velocity = value;
                // Speeds of MaxVeloc and above are scaled to just under it: with MaxVeloc 16 and
                // speed 20 the factor is 16/20 - 0.1 = 0.7, giving 14.
                if (velocity.Length() >= MaxVeloc)
                    velocity *= MaxVeloc / velocity.Length() - 0.1f;
            }
            get
            {
                return velocity;
            }
        }

        public float Rotation;

        public Texture2D Texture
        {
            get
            {
                // Frame index is speed as a fraction of MaxVeloc times the 30 frames: speed 8 with
                // MaxVeloc 16 gives frame 15, and speed 0 gives frame 0, which has the longest and
                // straightest arms.
                while (true)
                {
                    try
                    {
                        return Animations[(int)(Velocity.Length() / MaxVeloc * Animations.Length)];
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Static and filled once, so every instance shares the same 30 frames, drawn in the first
        /// instance's FillColor.
        /// </summary>
        private static Texture2D[] Animations;
        GraphicsDevice graphics;
        Random random;
        public Color FillColor;

        public GeneratedNeuron(GraphicsDevice graphics, int Seed, Color FillColor)
        {
            this.graphics = graphics;
            random = new Random(Seed);
            this.FillColor = FillColor;
            // Generate runs only for the first instance and draws on graphics and FillColor, so
            // both must be assigned above this line.
            if (Animations == null)
                Animations = Generate(64);
            // Frames are 64 pixels, so the cell is drawn at 32 by 32.
            Scale = 0.5f;
        }

        public void Update()
        {
            // A nonzero Acceleration goes through the Velocity setter, so its speed is capped;
            // drag applies only when no acceleration is given.
            if (Acceleration.Length() != 0)
                Velocity += Acceleration;
            else
            {
                Vector2 DragForce = -Velocity;
                // Normalizing keeps drag at a fixed AccelConstant / 3 (about 0.133) per update
                // whatever the speed, but never more than the speed, so the cell stops at zero;
                // at zero velocity it must not produce NaN.
                DragForce = OddsNEnds.NormalizeWithoutNA(DragForce);
                Velocity += DragForce * Math.Min(AccelConstant / 3, Velocity.Length());
            }

            Position += Velocity + MagneticVelocity;
            MagneticVelocity = Vector2.Zero;

            // Spin grows with speed: at half of MaxVeloc the sprite turns 0.1 radian per update.
            Rotation -= Velocity.Length() / MaxVeloc * 0.2f;
        }

        public void Draw(SpriteBatch sb, bool off)
        {
            // When off is true nothing is drawn. The white tint leaves the colours baked in by
            // Generate unchanged, and the centre origin makes the sprite turn about Position.
            if (!off)
                sb.Draw(Texture, Rect, null, Color.White, Rotation, new Vector2(Texture.Width / 2, Texture.Height / 2), SpriteEffects.None, 1);
        }

        /// <summary>
        /// With width 64, amt is 21 and the body radius amt / 2 is 10 (integer division), centred
        /// at pixel 32. Frame c shortens each arm by the factor sqrt(1 - c / 30) and bends it by an
        /// angle that grows with c and with distance along the arm. Later frames, which are shown
        /// at higher speed, therefore have shorter and more curled arms.
        /// </summary>
        public Texture2D[] Generate(int width)
        {
            Texture2D[] animations = new Texture2D[30];
            int amt = width / 3;

            for (int c = 0; c < animations.Length; c++)
            {
                Texture2D Neuron = new Texture2D(graphics, width, width);
                Color[] colors = new Color[Neuron.Width * Neuron.Height];

                // Sweeps x across the disc in steps of 0.1, so each integer column is visited
                // about ten times with slightly different High and Low values, the top and bottom
                // of the circle at x.
                for (float x = Neuron.Width / 2 - amt / 2; x < Neuron.Width / 2 + amt / 2; x += .1f)
                {
                    OddsNEnds.DualAnswer z;
                    z.High = (int)Math.Sqrt(Math.Pow(amt / 2, 2) - Math.Pow(x - Neuron.Width / 2, 2)) + Neuron.Width / 2;
                    z.Low = (int)(-Math.Sqrt(Math.Pow(amt / 2, 2) - Math.Pow(x - Neuron.Width / 2, 2))) + Neuron.Width / 2;
                    // Each outline pixel is fully opaque. Its four neighbours get half alpha only
                    // if nothing has been drawn there yet, so outline pixels painted earlier are
                    // never dimmed.
                    colors[(int)x + (int)z.High * Neuron.Width] = new Color(FillColor, 1f);
                    if (colors[(int)(x + 1) + (int)z.High * Neuron.Width].A == 0)
                        colors[(int)(x + 1) + (int)z.High * Neuron.Width] = new Color(FillColor, .5f);
                    if (colors[(int)(x - 1) + (int)z.High * Neuron.Width].A == 0)
                        colors[(int)(x - 1) + (int)z.High * Neuron.Width] = new Color(FillColor, .5f);
                    if (colors[(int)x + (int)(z.High + 1) * Neuron.Width].A == 0)
                        colors[(int)x + (int)(z.High + 1) * Neuron.Width] = new Color(FillColor, .5f);
                    if (colors[(int)x + (int)(z.High - 1) * Neuron.Width].A == 0)
                        colors[(int)x + (int)(z.High - 1) * Neuron.Width] = new Color(FillColor, .5f);

                    colors[(int)x + (int)z.Low * Neuron.Width] = new Color(FillColor, 1f);
                    if (colors[(int)(x + 1) + (int)z.Low * Neuron.Width].A == 0)
                        colors[(int)(x + 1) + (int)z.Low * Neuron.Width] = new Color(FillColor, .5f);
                    if (colors[(int)(x - 1) + (int)z.Low * Neuron.Width].A == 0)
                        colors[(int)(x - 1) + (int)z.Low * Neuron.Width] = new Color(FillColor, .5f);
                    if (colors[(int)x + (int)(z.Low + 1) * Neuron.Width].A == 0)
                        colors[(int)x + (int)(z.Low + 1) * Neuron.Width] = new Color(FillColor, .5f);
                    if (colors[(int)x + (int)(z.Low - 1) * Neuron.Width].A == 0)
                        colors[(int)x + (int)(z.Low - 1) * Neuron.Width] = new Color(FillColor, .5f);


                    // The interior runs from two rows inside the lower outline to two rows inside
                    // the upper one, with alpha 1 - distance / 10: opaque at the centre and 0.2 at
                    // 8 pixels out.
                    for (int y = (int)(z.Low + 2); y < z.High - 1; y++)
                    {
                        Vector2 Cal = new Vector2(x - Neuron.Width / 2, y - Neuron.Width / 2);
                        float strength = 1 - Math.Abs(Cal.Length() / (amt / 2));
                        colors[(int)x + y * Neuron.Width] = new Color(FillColor, strength);
                    }
                }

                // Arms are painted after the body and overwrite whatever is already there, without
                // the alpha checks that the outline uses.
                int numOfArms = 8;
                for (int d = 0; d < numOfArms; d++)
                {
                    for (int b = 0; b < amt - 2; b++)
                    {
                        // Point b of arm d sits at d / 8 of a turn plus the bend, at radius amt /
                        // 2 + b * sqrt(1 - c / 30). In frame 0 that radius runs from 10 to 28
                        // around centre 32, so x spans 4 to 60 and the two-pixel brush reaches 2
                        // to 62, inside the 64-pixel texture.
                        int currentX = (int)(Math.Cos((float)d / (float)numOfArms * Math.PI * 2 + (float)c / (float)animations.Length * ((float)b / (float)amt) * (1.4f / numOfArms * Math.PI * 2)) * ((amt/2) + b * Math.Sqrt(1 - (float)c / (float)animations.Length)) + Neuron.Width / 2);
                        int currentY = (int)(Math.Sin((float)d / (float)numOfArms * Math.PI * 2 + (float)c / (float)animations.Length * ((float)b / (float)amt) * (1.4f / numOfArms * Math.PI * 2)) * ((amt / 2) + b * Math.Sqrt(1 - (float)c / (float)animations.Length)) + Neuron.Width / 2);
                        // A plus-shaped brush: FillColor as given at the point, alpha 0.7 one
                        // pixel away and 0.3 two pixels away along each axis.
                        colors[currentX + currentY * Neuron.Width] = FillColor;
                        colors[currentX + 1 + currentY * Neuron.Width] = new Color(FillColor, .7f);
                        colors[currentX + -1 + currentY * Neuron.Width] = new Color(FillColor, .7f);
                        colors[currentX + 2 + currentY * Neuron.Width] = new Color(FillColor, .3f);
                        colors[currentX + -2 + currentY * Neuron.Width] = new Color(FillColor, .3f);

                        colors[currentX + (currentY + 1) * Neuron.Width] = new Color(FillColor, .7f);
                        colors[currentX + (currentY - 1) * Neuron.Width] = new Color(FillColor, .7f);
                        colors[currentX + (currentY + 2) * Neuron.Width] = new Color(FillColor, .3f);
                        colors[currentX + (currentY - 2) * Neuron.Width] = new Color(FillColor, .3f);
                    }
                }

                Neuron.SetData<Color>(colors);
                animations[c] = Neuron;
            }
            return animations;
        }
    }
}
