/*
 * Builds a procedurally drawn, spinning double-helix sprite and moves, animates and shrinks it on
 * each update. The first instance's Generate fills the static Animation array with 18 textures
 * that every later instance shares, so the rung colours come from that first instance's seed.
 * Update advances Position, Rotation and a fractional Frame, and the Texture property rounds Frame
 * down to pick from Animation. CollideRect and Draw both size the current texture by Scale. Once
 * the inherited shrinking flag is set, Update halves Scale and returns true when it drops below .2
 * so the caller can remove the object.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Amoeba {
    class AminoAcid : GameObject {
        public static Texture2D[] Animation;
        /// <summary>
        /// Unrotated box with Position as its corner and the current frame's size times Scale; at
        /// Scale .25 a 64 by 128 frame gives 16 by 32.
        /// </summary>
        public Rectangle CollideRect { get { return new Rectangle((int)Position.X, (int)Position.Y, (int)(Texture.Width * Scale), (int)(Texture.Height * Scale)); } }
        /// <summary>
        /// Frame is truncated to choose the texture, so a Frame of 3.8 shows Animation[3].
        /// </summary>
        public Texture2D Texture { get { return Animation[(int)Frame]; } }

        /// <summary>
        /// Fractional frame counter, kept in the range 0 to Animation.Length by Update.
        /// </summary>
        public float Frame;

        /// <summary>
        /// The seed drives the spin direction and, for the first instance only, the rung colours in
        /// Generate; graphics is assigned before Generate runs because Generate creates the
        /// textures on that device.
        /// </summary>
        public AminoAcid(GraphicsDevice graphics, int Seed) {
            random = new Random(Seed);
            this.graphics = graphics;

            //If there is not already an animation, create one
            if (Animation == null)
                Animation = Generate(64);

            //Set the scale
            Scale = .25f;

            //Set the direction to randomly left or right
            forward = random.Next(0, 2) == 1;


        }
        /// <returns>Returns true if the frame should be deleted</returns>
        public bool Update(bool TimeStopping) {

            //Update the Position of the sprite
            if (!TimeStopping) {
                // Velocity loses 10% per update, so a speed of 10 falls below 1 after 22 updates.
                Position += Velocity;
                Velocity *= .9f;

                //Update the rotation
                if (forward)
                    Rotation += .01f;
                else
                    Rotation -= .01f;
            }

            //Update the Scale if it is to be removed
            if (shrinking) {
                // Starting from the constructor's .25, one halving gives .125, already under .2,
                // so a shrinking acid is removed on its first shrinking update.
                Scale *= .5f;

                //When the scale is too small, return true to remove it from the list
                if (Scale < .2f)
                    return true;
            }


            //update the Frame of animation
            if (!TimeStopping && Animations.gameMenu != GameMenu.Paused) {
                // Adding .2 shows each texture for five updates, so the 18 frames loop every 90
                // updates.
                Frame += .2f;

                if (Frame >= Animation.Length)
                    Frame = 0;
            }

            return false;
        }
        /// <summary>
        /// Offset is subtracted as the view origin; the origin argument is the texture centre in
        /// source pixels, so the rectangle's corner marks the sprite's centre and rotation turns it
        /// about its middle.
        /// </summary>
        public void Draw(SpriteBatch sb, Vector2 Offset) {

            //Draw the texture at the position realative to the offset. The Origin defines the near center position of the texture
            sb.Draw(Texture, new Rectangle((int)(Position.X - Offset.X), (int)(Position.Y - Offset.Y), (int)(Texture.Width * Scale), (int)(Texture.Height * Scale)), null, Color.White, Rotation, new Vector2(Texture.Width / 2, Texture.Height / 2), SpriteEffects.None, 0);

        }


        /// <summary>
        /// Renders 18 frames of a two-strand helix, width by width * 2 pixels, each frame turned a
        /// further 2π/18. A per-pixel depth record lets nearer strand and rung samples overwrite
        /// farther ones. With width 64, molocale is 6 and the loop takes 1280 samples down the
        /// height at a .1-row step.
        /// </summary>
        public Texture2D[] Generate(int width) {

            // Half-thickness in rows of each strand, at least 2; width 64 gives 6.
            int molocale = width / 10;
            if(molocale < 2)
                molocale = 2;
            float frame = 0;
            Texture2D[] animation = new Texture2D[18];
            int height = width * 2;
            // One random colour per frame slot (18), each channel between .3 and .99; rungs pick
            // one by row / 18.
            Color[] Colors = new Color[animation.Length];
            for (int i = 0; i < Colors.Length; i++) {
                //Generate Colors
                float red = random.Next(30, 100) / 100f;
                float green = random.Next(30, 100) / 100f;
                float blue = random.Next(30, 100) / 100f;
                Colors[i] = new Color(red, green, blue);
            }

            for (int i = 0; i < animation.Length; i++) {

                float a = 0;
                Texture2D texture = new Texture2D(graphics, width, height);
                Color[] data = new Color[texture.Width * texture.Height];
                int X = 0, Y = 0;
                // Depth record: z holds the depth of the sample kept at each pixel, and Brightness
                // later becomes that pixel's alpha.
                Pixel3D[] pixel = new Pixel3D[texture.Width * texture.Height];
                int ystep = 0;
                //Generate Back Strands

                for (float l = 0; l < texture.Height; l += width / 640f) {
                    // Phase a grows .005 per sample, so 1280 samples turn the strand a little more
                    // than once (6.4 radians); frame rotates the whole helix for each animation
                    // frame. X is used as depth and Y as the column.
                    X = (int)(Math.Sin(a + frame) * texture.Width / 2d) + texture.Width / 2;
                    Y = (int)(Math.Cos(a + frame) * texture.Width / 2d) + texture.Width / 2 - 1;
                    // Stored as (column, row, depth) so the rung code can interpolate between the
                    // two strands.
                    Vector3 A = new Vector3(Y, l, X);

                    for (int k = (int)l - molocale; k < (int)l + molocale; k++) {
                        // Rows outside the texture are skipped, and row 0 is skipped as well.
                        if (k <= 0 || k >= texture.Height)
                            continue;

                        // Replaces the stored sample only if this one is at least as near.
                        if (pixel[Y + k * texture.Width].z <= X) {
                            pixel[Y + k * texture.Width].x = Y;
                            pixel[Y + k * texture.Width].z = X;
                            pixel[Y + k * texture.Width].y = k;
                            // sqrt((X + w/2) / w) gives 1 at depth 32 of 64. It is scaled by a
                            // linear falloff that reaches 0 at molocale rows from the strand's
                            // centre line.
                            pixel[Y + k * texture.Width].Brightness =
                                (float)Math.Sqrt((float)(X + texture.Width / 2) / texture.Width) * (1 - Math.Abs(k - l) / molocale);
                            pixel[Y + k * texture.Width].R = 0;
                            pixel[Y + k * texture.Width].G = 1;
                            pixel[Y + k * texture.Width].B = 1;
                        }
                    }

                    // Second strand is the same curve half a turn (π) ahead, so it sits on the
                    // opposite side of the axis.
                    X = (int)(Math.Sin(a + Math.PI + frame) * texture.Width / 2d) + texture.Width / 2;
                    Y = (int)(Math.Cos(a + Math.PI + frame) * texture.Width / 2d) + texture.Width / 2 - 1;
                    Vector3 B = new Vector3(Y, l, X);

                    for (int k = (int)l - molocale; k < (int)l + molocale; k++) {
                        if (k <= 0 || k >= texture.Height)
                            continue;

                        if (pixel[Y + k * texture.Width].z <= X) {
                            pixel[Y + k * texture.Width].x = Y;
                            pixel[Y + k * texture.Width].z = X;
                            pixel[Y + k * texture.Width].y = k;
                            pixel[Y + k * texture.Width].Brightness =
                                (float)Math.Sqrt((float)(X + texture.Width / 2) / texture.Width) * (1 - Math.Abs(k - l) / molocale);
                            pixel[Y + k * texture.Width].R = 0;
                            pixel[Y + k * texture.Width].G = 1;
                            pixel[Y + k * texture.Width].B = 1;
                        }
                    }

                    // Rungs go on rows whose integer part is a multiple of (height / 18) * (width
                    // / 128), which is 7 * .5 truncated to 3 at width 64. They stay more than
                    // molocale rows from the top and bottom. ystep stops the ten samples that
                    // share one integer row from drawing the same rung again.
                    if (ystep != (int)l && (int)l % (int)(height / Colors.Length * (width / 128f)) == 0 && texture.Height - l > molocale && l > molocale) {
                        ystep = (int)l;
                        // Walks from A to B one unit at a time, stopping short of both ends, and
                        // at each point draws a rung molocale / 2 rows thick.
                        for (float j = 1; j < (B - A).Length() - 1; j += 1) {
                            Vector3 dir = B - A;
                            dir.Normalize();
                            var C = A + dir * j;

                            for (int k = (int)C.Y - molocale / 2; k < (int)C.Y + molocale / 2; k++) {
                                if (k <= 0 || k >= texture.Height)
                                    continue;

                                if (pixel[(int)C.X + k * texture.Width].z <= C.Z) {
                                    pixel[(int)C.X + k * texture.Width].x = C.X;
                                    pixel[(int)C.X + k * texture.Width].z = C.Z;
                                    pixel[(int)C.X + k * texture.Width].y = k;
                                    // Rungs are brightest where the A-to-B direction runs mostly
                                    // across the screen, and they fade to 0 at molocale / 2 rows
                                    // from their centre.
                                    pixel[(int)C.X + k * texture.Width].Brightness =
                                        Math.Abs(dir.X) * (1 - Math.Abs((k - C.Y)) / (molocale / 2));
                                    // Rows 18 to 35 share Colors[1], rows 36 to 53 share
                                    // Colors[2], and so on.
                                    pixel[(int)C.X + k * texture.Width].R = Colors[(int)l / (Colors.Length)].R / 255f;
                                    pixel[(int)C.X + k * texture.Width].G = Colors[(int)l / (Colors.Length)].G / 255f;
                                    pixel[(int)C.X + k * texture.Width].B = Colors[(int)l / (Colors.Length)].B / 255f;
                                }
                            }
                        }
                    }
                    a += .005f;
                }

                // Brightness is passed as alpha, so strand and rung edges fade out.
                for (int i2 = 0; i2 < pixel.Length; i2++)
                    data[i2] = new Color(pixel[i2].R, pixel[i2].G, pixel[i2].B, pixel[i2].Brightness);


                texture.SetData(data);

                animation[i] = texture;

                // Eighteen steps of 2π/18 make one full turn, so a following frame would match
                // frame 0 and the loop has no jump.
                frame += (float)Math.PI * 2 / animation.Length;


            }
            return animation;
        }





    }
}
