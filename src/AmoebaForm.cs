/*
 * Shows a pop-up message box centered in the viewport. The constructor word-wraps the text, can
 * size the height to fit it, and paints the background texture once. Show and Close start a
 * scale-in or scale-out animation that Update steps one frame per call, and Rect sizes the box
 * from that frame. While the box is open, Update fires the triggers whose inputs are held, and
 * Draw adds the text and trigger images once the animation has settled.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Amoeba {
    /// <summary>
    /// Trigger is a value type, so reading one from a list gives a copy; each one must be filled in
    /// completely before it is added.
    /// </summary>
    struct Trigger {
        public AmoebaForm Parent;
        public delegate void Activate(AmoebaForm ParentForm);
        public Buttons button;
        public Keys key;
        public event Activate OnActivate;

        public Vector2 Position;
        public bool VisibleButton;
        public Texture2D ButtonTexture;

        public void TriggerIt() {
            if (OnActivate != null) OnActivate(Parent);
        }
    }

    class AmoebaForm {
        public delegate void Closed(AmoebaForm Sender);
        public event Closed OnClose;

        public Vector2 Size;
        string Text;
        Color FillColor1 = Color.Cyan, FillColor2 = Color.DarkGray;
        Texture2D Texture;
        public int boarderWidth = 10;
        GraphicsDevice graphics;
        Color[] c;

        List<string> Lines;
        List<Trigger> Triggers;
        SpriteFont currentFont;
        
        /// <summary>
        /// Opening and Closing give the direction Frame is moving; Open stays true from Show until
        /// the closing animation reaches frame 0.
        /// </summary>
        bool Opening;
        bool Closing;
        bool Open = false;
        int Frame;

        int MaxOpenAnim = 8;

        public bool Visible;

        /// <summary>
        /// Scales Size by s = 1.414 * sqrt(k^2 - (Frame - k)^2) / MaxOpenAnim, with k = MaxOpenAnim
        /// / 1.333, and centers the result in the viewport. With MaxOpenAnim 8, k is about 6.0, so
        /// s is 0 at frame 0, about 1.06 at frame 6 and about 1.00 at frame 8: the box overshoots
        /// slightly, then settles.
        /// </summary>
        public Rectangle Rect { get { return new Rectangle((int)(graphics.Viewport.Width / 2 - (int)Size.X / 2 * (1.414 * (float)Math.Sqrt(Math.Pow(MaxOpenAnim / 1.333, 2) - Math.Pow(Frame - MaxOpenAnim / 1.333, 2))) / MaxOpenAnim), (int)(graphics.Viewport.Height / 2 - (int)Size.Y / 2 * (1.414 * (float)Math.Sqrt(Math.Pow(MaxOpenAnim / 1.333, 2) - Math.Pow(Frame - MaxOpenAnim / 1.333, 2))) / MaxOpenAnim), (int)(Size.X * (1.414 * (float)Math.Sqrt(Math.Pow(MaxOpenAnim / 1.333, 2) - Math.Pow(Frame - MaxOpenAnim / 1.333, 2))) / MaxOpenAnim), (int)(Size.Y * (1.414 * (float)Math.Sqrt(Math.Pow(MaxOpenAnim / 1.333, 2) - Math.Pow(Frame - MaxOpenAnim / 1.333, 2))) / MaxOpenAnim)); } }

        public AmoebaForm(GraphicsDevice graphics, string Text, Vector2 size, bool autoSizeY, SpriteFont sf) {
            Triggers = new List<Trigger>();

            this.Text = Text;
            this.graphics = graphics;
            Size = size;

            currentFont = sf;
            Lines = WordWrap(currentFont, Text, (int)Size.X - boarderWidth*4);

            if (autoSizeY) {
                // Example: 3 lines of height 20 with border 10 give 3 * 21 + 40 = 103; anything
                // below 100 is raised to 100.
                Size.Y = Lines.Count * (currentFont.MeasureString(Lines[0]).Y + 1) + boarderWidth * 4;
                if (Size.Y < 100) Size.Y = 100;
            }

            Texture = Generate();
        }

        /// <summary>
        /// Greedy wrap: each time a space or the final character is added to build, build moves
        /// into word, so word always ends on a word boundary. A line is cut when word+build
        /// measures at least Width or the text runs out. The whole words found form the line,
        /// trailing space included; a word too long for the line is split where the limit was hit.
        /// </summary>
        public static List<string> WordWrap(SpriteFont sf, string Text, int Width) {
            List<string> r = new List<string>();

            string word = "", build;

            while (Text != "") { 
                build = ""; word = "";
                int onChar = 0;
                // The width is measured before the next character is appended, so a line can
                // overrun Width by one character.
                while (onChar < Text.Length && sf.MeasureString(word+build).X < Width) {
                    build += Text.Substring(onChar, 1);
                    if (onChar == Text.Length-1 || Text.Substring(onChar,1) == " ") {
                        word = word + build;
                        build = "";
                    }
                    onChar += 1;
                }
                if (word.Length > 0) { r.Add(word); Text = Text.Remove(0, word.Length); }
                else { r.Add(build); Text = Text.Remove(0, build.Length); }
            }
            

            return r;
        }

        /// <summary>
        /// Triggers are polled on every call while Open, even during the animations, so a held
        /// input fires its trigger again on each call.
        /// </summary>
        public void Update(GamePadState gs, KeyboardState ks) {
            if (Open) for (int i = 0; i < Triggers.Count; i++) {
                // A connected gamepad takes over: keys are checked only when no gamepad is
                // connected.
                if (gs.IsConnected) { if (gs.IsButtonDown(Triggers[i].button)) Triggers[i].TriggerIt(); }
                else if (ks.IsKeyDown(Triggers[i].key)) Triggers[i].TriggerIt();
            }
            if (Opening) {
                Frame += 1;
                if (Frame == MaxOpenAnim) Opening = false;
            } else if (Closing) {
                Frame -= 1;
                if (Frame == 0) {
                    Closing = false;
                    // OnClose runs while Open and Visible are still true.
                    if (OnClose != null) OnClose(this);
                    Open = false;
                    Visible = false;
                }
            }
        }

        public void Draw(SpriteBatch sb) {
            if (Open) {
                sb.Draw(Texture, Rect, Color.White);
                // Text and buttons show only when the box is fully open, so they never spill out
                // of a half-sized Rect; lines that start below the box are not drawn.
                if (!Opening && !Closing) {
                    Vector2 d = new Vector2(boarderWidth * 2, boarderWidth);
                    // The loop ends at the first line whose top is at or below the texture height.
                    for (int y = 0; y < Lines.Count && d.Y < Texture.Height; y++) {
                        for (int x = 0; x < Lines[y].Length; x++) {
                            Color clr = c[(int)d.X + (int)d.Y * Texture.Width];
                            sb.DrawString(currentFont, Lines[y].Substring(x, 1), new Vector2(d.X + Rect.X, d.Y + Rect.Y), Color.White);
                            // Each character is drawn separately, and the pen moves right by that
                            // character's measured width.
                            d.X += currentFont.MeasureString(Lines[y].Substring(x, 1)).X;
                        }
                        d.X = boarderWidth * 2;
                        d.Y += currentFont.MeasureString(Lines[y]).Y;
                    }

                    // Trigger positions are relative to the top-left corner of Rect.
                    for (int i = 0; i < Triggers.Count; i++) if (Triggers[i].VisibleButton) sb.Draw(Triggers[i].ButtonTexture, Triggers[i].Position + new Vector2(Rect.X, Rect.Y), Color.White);
                }
            }
        }

        /// <summary>
        /// Paints a ridge boarderWidth pixels wide in FillColor1 along each edge and a
        /// half-transparent gray gradient inside. The pixels are kept in c.
        /// </summary>
        Texture2D Generate() {
            Texture2D r;

            int w = (int)Size.X, h = (int)Size.Y;

            r = new Texture2D(graphics, w, h);

            c = new Color[w * h];

            for (int y = 0; y < boarderWidth; y++) {
                for (int x = 0; x < w; x++) {
                    // Alpha peaks mid-band: with boarderWidth 10, row 0 gets 0, row 5 gets 1 and
                    // row 9 gets 0.2.
                    c[x + (y) * r.Width] = new Color(FillColor1,  1 - (float)Math.Abs(y - boarderWidth / 2) / (boarderWidth / 2));
                    c[x + (h - y - 1) * r.Width] = new Color(FillColor1, 1 - (float)Math.Abs(y - boarderWidth / 2) / (boarderWidth / 2));
                }
            }
            for (int x = 0; x < boarderWidth; x++) {
                // Starting at row x and stopping before h - x means the side bands overwrite the
                // top and bottom bands only inside a diagonal at each corner.
                for (int y = x; y < h - x; y++) {
                    c[x + (y) * r.Width] = new Color(FillColor1, 1 - (float)Math.Abs(x - boarderWidth / 2) / (boarderWidth / 2));
                    c[w - x -1 + (y) * r.Width] = new Color(FillColor1, 1 - (float)Math.Abs(x - boarderWidth / 2) / (boarderWidth / 2));
                }
            }

            for (int y = boarderWidth; y < h - boarderWidth; y++) {
                for (int x = boarderWidth; x < w - boarderWidth; x++) {
                    // Brightness runs from 0 at the top-left to nearly 1 at the bottom-right.
                    float v = 0.5f * ((float)x / w) + 0.5f * ((float)y / h);
                    c[x + (y) * r.Width] = new Color(v,v,v,0.5f);
                }
            }

            r.SetData<Color>(c);

            return r;
        }

        public void AddTrigger(bool VisibleButton, Texture2D buttonTexture, Vector2 Position, Trigger.Activate callBack, Buttons Button, Keys key) {
            Trigger t = new Trigger();
            t.VisibleButton = VisibleButton;
            t.ButtonTexture = buttonTexture;
            t.Position = Position;
            t.OnActivate += callBack;
            t.button = Button;
            t.key = key;
            t.Parent = this;
            Triggers.Add(t);
        }

        public void AddTrigger(Vector2 Position, Trigger.Activate callBack, Buttons Button, Keys key) {
            Trigger t = new Trigger();
            // Draw skips this trigger because VisibleButton is false, so no texture is needed.
            t.VisibleButton = false;
            t.Position = Position;
            t.OnActivate += callBack;
            t.button = Button;
            t.key = key;
            t.Parent = this;
            Triggers.Add(t);
        }

        public void Show() {
            if (!Closing) {
                Visible = true;
                // Opening a form pauses a game in progress and leaves other menu states alone.
                if (Animations.gameMenu == GameMenu.Playing) Animations.gameMenu = GameMenu.Paused;
                // A form already open stays open; only a closed one starts its opening.
                if (!Open) Opening = true;
                Open = true;
            }
        }

        public void Close() {
            // Close is ignored while opening or when not open; Open stays true until the reverse
            // animation reaches frame 0.
            if (!Opening && Open) Closing = true;
        }
    }
}
