/*
 * A Circle that, on Generate, gets a random spot in a rectangle, a velocity aimed at that
 * rectangle's centre and a colour scattered around a base colour, then rebuilds its base texture.
 * Update reshapes the velocity from the current rotation, sometimes flips or nudges it, and then
 * hands over to the base Update.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Amoeba
{
    public class GeneratedCircle : Circle
    {
        public float health = 30;

        public void Generate(Color BaseColor, Random random, Rectangle bounds, GraphicsDevice graphicsDevice)
        {
            // Rolling is skipped when circleColor already equals BaseColor, but the base texture
            // is regenerated in both cases.
            if (circleColor != BaseColor)
            {
                this.random = random;
                Position = new Vector2(random.Next(bounds.X, bounds.X + bounds.Width), random.Next(bounds.Y, bounds.Y + bounds.Height));
                Center = new Vector2(bounds.Center.X, bounds.Center.Y);
                // Each component points toward the centre, with a size up to distance/15 + 1; e.g.
                // 300 px left of centre gives Next(0, 21) + 1, so 1 to 21. A component lying
                // exactly on the centre keeps its old value.
                if (Position.X < bounds.Center.X)
                    velocity.X = random.Next(0, (int)((bounds.Center.X - Position.X) / 15) + 1) + 1;
                if (Position.X > bounds.Center.X)
                    velocity.X = random.Next(-(int)((Position.X - bounds.Center.X) / 15) - 1, 1) - 1;
                if (Position.Y < bounds.Center.Y)
                    velocity.Y = random.Next(0, (int)((bounds.Center.Y - Position.Y) / 15) + 1) + 1;
                if (Position.Y > bounds.Center.Y)
                    velocity.Y = random.Next(-(int)((Position.Y - bounds.Center.Y) / 15) - 1, 1) - 1;

                int r = random.Next(1, 3);
                int g = random.Next(1, 3);
                int b = random.Next(1, 3);
                circleColor = new Color(r * (BaseColor.R + random.Next(-Math.Max(255 - BaseColor.R, 64), Math.Max((int)BaseColor.R, 64))) / 255f,
                    b * (BaseColor.G + random.Next(-Math.Max(255 - BaseColor.G, 64), Math.Max((int)BaseColor.G, 64))) / 255f,
                    g * (BaseColor.B + random.Next(-Math.Max(255 - BaseColor.B, 64), Math.Max((int)BaseColor.B, 64))) / 255f, 1);
            }
            base.Generate(random.Next(), graphicsDevice, circleColor);
        }

        public override void Update(Vector2 ParentPos, Vector2 ParentVelocity)
        {
            Vector2 V = this.velocity;
            V = OddsNEnds.NormalizeWithoutNA(V);
            V.Y *= Math.Abs(1.4f * (float)Math.Cos(Rotation));
            V.X *= Math.Abs(1.4f * (float)Math.Sin(Rotation));
            velocity = V;
            // A larger RandomCount makes flips and nudges rarer; r == 3 re-rolls it to 90-359.
            int r = random.Next(0, RandomCount);
            if (r == 0)
                velocity *= -1;
            else if (r == 1 && velocity.Length() != 0)
                velocity.X += 1;
            else if (r == 2 && velocity.Length() != 0)
                velocity.X += -1;
            else if (r == 3)
                RandomCount = random.Next(90, 360);
            base.Update(ParentPos, ParentVelocity);
        }
    }
}
