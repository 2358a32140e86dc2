/*
 * Spinning sprite that drifts with decaying velocity, turns in a direction fixed by its seed, and
 * cycles a 20-frame texture sequence loaded once from content into a static array that every
 * instance shares. Update moves, rotates, shrinks and advances the frame, and returns true once
 * shrinking has made the sprite small enough to remove. Draw centers the scaled current frame on
 * Position minus the camera offset.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;

namespace Amoeba
{
    class FastTurn : GameObject
    {
        protected int Frame = 0;
        private ContentManager Content;
        /// <summary>
        /// Shared by all instances; the first constructor call fills it and later ones reuse it.
        /// </summary>
        public static Texture2D[] Animation;

        public Rectangle CollideRect
        {
            get { return new Rectangle((int)Position.X, (int)Position.Y, (int)(Texture.Width * Scale), (int)(Texture.Height * Scale)); }
        }

        public Texture2D Texture
        {
            get { return Animation[Frame]; }
        }

        public FastTurn(GraphicsDevice graphics, int Seed, ContentManager Content)
            : base()
        {
            this.Content = Content;
            Scale = .5f;
            this.graphics = graphics;

            random = new Random(Seed);
            forward = random.Next(0, 2) == 0;

            if (Animation == null)
            {
                Animation = new Texture2D[20];
                Animation = GenerateFastTurns(64);
            }
        }

        public bool Update(bool TimeStopping)
        {
            if (!TimeStopping)
            {
                Position += Velocity;
                // Speed drops by 10% per update, so a speed of 10 falls to about 3.5 after ten
                // updates.
                Velocity *= .9f;

                if (forward) Rotation += .006f; else Rotation -= .006f;
            }

            if (shrinking)
            {
                // From Scale .5 this gives .25, then .125, so removal is signalled on the second
                // shrinking update.
                Scale *= .5f;
                if (Scale < .2f) return true;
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
            sb.Draw(Texture, new Rectangle((int)(Position.X - Offset.X), (int)(Position.Y - Offset.Y), (int)(Texture.Width * Scale), (int)(Texture.Height * Scale)), null, Color.White, Rotation, new Vector2(Texture.Width / 2, Texture.Height / 2), SpriteEffects.None, 0);
        }

        public Texture2D[] GenerateFastTurns(int size)
        {
            Texture2D[] ret = new Texture2D[20];
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = Content.Load<Texture2D>("Viral\\FastTurns\\FastTurn" + i.ToString());
            }

            return ret;
        }
    }
}
