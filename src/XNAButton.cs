/*
 * Defines a menu entry that XNAForm can move focus onto; it fills in the shared control fields and
 * picks the marble button texture, which loads at once.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace Catch_A_Cold
{
    class XNAButton : XNAControl
    {
        //Constructor
        public XNAButton(ContentManager Content, int id, Vector2 position, Vector2 size, string text)
            : base(Content)
        {
            ID = id;
            Position = position;
            Size = size;
            Text = text;
            TexturePath = "Form\\MarbleButton(144x34)";
        }
    }
}
