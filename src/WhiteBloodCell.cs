/*
 * A drifting, spinning white blood cell whose 13 animation frames are painted per instance by
 * GenerateWhiteBloodCell, which must have filled Animation before Update or Draw runs. The frames
 * outline a cell with Waves lobes whose depth pulses across the sequence, and shade the inside by
 * distance to points near each lobe and the center. Update moves and spins the cell and advances
 * the frame by half a step, so each texture shows for two updates.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Amoeba
{
    class WhiteBloodCell : GameObject
    {
        protected float Frame = 0;

        public Rectangle CollideRect
        {
            get { return new Rectangle((int)Position.X, (int)Position.Y, (int)(Texture.Width * Scale), (int)(Texture.Height * Scale));}
        }

        public Texture2D Texture
        {
            get { return Animation[(int)Frame]; }
        }

        public Texture2D[] Animation;
        public int Waves;
        public int Damage = 6;

        ContentManager Content;

        public WhiteBloodCell(GraphicsDevice graphics, int Seed, int Waves, ContentManager Content)
            : base()
        {
            this.Content = Content;
            this.Waves = Waves;
            this.graphics = graphics;
            
            random = new Random(Seed);
            forward = random.Next(0, 2) == 0;
            // Vertical speed is a whole number from -12 to 12.
            Velocity.Y = random.Next(-12, 13);
        }

        public void Update(bool TimeStopping)
        {
            if (!TimeStopping)
            {
                Position += Velocity;
                if (forward) Rotation += .01f; else Rotation -= .01f;
            }
            if ((!TimeStopping && Animations.gameMenu != GameMenu.Paused) && !Frozen)
            {
                Frame += .5f;
                if (Frame >= Animation.Length) Frame = 0;
            }
        }

        public void Draw(SpriteBatch sb, Vector2 Offset)
        {
            sb.Draw(Texture, new Rectangle((int)(Position.X - Offset.X), (int)(Position.Y - Offset.Y), (int)(Texture.Width * Scale), (int)(Texture.Height * Scale)), null, Color.White, Rotation, new Vector2(Texture.Width / 2, Texture.Height / 2), SpriteEffects.None, 0);
        }

        public Texture2D[] GenerateWhiteBloodCell(int size)
        {
            Texture2D[] ret = new Texture2D[13];

            int r = random.Next(size / 12, size / 10);
            // A value of 4 is swapped for 5 to 8, and the field keeps the new value.
            while (Waves == 4)
            {
                Waves = random.Next(5, 9);
            }
            Color cover = new Color(1f, 1f, 0.9f, 1);

            for (int i = 0; i < ret.Length; i++)
            {
                // Lobe depth pulses with the frame: with r 5 it is 5 at frame 0, near 0
                // mid-sequence and back near 5 at frame 12.
                float rad = r * (float)(Math.Cos(((float)i / ret.Length) * 2 * Math.PI) + 1) / 2;
                Texture2D tex = new Texture2D(graphics, size, size);
                Color[] data = new Color[tex.Width * tex.Height];
                Vector2[] ext = new Vector2[Waves + 1];
                for (int j = 0; j < Waves; j++)
                {
                    // 360 / Waves is integer division, so 5 lobes are spaced 72 degrees apart;
                    // each lobe point sits size/2 - 3r from the center, 17 pixels when size is 64
                    // and r is 5, and the last entry is the center.
                    float rot = (360 / Waves * j - 90) / 180f * MathHelper.Pi;
                    ext[j] = new Vector2(((float)Math.Sin(rot) * (size / 2 - r * 3) + size / 2), ((float)Math.Cos(rot) * (size / 2 - r * 3) + size / 2));
                }
                ext[Waves] = Vector2.Zero + new Vector2(size / 2, size / 2);
                for (float j = 0; j < 180; j += 1)
                {
                    float rot = j / 180 * MathHelper.Pi;
                    int x = 0;
                    OddsNEnds.DualAnswer y = new OddsNEnds.DualAnswer();
                    // Half a turn is swept and mirrored top to bottom; the radius swings by rad
                    // around size/2 - 1 - rad, so with size 64 and rad 5 it ranges from 21 to 31.
                    float radius = (float)Math.Cos(rot * Waves) * rad + (size / 2 - 1 - rad);
                    for (int circles = 0; circles < 4; circles++)
                    {
                        // Math.Abs and /2 run on ints, so the four rings get alpha .2 on the
                        // outermost and 1.2 on the three inside it.
                        float alpha = 1.2f - (float)(Math.Abs(circles - 2) / 2);

                        x = (int)(Math.Sin(rot - MathHelper.Pi / 2) * radius);
                        y.Low = -(int)((Math.Cos(rot - MathHelper.Pi / 2) * radius));
                        y.High = (int)((Math.Cos(rot - MathHelper.Pi / 2) * radius));
                        data[x + size / 2 + (int)(y.Low + size / 2) * tex.Width] = new Color(cover.R / 256.0f, cover.G / 256.0f, cover.B / 256.0f, alpha);
                        data[x + size / 2 + (int)(y.High + size / 2) * tex.Width] = new Color(cover.R / 256.0f, cover.G / 256.0f, cover.B / 256.0f, alpha);
                        radius--;
                    }

                    // Fills along the ray from the center out to the innermost outline ring, in
                    // one-pixel steps.
                    Vector2 pos = new Vector2(x, y.High);
                    for (float l = 1; l < pos.Length(); l += 1)
                    {
                        int X = (int)(Math.Sin(rot - MathHelper.Pi / 2) * l) + size / 2;
                        y.Low = -(int)((Math.Cos(rot - MathHelper.Pi / 2) * l));
                        y.High = (int)((Math.Cos(rot - MathHelper.Pi / 2) * l));
                        float alpha = 1.1f;
                        // Only lobe or center points nearer than this threshold shade a pixel, and
                        // the nearest one sets alpha to 1 - dist/(3r); with r 5 and a point 6 away
                        // that gives .6, written doubled as 1.2. If alpha is still the 1.1
                        // sentinel, no point was near enough and the pixel stays transparent.
                        float closest = r * (3 + (float)Math.Cos(((float)i / ret.Length) * 2 * Math.PI));
                        Vector2 Pos = new Vector2(X , y.Low + size / 2);
                        for (int k = 0; k < ext.Length; k++)
                        {
                            float dist = (Pos - ext[k]).Length();
                            if (dist < closest)
                            {
                                alpha = 1 - dist / (r * 3);
                                closest = dist;
                            }
                        }
                        if (alpha == 1.1f) alpha = 0;
                        data[X + (int)(y.Low + size / 2) * tex.Width] = new Color(cover.R / 256.0f, cover.G / 256.0f, cover.B / 256.0f, alpha * 2);

                        alpha = 1.1f;
                        closest = r * (3 + (float)Math.Cos(((float)i / ret.Length) * 2 * Math.PI));
                        Pos = new Vector2(X, y.High + size / 2);
                        for (int k = 0; k < ext.Length; k++)
                        {
                            float dist = (Pos - ext[k]).Length();
                            if (dist < closest)
                            {
                                alpha = 1 - dist / (r * 3);
                                closest = dist;
                            }
                        }
                        if (alpha == 1.1f) alpha = 0;
                        data[X + (int)(y.High + size / 2) * tex.Width] = new Color(cover.R / 256.0f, cover.G / 256.0f, cover.B / 256.0f, alpha * 2);
                    }
                }

                tex.SetData(data);
                ret[i] = tex;
            }

            return ret;
        }
    }
}
