/*
 * Moves a 20-frame animated mine, loaded from content, in a straight line and reports when its
 * shrink-out has finished. The constructor fills the shared static Animation once through
 * GenerateFlashMine. That call needs Content and graphics assigned first. Update advances
 * Position, halves Scale while shrinking and steps Frame. Texture, CollideRect and Draw all read
 * the current frame.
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
    class FlashMine : GameObject
    {
        public Rectangle CollideRect
        {
            get
            {
                // The box takes Position as its top-left corner and the current frame's size times
                // Scale as its size, while Draw places the texture centre at Position.
                return new Rectangle((int)Position.X, (int)Position.Y, (int)(Texture.Width * Scale), (int)(Texture.Height * Scale));
            }
        }

        protected int Frame;
        public static Texture2D[] Animation;
        public Texture2D Texture
        {
            get
            {
                while (true)
                {
                    try
                    {
                        return Animation[Frame];
                    }
                    catch { }
                }
            }
        }
        public static Texture2D WhiteFlash;

        int Speed = 7;
        private ContentManager Content;
        public FlashMine(GraphicsDevice graphics, int Seed, bool Up, ContentManager Content)
        {
            this.Content = Content;

            Scale = 0.5f;
            this.graphics = graphics;
            random = new Random(Seed);
            forward = random.Next(0, 2) == 1;
            if(Animation == null)
                Animation = GenerateFlashMine(64);

            // Rotation is in radians: 3.4906585 is 200 degrees and 2.792527 is 160 degrees.
            if (!Up) Rotation = 3.4906585f;
            else Rotation = 2.792527f;
            // Subtracting PI turns the angle half a circle, so 200 degrees becomes 20 degrees and
            // Velocity is about (6.58, 2.39) per update at Speed 7; Up gives -20 degrees, about
            // (6.58, -2.39).
            Velocity = new Vector2((float)Math.Cos(Rotation - Math.PI) * Speed, (float)Math.Sin(Rotation - Math.PI) * Speed);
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
                // From 0.5, halving gives 0.25 and then 0.125, so the second shrinking update
                // returns true.
                if (Scale < 0.2f) return true;
            }

            if ((!Frozen && !TimeStopping) && Animations.gameMenu != GameMenu.Paused)
            {
                Frame++;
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

        public Texture2D[] GenerateFlashMine(int size)
        {
            // WhiteFlash is a static 1x1 white texture created alongside the frames.
            WhiteFlash = new Texture2D(graphics, 1, 1);
            Color[] flash = new Color[1];
            flash[0] = Color.White;
            WhiteFlash.SetData(flash);

            Texture2D[] output = new Texture2D[20];
            for (int i = 0; i < output.Length; i++)
            {
                output[i] = Content.Load<Texture2D>("Viral\\FlashMine\\FlashMine" + i);
            }

            return output;
        }
    }
}
