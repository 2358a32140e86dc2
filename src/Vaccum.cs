using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Amoeba {
    /// <summary>
    /// Spinning ring collectible; all instances share one static set of frames built by the first
    /// constructor.
    /// </summary>
    class Vaccum : GameObject {
        public static Texture2D[] Animation;
        public Rectangle CollideRect { get { return new Rectangle((int)Position.X, (int)Position.Y, (int)(Texture.Width * Scale), (int)(Texture.Height * Scale)); } }
        public Texture2D Texture { get { return Animation[Frame]; } }

        protected int Frame;

        public Vaccum(GraphicsDevice graphics, int Seed) {
            this.graphics = graphics;
            random = new Random(Seed);
            forward = random.Next(0, 2) == 1;

            // The frames are built once and reused, so the seed and graphics device of the first
            // instance decide them.
            if (Animation == null)
                Animation = GenerateVaccum(16);

            Scale = 2;
        }
        /// <returns>Returns true if the frame should be deleted</returns>
        public bool Update(bool TimeStopping) {

            //Update the Position of the sprite
            if (!TimeStopping) {
                Position += Velocity;
                // Velocity decays by 10% a frame, so a push of 10 drifts about 100 pixels in total
                // before stopping.
                Velocity *= .9f;

                //Update the rotation
                if (forward)
                    Rotation += .006f;
                else
                    Rotation -= .006f;
            }


            //Update the Scale if it is to be removed
            if (shrinking) {
                // Halving from a scale of 2 gives 1, .5, .25, .125, so removal is reported on the
                // fourth shrinking frame.
                Scale *= .5f;

                //When the scale is too small, return true to remove it from the list
                if (Scale < .2f)
                    return true;
            }


            //update the Frame of animation
            if (!Frozen && !TimeStopping && Animations.gameMenu != GameMenu.Paused) {
                // Frozen only stops the frame counter; drift and rotation still run unless time is
                // stopping.
                Frame++;

                if (Frame >= Animation.Length)
                    Frame = 0;
            }

            return false;
        }

        /// <summary>
        /// Offset is subtracted so Position stays in world space while drawing happens in screen
        /// space.
        /// </summary>
        public void Draw(SpriteBatch sb, Vector2 Offset) {

            //Draw the texture at the position realative to the offset. The Origin defines the near center position of the texture
            sb.Draw(Texture, new Rectangle((int)(Position.X - Offset.X), (int)(Position.Y - Offset.Y), (int)(Texture.Width * Scale), (int)(Texture.Height * Scale)), null, Color.White, Rotation, new Vector2(Texture.Width / 2, Texture.Height / 2), SpriteEffects.None, 0);

        }

        /// <summary>
        /// Builds 30 frames in which the ring of dots contracts from near the edge toward the
        /// centre as the frame index grows.
        /// </summary>
        public Texture2D[] GenerateVaccum(int size) {
            Texture2D[] animation = new Texture2D[30];
            int increment = 0;
            while (increment < animation.Length) {

                Texture2D texture = new Texture2D(graphics, size, size);
                Color[] data = new Color[texture.Width * texture.Height];

                Color mainColor = new Color(0f, 1f, 1f, 1f);
                Color shadowPeak = new Color(1f, 1f, 0f, 1f);
                //Generate the ahphaded circle
                for (float t = 1f; t < size / 20; t += .01f) {
                    for (float X = -t; X < t; X++) {
                        int Y = (int)Math.Sqrt(Math.Pow(t, 2) - Math.Pow(X, 2));
                        data[(int)X + size / 2 + (Y + size / 2) * texture.Width] = new Color((mainColor.R + shadowPeak.R) / 255f, (mainColor.G + shadowPeak.G) / 255f, (mainColor.B + shadowPeak.B) / 255f, .5f);
                        data[(int)X + size / 2 + (-Y + size / 2) * texture.Width] = new Color((mainColor.R + shadowPeak.R) / 255f, (mainColor.G + shadowPeak.G) / 255f, (mainColor.B + shadowPeak.B) / 255f, .5f);
                    }
                }

                //Generate the circle
                for (int angle = 0; angle < 360; angle += 40) {
                    // The radius falls linearly with the frame index; at size 16 frame 0 gives 6
                    // and frame 15 gives 3.
                    int radius = (int)((size / 2 - 2) * (1 - (float)increment / animation.Length));
                    // The inner dots sit a quarter size inside the outer ring, wrapping up by half
                    // the size less two when that would go below zero.
                    int roRadius = radius - size / 4;
                    if (roRadius < 0)
                        roRadius += size / 2 - 2;
                    int X = (int)(Math.Cos(angle * Math.PI / 180) * radius);
                    int Y = (int)(Math.Sin(angle * Math.PI / 180) * radius);


                    data[X + size / 2 + (Y + size / 2) * texture.Width] = mainColor;
                    // The four neighbours get a half-alpha copy so each dot looks soft; the radii
                    // stay at most size / 2 - 2 so they stay in the texture.
                    data[X + 1 + size / 2 + (Y + size / 2) * texture.Width] = new Color(mainColor.R / 255f, mainColor.G / 255f, mainColor.B / 255f, .5f);
                    data[X - 1 + size / 2 + (Y + size / 2) * texture.Width] = new Color(mainColor.R / 255f, mainColor.G / 255f, mainColor.B / 255f, .5f);
                    data[X + size / 2 + (Y + 1 + size / 2) * texture.Width] = new Color(mainColor.R / 255f, mainColor.G / 255f, mainColor.B / 255f, .5f);
                    data[X + size / 2 + (Y - 1 + size / 2) * texture.Width] = new Color(mainColor.R / 255f, mainColor.G / 255f, mainColor.B / 255f, .5f);

                    X = (int)(Math.Cos(angle * Math.PI / 180) * roRadius);
                    Y = (int)(Math.Sin(angle * Math.PI / 180) * roRadius);


                    data[X + 1 + size / 2 + (Y + size / 2) * texture.Width] = new Color(shadowPeak.R / 255f, shadowPeak.G / 255f, shadowPeak.B / 255f, .5f);
                    data[X - 1 + size / 2 + (Y + size / 2) * texture.Width] = new Color(shadowPeak.R / 255f, shadowPeak.G / 255f, shadowPeak.B / 255f, .5f);
                    data[X + size / 2 + (Y + 1 + size / 2) * texture.Width] = new Color(shadowPeak.R / 255f, shadowPeak.G / 255f, shadowPeak.B / 255f, .5f);
                    data[X + size / 2 + (Y - 1 + size / 2) * texture.Width] = new Color(shadowPeak.R / 255f, shadowPeak.G / 255f, shadowPeak.B / 255f, .5f);
                }

                texture.SetData(data);
                animation[increment] = texture;
                increment++;
            }

            return animation;
        }
    }
}
