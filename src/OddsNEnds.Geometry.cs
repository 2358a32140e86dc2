/*
 * Helpers for 2D vector math: rotating a point about an origin, packing a difference and a cross
 * product into a Vector3, a sign test on that result, and an in-place integer decrement.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Amoeba
{
    partial struct OddsNEnds
    {
        /// <summary>
        /// Moves the point so the origin is at zero, applies the standard rotation by THETA
        /// radians, then moves it back. Example: origin (0,0), point (1,0), THETA = pi/2 gives
        /// about (0,1).
        /// </summary>
        public static Vector2 RotateAroundPoint(Vector2 origin, Vector2 pointToRotate, float THETA)
        {
            Vector2 newPoint = pointToRotate - new Vector2(origin.X, origin.Y);
            float x = (float)(newPoint.X * Math.Cos(THETA) - newPoint.Y * Math.Sin(THETA));
            float y = (float)(newPoint.X * Math.Sin(THETA) + newPoint.Y * Math.Cos(THETA));
            newPoint.X = x + origin.X;
            newPoint.Y = y + origin.Y;
            return newPoint;
        }
        public static Vector3 Cross(Vector2 v1, Vector2 v2, Vector2 v3)
        {
            Vector3 phi;
            phi.X = v1.X - v2.X;
            phi.Y = v1.Y - v2.Y;
            // Z is the 2D cross product of v2 and v3, while X and Y hold v1 minus v2.
            phi.Z = v2.X * v3.Y - v3.X * v2.Y;
            return phi;
        }
        public static int Direction(Vector3 f)
        {
            // A negative product means that component and Z have opposite signs. A zero product
            // does not count, so it returns 1.
            if (f.X * f.Z < 0 || f.Y * f.Z < 0)
            {
                return 0;
            }

            return 1;
        }
        public static int rounderror(ref int num)
        {
            if (num % 1 > 0)
            {
                num = (int)Math.Floor((double)(num));
            }
            // Because num is passed by ref, the caller's variable is lowered too, and the return
            // value equals it.
            num -= 1;
            return num;
        }
    }
}
