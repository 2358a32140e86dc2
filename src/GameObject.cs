/*
 * Holds the position, motion, spin and scale state shared by the game's sprites. Setting
 * Collectible to false also sets shrinking, which the sprites' Update methods use to shrink and
 * remove them.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Amoeba {
      class GameObject {
        public bool Collectible{get { return collectible; }set { if(!value) shrinking = true; collectible = value; }}
        public bool Frozen;
        public Vector2 Position;
        public Vector2 Velocity;
        protected GraphicsDevice graphics;
        public float Rotation;
        protected bool forward;
        protected bool shrinking;
        protected float Scale = 1;
        protected Random random;
        protected bool collectible = true;
    }
}
