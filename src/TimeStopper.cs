/*
 * Moves, spins and animates a time-stopper game object whose 15 frames are loaded from content
 * once into a static array shared by every instance. Update drifts the object unless time is
 * stopped, and while shrinking it halves the scale and returns true once it is small enough. It
 * steps the frame only when the object is not Frozen, time is running and gameMenu is not Paused.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Amoeba
{
    class TimeStopper : GameObject
    {
        /// <summary>
        /// Index into Animation, wrapped back to 0 after the last frame.
        /// </summary>
        protected int Frame;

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
                return Animation[Frame];
            }
        }

        ContentManager Content;

        public TimeStopper(GraphicsDevice graphics, int Seed, ContentManager Content)
        {
            // Content must be stored before GenerateTimeStopper runs, because that method loads
            // through this field.
            this.Content = Content;
            Scale = .5f;
            this.graphics = graphics;
            random = new Random(Seed);
            // The spin direction comes from the seeded Random, so equal seeds give equal spin.
            forward = random.Next(0, 2) == 0;
            if (Animation == null)
            {
                Animation = new Texture2D[30];
                // The loaded array holds 15 frames, and Update wraps Frame by its length.
                Animation = GenerateTimeStopper(64);
            }
        }

        public bool Update(bool TimeStopping)
        {
            if (!TimeStopping)
            {
                Position += Velocity;
                Velocity *= .9f;

                if (forward)
                    Rotation += .006f;
                else
                    Rotation -= .006f;
            }
            if (shrinking)
            {
                // From the starting Scale of 0.5, the first shrinking call gives 0.25 and the
                // second gives 0.125 and returns true, before the frame advances.
                Scale *= .5f;
                if (Scale < .2f)
                    return true;
            }
            if (!Frozen && !TimeStopping && Animations.gameMenu != GameMenu.Paused)
            {
                Frame++;
                if (Frame >= Animation.Length)
                    Frame = 0;
            }
            return false;
        }

        public void Draw(SpriteBatch sb, Vector2 Offset)
        {
            sb.Draw(Texture, new Rectangle((int)(Position.X - Offset.X), (int)(Position.Y - Offset.Y), (int)(Texture.Width * Scale), (int)(Texture.Height * Scale)), null, Color.White, Rotation, new Vector2(Texture.Width / 2, Texture.Height / 2), SpriteEffects.None, 0);
        }

        public Texture2D[] GenerateTimeStopper(int size)
        {
            Texture2D[] Stopper = new Texture2D[15];
            for (int x = 0; x < Stopper.Length; x++)
                Stopper[x] = Content.Load<Texture2D>("Viral\\TimeStopper\\TimeStopper" + x.ToString());
            return Stopper;
        }
    }
}
