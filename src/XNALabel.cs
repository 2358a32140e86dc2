using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
// (F) a label is like a button but it doesnt have any commands
namespace Amoeba
{
    /// <summary>
    /// A text control that focus navigation skips, with optional word wrapping inside its bounds.
    /// </summary>
    class XNALabel : XNAControl
    {
        bool WordWrap;
        /// <summary>
        /// The character that forces a line break when wrapping; the default '\0' is passed on to
        /// WordWrap as a real character.
        /// </summary>
        public char newline; // (F) characting used for starting a new a new line
        public XNALabel(ContentManager Content, int id, Vector2 position, Vector2 size, string text, bool wordWrap) :
            base(Content)
        {
            ID = id;
            Position = position;
            Size = size;
            Text = text;
            TexturePath = "Form\\Label";
            WordWrap = wordWrap;
        }
        public override void Draw(SpriteBatch sb, Vector2? parentPos) // (F) unlike XNAButton, it has a wordwrap which wraps the words to make a square in the background
        {
            // parentPos is read without a null check, so a label must always be drawn with a
            // parent position.
            ParentPos = parentPos.Value;
            if (Visible)
            {
                if (focus)
                    sb.Draw(Image, new Rectangle((int)(Position.X + ParentPos.X), (int)(Position.Y + ParentPos.Y), (int)Size.X,
                        (int)Size.Y), Color.Gray);
                else
                    sb.Draw(Image, new Rectangle((int)(Position.X + ParentPos.X), (int)(Position.Y + ParentPos.Y), (int)Size.X,
                        (int)Size.Y), Color.White);

                // Wrapped text starts at the top left; without wrapping it is a single line
                // centred vertically against the left edge.
                if (WordWrap&& sf != null && Text != null)
                {
                    OddsNEnds.WordWrap(sf,sb,Text,new Rectangle((int)(Position.X + ParentPos.X), (int)(Position.Y + ParentPos.Y), (int)Size.X,
                    (int)Size.Y),0,0,FontColor,newline);
                }
                else if (sf != null && Text != null)
                    sb.DrawString(sf, Text, new Vector2(Position.X + ParentPos.X, Position.Y + ParentPos.Y + Size.Y / 2 - sf.MeasureString(Text).Y / 2), FontColor);
            }
        }
    }
}
