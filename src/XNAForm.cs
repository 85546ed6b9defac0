/*
 * Defines a container control that draws a background and title, then draws its children offset by
 * its own position. It turns gamepad or keyboard input into focus moves and clicks among its
 * XNAButton children. Update should run once per frame with the previous frame's pad and keyboard
 * states, which it uses to react only to fresh presses of confirm and cancel. Focus is kept both
 * in each child's focus flag and in FocusedID, which is used as an index into Controls, so each
 * child's ID must equal its position in the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace Catch_A_Cold
{
    class XNAForm : XNAControl
    {
        /// <summary>
        /// Counts updates since the last focus move. Starting at 100 lets the first press act at
        /// once; after a move, the next one needs more than 15 further updates.
        /// </summary>
        int ClickTimer = 100;

        //Index of the control that currently has focus
        public int FocusedID = -1;

        public List<XNAControl> Controls = new List<XNAControl>();


        public XNAForm(ContentManager Content, int id, Vector2 position, Vector2 size, string text)
            : base(Content)
        {
            ID = id;
            Position = position;
            Size = size;
            Text = text;
            TexturePath = "Form\\Form";
        }

        public XNAForm(ContentManager Content, int id, Vector2 position, Vector2 size, string text, string texturePath)
            : base(Content)
        {
            ID = id;
            Position = position;
            Size = size;
            Text = text;
            TexturePath = texturePath;
        }

        public ButtonCommand Update(GamePadState PreviousGPS, KeyboardState PreviousKS, PlayerIndex player)
        {
            if (Visible)
            {
                ClickTimer++;
                GamePadState gp = GamePad.GetState(player);
                KeyboardState kb = Keyboard.GetState();
                // Down is the stick below -0.15, D-pad down or the Down arrow. It repeats every 16
                // updates while held.
                if ((gp.ThumbSticks.Left.Y < -.15f || gp.IsButtonDown(Buttons.DPadDown) || kb.IsKeyDown(Keys.Down)) && ClickTimer > 15)
                {
                    ClickTimer = 0;
                    bool hasSelected = false;
                    // Loops until some button is focused, or until a form with no XNAButton has
                    // been searched once.
                    while (!hasSelected)
                    {
                        // Each pass clears the focused child and focuses the first XNAButton after
                        // it in list order. If the last button was focused, the pass ends with
                        // nothing focused, and the next pass falls through to the first button,
                        // wrapping around.
                        bool goingDown = false;
                        foreach (XNAControl c in Controls.ToArray())
                        {
                            if (c.focus)
                            {
                                c.focus ^= true;
                                goingDown = true;
                            }
                            else if (c.GetType() == typeof(XNAButton) && goingDown)
                            {
                                c.focus = true;
                                hasSelected = true;
                                FocusedID = c.ID;
                                break;
                            }
                        }
                        if (!goingDown)
                        {
                            foreach (XNAControl c in Controls.ToArray())
                            {
                                if (c.GetType() == typeof(XNAButton))
                                {
                                    c.focus = true;
                                    hasSelected = true;
                                    FocusedID = c.ID;
                                    break;
                                }
                            }
                            hasSelected = true;
                        }
                    }
                }
                if ((gp.ThumbSticks.Left.Y > .15f || gp.IsButtonDown(Buttons.DPadUp) || kb.IsKeyDown(Keys.Up)) && ClickTimer > 15)
                {
                    ClickTimer = 0;
                    bool hasSelected = false;
                    while (!hasSelected)
                    {
                        bool goingUp = false;
                        // Scans backwards from FocusedID over XNAButton entries only: the focused
                        // one is cleared and the next earlier button takes focus. With FocusedID
                        // at -1 the loop does not run. If the top button was focused, the next
                        // pass finds nothing focused and wraps to the last button.
                        for (int i = FocusedID; i >= 0; i--)
                        {
                            if (Controls[i].GetType() == typeof(XNAButton))
                            {
                                if (Controls[i].focus)
                                {
                                    Controls[i].focus ^= true;
                                    goingUp = true;
                                }
                                else if (Controls[i].GetType() == typeof(XNAButton) && goingUp)
                                {
                                    Controls[i].focus = true;
                                    hasSelected = true;
                                    FocusedID = Controls[i].ID;
                                    break;
                                }
                            }
                        }
                        if (!goingUp)
                        {
                            // Starts the focus at the last XNAButton in the list.
                            for (int i = Controls.Count - 1; i >= 0; i--)
                            {
                                if (Controls[i].GetType() == typeof(XNAButton))
                                {
                                    Controls[i].focus = true;
                                    hasSelected = true;
                                    FocusedID = Controls[i].ID;
                                    break;
                                }
                            }
                            hasSelected = true;
                        }
                    }
                }
                // Confirm fires only on the update where A, Start or Enter goes from up to down,
                // judged against the caller's previous states. It clicks the focused child and
                // reports AorStart.
                if (FocusedID != -1 && (gp.IsButtonDown(Buttons.A) && PreviousGPS.IsButtonUp(Buttons.A) || gp.IsButtonDown(Buttons.Start) && PreviousGPS.IsButtonUp(Buttons.Start) || kb.IsKeyDown(Keys.Enter) && PreviousKS.IsKeyUp(Keys.Enter)))
                {
                    Controls[FocusedID].OnClick();
                    return ButtonCommand.AorStart;
                }
                // Cancel with B, Back or Escape is edge-triggered the same way. It also clicks the
                // focused child, so the caller tells the two apart only by the return value.
                if (FocusedID != -1 && (gp.IsButtonDown(Buttons.B) && PreviousGPS.IsButtonUp(Buttons.B) || gp.IsButtonDown(Buttons.Back) && PreviousGPS.IsButtonUp(Buttons.Back) || kb.IsKeyDown(Keys.Escape) && PreviousKS.IsKeyUp(Keys.Escape)))
                {
                    Controls[FocusedID].OnClick();
                    return ButtonCommand.BorBack;
                }
            }
            // None is returned when the form is hidden or when no confirm or cancel press happened
            // this update, even if focus moved.
            return ButtonCommand.None;
        }

        public override void Draw(SpriteBatch sb, Vector2? parentPos)
        {
            if (Visible)
            {
                ParentPos = parentPos.HasValue ? parentPos.Value : Vector2.Zero;
                sb.Draw(Image, new Rectangle((int)(Position.X + ParentPos.X), (int)(Position.Y + ParentPos.Y), (int)Size.X, (int)Size.Y), Color.White);
                if (sf != null && Text != null)
                {
                    // The title is centred on Position.X plus half the width and placed at the
                    // form's top edge.
                    sb.DrawString(sf, Text, new Vector2((int)(Position.X + Size.X / 2 - sf.MeasureString(Text).X / 2), (int)(Position.Y + ParentPos.Y)), Color.Black);
                }
                // Iterating over a copy lets Controls change while the children draw.
                foreach (XNAControl c in Controls.ToArray())
                {
                    // Children get the form's own drawn position as their offset.
                    c.Draw(sb, new Vector2(Position.X + ParentPos.X, Position.Y + ParentPos.Y));
                }
            }
        }
    }
}
