/*
 * A green Circle that starts at the given point with a random Forward of +1 or -1 and, while
 * Hostile, adds its per-update speed to distanceTravelled so that progress can be compared with
 * MaxDistance.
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
    class PoisonCircle : Circle
    {
        public void Generate(Random random, Vector2 Position, GraphicsDevice graphicsDevice)
        {
            int forward = random.Next(0, 2);
            if (forward == 0) forward = -1;
            Forward = forward;
            this.Position = Position;

            base.Generate(random.Next(), graphicsDevice, new Color(0f, 1f, 0f));
        }

        public float distanceTravelled = 0;
        public float MaxDistance = 1000;
        public bool Hostile;
        public int Seed;
        public override void Update(Vector2 ParentPos, Vector2 ParentVelocity)
        {
            // velocity is read before base.Update runs, so each call adds the previous step's
            // speed.
            if (Hostile) distanceTravelled += velocity.Length();
            base.Update(ParentPos, ParentVelocity);
        }
        public GeneratedAmoeba Sender;
    }
}
