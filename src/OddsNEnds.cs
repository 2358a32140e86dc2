using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Amoeba
{
    /// <summary>
    /// Static helpers for collision tests between sprites and for rotating points in screen space.
    /// </summary>
    class OddsNEnds
    {
        /// <summary>
        /// Returns true when both textures have a non-transparent pixel at the same screen position
        /// inside the overlap of rect1 and rect2. Each rectangle is read as a centre plus a size,
        /// and its width times height must match the pixel count of its texture, or GetData will
        /// not fill the array.
        /// </summary>
        public static bool IsColiidingPerPixel(Texture2D texture1, Rectangle rect1, float rotation1, 
            Texture2D texture2, Rectangle rect2, float rotation2)
        {

            //build an array of color values for the pixels in image 1
            Color[] bitsA = new Color[rect1.Width * rect1.Height];
            texture1.GetData<Color>(bitsA);
            //build an array of color values for the pixels in image 2
            Color[] bitsB = new Color[rect2.Width * rect2.Height];
            texture2.GetData<Color>(bitsB);
            //BL, BR, TL, TR
            Vector2[] cornersA = new Vector2[] { new Vector2(-rect1.Width / 2, rect1.Height / 2), 
            new Vector2(rect1.Width / 2, rect1.Height / 2), new Vector2(-rect1.Width / 2, -rect1.Height / 2), 
            new Vector2(rect1.Width / 2, -rect1.Height / 2) };
            // Turns the corners by rotation1. The corners are built as offsets from zero but the
            // turn is about the rectangle centre, so the results are the offsets rotated about
            // that centre.
            for (int i = 0; i < cornersA.Length; i++)
            {
                cornersA[i] = RotateAroundPoint(new Vector2(rect1.Center.X, rect1.Center.Y), cornersA[i], rotation1);
            }
            Vector2[] cornersB = new Vector2[] { new Vector2(-rect2.Width / 2, rect2.Height / 2), 
            new Vector2(rect2.Width / 2, rect2.Height / 2), new Vector2(-rect2.Width / 2, -rect2.Height / 2), 
            new Vector2(rect2.Width / 2, -rect2.Height / 2)};
            // Does the same for the second rectangle's corners, turned by rotation2.
            for (int i = 0; i < cornersB.Length; i++)
            {
                cornersB[i] = RotateAroundPoint(new Vector2(rect2.Center.X, rect2.Center.Y), cornersB[i], rotation2);
            }
            
            //build an array of color values for the pixels in image 1
            float[] zA = new float[rect1.Width * rect1.Height];
            texture1.GetData<float>(zA);

            //build an array of color values for the pixels in image 2
            float[] zB = new float[rect2.Width * rect2.Height];
            texture2.GetData<float>(zB);

            //find the bounds of the rectangle intersection
            int top = Math.Max(rect1.Top, rect2.Top);
            int bottom = Math.Min(rect1.Bottom, rect2.Bottom);
            int left = Math.Max(rect1.Left, rect2.Left);
            int right = Math.Min(rect1.Right, rect2.Right);

            // Check every point within the intersection bounds
            for (int y = top; y < bottom; y++)
            {
                for (int x = left; x < right; x++)
                {
                    // Get the color of both pixels at this point
                    Color colorA = bitsA[(Math.Abs(x - rect1.Left) + rounderror(ref rect1.X)) + (Math.Abs(y - rect1.Top) + rounderror(ref rect1.Y)) * rect1.Width];
                    Color colorB = bitsB[(Math.Abs(x - rect2.Left) + rounderror(ref rect2.X)) + (Math.Abs(y - rect2.Top) + rounderror(ref rect2.Y)) * rect2.Width];
                    // The pixel must also lie inside the bounds taken from the averaged rotated
                    // corners of both shapes, so a pixel outside a turned sprite cannot count as a
                    // hit.
                    if (x >= (cornersA[0].X + cornersA[3].X) / 2 && x <= (cornersA[1].X + cornersA[2].X) / 2 && y >= (cornersA[0].Y + cornersA[3].Y) / 2 && y <= (cornersA[1].Y + cornersA[2].Y) / 2 &&
                            x >= (cornersB[0].X + cornersB[3].X) / 2 && x <= (cornersB[1].X + cornersB[2].X) / 2 && y >= (cornersB[0].Y + cornersB[3].Y) / 2 && y <= (cornersB[1].Y + cornersB[2].Y) / 2)
                    {
                        //Get the color from each texture
                        if (colorA.A != 0 && colorB.A != 0)
                        {
                            //they're both not transparent (the rect's were helpings us from checking pixels 
                            //that didn't exist
                            return true; //yay! it worked!
                        }
                    }
                }
            }
            // No pixel pair was opaque in both textures.
            return false;
        }
 
        /// <summary>
        /// Rotates pointToRotate by THETA radians about origin. For example, (1,0) turned by pi/2
        /// about (0,0) gives about (0,1), and (3,2) turned by pi about (2,2) gives about (1,2).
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
        /// <summary>
        /// X and Y hold the difference v1 minus v2. Z holds the 2D cross product of v2 and v3.
        /// </summary>
        public static Vector3 Cross(Vector2 v1, Vector2 v2, Vector2 v3)
        {
            Vector3 phi;
            phi.X = v1.X - v2.X;
            phi.Y = v1.Y - v2.Y;
            phi.Z = v2.X * v3.Y - v3.X * v2.Y;
            return phi;
        }
        /// <summary>
        /// Returns 0 when X or Y has the opposite sign to Z, and 1 otherwise, which includes the
        /// case where any of them is zero.
        /// </summary>
        public static int Direction(Vector3 f)
        {
            if (f.X * f.Z < 0 || f.Y * f.Z < 0)
            {
                return 0;
            }

            return 1;
        }
        /// <summary>
        /// num % 1 of an int is always 0, so the floor branch never runs. The method subtracts one
        /// from num, writes that back through the ref parameter and returns it.
        /// </summary>
        public static int rounderror(ref int num)
        {
            if (num % 1 > 0)
            {
                num = (int)Math.Floor((double)(num));
            }
            num -= 1;
            return num;
        }
    }
}
