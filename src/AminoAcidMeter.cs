/*
 * Displays a meter as a looping animation of 45 content-loaded frames, drawn rotated a quarter
 * turn clockwise. Behind it sits a dim full copy; over that, a white copy is cropped to the
 * fraction displayCount/Total. The frame array is static: the first instance's ContentManager
 * loads it, and every later instance shares it. Update steps the frame once per call. Draw eases
 * displayCount toward count and runs the same FillColor brighten/darken cycle as Meter before
 * drawing both copies.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using static Amoeba.OddsNEnds;
using System.Xml.Serialization;

namespace Amoeba
{
    class AminoAcidMeter : Meter
    {
        /// <summary>
        /// Shared by every instance and loaded only when still null, so only the first
        /// constructor's ContentManager loads the frames.
        /// </summary>
        public static Texture2D[] Animation;
        /// <summary>
        /// Hides the base Texture field, so code using this type sees the current animation frame.
        /// Meter's constructor still fills the hidden base field with a generated texture.
        /// </summary>
        public new Texture2D Texture
        {
            get { return Animation[Frame]; }
        }
        int Frame = 0;
        System.Random random;
        ContentManager Content;

        public AminoAcidMeter(GraphicsDevice graphics, Color FillColor, ContentManager Content)
            : base(graphics, FillColor)
        {
            this.Content = Content;
            random = new Random();
            if (Animation == null)
                Animation = Generate(32);
        }
        public void Update()
        {
            // Wraps back to the first frame after the last, so with 45 frames the animation
            // repeats every 45 Update calls.
            Frame++;
            if (Frame >= Animation.Length)
                Frame = 0;
        }
        public override void Draw(SpriteBatch sb)
        {
            if (displayCount != count)
            {
                // Closes about 5% of the gap per Draw, measured from the truncated display value.
                // For example, count 100 from 0 gives 5, then 9.75, then 14.3. Overshoot is
                // clamped only when rising.
                displayCount += (count - (int)displayCount) * .05f;
                if (displayCount > count) displayCount = count;
            }

            int R, G, B;
            if (StartColor.R >= 128)
                R = 11;
            else
                R = (int)(11f * (StartColor.R / 128f));
            if (StartColor.G >= 128)
                G = 11;
            else
                G = (int)(11f * (StartColor.G / 128f));
            if (StartColor.B >= 128)
                B = 11;
            else
                B = (int)(11f * (StartColor.B / 128f));
            if (brighten)
            {
                FillColor = new Color((FillColor.R + R) / (255f + 1), (FillColor.G + G) / 255f, (FillColor.B + B) / 255f, 1f);
                if (FillColor.R >= 255 || FillColor.G >= 255 || FillColor.B >= 255)
                {
                    brighten = false;
                    darken = true;
                }
            }
            else if (darken)
            {
                FillColor = new Color((FillColor.R - R) / (255f + 1), (FillColor.G - G) / 255f, (FillColor.B - B) / 255f, 1f);
                if (FillColor.R <= 128 || FillColor.G <= 128 || FillColor.B <= 128)
                {
                    FillColor = StartColor;
                    brighten = false;
                    darken = false;
                }
            }

            Viewport v = sb.GraphicsDevice.Viewport;
            sb.Draw(Texture, new Rectangle(v.Width / 2 - Texture.Width / 2, v.Height / 2 - Texture.Height / 2, Texture.Width, Texture.Height), new Rectangle(0, 0, Texture.Width, Texture.Height), new Color(.2f, .2f, .2f, 2f), -MathHelper.PiOver2, new Vector2(Texture.Width / 2, Texture.Height / 2), SpriteEffects.None, 1f);
            // The source and destination heights are both cut to displayCount/Total of the frame.
            // For example, a 200-pixel frame at 25 of 100 shows its first 50 rows. The placement
            // and rotation match the dim copy, so the cropped part lines up over it.
            sb.Draw(Texture, new Rectangle(v.Width / 2 - Texture.Width / 2, v.Height / 2 - Texture.Height / 2, Texture.Width, (int)(Texture.Height * (displayCount / Total))), new Rectangle(0, 0, Texture.Width, (int)(Texture.Height * (displayCount / Total))), Color.White, -MathHelper.PiOver2, new Vector2(Texture.Width / 2, Texture.Height / 2), SpriteEffects.None, 1f);
        }
        public Texture2D[] Generate(int width)
        {
            Texture2D[] Textures = new Texture2D[45];
            for (int i = 0; i < Textures.Length; i++)
            {
                // Frames load in order as AAMeter0 through AAMeter44, and the frame index used in
                // Texture follows that order.
                Textures[i] = Content.Load<Texture2D>("Viral\\Meter\\AAMeter" + i);
            }
            return Textures;
        }
    }
}
