/*
 * Builds a ring of GeneratedCircle sprites around Position and moves each one around that ring
 * every Update. The constructor seeds one Random, rolls Defense and calls Generate. Generate
 * places circles at random points on the ring and gives each a direction and speed. Update moves
 * each circle in X, turns it back at the ring's edges and recomputes Y from the circle equation.
 * Draw hands each circle the offset.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using static Amoeba.OddsNEnds;
using System;
using System.Collections.Generic;
using static Amoeba.Animations;

namespace Amoeba
{
    class AmoebaColony
    {
        public List<GeneratedCircle> Circs;
        public int Radius;
        public int Defense;
        Random random;
        GraphicsDevice graphics;
        public Vector2 Position;
        public AmoebaColony(int Seed, int radius, GraphicsDevice graphics, Vector2 Position)
        {
            this.graphics = graphics;
            // Every later random draw, in Generate too, comes from this instance, so a given Seed
            // yields a repeatable colony.
            random = new Random(Seed);
            Defense = random.Next(2, 10);
            this.Position = Position;
            Radius = radius;
            Circs=Generate();
        }
        public void Update()
        {
            for (int i = 0; i < Circs.Count; i++)
            {
                // X is made centre-relative so the edge checks can compare against ±Radius; the
                // centre is added back at the end of the loop.
                Circs[i].Position.X -= Position.X;
                Circs[i].Position.X += Circs[i].Forward * Circs[i].velocity.X;
                if (Circs[i].Forward == 1)
                {
                    // Clamping to Radius keeps the Sqrt argument non-negative: X=8 with Radius 5
                    // would give Sqrt(-39), which is NaN.
                    if (Circs[i].Position.X >= Circs[i].Forward * Radius)
                    {
                        Circs[i].Forward = -(Circs[i].Forward);
                        Circs[i].Position.X = Radius;
                    }
                }
                else if(Circs[i].Forward==-1)
                {
                    if (Circs[i].Position.X <= Circs[i].Forward * Radius)
                    {
                        Circs[i].Forward = -(Circs[i].Forward);
                        Circs[i].Position.X = -Radius;
                    }
                }
                // Forward also picks the half of the ring, so after a bounce the circle returns
                // along the other half and completes a loop.
                Circs[i].Position.Y = Circs[i].Forward * (float)Math.Sqrt(Math.Pow(Radius, 2) - Math.Pow(Circs[i].Position.X, 2)) + Position.Y;
                Circs[i].Position.X += Position.X;
            }
        }
        public void Draw(SpriteBatch sb,Vector2 Offset)
        {
            for(int i=0;i<Circs.Count;i++)
            {
                Circs[i].Draw(sb,Offset);
            }
        }
        private List<GeneratedCircle> Generate()
        {
            List<GeneratedCircle> list=new List<GeneratedCircle>();
            // The shared SizeBounds is narrowed to 4..12 only for these circles and restored after
            // the loop.
            var previousBounds = SizeBounds;
            SizeBounds = new DualAnswer(4, 12);
            // The count is about 8% of the circumference: Radius 50 gives 25.13, so 26 circles.
            for (int i = 0; i < Radius*2*(Math.PI)*0.08f; i++)
            {
                Vector2 p = Vector2.Zero;
                p.X = random.Next(-Radius, Radius);
                p.Y = (float)Math.Sqrt(Math.Pow(Radius, 2) - Math.Pow(p.X, 2));
                GeneratedCircle g = new GeneratedCircle();
                Color color=new Color(random.Next(64,256)/256f, random.Next(64, 256) / 256f, random.Next(64, 256) / 256f,1);
                g.Generate(color,random, new Rectangle(0, 0, graphics.Viewport.Width, graphics.Viewport.Height), graphics);
                g.Forward = random.Next(0, 2);
                if (g.Forward == 0) g.Forward = -1;
                // The speed runs from 7.00 to 10.99 per Update.
                g.velocity = new Vector2((float)random.Next(700,1100)/100, 0);
                p.Y = (p.Y) * (g.Forward);
                g.Position = p + Position;
                g.health = 60;
                list.Add(g);
            }
            SizeBounds = previousBounds;
            return list;
        }
    }
}
