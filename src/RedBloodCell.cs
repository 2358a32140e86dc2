/*
 * Moves, spins and draws a red blood cell game object, using one texture that is loaded from
 * content and shared by every instance. While time runs, Update drifts the cell with decaying
 * velocity and spins it. While shrinking, it halves the scale each call and returns true once the
 * cell is small enough. GenerateRedBloodCell paints a shaded disc procedurally.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Amoeba
{
    class RedBloodCell : GameObject
    {
        public static Texture2D Texture;

        public Rectangle CollideRect
        {
            get
            {
                return new Rectangle((int)Position.X, (int)Position.Y, (int)(Texture.Width * Scale), (int)(Texture.Height * Scale));
            }
        }

        public RedBloodCell(GraphicsDevice graphics, int Seed, ContentManager Content)
        {
            random = new Random(Seed);
            this.graphics = graphics;
            if (Texture == null)
                Texture = Content.Load<Texture2D>("Viral\\RBC");
            GenerateRedBloodCell(25);
            // A coin flip from the seeded Random picks the spin direction, so equal seeds give
            // equal spin.
            forward = random.Next(0, 2) == 1;
        }

        public bool Update(bool TimeStopping)
        {
            if (!TimeStopping)
            {
                Position += Velocity;
                // Velocity decays by 10% per update while time runs: 10, then 9, then 8.1.
                Velocity *= .9f;

                if (forward)
                    Rotation += .01f;
                else
                    Rotation -= .01f;
            }
            // Shrinking continues even while time is stopped; from a scale of 1 it goes 0.5, 0.25,
            // 0.125, so the third call returns true.
            if (shrinking)
            {
                Scale *= .5f;
                if (Scale < .2f)
                    return true;
            }

            return false;
        }

        public void Draw(SpriteBatch sb, Vector2 Offset, bool paused)
        {
            // Offset is subtracted, so positions are drawn relative to it, and the centre origin
            // puts the sprite centred on that point and rotates it there.
            sb.Draw(Texture, new Rectangle((int)(Position.X - Offset.X), (int)(Position.Y - Offset.Y), (int)(Texture.Width * Scale), (int)(Texture.Height * Scale)), null, Color.White, Rotation, new Vector2(Texture.Width / 2, Texture.Height / 2), SpriteEffects.None, 0);
        }

        /// <summary>
        /// For size 25 the texture is 26 pixels square and the disc has radius 12 around pixel 12.
        /// Each column x is filled from the circle's top High down to its bottom Low. Pixels beyond
        /// radius 9 (size / 4 + size / 8 = 6 + 3) form the rim; the rest form the middle.
        /// </summary>
        public Texture2D GenerateRedBloodCell(int size)
        {
            Texture2D texture = new Texture2D(graphics, size + 1, size + 1);
            Color[] colors = new Color[texture.Width * texture.Height];

            Color color = new Color(256f, 0f, 0f, 256f);

            for (int x = 0; x < size; x++)
            {
                OddsNEnds.DualAnswer y;
                y.High = (int)(Math.Sqrt(Math.Pow(size / 2, 2) - Math.Pow(x - size / 2, 2)) + size / 2);
                y.Low = (int)(-Math.Sqrt(Math.Pow(size / 2, 2) - Math.Pow(x - size / 2, 2)) + size / 2);

                for (int z = (int)y.High; z >= y.Low; z--)
                {
                    Vector2 Cal = new Vector2(x - size / 2, z - size / 2);
                    float dist = Cal.Length();
                    if (dist > size / 4 + size / 8)
                    {
                        float shade;
                        // cos(a - π/2) equals sin(a), so for size 25 this is sin((12 - dist / 6)
                        // π): 1 at radius 9, about 0.71 at 10.5 and 0 at 12, floored at 0.18. Red
                        // scales with the shade, and alpha is twice the shade.
                        shade = (float)Math.Cos((size / 2 - dist / (size / 4)) * Math.PI - Math.PI / 2);
                        if (shade < .18f)
                            shade = .18f;
                        colors[x + z * texture.Width] = new Color(color.R / 256f * shade, color.G / 256f, color.B / 256f, shade * 2);
                    }
                    else
                    {
                        float shade;
                        // The middle shade rises from 0 at the centre to 1 at radius 9 (about 0.71
                        // at 4.5) and is floored at 0.2, so the opaque centre is a darker red than
                        // the inner edge of the rim.
                        shade = (float)Math.Sin(dist / (size / 4 + size / 8) * Math.PI / 2);
                        if (shade < .2f)
                            shade = .2f; 
                        colors[x + z * texture.Width] = new Color(color.R / 256f * shade, color.G / 256f, color.B / 256f);
                    }
                }
            }
            texture.SetData<Color>(colors);
            return texture;
        }
    }
}
