/*
 * Animates a 3D loading spinner of eight pale, randomly colored balls that orbit with jittery
 * speed while moving forward in depth, leaving short-lived shadow balls behind them. Update first
 * ages the shadows and removes expired ones. It then adjusts each ball's speed, angle, direction
 * and depth and, on every other call, drops shadows along the ball's path. Draw builds one camera
 * and projection per frame and draws the balls, then the shadows, with them.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;

namespace Amoeba
{
    class LoadingScreen
    {
        GraphicsDevice graphics;
        Texture2D Texture;
        Random r;
        Effect effect;
        float depth;

        Ball[] Balls = new Ball[8];
        List<Ball> BallShadows = new List<Ball>();

        int add = 0;

        public LoadingScreen(GraphicsDevice graphics, ContentManager Content)
        {
            this.graphics = graphics;
            r = new Random(Environment.TickCount);

            Texture = Content.Load<Texture2D>("Ball");
            effect = Content.Load<Effect>("Particle");

            for (int i = 0; i < Balls.Length; i++)
            {
                // Start angles step by a quarter turn, so the eight balls take four distinct
                // positions twice over; each color channel is drawn from 158 to 254 out of 255.
                Balls[i] = new Ball(.8f, i * MathHelper.PiOver2, 5, new Color(r.Next(158, 255) / 255.0f, r.Next(158, 255) / 255.0f, r.Next(158, 255) / 255.0f), Texture, effect);
            }
        }

        public void Update()
        {
            List<Ball> delete = new List<Ball>();
            int i = 0;
            foreach (Ball b in BallShadows)
            {
                b.Life += 1;
                if (b.Life > b.MaxLife)
                {
                    delete.Add(b);
                    i++;
                }
            }
            // Removal happens after the loop because changing a List during foreach throws.
            foreach (Ball b in delete) BallShadows.Remove(b);

            for (i = 0; i < Balls.Length; i++)
            {
                if (Balls[i].Speed < Balls[i].BallSize * 7)
                    Balls[i].Speed += r.Next(0, 3) / 6000f * Balls[i].Direction;

                Balls[i].Angle += Balls[i].Speed * r.Next(0, 100) / 100.0f;

                if (r.Next(0, 11) == 1)
                {
                    Balls[i].Direction *= -1;
                }

                Balls[i].Position = new Vector3(Balls[i].Position.X, Balls[i].Position.Y, Balls[i].Position.Z + .035f);


                float passFloat = Math.Abs(Balls[i].Speed / Balls[i].BallSize);
                if (passFloat < 2) passFloat = 2;
                // passFloat is at least 2 and x steps by 40 from 1, so usually one shadow is added
                // 1/passFloat of the way back toward PrevPosition; with passFloat 2 it sits
                // halfway.
                if (add == 0)
                    for (int x = 1; x < passFloat; x += 40)
                        BallShadows.Add(new Ball(Balls[i].Position - (Balls[i].Position - Balls[i].PrevPosition) / passFloat * x, Balls[i].color, Texture, effect));
            }
            add++;
            if (add > 1) add = 0;

            depth += .035f;
        }

        public void Draw()
        {
            Matrix worldMatri = Matrix.CreateTranslation(0, 0, -depth);
            Matrix viewMatri = Matrix.CreateLookAt(new Vector3(0, 0, -1), new Vector3(0, 0, 0), new Vector3(0, 1, 0));
            Matrix perspectieveMatri = Matrix.CreatePerspectiveFieldOfView((float)(Math.PI / 4), graphics.Viewport.AspectRatio, 1.0f, 15000.0f);
            
            for (int i = 0; i < Balls.Length; i++)
            {
                Balls[i].Draw(viewMatri, worldMatri, perspectieveMatri);
            }
            foreach (Ball b in BallShadows)
            {
                b.Draw(viewMatri, worldMatri, perspectieveMatri);
            }
        }
    }
}
