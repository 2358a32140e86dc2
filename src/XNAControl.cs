using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
namespace Amoeba
{
    /// <summary>
    /// Base for every menu element: holds position, size, texture, text and focus state, and draws
    /// itself offset by its parent's position.
    /// </summary>
    abstract class XNAControl
    {
        public delegate void Click(object Sender, int Index);
        private Click clickHandlers; // (F) make button respond to clicks

        public XNAControl Parent=null;
        private string texturePath; // (F) this is the path of the image you want to use

        /// <summary>
        /// Add and remove are synchronized so handlers can be attached from another thread without
        /// losing one in the delegate combine.
        /// </summary>
        public event Click click
        { [MethodImpl(MethodImplOptions.Synchronized)] add { clickHandlers += value; } [MethodImpl(MethodImplOptions.Synchronized)] remove { clickHandlers -= value; } }

        public string TexturePath // (F) this is the path of the image you want to use
        {
            get { return texturePath; }
            // Setting the path loads the texture at once, so the ContentManager must be set first;
            // the constructors assign it before TexturePath.
            set { texturePath = value; Reset(); }
        }

        public static SpriteFont sf;
        ContentManager Content;
        public int ID;
        public bool focus;
        protected Color c = Color.White; // (F) this isnt used in any of my code
        public Color FontColor = Color.Black; // (F) this is the colors of the font; make it different for labels and buttons if you need to
        public Vector2 ParentPos;
        public Vector2 Position; // (F) this is the position of the form
        public Vector2 Size; // (F) this is the size (width and height) of the form
        public string Text;
        public bool Visible=true; // (F) do you want this form to be visible?


        public XNAControl(ContentManager content)
        {
            Content = content;
            // The font is static and loaded by the first control built, so every control shares
            // it.
            if (sf==null)sf = Content.Load<SpriteFont>("Kootenay"); // (F) this is the font
        }

        public virtual void Draw(SpriteBatch sb,Vector2?parentPos) // (F) this is a generalized draw model you can call by SpriteBatch without knowing what object it is
        {

            // A null parent position means the control is drawn in screen coordinates.
            if (parentPos != null)
                ParentPos = parentPos.Value;
            else
                ParentPos = new Vector2(0);
            if (Visible)
            {
                if (focus)
                    sb.Draw(Image, new Rectangle((int)(Position.X + ParentPos.X), (int)(Position.Y + ParentPos.Y), (int)Size.X,
                        (int)Size.Y), Color.Gray); // (F) this is for selecting, Color.Gray will make it look gray
                else
                    sb.Draw(Image, new Rectangle((int)(Position.X + ParentPos.X), (int)(Position.Y + ParentPos.Y), (int)Size.X,
                        (int)Size.Y), Color.White);

                if (sf != null && Text != null) // (F) text like start or exit
                {
                    // Text is centred: a 100-wide control at X 10 with 40-wide text draws it at 10
                    // + 50 - 20 = 40.
                    sb.DrawString(sf, Text, new Vector2(
                        (int)(Position.X + ParentPos.X + Size.X / 2 - sf.MeasureString(Text).X / 2), (int)
                        (Position.Y + ParentPos.Y + Size.Y / 2 - sf.MeasureString(Text).Y / 2)), FontColor);
                }
            }

        }

        public virtual void Reset() // (F) reloads the bitmap from TexturePath
        {

            Image = Content.Load<Texture2D>(texturePath);
        }
        protected Texture2D Image; // (F) the background


        public virtual void ButtonPressed(object Sender, GamePadState gp)
        {
            XNAControl xb = (XNAControl)Sender;
            if (gp.Buttons.A == ButtonState.Pressed)
                xb.OnClick();
        }
        /// <summary>
        /// Raises the click event with this control's ID; with no handler attached nothing runs.
        /// </summary>
        public virtual void OnClick()
        {
            Click click = clickHandlers;
            if (click != null) click(this, ID); // (F) clicking is ON
        }
    }
}
