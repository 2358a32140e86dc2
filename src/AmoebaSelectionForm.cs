/*
 * Shows a three-way choice screen with two centred title lines, a left, top and right option each
 * with an icon and a two-line caption, and an Accept label. Update reads the gamepad when one is
 * connected and the keyboard otherwise. X, Y and B pick left, top and right. A, or Enter on the
 * keyboard, raises OnClick with 0, 1 or 2 for the picked option and then clears the pick. Draw
 * only reads the three flags, and Clear resets them.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Amoeba {
    class AmoebaSelectionForm {
        public string Title1, Title2;
        /// <summary>
        /// Index is 0 for left, 1 for top and 2 for right.
        /// </summary>
        public delegate void Click(int Index);
        public event Click OnClick;
        public Texture2D TextureAccept, TextureLeft, TextureTop, TextureRight;
        public string LeftText, TopText, RightText;
        /// <summary>
        /// Update sets at most one of these flags; if more are set directly, confirming favours
        /// left, then top, then right.
        /// </summary>
        public bool RightSelected;
        public bool LeftSelected;
        public bool TopSelected;

        public SpriteFont font;

        /// <summary>
        /// Each caption text must contain '[', because Draw splits on it and reads the second
        /// piece.
        /// </summary>
        public AmoebaSelectionForm(SpriteFont font,Texture2D left, Texture2D right, Texture2D top, Texture2D accept,  string title1, string title2, string leftText,string topText, string rightText) {
            this.font = font;
            this.TextureAccept = accept;
            this.TextureLeft = left;
            this.TextureTop = top;
            this.TextureRight = right;
            this.Title1 = title1;
            this.Title2 = title2;
            this.LeftText = leftText;
            this.RightText = rightText;
            this.TopText = topText;
        }

        public void Clear() {
            RightSelected = false;
            LeftSelected = false;
            TopSelected = false;
        }

        /// <summary>
        /// Held state is read rather than presses, so holding A over several frames confirms only
        /// once: the first frame fires OnClick and clears the flags, and later frames find nothing
        /// picked. Within one frame A takes priority over B, X and Y.
        /// </summary>
        public void Update(GamePadState gs, KeyboardState ks) {
            //Move the alpha scale  each frame by player input
            if (gs.IsConnected) {
                if (gs.IsButtonDown(Buttons.A)) {

                    if (LeftSelected) {
                        if (OnClick != null)
                            OnClick(0);
                    }
                    else if (TopSelected) {
                        if (OnClick != null)
                            OnClick(1);
                    }
                    else if (RightSelected) {
                        if (OnClick != null)
                            OnClick(2);
                    }
                    // Cleared even when nothing was picked, so Accept with no pick only resets.
                    RightSelected = LeftSelected = TopSelected = false;

                }
                else if (gs.IsButtonDown(Buttons.B)) {
                    RightSelected = true;
                    LeftSelected = false;
                    TopSelected = false;
                }
                else if (gs.IsButtonDown(Buttons.X)) {
                    RightSelected = false;
                    LeftSelected = true;
                    TopSelected = false;
                }
                else if (gs.IsButtonDown(Buttons.Y)) {
                    RightSelected = false;
                    LeftSelected = false;
                    TopSelected = true;
                }
            }else {

                // Mirrors the gamepad branch, with Enter also confirming.
                if (ks.IsKeyDown(Keys.A) || ks.IsKeyDown(Keys.Enter)) {

                    if (LeftSelected) {
                        if (OnClick != null)
                            OnClick(0);
                    }
                    else if (TopSelected) {
                        if (OnClick != null)
                            OnClick(1);
                    }
                    else if (RightSelected) {
                        if (OnClick != null)
                            OnClick(2);
                    }
                    RightSelected = LeftSelected = TopSelected = false;

                }
                else if (ks.IsKeyDown(Keys.B)) {
                    RightSelected = true;
                    LeftSelected = false;
                    TopSelected = false;
                }
                else if (ks.IsKeyDown(Keys.X)) {
                    RightSelected = false;
                    LeftSelected = true;
                    TopSelected = false;
                }
                else if (ks.IsKeyDown(Keys.Y)) {
                    RightSelected = false;
                    LeftSelected = false;
                    TopSelected = true;
                }
                
            }
        }

        public void Draw(SpriteBatch sb) {

            Vector2 HeaderPosition = Vector2.Zero;
            // Title1 is centred with its bottom at the screen middle, and Title2 is centred
            // directly below it, starting at the middle.
            HeaderPosition.X = sb.GraphicsDevice.Viewport.Width / 2 - font.MeasureString(Title1).X / 2;
            HeaderPosition.Y = sb.GraphicsDevice.Viewport.Height / 2 - font.MeasureString(Title1).Y;

            Vector2 FooterPosition = Vector2.Zero;
            FooterPosition.X = sb.GraphicsDevice.Viewport.Width / 2 - font.MeasureString(Title2).X / 2;
            FooterPosition.Y = sb.GraphicsDevice.Viewport.Height / 2;
            sb.DrawString(font, Title1, HeaderPosition, Color.Cyan);
            sb.DrawString(font, Title2, FooterPosition, Color.Cyan);

            // Side icons are placed from Title2's width so they sit clear of the centre text.
            int titleWidth = (int)font.MeasureString(Title2).X;// how long the message is

            //Draw the left texture
            Color leftcolor = Color.White;
            if (LeftSelected)
                leftcolor = Color.Green;
            // The icon is always drawn white, so only the caption colour shows the pick. It sits
            // three icon widths left of Title2's left edge and is centred vertically.
            sb.Draw(TextureLeft, new Vector2(sb.GraphicsDevice.Viewport.Width / 2 - titleWidth / 2 - TextureLeft.Width * 3, sb.GraphicsDevice.Viewport.Height / 2 - TextureLeft.Height / 2), Color.White);
            // Split drops the '[', so it is put back on the second piece: "Speed[X]" gives "Speed"
            // and "[X]". Text after a second '[' is not drawn.
            string[] leftstring = LeftText.Split('[');leftstring[1] = "[" + leftstring[1];
            // Both caption lines are right-aligned to end at the icon's left edge, and the second
            // is one line height plus 3 pixels lower.
            sb.DrawString(font, leftstring[0], new Vector2(sb.GraphicsDevice.Viewport.Width / 2 - titleWidth / 2 - TextureLeft.Width * 3 - font.MeasureString(leftstring[0]).X, sb.GraphicsDevice.Viewport.Height / 2 - TextureLeft.Height / 2), leftcolor);
            sb.DrawString(font, leftstring[1], new Vector2(sb.GraphicsDevice.Viewport.Width / 2 - titleWidth / 2 - TextureLeft.Width * 3 - font.MeasureString(leftstring[1]).X, sb.GraphicsDevice.Viewport.Height / 2 - TextureLeft.Height / 2 + font.MeasureString(leftstring[0]).Y + 3), leftcolor);

            //draw the top texture
            Color topcolor = Color.White;
            if (TopSelected)
                topcolor = Color.Green;
            // The top icon is centred horizontally, three icon heights above the middle. Its
            // caption lines stack above it, with the second ending 3 pixels above the icon.
            sb.Draw(TextureTop, new Vector2(sb.GraphicsDevice.Viewport.Width / 2 - TextureTop.Width / 2, sb.GraphicsDevice.Viewport.Height / 2 - TextureTop.Height * 3), Color.White);
            string[] topstring = TopText.Split('[');topstring[1] = "[" + topstring[1];
            sb.DrawString(font, topstring[0], new Vector2(sb.GraphicsDevice.Viewport.Width / 2 - font.MeasureString(topstring[0]).X / 2, sb.GraphicsDevice.Viewport.Height / 2 - TextureTop.Height * 3 - font.MeasureString(topstring[0]).Y * 2 - 5), topcolor);
            sb.DrawString(font, topstring[1], new Vector2(sb.GraphicsDevice.Viewport.Width / 2 - font.MeasureString(topstring[1]).X / 2, sb.GraphicsDevice.Viewport.Height / 2 - TextureTop.Height * 3 - font.MeasureString(topstring[0]).Y - 3), topcolor);

            //draw the right texture
            Color Rightcolor = Color.White;
            if (RightSelected)
                Rightcolor = Color.Green;
            // The right icon starts two icon widths past Title2's right edge, and its captions are
            // left-aligned at three widths, so they begin at the icon's right edge.
            sb.Draw(TextureRight, new Vector2(sb.GraphicsDevice.Viewport.Width / 2 + titleWidth / 2 + TextureRight.Width * 2, sb.GraphicsDevice.Viewport.Height / 2 - TextureRight.Height / 2), Color.White);
            string[] Rightstring = RightText.Split('[');Rightstring[1] = "[" + Rightstring[1];
            sb.DrawString(font, Rightstring[0], new Vector2(sb.GraphicsDevice.Viewport.Width / 2 + titleWidth / 2 + TextureRight.Width * 3, sb.GraphicsDevice.Viewport.Height / 2 - TextureRight.Height / 2), Rightcolor);
            sb.DrawString(font, Rightstring[1], new Vector2(sb.GraphicsDevice.Viewport.Width / 2 + titleWidth / 2 + TextureRight.Width * 3, sb.GraphicsDevice.Viewport.Height / 2 - TextureRight.Height / 2 + font.MeasureString(Rightstring[0]).Y + 3), Rightcolor);

            //draw the accept push button
            Color acceptcolor = new Color(.2f, .2f, .2f, 1);
            // The Accept label stays dark grey until any option is picked, while the button
            // texture itself is always white.
            if (RightSelected || LeftSelected || TopSelected)
                acceptcolor = Color.White;
            sb.Draw(TextureAccept, new Vector2(sb.GraphicsDevice.Viewport.Width / 2 - TextureAccept.Width / 2, sb.GraphicsDevice.Viewport.Height / 2 + TextureAccept.Height * 2), Color.White);
            string message = "Accept";
            // The label's top is one texture height below the button's top.
            sb.DrawString(font, message, new Vector2(sb.GraphicsDevice.Viewport.Width / 2 - font.MeasureString(message).X / 2, sb.GraphicsDevice.Viewport.Height / 2 + TextureAccept.Height * 3), acceptcolor);

        }
    }
}
