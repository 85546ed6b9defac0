/*
 * Serves as the base class for the menu widgets. It holds position, size, text and focus, draws a
 * textured box with centred text, and forwards clicks to the click event. The font is static and
 * is loaded by the first control built. The texture loads whenever TexturePath is assigned, which
 * subclasses do after this constructor has stored the ContentManager.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;


namespace Catch_A_Cold
{
    abstract class XNAControl
    {
        ContentManager Content;
        public static SpriteFont sf;
        public int ID;
        public bool focus = false;

        public XNAControl Parent = null;
        //Signature of the click handler
        public delegate void Click(object Sender, int Index);
        protected Color c = Color.White;
        public Color FontColor = Color.Black;

        //OnClick event function in delegate method
        public event Click click;
        public bool Visible = true;
        public Vector2 ParentPos, Position, Size;
        public string Text;

        private string texturePath;
        public string TexturePath
        {
            get { return texturePath; }
            set
            {
                texturePath = value;
                // The image reloads immediately, so assigning a path needs Content to be set and
                // the asset to exist.
                Reset();
            }
        }
        protected Texture2D Image;
        //Constructor
        public XNAControl(ContentManager content)
        {
            Content = content;
            if (sf == null) sf = Content.Load<SpriteFont>("Kootenay");
        }
        public virtual void Draw(SpriteBatch sb, Vector2? parentPos)
        {
            // A null parent offset means the control is drawn at its own Position.
            if (parentPos != null)
                ParentPos = parentPos.Value;
            else ParentPos = Vector2.Zero;
            if (Visible)
            {
                // A focused control is tinted gray to show the selection.
                if (focus)
                    sb.Draw(Image, new Rectangle((int)(Position.X + ParentPos.X), (int)(Position.Y + ParentPos.Y), (int)Size.X, (int)Size.Y), Color.Gray);
                else sb.Draw(Image, new Rectangle((int)(Position.X + ParentPos.X), (int)(Position.Y + ParentPos.Y), (int)Size.X, (int)Size.Y), Color.White);
                if (sf != null && Text != null)
                {
                    // The text is centred in the box by subtracting half its measured size, and
                    // the coordinates are cut to whole pixels.
                    sb.DrawString(sf, Text, new Vector2((int)(Position.X + ParentPos.X + Size.X / 2 - sf.MeasureString(Text).X / 2), (int)(Position.Y + ParentPos.Y + Size.Y / 2 - sf.MeasureString(Text).Y / 2)), FontColor);
                }
            }
        }

        public virtual void Reset()
        {
            Image = Content.Load<Texture2D>(texturePath);
        }

        public virtual void ButtonPressed(object Sender, GamePadState gp)
        {
            // Sender must be an XNAControl or the cast throws, and the click goes to that control
            // rather than to this one.
            XNAControl Control = (XNAControl)Sender;
            if (gp.Buttons.A == ButtonState.Pressed) Control.OnClick();
        }

        public virtual void OnClick()
        {
            // At least one handler must be subscribed, because invoking a null event throws; the
            // control's ID is passed as Index.
            click(this, ID);
        }

    }
}
