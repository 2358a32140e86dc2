/*
 * Button control that only sets its ID, position, size, text and a fixed marble button texture.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

// (F) has the same components as XNAControl
namespace Amoeba
{
    class XNAButton : XNAControl
    {
        public XNAButton(ContentManager Content, int id, Vector2 position, Vector2 size, string text) :
            base(Content)
        {
            ID = id;
            Position = position;
            Size = size;
            Text = text;
            // Setting TexturePath runs Reset, which loads the image through the ContentManager
            // passed to the base constructor.
            TexturePath = "Form\\MarbleButton(144x34)";
        }
    }
}
