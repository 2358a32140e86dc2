using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

//my way of making forms: add contruls
//it acts like a form, everything thing in that form is interactable.

namespace Amoeba
{
    /// <summary>
    /// A window holding child controls; it moves focus among the XNAButton children and turns
    /// select/back input into a ButtonCommand.
    /// </summary>
    class XNAForm : XNAControl // (F) heir of XNAControl
    {
        /// <summary>
        /// Starts above the 15-update threshold so the first up or down input is taken at once.
        /// </summary>
        int ClickTimer = 100;
        /// <summary>
        /// Also used as an index into Controls, so each button's ID must equal its position in the
        /// list.
        /// </summary>
        public int FocusedID = -1; // (F) means none
        public List<XNAControl> Controls = new List<XNAControl>(); // (F) a list of all the controls in this form

        public XNAForm(ContentManager Content, int id, Vector2 position, Vector2 size, string text) : // (F) you can set the image during the creation, or during the object
        // in this case we set them with default values
            base(Content)
        {
            ID = id;
            Position = position;
            Size=size;
            Text = text;
            TexturePath = "Form\\Form";
        }
        public XNAForm(ContentManager Content, int id, Vector2 position, Vector2 size, string text,string texturePath)
            : // (F) in this case we set the image of the form during the creation (another constructor)
            base(Content)
        {
            ID = id;
            Position = position;
            Size = size;
            Text = text;
            TexturePath = texturePath;
        }

        #region Handling Everything
        /// <summary>
        /// Call once per update with the previous frame's states; select and back fire only on the
        /// press edge, not while held.
        /// </summary>
        public ButtonCommand Update(GamePadState PreviousGPS,KeyboardState PreviousKS,PlayerIndex player) // (F) this handles all the inputs, if you want to change them here is the place
            // it calls the commands which you will use to change the states or close the form
        {
            if (Visible)
            {
                // Counts updates since the last focus move; a held stick or key repeats only after
                // more than 15 updates.
                ClickTimer++;
                GamePadState gp = GamePad.GetState(player);
                KeyboardState ks = Keyboard.GetState();
                
                // Stick Y below -0.15 is down; the 0.15 margin keeps a resting stick from moving
                // focus.
                if ((gp.ThumbSticks.Left.Y < -.15f || gp.IsButtonDown(Buttons.DPadDown) || ks.IsKeyDown(Keys.Down)) && ClickTimer > 15)
                {
                    ClickTimer = 0;
                    bool break2 = false;
                    while (!break2)
                    {
                        bool passedFocus = false;
                        // Clears the focused control and gives focus to the next XNAButton after
                        // it; labels and other types are skipped.
                        foreach (XNAControl x in Controls.ToArray())
                        {
                            if (x.focus == true)
                            {
                                x.focus = !x.focus;
                                passedFocus = true;
                            }
                            else if (x.GetType() == typeof(XNAButton) && passedFocus)
                            {

                                x.focus = true;
                                break2 = true;
                                FocusedID = (x.ID);
                                break;
                            }
                        }
                        // When nothing was focused, or the focused control had no button after it,
                        // focus wraps to the first button; with no buttons at all nothing takes focus.
                        if (!passedFocus)
                        {
                            break2 = true;
                            foreach (XNAControl x in Controls.ToArray())
                            {
                                if (x.GetType() == typeof(XNAButton))
                                {
                                    x.focus = true;
                                    break2 = true;
                                    FocusedID = (x.ID);
                                    break;
                                }
                            }
                        }
                    }
                }

                if ((gp.ThumbSticks.Left.Y > .15f || gp.IsButtonDown(Buttons.DPadUp) || ks.IsKeyDown(Keys.Up)) && ClickTimer > 15)
                {
                    ClickTimer = 0;
                    bool break2 = false;
                    while (!break2)
                    {
                        bool passedFocus = false;
                        // Walks back from FocusedID; this needs FocusedID to be a valid list
                        // index, so with -1 nothing is found here and focus goes to the last
                        // button.
                        for (int i = FocusedID; i >= 0; i--)
                        {
                            if (Controls[i].GetType() == typeof(XNAButton))
                            {
                                if (Controls[i].focus)
                                {
                                    Controls[i].focus = !Controls[i].focus;
                                    passedFocus = true;

                                }

                                else if (Controls[i].GetType() == typeof(XNAButton) && passedFocus)
                                {
                                    Controls[i].focus = true;
                                    break2 = true;
                                    FocusedID = (Controls[i].ID);
                                    break;
                                }
                            }


                        }
                        if (!passedFocus)
                        {
                            // Wraps to the last button in the list when no earlier button took
                            // focus; with no buttons at all nothing takes focus.
                            break2 = true;
                            for (int i = Controls.Count - 1; i >= 0; i--)
                            {
                                if (Controls[i].GetType() == typeof(XNAButton))
                                {
                                    Controls[i].focus = true;
                                    break2 = true;
                                    FocusedID = (Controls[i].ID);
                                    break;
                                }
                            }
                        }
                    }
                }
                // (F) after all this mess we know which button is selected so we need to add a handler or command for c# to run for that come after me
                if (((FocusedID != -1) && ((gp.IsButtonDown(Buttons.Start) && PreviousGPS.IsButtonUp(Buttons.Start)) || (gp.IsButtonDown(Buttons.A) && PreviousGPS.IsButtonUp(Buttons.A)) || (ks.IsKeyDown(Keys.Enter) && PreviousKS.IsKeyUp(Keys.Enter)))))
                {
                    
                    // The focused control's click handlers run before the command is returned, so
                    // a handler sees the click first.
                    Controls[FocusedID].OnClick();
                    return ButtonCommand.AorStart; // (F) here is the commander
                }

                if (((FocusedID != -1) && ((gp.IsButtonDown(Buttons.Back) && PreviousGPS.IsButtonUp(Buttons.Back)) || (gp.IsButtonDown(Buttons.B) && PreviousGPS.IsButtonUp(Buttons.B)) || (ks.IsKeyDown(Keys.Escape) && PreviousKS.IsKeyUp(Keys.Escape)))))
                {
                    
                    
                    // Back also raises the focused control's click event; handlers cannot tell it
                    // from select except through the returned BorBack.
                    Controls[FocusedID].OnClick();
                    return ButtonCommand.BorBack; // (F) another commander
                }
            }
            return ButtonCommand.None;
        }
        #endregion
        public override void Draw(SpriteBatch sb,Vector2? parentPos) // (F) here the form handles all controls
        {
            if (Visible)
            {
                // ParentPos is not set from parentPos here, so a form is drawn at the ParentPos
                // last stored.
                sb.Draw(Image, new Rectangle((int)(Position.X + ParentPos.X), (int)(Position.Y + ParentPos.Y), (int)Size.X,
                    (int)Size.Y), Color.White);

                if (sf != null && Text != null) // (F) draw the title
                {
                    // The title is centred across the width and drawn along the top edge.
                    sb.DrawString(sf, Text, new Vector2((int)(Position.X + Size.X / 2 - sf.MeasureString(Text).X / 2), (int)
                        (Position.Y + ParentPos.Y)), Color.Black);
                }
                foreach(XNAControl xc in Controls.ToArray())
                {
                    // Children are drawn after the form so the background does not cover them;
                    // they get the form position as their offset.
                    xc.Draw(sb, new Vector2(Position.X,Position.Y)); // (F) draw the child after the parent so the parent doesnt cover them

                }
            }
        }
    }
}
