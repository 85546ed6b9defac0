/*
 * Provides two on-screen menus driven by gamepad or keyboard. AmoebaSelectionForm shows two title
 * lines with three labelled options around them and an Accept label; X, Y and B pick the left, top
 * and right option, and A (or Enter on the keyboard) raises OnClick for the picked one. AmoebaForm
 * is a pop-up panel. Its constructor word-wraps the text, sizes the panel and builds its bordered
 * texture once; Show and Close start a grow or shrink animation that Update advances one step per
 * call, and Draw renders the panel, then its text and trigger buttons once it is fully open. Each
 * Trigger binds one button and one key to a callback that receives the panel.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Catch_A_Cold
{
    class AmoebaSelectionForm
    {
        /// <summary>
        /// Handlers get the index of the option that was selected when accept was pressed.
        /// </summary>
        public delegate void Click(int Index);
        public string Title1;
        public string Title2;
        public event Click OnClick;
        public Texture2D TextureAccept;
        public Texture2D TextureLeft;
        public Texture2D TextureTop;
        public Texture2D TextureRight;
        public string LeftText;
        public string TopText;
        public string RightText;
        /// <summary>
        /// Update and Clear keep at most one of these three flags set, and Draw turns that option's
        /// text green.
        /// </summary>
        public bool RightSelected;
        public bool LeftSelected;
        public bool TopSelected;
        public SpriteFont font;
        public AmoebaSelectionForm(SpriteFont font, Texture2D left, Texture2D right, Texture2D top, Texture2D accept, string title1, string title2, string leftText, string topText, string rightText)
        {
            this.font = font;
            TextureAccept = accept;
            TextureLeft = left;
            TextureTop = top;
            TextureRight = right;
            Title1 = title1;
            Title2 = title2;
            LeftText = leftText;
            RightText = rightText;
            TopText = topText;
        }
        public void Clear()
        {
            RightSelected = false;
            LeftSelected = false;
            TopSelected = false;
        }
        /// <summary>
        /// Reads the pad when one is connected and otherwise the keyboard, never both. Only one
        /// branch runs per call, with accept taking precedence over B, X and Y. Checks repeat on
        /// every call while a button is held. Accept with nothing selected just clears.
        /// </summary>
        public void Update(GamePadState gs, KeyboardState ks)
        {
            if (gs.IsConnected)
            {
                if (gs.IsButtonDown(Buttons.A))
                {
                    if (LeftSelected)
                    {
                        if (OnClick != null) OnClick(0);
                    }
                    else if (TopSelected)
                    {
                        if (OnClick != null) OnClick(1);
                    }
                    else if (RightSelected)
                    {
                        if (OnClick != null) OnClick(2);
                    }
                    // Clearing after accept stops a held A from firing OnClick again on the next
                    // call.
                    RightSelected = false;
                    LeftSelected = false;
                    TopSelected = false;
                }
                else if (gs.IsButtonDown(Buttons.B))
                {
                    RightSelected = true;
                    LeftSelected = false;
                    TopSelected = false;
                }
                else if (gs.IsButtonDown(Buttons.X))
                {
                    RightSelected = false;
                    LeftSelected = true;
                    TopSelected = false;
                }
                else if (gs.IsButtonDown(Buttons.Y))
                {
                    RightSelected = false;
                    LeftSelected = false;
                    TopSelected = true;
                }
            }
            else
            {
                // The keyboard mirrors the pad: A or Enter accepts, B picks right, X left and Y
                // top.
                if (ks.IsKeyDown(Keys.A) || ks.IsKeyDown(Keys.Enter))
                {
                    // As on the pad, left gives 0, top 1 and right 2.
                    if (LeftSelected)
                    {
                        if (OnClick != null) OnClick(0);
                    }
                    else if (TopSelected)
                    {
                        if (OnClick != null) OnClick(1);
                    }
                    else if (RightSelected)
                    {
                        if (OnClick != null) OnClick(2);
                    }
                    RightSelected = false;
                    LeftSelected = false;
                    TopSelected = false;
                }
                else if (ks.IsKeyDown(Keys.B))
                {
                    RightSelected = true;
                    LeftSelected = false;
                    TopSelected = false;
                }
                else if (ks.IsKeyDown(Keys.X))
                {
                    RightSelected = false;
                    LeftSelected = true;
                    TopSelected = false;
                }
                else if (ks.IsKeyDown(Keys.Y))
                {
                    RightSelected = false;
                    LeftSelected = false;
                    TopSelected = true;
                }
            }
            
        }
        /// <summary>
        /// Centres Title1 just above the viewport's vertical middle and Title2 just below it. The
        /// three options are then placed relative to Title2's width so they clear the title text.
        /// Option textures are always drawn untinted; only their text changes colour.
        /// </summary>
        public void Draw(SpriteBatch sb)
        {
            Vector2 v = Vector2.Zero;
            v.X = sb.GraphicsDevice.Viewport.Width/2 - font.MeasureString(Title1).X / 2;
            v.Y = sb.GraphicsDevice.Viewport.Height / 2 - font.MeasureString(Title1).Y;
            Vector2 v2 = Vector2.Zero;
            v2.X = sb.GraphicsDevice.Viewport.Width / 2 - font.MeasureString(Title2).X / 2;
            v2.Y = sb.GraphicsDevice.Viewport.Height / 2;
            sb.DrawString(font, Title1, v, Color.Cyan);
            sb.DrawString(font, Title2, v2, Color.Cyan);
            // Measured once so both side options keep the same horizontal gap from the centred
            // title.
            int TitleWidth = (int)font.MeasureString(Title2).X;
            // Draw Item 1
            Color LeftColor = Color.White;
            if (LeftSelected)
                LeftColor = Color.Green;
            // Example: an 800-pixel-wide viewport, a 200-pixel Title2 and a 32-pixel left texture
            // put the left texture at x = 400 - 100 - 96 = 204.
            sb.Draw(TextureLeft, new Vector2(sb.GraphicsDevice.Viewport.Width / 2 - TitleWidth / 2 - TextureLeft.Width * 3, sb.GraphicsDevice.Viewport.Height / 2 - TextureLeft.Height / 2), Color.White);
            // Each option text must contain a '['. The part before it is drawn on the first line
            // and the part from '[' on the second, so the bracket that Split drops is put back.
            // Without a '[' the lookup of index 1 throws, and text after a second '[' is not
            // drawn.
            string[] Strings = LeftText.Split(new char[] { '[' });
            Strings[1] = "[" + Strings[1];
            // Both lines end at the texture's left edge, because each is shifted left by its own
            // measured width; the second line sits one line height plus 3 pixels lower.
            sb.DrawString(font, Strings[0], new Vector2(sb.GraphicsDevice.Viewport.Width / 2 - TitleWidth / 2 - TextureLeft.Width * 3 - font.MeasureString(Strings[0]).X, sb.GraphicsDevice.Viewport.Height / 2 - TextureLeft.Height / 2), LeftColor);
            sb.DrawString(font, Strings[1], new Vector2(sb.GraphicsDevice.Viewport.Width / 2 - TitleWidth / 2 - TextureLeft.Width * 3 - font.MeasureString(Strings[1]).X, sb.GraphicsDevice.Viewport.Height / 2 - TextureLeft.Height / 2 + font.MeasureString(Strings[0]).Y + 3), LeftColor);
            // Draw Item 2
            Color TopColor = Color.White;
            if (TopSelected)
                TopColor = Color.Green;  
            // The top texture is centred horizontally and raised three of its heights above the
            // middle.
            sb.Draw(TextureTop, new Vector2(sb.GraphicsDevice.Viewport.Width / 2 - TextureTop.Width / 2, sb.GraphicsDevice.Viewport.Height / 2 - TextureTop.Height * 3), Color.White);
            Strings = TopText.Split(new char[] { '[' });
            Strings[1] = "[" + Strings[1];
            // The two top lines stack above the texture, each centred. The second line ends 3
            // pixels above the texture and the first ends 2 pixels above the second.
            sb.DrawString(font, Strings[0], new Vector2(sb.GraphicsDevice.Viewport.Width / 2 - font.MeasureString(Strings[0]).X / 2, sb.GraphicsDevice.Viewport.Height / 2 - TextureTop.Height * 3 - font.MeasureString(Strings[0]).Y * 2 - 5), TopColor);
            sb.DrawString(font, Strings[1], new Vector2(sb.GraphicsDevice.Viewport.Width / 2 - font.MeasureString(Strings[1]).X / 2, sb.GraphicsDevice.Viewport.Height / 2 - TextureTop.Height * 3 - font.MeasureString(Strings[0]).Y - 3), TopColor);
            // Draw Item 3
            Color RightColor = Color.White;
            if (RightSelected)
                RightColor = Color.Green;
            // The right texture sits two of its widths beyond Title2's right end. Its text starts
            // one width further along, at the texture's right edge, and is left-aligned.
            sb.Draw(TextureRight, new Vector2(sb.GraphicsDevice.Viewport.Width / 2 + TitleWidth / 2 + TextureRight.Width * 2, sb.GraphicsDevice.Viewport.Height / 2 - TextureRight.Height / 2), Color.White);
            Strings = RightText.Split(new char[] { '[' });
            Strings[1] = "[" + Strings[1];
            sb.DrawString(font, Strings[0], new Vector2(sb.GraphicsDevice.Viewport.Width / 2 + TitleWidth / 2 + TextureRight.Width * 3, sb.GraphicsDevice.Viewport.Height / 2 - TextureRight.Height / 2), RightColor);
            sb.DrawString(font, Strings[1], new Vector2(sb.GraphicsDevice.Viewport.Width / 2 + TitleWidth / 2 + TextureRight.Width * 3, sb.GraphicsDevice.Viewport.Height / 2 - TextureRight.Height / 2 + font.MeasureString(Strings[0]).Y + 3), RightColor);
            // Draw Accept
            Color AcceptColor = new Color(0.2f, 0.2f, 0.2f, 1f);
            // Only the Accept label is dimmed to dark gray until some option is selected; its
            // texture is drawn untinted either way.
            if (RightSelected || LeftSelected || TopSelected)
                AcceptColor = Color.White;
            // The accept texture sits two of its heights below the middle, with its centred label
            // one height lower.
            sb.Draw(TextureAccept, new Vector2(sb.GraphicsDevice.Viewport.Width / 2 - TextureAccept.Width / 2, sb.GraphicsDevice.Viewport.Height / 2 + TextureAccept.Height * 2), Color.White);
            string Accept = "Accept";
            sb.DrawString(font, Accept, new Vector2(sb.GraphicsDevice.Viewport.Width / 2 - font.MeasureString(Accept).X / 2, sb.GraphicsDevice.Viewport.Height / 2 + TextureAccept.Height * 3), AcceptColor);
        }
    }
    /// <summary>
    /// When AmoebaForm.Update sees button down (pad connected) or key down (no pad), it calls
    /// TriggerIt, which passes Parent to the OnActivate handlers.
    /// </summary>
    struct Trigger
    {
        public AmoebaForm Parent;
        public delegate void Activate(AmoebaForm ParentForm);
        public event Activate OnActivate;
        public Buttons button;
        public Keys key;
        /// <summary>
        /// Offset from the panel's top-left corner; it is used only to draw ButtonTexture when
        /// VisibleButton is true.
        /// </summary>
        public Vector2 Position;
        public bool VisibleButton;
        public Texture2D ButtonTexture;
        public void TriggerIt()
        {
            if (OnActivate != null) OnActivate(Parent);
        }
        
    }
    /// <summary>
    /// Open marks the panel as drawn and reacting to triggers. Opening and Closing mark an
    /// animation in progress, and Frame counts its steps toward MaxOpenAnim.
    /// </summary>
    class AmoebaForm
    {
        public delegate void Closed(AmoebaForm Sender);
        private Color FillColor1 = Color.Cyan;
        private Color FillColor2 = Color.DarkGray;
        /// <summary>
        /// Text is inset by twice this width across and once down, and the wrap width is reduced by
        /// four times this width.
        /// </summary>
        public int borderWidth = 10;
        private bool Open = false;
        private int MaxOpenAnim = 8;
        public Vector2 Size;
        private string Text;
        private Texture2D Texture;
        private GraphicsDevice graphics;
        /// <summary>
        /// Pixel data of the generated texture, kept after it is uploaded.
        /// </summary>
        private Color[] c;
        private List<string> Lines;
        private List<Trigger> Triggers;
        private SpriteFont currentFont;
        private bool Opening;
        private bool Closing;
        private int Frame;
        public bool Visible;
        public Rectangle Rect
        {
            get
            {
                // Centres the panel on the viewport and scales its size by f = 1.414 * sqrt(a² -
                // (Frame - a)²) / MaxOpenAnim, where a = MaxOpenAnim / 1.333 ≈ 6. With MaxOpenAnim
                // 8, Frame 0 gives f = 0, Frame 6 about 1.06 and Frame 8 about 1.0. The panel
                // therefore grows along a circular arc, overshoots slightly and settles at roughly
                // Size.
                return new Rectangle((int)(graphics.Viewport.Width / 2 - (int)Size.X / 2 * (1.414 * (float)Math.Sqrt(Math.Pow(MaxOpenAnim / 1.333, 2) - Math.Pow(Frame - MaxOpenAnim / 1.333, 2))) / MaxOpenAnim), (int)(graphics.Viewport.Height / 2 - (int)Size.Y / 2 * (1.414 * (float)Math.Sqrt(Math.Pow(MaxOpenAnim / 1.333, 2) - Math.Pow(Frame - MaxOpenAnim / 1.333, 2))) / MaxOpenAnim), (int)(Size.X * (1.414 * (float)Math.Sqrt(Math.Pow(MaxOpenAnim / 1.333, 2) - Math.Pow(Frame - MaxOpenAnim / 1.333, 2))) / MaxOpenAnim), (int)(Size.Y * (1.414 * (float)Math.Sqrt(Math.Pow(MaxOpenAnim / 1.333, 2) - Math.Pow(Frame - MaxOpenAnim / 1.333, 2))) / MaxOpenAnim));
            }
        }
        /// <summary>
        /// Wrapping must come before Generate: with autoSizeY the height comes from the line count,
        /// and the texture is built at Size.
        /// </summary>
        public AmoebaForm(GraphicsDevice graphics, string Text, Vector2 size, bool autoSizeY, SpriteFont sf)
        {
            Triggers = new List<Trigger>();
            this.Text = Text;
            this.graphics = graphics;
            this.Size = size;
            this.currentFont = sf;
            this.Lines = WordWrap(currentFont,Text,(int)Size.X - borderWidth * 4);
            if (autoSizeY)
            {
                // The height fits every line plus one pixel each and four border widths, but is
                // never below 100. For example, 3 lines of 20-pixel text with a 10-pixel border
                // give 3 * 21 + 40 = 103. Text must not be empty here, because Lines[0] is
                // measured.
                Size.Y = Lines.Count * (currentFont.MeasureString(Lines[0]).Y + 1) + borderWidth*4;
                if(Size.Y < 100)
                    Size.Y = 100;
            }
            this.Texture = Generate();

        }
        /// <summary>
        /// Greedy wrap built one character at a time. Characters gather in Word until a space or
        /// the last character completes it, and each whole word then joins Line. The width test
        /// runs before each character is added, so a line can run up to one character past Width.
        /// An empty Text returns an empty list. Width must be positive, or no character is ever
        /// taken and the outer loop never ends.
        /// </summary>
        public static List<string> WordWrap(SpriteFont sf,string Text, int Width)
        {
            List<string> Lines = new List<string>();
            string Line = "";
            while(Text!="")
            {
                string Word = "";
                Line = "";
                UInt32 i = 0;
                while (i < Text.Length && sf.MeasureString(Line + Word).X < Width)
                {
                    Word += Text.Substring((int)i, 1);
                    if(i==Text.Length-1 || Text.Substring((int)i, 1) == " ")
                    {
                        Line += Word;
                        Word = "";
                    }
                    i++;
                }
                // When at least one whole word fit, the line ends there with its trailing space,
                // and the partly gathered word starts the next line. A single word too wide for
                // Width is instead cut where the width ran out.
                if(Line.Length > 0)
                {
                    Lines.Add(Line);
                    Text = Text.Remove(0, Line.Length);
                }
                else
                {
                    Lines.Add(Word);
                    Text = Text.Remove(0, Word.Length);
                }
            }
            return Lines;
        }
        /// <summary>
        /// Triggers are checked on every call while Open, including during the opening animation.
        /// They fire again on each call while their button or key stays down. Opening moves Frame
        /// up to MaxOpenAnim and Closing moves it down; the call that finds Frame at 0 raises
        /// OnClose and hides the panel.
        /// </summary>
        public void Update(GamePadState gs,KeyboardState ks)
        {
            if(Open)
            {
                for (int i = 0; i < Triggers.Count; i++)
                {
                    if (gs.IsConnected)
                    {
                        if (gs.IsButtonDown(Triggers[i].button))
                            Triggers[i].TriggerIt();
                    }
                    else if (ks.IsKeyDown(Triggers[i].key))
                        Triggers[i].TriggerIt();
                }
            }
            if(Opening)
            {
                Frame++;
                if(Frame == MaxOpenAnim)
                    Opening = false;
            }
            else if(Closing)
            {
                if(Frame == 0)
                {
                    Closing = false;
                    // OnClose runs while Open is still true.
                    if (OnClose != null) OnClose(this);
                    Open = false;
                    Opening = false;
                    Visible = false;
                }
                Frame--;
            }
        }
        public event Closed OnClose;
        /// <summary>
        /// The scaled texture is drawn while Open. Text and trigger buttons appear only when no
        /// animation is running, so they are placed against the full-size Rect.
        /// </summary>
        public void Draw(SpriteBatch sb)
        {
            if (Open)
            {
                sb.Draw(Texture, Rect, Color.White);
                if (!Opening && !Closing)
                {
                    Vector2 v = new Vector2(borderWidth * 2, borderWidth);
                    for (int i = 0; i < Lines.Count; i++)
                    {
                        for (int j = 0; j < Lines[i].Length; j++)
                        {
                            Color c = this.c[(int)v.X + (int)v.Y * Texture.Width];
                            // Each character is drawn and advanced by its own measured width,
                            // starting two border widths across and one down. Each line then moves
                            // down by its measured height.
                            sb.DrawString(currentFont, Lines[i].Substring(j, 1), new Vector2(v.X + Rect.X, v.Y + Rect.Y), Color.White);
                            v.X += currentFont.MeasureString(Lines[i].Substring(j, 1)).X;
                        }
                        v.X = borderWidth * 2;
                        v.Y += currentFont.MeasureString(Lines[i]).Y;
                    }
                    for (int i = 0; i < Triggers.Count; i++)
                    {
                        if (Triggers[i].VisibleButton)
                            sb.Draw(Triggers[i].ButtonTexture, Triggers[i].Position + new Vector2(Rect.X, Rect.Y), Color.White);
                    }
                }
            }
        }
        /// <summary>
        /// Builds the panel image at Size. It has a band borderWidth pixels thick around the edge
        /// in FillColor1, whose alpha peaks in the middle of the band, and a half-transparent gray
        /// interior that brightens from top-left to bottom-right.
        /// </summary>
        private Texture2D Generate()
        {
            int w = (int)Size.X;
            int h = (int)Size.Y;
            Texture2D Texture = new Texture2D(graphics, w, h);
            c = new Color[w * h];

            for (int j = 0; j < borderWidth; j++)
            {
                for (int i = 0; i < w; i++)
                {
                    // With borderWidth 10, alpha = 1 - |j - 5| / 5 gives 0 at the outer row, 1 at
                    // row 5 and 0.2 at row 9; the same row is mirrored to the bottom edge.
                    c[i + j * Texture.Width] = new Color(FillColor1.R, FillColor1.G, FillColor1.B, (1 - Math.Abs(j - borderWidth / 2) / (float)(borderWidth / 2)));
                    c[i + (h - j - 1) * Texture.Width] = new Color(FillColor1.R, FillColor1.G, FillColor1.B, (1 - Math.Abs(j - borderWidth / 2) / (float)(borderWidth / 2)));
                }
            }
            for (int i = 0; i < borderWidth; i++)
            {
                // Starting j at i lets the side columns overwrite the row band only on and past
                // the diagonal of each corner square, which gives mitred corners.
                for (int j = i; j < h - i; j++)
                {
                    c[i + j * Texture.Width] = new Color(FillColor1.R, FillColor1.G, FillColor1.B, (1 - Math.Abs(i - borderWidth / 2) / (float)(borderWidth / 2)));
                    c[w - i - 1 + j * Texture.Width] = new Color(FillColor1.R, FillColor1.G, FillColor1.B, (1 - Math.Abs(i - borderWidth / 2) / (float)(borderWidth / 2)));
                }
            }
            for (int j = borderWidth; j < h - borderWidth; j++)
            {
                for (int i = borderWidth; i < w - borderWidth; i++)
                {
                    // The gray level averages the x and y fractions: about 0 at the top-left, 0.5
                    // at the centre and close to 1 at the bottom-right, all at alpha 0.5.
                    float addition = 0.5f*(i / (float)w)+0.5f*(j / (float)h);
                    c[i + j * Texture.Width] = new Color(addition, addition, addition,0.5f);
                }
            }
            Texture.SetData<Color>(c);
            return Texture;
        }
        /// <summary>
        /// The callback receives this panel as Parent, so a handler can act on the panel that fired
        /// it.
        /// </summary>
        public void AddTrigger(bool VisibleButton, Texture2D buttonTexture, Vector2 Position, Trigger.Activate callBack, Buttons Button, Keys key)
        {
            Trigger Trig = new Trigger();
            Trig.VisibleButton = VisibleButton;
            Trig.ButtonTexture = buttonTexture;
            Trig.Position = Position;
            Trig.OnActivate += callBack;
            Trig.button = Button;
            Trig.key = key;
            Trig.Parent = this;
            Triggers.Add(Trig);
        }
        /// <summary>
        /// Same as the other overload but with no button image, so nothing is drawn for this
        /// trigger.
        /// </summary>
        public void AddTrigger(Vector2 Position, Trigger.Activate callBack, Buttons Button,Keys key)
        {
            Trigger Trig = new Trigger();
            Trig.VisibleButton = false;
            Trig.Position = Position;
            Trig.OnActivate += callBack;
            Trig.button = Button;
            Trig.key = key;
            Trig.Parent = this;
            Triggers.Add(Trig);
        }
        public void Show()
        {
            // Ignored while closing. Otherwise it marks the panel open and switches the game from
            // Playing to Paused.
            if (!Closing)
            {
                Visible = true;
                if (Animations.gameMenu == GameMenu.Playing)
                    Animations.gameMenu = GameMenu.Paused;
                // A panel already fully open stays open instead of growing past MaxOpenAnim.
                Opening = Frame < MaxOpenAnim;
                Open = true;
            }
        }
        public void Close()
        {
            // Ignored while opening, so a close requested during the grow animation is dropped;
            // otherwise Update shrinks the panel back to Frame 0.
            if (!Opening)
                Closing = true;
        }
    }
}
