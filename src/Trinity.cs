/*
 * Loads one shared texture, spins it slowly in a direction chosen from the seed, and lets any
 * assigned velocity die away. Update moves by Velocity and then damps it by 0.9, so a push of 10
 * travels about 10 + 9 + 8.1 + … ≈ 100 pixels in total. It also halves Scale while shrinking and
 * returns true once Scale drops below 0.2. GenerateTrinity separately rasterises a three-petal
 * curve into a new texture, using the graphics device the constructor assigns.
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
    class Trinity : GameObject
    {
        public static Texture2D Texture;

        public Rectangle CollideRect
        {
            get
            {
                return new Rectangle((int)Position.X, (int)Position.Y, (int)(Texture.Width * Scale), (int)(Texture.Height * Scale));
            }
        }


        public Trinity(GraphicsDevice graphics, int Seed, ContentManager Content)
        {
            // From 0.5, shrinking gives 0.25 and then 0.125, so the second shrinking update
            // returns true.
            Scale = 0.5f;

            this.graphics = graphics;
            if (Texture == null)
                Texture = Content.Load<Texture2D>("Viral\\Trinity");
            random = new Random(Seed);
            forward = random.Next(0, 2) == 0;
        }

        public bool Update(bool TimeStopping)
        {
            if (!TimeStopping)
            {
                Position += Velocity;
                Velocity *= 0.9f;


                // 0.003 radians is about 0.17 degrees, so a full turn takes about 2094 unstopped
                // updates.
                if (forward) Rotation += 0.003f;
                else Rotation -= 0.003f;
            }

            if (shrinking)
            {
                Scale *= 0.5f;
                if (Scale < 0.2f) return true;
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

        public Texture2D GenerateTrinity(int size)
        {


            // forward can reach size / 2 + size / 2 = size, so the width is size + 1 to leave room
            // for that column.
            Texture2D closed = new Texture2D(graphics, size + 1, size);
            Color[] value = new Color[closed.Width * closed.Height];

            Color c;
            // Samples the rose curve r = cos(3θ) · size / 2 for θ in [0, π) in steps of 0.01,
            // which traces all three petals once. forward and up are the pixel column and row of
            // each sample.
            for (float angle = 0; angle < Math.PI; angle += 0.01f)
            {
                float offset = (float)Math.Cos(angle * 3) * (size / 2);
                int forward = (int)(Math.Cos(angle) * offset) + size / 2;
                int up = (int)(Math.Sin(angle) * offset) + size / 2;

                // The first half of the sweep is drawn in cyan, the second half in yellow.
                if (angle < Math.PI / 2)
                {
                    c = new Color(0, 255, 255, 255);
                    // Below π/6 the point's row offset from the centre is zero or positive, so the
                    // loop walks i.Y back to the centre row. Alpha goes from 0 at the curve to 1
                    // at the centre.
                    if (angle < Math.PI / 6)
                    {

                        for (Vector2 i = new Vector2(forward - size / 2, up - size / 2); i.Y >= 0; i.Y--)
                        {
                            float alpha = 1 - (i.Y - (float)0) / ((float)up - size / 2);

                            value[(int)(i.X + size / 2) + ((int)i.Y + size / 2) * closed.Width] = new Color((float)c.R / 255, (float)c.G / 255, (float)c.B / 255, alpha);
                        }

                    }
                    else
                    {
                        Vector2 i = new Vector2(forward - size / 2, up - size / 2);
                        // The denominator is sin(π/3), so Origin.X = 0.5 · i.Y / 0.866 ≈ i.Y · tan
                        // 30°. That is the point on the same row on a line through the centre; a
                        // row 10 below the centre gives 5.77.
                        Vector2 Origin = new Vector2((float)(Math.Sin(Math.PI / 6) * i.Y / Math.Sin(Math.PI - Math.PI / 6 - Math.PI / 2)), i.Y);

                        // Which way the horizontal fill runs depends on which side of that line
                        // the point lies. In both branches alpha rises from 0 at the curve to 1 at
                        // the line.
                        if (forward < Origin.X + size / 2)
                            for (int x = forward; x < Origin.X + size / 2; x++)
                            {
                                float alpha = Math.Abs(1 - (float)((x - size / 2) - Origin.X) / ((float)(forward - size / 2) - Origin.X));

                                value[x + up * closed.Width] = new Color((float)c.R / 255, (float)c.G / 255, (float)c.B / 255, alpha);
                            }
                        else
                            for (int x = forward; x >= Origin.X + size / 2; x--)
                            {
                                float alpha = Math.Abs(1 - ((float)Origin.X - (x - size / 2)) / ((float)Origin.X - (forward - size / 2)));


                                value[x + up * closed.Width] = new Color((float)c.R / 255, (float)c.G / 255, (float)c.B / 255, alpha);
                            }

                    }

                }
                else
                {
                    c = new Color(255, 255, 0, 255);

                    // Past 5π/6, cos(3θ) is negative while sin θ is positive, so the row offset is
                    // zero or negative and the loop counts i.Y up to the centre.
                    if (angle > Math.PI - Math.PI / 6)
                    {

                        for (Vector2 i = new Vector2(forward - size / 2, up - size / 2); i.Y <= 0; i.Y++)
                        {
                            float alpha = 1 - (i.Y - (float)0) / ((float)up - size / 2);

                            value[(int)(i.X + size / 2) + ((int)i.Y + size / 2) * closed.Width] = new Color((float)c.R / 255, (float)c.G / 255, (float)c.B / 255, alpha);
                        }

                    }
                    else
                    {
                        Vector2 i = new Vector2(forward - size / 2, up - size / 2);
                        // Here the denominator is sin(2π/3) and the sine term is negative, so
                        // Origin.X ≈ -i.Y · tan 30°, the mirror of the first-half line.
                        Vector2 Origin = new Vector2((float)(Math.Sin(-Math.PI / 6) * i.Y / Math.Sin(Math.PI - (Math.PI - Math.PI / 6) + Math.PI / 2)), i.Y);

                        if (forward < Origin.X + size / 2)
                            for (int x = forward; x < Origin.X + size / 2; x++)
                            {
                                float alpha = Math.Abs(1 - (float)((x - size / 2) - Origin.X) / ((float)(forward - size / 2) - Origin.X));

                                value[x + up * closed.Width] = new Color((float)c.R / 255, (float)c.G / 255, (float)c.B / 255, alpha);
                            }
                        else
                            for (int x = forward; x >= Origin.X + size / 2; x--)
                            {
                                float alpha = Math.Abs(1 - ((float)Origin.X - (x - size / 2)) / ((float)Origin.X - (forward - size / 2)));


                                value[x + up * closed.Width] = new Color((float)c.R / 255, (float)c.G / 255, (float)c.B / 255, alpha);
                            }

                    }
                }
            }
            // Pixels that no sample touched stay default(Color) and draw transparent.
            closed.SetData(value);
            return closed;
        }
    }
}
