/*
 * Builds a seeded set of coloured circles laid along a shallow dome across the screen and sweeps
 * them back and forth along it. The constructor picks a count from the width and difficulty and
 * hands it to Generate, which places each circle. Update then moves each one sideways, flips its
 * direction at the viewport edges and recomputes its height on the same arc Generate used. Draw
 * renders them with no offset. Because every random value comes from one Random built from Seed,
 * the same seed and width give the same layout.
 */
using System;

using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace Amoeba
{
    public class BkgBase
    {
        public List<GeneratedCircle> Circs;
        public int Radius;
        Random random;
        GraphicsDevice graphics;
        public Vector2 Position;
        int width;
        Viewport view;
        public BkgBase(int Seed, int width, GraphicsDevice graphics, Viewport view)
        {
            this.view = view;
            this.graphics = graphics;
            random = new Random(Seed);
            this.width = width;
            // The difficulty factor is applied here and again inside Generate, which divides by 4
            // once more. With width 800 on Normal, 200 is passed and 50 circles result; on Easy,
            // 240 is passed, SqSize becomes 288 and 72 circles result.
            if (Animations.Difficulty == Difficulty.Easy)
                Circs = Generate((int)(width * 1.2) / 4);
            else if (Animations.Difficulty == Difficulty.Normal)
                Circs = Generate(width / 4);
            else
                Circs = Generate((int)(width * 0.85) / 4);
        }

        public void Update()
        {
            for (int i = 0; i < Circs.Count; i++)
            {
                if (Circs[i].Forward == 1)
                {
                    Circs[i].Position.X += Circs[i].velocity.X;
                    // Direction flips only after the circle has passed the edge, so it can
                    // overshoot by up to one velocity step.
                    if (Circs[i].Position.X > graphics.Viewport.Width)
                        Circs[i].Forward = 0;
                }
                else if (Circs[i].Forward == 0)
                {
                    Circs[i].Position.X -= Circs[i].velocity.X;
                    if (Circs[i].Position.X < 0)
                        Circs[i].Forward = 1;
                }

                // Height is computed from X relative to the centre as -sqrt((3w/4)^2 - x^2)/16
                // plus an offset, so the middle sits highest. With width 800 the centre is 37.5 px
                // above the offset and the edges about 28 px above it.
                Circs[i].Position.X -= width / 2;
                Circs[i].Position.Y =
                    (float)-Math.Sqrt(Math.Pow(width * 3 / 4, 2) -
                    Math.Pow(Circs[i].Position.X, 2)) / 16 + width * 4 / 7 - view.TitleSafeArea.Y * 1.25f;
                Circs[i].Position.X += width / 2;
            }
        }

        public void Draw(SpriteBatch sb)
        {
            for (int i = 0; i < Circs.Count; i++)
            {
                Circs[i].Draw(sb, Vector2.Zero);
            }
        }

        List<GeneratedCircle> Generate(int width)
        {
            List<GeneratedCircle> array = new List<GeneratedCircle>();

            OddsNEnds.DualAnswer Store = Animations.SizeBounds;
            // Size bounds are overridden only while these circles are generated; the saved value
            // is put back before returning.
            Animations.SizeBounds = new OddsNEnds.DualAnswer(4f, 12f);

            int SqSize;
            if (Animations.Difficulty == Difficulty.Easy)
                SqSize = (int)(width * 1.2);
            else if (Animations.Difficulty == Difficulty.Normal)
                SqSize = width;
            else
                SqSize = (int)(width * 0.85);

            for (int i = 0; i < SqSize / 4; i++)
            {
                Vector2 v2 = Vector2.Zero;
                v2.X = random.Next(7, this.width - 6);
                v2.X -= this.width / 2;
                v2.Y = (float)-Math.Sqrt(Math.Pow(this.width * 3 / 4, 2) - Math.Pow(v2.X, 2)) / 16
                    + this.width * 4 / 7 - view.TitleSafeArea.Y * 1.25f;
                v2.X += this.width / 2;


                GeneratedCircle gc = new GeneratedCircle();
                // Each channel lies between 0.25 and just under 1, so no circle comes out near
                // black.
                Color color = new Color(random.Next(64, 256) / 256f, random.Next(64, 256) / 256f, random.Next(64, 256) / 256f, 1);
                gc.Generate(color, random, new Rectangle(0, 0, graphics.Viewport.Width, graphics.Viewport.Height), graphics);
                gc.Forward = random.Next(0, 2);
                // Speed is 8.00 to 11.99 pixels per Update and is horizontal only.
                gc.velocity = new Vector2(random.Next(800, 1200) / 100f, 0);
                gc.Position = v2;
                array.Add(gc);
            }
            Animations.SizeBounds = Store;
            return array;
        }
    }
}
