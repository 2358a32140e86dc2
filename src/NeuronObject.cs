using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using static Amoeba.OddsNEnds;

namespace Amoeba
{
    class NeuronObject
    {
        /// <summary>
        /// Holds a position, rotation and state flags, plus a velocity whose setter limits its
        /// speed.
        /// </summary>
        public bool strung, Absorbing;
        public Vector2 Position;
        public Vector2 Velocity {
            get 
            {
                return velocity;
            }
            // A speed above MaxVeloc is scaled down to 0.9 × MaxVeloc; for example, a cap of 10
            // and a length of 20 give 9. MaxVeloc defaults to 0, which turns any nonzero
            // assignment into zero, and writing the velocity field directly skips the cap.
            set 
            {
                velocity = value;
                if (velocity.Length() > MaxVeloc)
                    velocity *= MaxVeloc / velocity.Length() * .9f;
            } 
        }
        public float MaxVeloc;
        public float Rotation;
        protected Vector2 velocity;
        public NeuronObject()
        {
        }
    }
}
