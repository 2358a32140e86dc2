/*
 * Runs the title menu as a per-frame state machine, with a wandering amoeba drawn behind the cover
 * art. The screen moves from a press-Start prompt through gamer sign-in and an asynchronous
 * storage-device pick to a sliding stage carousel, and from there to either a difficulty carousel
 * or scrolling credits. Update runs one branch per frame, chosen by the first set flag among the
 * trial form, ShowPressStart, ShowProfileSelect, ShowStorageSelect, ShowButtons, ShowDifficulty
 * and Credits, and Draw renders the matching screen. Both carousels slide on an offset that
 * reaches ±300 before the index changes, and Draw spaces buttons 300 pixels apart with the same
 * offset. Control leaves the menu through the play and exit events.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Amoeba
{
    public class StartUpScreen : DrawableGameComponent
    {
        /// <summary>
        /// Frame counter incremented once per Draw; it drives the pulsing prompt alpha and the
        /// shader's Fade parameter.
        /// </summary>
        private float Fade = 0;
        /// <summary>
        /// Pad state saved at the end of each Update, so button presses count only on the frame
        /// they go from up to down.
        /// </summary>
        private GamePadState PrevGP;
        /// <summary>
        /// Menu stage flags: Update advances on the first one that is true, and the transitions
        /// clear one flag as they set the next.
        /// </summary>
        private bool ShowPressStart = true;
        /// <summary>
        /// Replaced with a fresh Player whenever no save loads and no stage is unlocked; it is
        /// handed to subscribers through play.
        /// </summary>
        public Player player;
        public delegate void Play(Player player);
        /// <summary>
        /// Raised when a stage and difficulty are confirmed, or directly for the stage that skips
        /// difficulty selection.
        /// </summary>
        public event Play play;
        public delegate void ExitGame();
        /// <summary>
        /// Raised when Back is pressed on the press-Start screen.
        /// </summary>
        public event ExitGame exit;
        private SpriteBatch spriteBatch;
        private Viewport view;
        private SpriteFont MessageFont;
        private Texture2D StartupTex;
        private Texture2D Button;
        private bool ShowButtons = false;
        private bool ShowProfileSelect = false;
        private bool ShowStorageSelect = false;
        private bool ShowDifficulty = false;
        /// <summary>
        /// Index into DifficultyStrings and cast to Difficulty on confirm: 0 Easy, 1 Normal, 2
        /// Hard.
        /// </summary>
        private int CurrentDifficulty = 0;
        /// <summary>
        /// Slide offset of the difficulty carousel; it runs to ±300 and is then reset to 0 as
        /// CurrentDifficulty moves by one.
        /// </summary>
        private float DifficultyMovingPos = 0;
        /// <summary>
        /// Index 0 is the credits entry and indices 1 to 7 are stages, so currentButton doubles as
        /// the stage number given to Animations.Stage.
        /// </summary>
        private string[] buttonStrings = new string[8];
        private string[] DifficultyStrings = new string[3];
        private Effect effect;
        /// <summary>
        /// Centred carousel entry; it ranges from 0 to player.UnlockedStages.
        /// </summary>
        private int currentButton = 0;
        private bool MovingLeft = false;
        private bool MovingRight = false;
        private bool MovingUp = false;
        private bool MovingDown = false;
        /// <summary>
        /// Set by StorageDeviceCallback, or directly when the selector can't be shown; Update polls
        /// it to leave the storage step.
        /// </summary>
        private bool StorageDeviceShown = false;
        /// <summary>
        /// Stage carousel slide offset. Moving left from 0 it goes -20 per frame, so it reaches
        /// -300 after 15 frames, and then currentButton is decremented.
        /// </summary>
        private float MovingPos = 0;
        private Random random;
        /// <summary>
        /// Drift acceleration added to the background amoeba each frame and rerolled at random in
        /// Update.
        /// </summary>
        private Vector2 acceleration;
        private GeneratedAmoeba amoeba;
        private bool Credits = false;
        /// <summary>
        /// Vertical credit offset in pixels; Update lowers it by 2 each frame, so the text rises.
        /// </summary>
        private int CreditScroll = 0;
        /// <summary>
        /// Notice shown when a trial player picks a stage beyond the first two; while visible it
        /// takes all menu input.
        /// </summary>
        private AmoebaForm frmTrial;
        public StartUpScreen(Game game, Player player)
            : base(game)
        {
            // Resets the global difficulty to Normal whenever the menu is built.
            Animations.Difficulty = Difficulty.Normal;
            this.player = player;
        }

        protected override void LoadContent()
        {
            random = new Random();
            spriteBatch = new SpriteBatch(Game.GraphicsDevice);
            view = Game.GraphicsDevice.Viewport;
            MessageFont = Game.Content.Load<SpriteFont>("MessageFont");
            StartupTex = Game.Content.Load<Texture2D>("AmoebaCover");
            Button = Game.Content.Load<Texture2D>("Button");
            effect = Game.Content.Load<Effect>("SoftSolid");
            buttonStrings[0] = "Credits";
            buttonStrings[1] = "Growth Stage";
            buttonStrings[2] = "Viral Stage";
            buttonStrings[3] = "Split Stage";
            buttonStrings[4] = "Atomic Stage";
            buttonStrings[5] = "Colonial Stage";
            buttonStrings[6] = "Defensive Stage";
            buttonStrings[7] = "Army Stage";
            DifficultyStrings[0] = "Easy";
            DifficultyStrings[1] = "Normal";
            DifficultyStrings[2] = "Hard";
            // Background amoeba starts at the centre of the title-safe area, with a random seed.
            amoeba = new GeneratedAmoeba(new Vector2(view.TitleSafeArea.Center.X, view.TitleSafeArea.Center.Y), random.Next(), Game.GraphicsDevice, 30, Game.Content);
            amoeba.GenerateComplexAmoebaTakeTwo(Game.GraphicsDevice, 30, 80f, false);
            amoeba.Size *= 2;
            // Each axis starts in [-1, 0.99] and is then divided by the amoeba's Acceleration;
            // Update renormalises the velocity each frame anyway.
            amoeba.velocity = new Vector2(random.Next(-100, 100) / 100f, random.Next(-100, 100) / 100f) / amoeba.Acceleration;
            // Integer steps from -5 to 5 give components from -0.05 to 0.05 in steps of 0.01.
            acceleration = new Vector2(random.Next(-5, 6) / 100f, random.Next(-5, 6) / 100f);
            // The form is half the title-safe width and 100 pixels tall; it stays hidden until
            // Show is called.
            frmTrial = new AmoebaForm(Game.GraphicsDevice, "Further stages are available in the full version only. Please purchase the full version to play.",
                new Vector2(view.TitleSafeArea.Width / 2, 100), true, MessageFont);
            // Puts the A-button close trigger in the bottom-right corner inside the border, firing
            // on pad A or the Enter key.
            frmTrial.AddTrigger(true, Animations.ButtonA, new Vector2(frmTrial.Size.X - frmTrial.boarderWidth - Animations.ButtonA.Width, frmTrial.Size.Y -
                frmTrial.boarderWidth - Animations.ButtonA.Height), Animations.Messages_Trigger_Close, Buttons.A, Keys.Enter);
            frmTrial.OnClose += GoToMarket;
        }
        /// <summary>
        /// Close handler for the trial form: it hides the form and, if the global menu state is
        /// Paused, switches it back to Playing.
        /// </summary>
        private void GoToMarket(AmoebaForm a)
        {

            frmTrial.Visible = false;
            if (Animations.gameMenu == GameMenu.Paused) Animations.gameMenu = GameMenu.Playing;
        }
        public override void Initialize()
        {

            base.Initialize();
        }
        public override void Update(GameTime gameTime)
        {
            // While the Guide (sign-in, storage selector) is visible, neither the amoeba nor any
            // menu step advances and PrevGP is not updated, so the flow resumes after the Guide
            // closes.
            if (!Guide.IsVisible)
            {
                // On average once in 50 frames, rerolls the drift to a wider range of about ±0.167
                // per axis (steps of 1/30).
                if (random.Next(0, 50) == 0)
                {
                    acceleration = new Vector2(random.Next(-5, 6) / 30f, random.Next(-5, 6) / 30f);
                }
                Vector2 accel = Vector2.Zero;
                // Once the amoeba is more than 300 pixels from the safe-area centre, a unit vector
                // toward the centre scaled by 1/20 (0.05) is added, which keeps it near the
                // middle.
                if ((amoeba.Position - new Vector2(view.TitleSafeArea.Center.X, view.TitleSafeArea.Center.Y)).Length() > 300)
                {
                    accel += OddsNEnds.NormalizeWithoutNA(new Vector2(view.TitleSafeArea.Center.X - amoeba.Position.X, view.TitleSafeArea.Center.Y - amoeba.Position.Y)) / 20;
                }
                accel += acceleration;
                // The new heading is normalised to length 3, so only direction changes; with the
                // next line the per-frame step is 1.5 × MaxObtainableVelocity pixels.
                amoeba.velocity = OddsNEnds.NormalizeWithoutNA(amoeba.velocity / amoeba.Acceleration + accel) * 3;
                amoeba.Position += amoeba.velocity * amoeba.MaxObtainableVelocity / 2;
                amoeba.currentAnim++;
                // Loops the amoeba's animation frames.
                if (amoeba.currentAnim >= amoeba.Animation.Length) amoeba.currentAnim = 0;
                // Defaults to the current player index's pad; the press-Start branch may overwrite
                // it with another connected pad.
                GamePadState gpState = GamePad.GetState(Animations.playerIndex);
                if (frmTrial.Visible)
                {
                    // While the trial form is visible it gets input and every other menu step is
                    // frozen.
                    frmTrial.Update(gpState, Keyboard.GetState());
                }
                else if (ShowPressStart)
                {
                    // Polls all four pads so any controller can claim the game with Start; an
                    // exception anywhere in the scan is handled by the catch below.
                    try
                    {
                        for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
                        {
                            GamePadState curgp = GamePad.GetState(i);
                            // A press counts against PrevGP, the single state saved last frame,
                            // and only if that pad was connected.
                            if (curgp.IsButtonDown(Buttons.Start) && PrevGP.IsButtonUp(Buttons.Start) && PrevGP.IsConnected)
                            {
                                // The pad that pressed Start becomes the active player index for
                                // the rest of the game.
                                Animations.Controller = true;
                                Animations.playerIndex = i;
                                ShowPressStart = false;
                                ShowProfileSelect = true;
                                // No profile on that pad: opens the one-pane sign-in Guide, and
                                // the sign-in result is checked in the profile step once the Guide
                                // closes. Failures to show it are swallowed.
                                if (Gamer.SignedInGamers[i] == null)
                                {

                                    try { Guide.ShowSignIn(1, false); }
                                    catch { }
                                }
                            }
                            else if (curgp.IsButtonDown(Buttons.Back) && PrevGP.IsButtonUp(Buttons.Back) && PrevGP.IsConnected)
                            {
                                if (exit != null) exit();
                            }
                            // After the loop gpState holds the last connected pad found, and that
                            // is what ends up in PrevGP.
                            if (curgp.IsConnected) gpState = curgp;
                        }
                    }
                    catch
                    {
                        // If polling threw, falls back to the profile step with player one's
                        // sign-in state.
                        ShowPressStart = false;
                        ShowProfileSelect = true;
                        if (Gamer.SignedInGamers[PlayerIndex.One] == null)
                        {
                            try { Guide.ShowSignIn(1, false); }
                            catch { }
                        }
                    }
                }
                else if (ShowProfileSelect)
                {
                    // Signed in: stores the gamer globally and opens the asynchronous storage
                    // selector, whose callback loads the save and raises StorageDeviceShown.
                    if (Gamer.SignedInGamers[Animations.playerIndex] != null)
                    {
                        Animations.gamer = Gamer.SignedInGamers[Animations.playerIndex];
                        ShowProfileSelect = false;
                        ShowStorageSelect = true;

                        try
                        {
                            Guide.BeginShowStorageDeviceSelector(Animations.playerIndex, StorageDeviceCallback, null);
                        }
                        catch
                        {
                            // Selector couldn't be shown, so the storage step passes straight
                            // through with the current player.
                            StorageDeviceShown = true;
                        }
                    }
                    else
                    {
                        // No signed-in gamer: skips storage entirely and starts a new Player
                        // unless stages are already unlocked.
                        ShowProfileSelect = false;
                        ShowStorageSelect = true;
                        StorageDeviceShown = true;
                        if (player.UnlockedStages == 0) player = new Player(random);
                    }
                }
                else if (ShowStorageSelect && StorageDeviceShown)
                {
                    // Waits here until the storage callback or a fallback sets StorageDeviceShown,
                    // then opens the stage carousel on the highest unlocked entry.
                    StorageDeviceShown = false;
                    ShowStorageSelect = false;
                    ShowButtons = true;
                    if (player.UnlockedStages == 0) player = new Player(random);
                    currentButton = player.UnlockedStages;
                }
                else if (ShowButtons)
                {
                    // A slide in progress advances each frame. The step is 20 when the offset is
                    // on the slide's own side of zero and 15 when it starts from the other side,
                    // then the index changes at ±300.
                    if (MovingLeft)
                    {
                        if (MovingPos <= 0)
                        {
                            MovingPos -= 20;
                        }
                        else MovingPos -= 15;
                        if (MovingPos <= -300)
                        {
                            MovingPos = 0;
                            MovingLeft = false;
                            currentButton--;
                        }
                    }
                    else if (MovingRight)
                    {
                        if (MovingPos >= 0)
                        {
                            MovingPos += 20;
                        }
                        else MovingPos += 15;
                        if (MovingPos >= 300)
                        {
                            MovingPos = 0;
                            MovingRight = false;
                            currentButton++;
                        }
                    }
                    // The stick starts a slide only within 0 and UnlockedStages, with a dead zone
                    // of ±0.15.
                    if (gpState.ThumbSticks.Left.X < -.15f && !MovingLeft)
                    {
                        if (currentButton > 0) MovingLeft = true;
                    }
                    else if (gpState.ThumbSticks.Left.X > .15f && !MovingRight)
                    {
                        if (currentButton < player.UnlockedStages) MovingRight = true;
                    }
                    // Confirms only when no slide is running, so currentButton is the entry
                    // actually centred.
                    if (gpState.IsButtonDown(Buttons.A) && PrevGP.IsButtonUp(Buttons.A) && PrevGP.IsConnected && !MovingRight && !MovingLeft)
                    {
                        // Entry 0 opens the credits and resets the scroll so they start from the
                        // bottom.
                        if (currentButton == 0)
                        {
                            ShowButtons = false;
                            Credits = true;
                            CreditScroll = 0;

                        }
                        else if (Guide.IsTrialMode && currentButton > 2)
                        {
                            frmTrial.Show();
                        }
                        else
                        {
                            // The stage whose number equals GameStage.PursueAndDestroy starts at
                            // once; every other stage goes to difficulty selection first.
                            Animations.Stage = currentButton;
                            if (Animations.Stage != GameStage.PursueAndDestroy)
                            {
                                ShowDifficulty = true;
                                ShowButtons = false;
                            }
                            else
                            {
                                play(player);
                            }
                           
                        }
                    }
                    else if (gpState.IsButtonDown(Buttons.B) && PrevGP.IsButtonUp(Buttons.B) && PrevGP.IsConnected)
                    {
                        MovingRight = false;
                        MovingLeft = false;
                        MovingPos = 0;
                        ShowButtons = false;
                        ShowPressStart = true;
                    }
                }
                else if (ShowDifficulty)
                {
                    // Mirrors the stage carousel: MovingUp lowers CurrentDifficulty and MovingDown
                    // raises it, each after the offset reaches ±300.
                    if (MovingUp)
                    {
                        if (DifficultyMovingPos <= 0)
                        {
                            DifficultyMovingPos -= 20;
                        }
                        else DifficultyMovingPos -= 15;
                        if (DifficultyMovingPos <= -300)
                        {
                            DifficultyMovingPos = 0;
                            MovingUp = false;
                            CurrentDifficulty--;
                        }
                    }
                    else if (MovingDown)
                    {
                        if (DifficultyMovingPos >= 0)
                        {
                            DifficultyMovingPos += 20;
                        }
                        else DifficultyMovingPos += 15;
                        if (DifficultyMovingPos >= 300)
                        {
                            DifficultyMovingPos = 0;
                            MovingDown = false;
                            CurrentDifficulty++;
                        }
                    }
                    // Left on the stick means lower difficulty and right means higher, using the
                    // same ±0.15 dead zone as the stage carousel.
                    if (gpState.ThumbSticks.Left.X < -.15f && !MovingUp)
                    {
                        if (CurrentDifficulty > 0) MovingUp = true;
                    }
                    else if (gpState.ThumbSticks.Left.X > .15f && !MovingDown)
                    {
                        // Normal is always reachable; Hard only if the player's UnlockedHard flag
                        // for this stage is set.
                        if (CurrentDifficulty < 1 || (CurrentDifficulty < 2 && player.UnlockedHard[currentButton])) MovingDown = true;
                    }
                    if (gpState.IsButtonDown(Buttons.A) && PrevGP.IsButtonUp(Buttons.A) && PrevGP.IsConnected && !MovingDown && !MovingUp)
                    {
                        // The carousel index is cast straight to Difficulty, so 0, 1 and 2 map to
                        // the enum's first three values.
                        Animations.Difficulty = (Difficulty)CurrentDifficulty;
                        if (play != null)
                        {
                            play(player);
                        }
                    }
                    else if (gpState.IsButtonDown(Buttons.B) && PrevGP.IsButtonUp(Buttons.B) && PrevGP.IsConnected)
                    {
                        DifficultyMovingPos = 0;
                        MovingDown = false;
                        MovingUp = false;
                        CurrentDifficulty = 0;
                        ShowDifficulty = false;
                        ShowButtons = true;
                    }
                }
                else if (Credits)
                {
                    // Scrolls 2 pixels up per frame; Draw ends the credits once the last line is
                    // above the screen.
                    CreditScroll -= 2;
                    // Unlike the other steps, this B check does not require PrevGP to be
                    // connected.
                    if (gpState.IsButtonDown(Buttons.B) && PrevGP.IsButtonUp(Buttons.B))
                    {
                        Credits = false;
                        ShowButtons = true;
                    }
                }
                // Saved only while the Guide is hidden, so presses made inside the Guide don't
                // register here afterward.
                PrevGP = gpState;
            }
            base.Update(gameTime);
        }
        public override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            spriteBatch.Begin();
            amoeba.Draw(spriteBatch, Vector2.Zero);
            // Cover art is stretched over the title-safe area, on top of the amoeba.
            spriteBatch.Draw(StartupTex, new Rectangle(view.TitleSafeArea.X, view.TitleSafeArea.Y, view.TitleSafeArea.Width, view.TitleSafeArea.Height), Color.White);
            if (ShowPressStart)
            {
                string msg = "Press Start to Begin or Back to Exit";
                // Alpha is |sin(Fade/10)|, which repeats every 10π ≈ 31 draws, so the prompt
                // pulses.
                spriteBatch.DrawString(MessageFont, msg, new Vector2((view.Width / 2) - (MessageFont.MeasureString(msg).X / 2),view.TitleSafeArea.Height - 100), new Color(Color.White, (float)Math.Abs(Math.Sin(Fade / 10f))));
            }
            else if (ShowButtons)
            {
                // Buttons left of the centred one are drawn plain and dimmed to 0.6 alpha. x =
                // centre − Length/2 − MovingPos + 300·(i − currentButton), so at MovingPos -300
                // the entry one step left sits in the centre.
                for (int i = 0; i < currentButton; i++)
                {
                    // Button width is 512, or twice the label width when the label is wider than
                    // 256; a 300-pixel label gives 600.
                    float Length = 512;
                    if (MessageFont.MeasureString(buttonStrings[i]).X > 256)
                    {
                        Length = MessageFont.MeasureString(buttonStrings[i]).X * 2;
                    }
                    Color Overlap = new Color(Color.White, .6f);
                    if (currentButton == i && !MovingRight && !MovingLeft)
                    {
                        Overlap = Color.White;
                    }
                    spriteBatch.Draw(Button, new Rectangle((int)(view.Width / 2 - Length / 2 - MovingPos + 300 * (i - currentButton)),
                        view.Height - 100 - Button.Height / 2, (int)Length, Button.Height), Overlap);
                }
                // The centred button is drawn in its own batch with the shader's Jello technique
                // at potency 0.02, animated by Fade.
                spriteBatch.End();
                effect.Parameters["Fade"].SetValue(Fade / 10f);
                effect.CurrentTechnique = effect.Techniques["Jello"];
                effect.Parameters["Potency"].SetValue(.02f);
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
                effect.Begin();
                effect.CurrentTechnique.Passes[0].Begin();
                {
                    int i = currentButton;
                    float Length = 512;
                    if (MessageFont.MeasureString(buttonStrings[i]).X > 256)
                    {
                        Length = MessageFont.MeasureString(buttonStrings[i]).X * 2;
                    }
                    Color Overlap = new Color(Color.White, .6f);
                    if (currentButton == i && !MovingRight && !MovingLeft)
                    {
                        Overlap = Color.White;
                    }
                    spriteBatch.Draw(Button, new Rectangle((int)(view.Width / 2 - Length / 2 - MovingPos + 300 * (i - currentButton)),
                        view.Height - 100 - Button.Height / 2, (int)Length, Button.Height), Overlap);
                }
                effect.CurrentTechnique.Passes[0].End();
                effect.End();
                spriteBatch.End();
                // All unlocked labels, one per entry from 0 to UnlockedStages, are drawn in one
                // batch with a weaker 0.005 wobble.
                effect.Parameters["Potency"].SetValue(.005f);
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
                effect.Begin();
                effect.CurrentTechnique.Passes[0].Begin();
                for (int i = 0; i < player.UnlockedStages + 1; i++)
                {
                    spriteBatch.DrawString(MessageFont, buttonStrings[i], new Vector2((int)(view.Width / 2 - (MessageFont.MeasureString(buttonStrings[i]).X / 2) - MovingPos + 300 * (i - currentButton)),
                        (int)((float)view.Height - 100 - MessageFont.MeasureString(buttonStrings[i]).Y / 2f)), Color.White);
                }
                effect.CurrentTechnique.Passes[0].End();
                effect.End();
                spriteBatch.End();
                // Buttons right of the centred one go into a plain batch that the shared End after
                // the branch closes.
                spriteBatch.Begin();
                for (int i = currentButton + 1; i < player.UnlockedStages + 1; i++)
                {
                    float Length = 512;
                    if (MessageFont.MeasureString(buttonStrings[i]).X > 256)
                    {
                        Length = MessageFont.MeasureString(buttonStrings[i]).X * 2;
                    }
                    Color Overlap = new Color(Color.White, .6f);
                    if (currentButton == i && !MovingRight && !MovingLeft)
                    {
                        Overlap = Color.White;
                    }
                    spriteBatch.Draw(Button, new Rectangle((int)(view.Width / 2 - Length / 2 - MovingPos + 300 * (i - currentButton)),
                        view.Height - 100 - Button.Height / 2, (int)Length, Button.Height), Overlap);
                }
            }
            else if (ShowDifficulty)
            {
                // Older saves may have no completion array, so it is created with one slot per
                // carousel entry.
                if (player.CompletedDifficulties == null)
                {
                    player.CompletedDifficulties = new int[8];
                }
                // Max is the highest selectable difficulty index: 1 (Normal), or 2 when Hard is
                // unlocked for this stage.
                int Max = 1;
                if (player.UnlockedHard[currentButton])
                {
                    Max = 2;
                }
                {
                    // The chosen stage's button and label are drawn 150 pixels up from the bottom,
                    // above the difficulty row.
                    int i = currentButton;
                    float Length = 512;
                    if (MessageFont.MeasureString(buttonStrings[i]).X > 256)
                    {
                        Length = MessageFont.MeasureString(buttonStrings[i]).X * 2;
                    }
                    Color Overlap = new Color(Color.White, .6f);
                    if (currentButton == i && !MovingRight && !MovingLeft)
                    {
                        Overlap = Color.White;
                    }
                    spriteBatch.Draw(Button, new Rectangle((int)(view.Width / 2 - Length / 2 - MovingPos + 300 * (i - currentButton)),
                        view.Height - 150 - Button.Height, (int)Length, Button.Height), Overlap);
                    spriteBatch.DrawString(MessageFont, buttonStrings[i], new Vector2((int)(view.Width / 2 - (MessageFont.MeasureString(buttonStrings[i]).X / 2) - MovingPos + 300 * (i - currentButton)),
                        (int)((float)view.Height - 150 - Button.Height / 2 - MessageFont.MeasureString(buttonStrings[i]).Y / 2f)), Color.White);
                }
                // Difficulties below the current one are drawn plain, tinted green when
                // CompletedDifficulties for this stage exceeds their index. A value of 2 marks
                // Easy and Normal.
                for (int i = 0; i < CurrentDifficulty; i++)
                {
                    float Length = 512;
                    if (MessageFont.MeasureString(DifficultyStrings[i]).X > 256)
                    {
                        Length = MessageFont.MeasureString(DifficultyStrings[i]).X * 2;
                    }
                    Color Overlap = new Color(Color.White, .6f);
                    if (CurrentDifficulty == i && !MovingDown && !MovingUp)
                    {
                        Overlap = Color.White;
                    }
                    // The green tint keeps the alpha already chosen (0.6 or 1).
                    if (player.CompletedDifficulties[currentButton] > i) Overlap = new Color(0, 1, 0, Overlap.A / 255f);
                    spriteBatch.Draw(Button, new Rectangle((int)(view.Width / 2 - Length / 2 - DifficultyMovingPos + 300 * (i - CurrentDifficulty)),
                        view.Height - 100 - Button.Height / 2, (int)Length, Button.Height), Overlap);
                }
                // The current difficulty button gets the 0.02 Jello wobble, as on the stage
                // carousel.
                spriteBatch.End();
                effect.Parameters["Fade"].SetValue(Fade / 10f);
                effect.CurrentTechnique = effect.Techniques["Jello"];
                effect.Parameters["Potency"].SetValue(.02f);
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
                effect.Begin();
                effect.CurrentTechnique.Passes[0].Begin();
                {
                    int i = CurrentDifficulty;
                    float Length = 512;
                    if (MessageFont.MeasureString(DifficultyStrings[i]).X > 256)
                    {
                        Length = MessageFont.MeasureString(DifficultyStrings[i]).X * 2;
                    }
                    Color Overlap = new Color(Color.White, .6f);
                    if (CurrentDifficulty == i && !MovingDown && !MovingUp)
                    {
                        Overlap = Color.White;
                    }
                    if (player.CompletedDifficulties[currentButton] > i) Overlap = new Color(0, 1, 0, Overlap.A / 255f);
                    spriteBatch.Draw(Button, new Rectangle((int)(view.Width / 2 - Length / 2 - DifficultyMovingPos + 300 * (i - CurrentDifficulty)),
                        view.Height - 100 - Button.Height / 2, (int)Length, Button.Height), Overlap);
                }
                effect.CurrentTechnique.Passes[0].End();
                effect.End();
                spriteBatch.End();
                effect.Parameters["Potency"].SetValue(.005f);
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
                effect.Begin();
                effect.CurrentTechnique.Passes[0].Begin();
                // All three labels are drawn, Hard included, even when Hard is locked.
                for (int i = 0; i < 3; i++)
                {
                    spriteBatch.DrawString(MessageFont, DifficultyStrings[i], new Vector2((int)(view.Width / 2 - (MessageFont.MeasureString(DifficultyStrings[i]).X / 2) - DifficultyMovingPos + 300 * (i - CurrentDifficulty)),
                        (int)((float)view.Height - 100 - MessageFont.MeasureString(DifficultyStrings[i]).Y / 2f)), Color.White);
                }
                effect.CurrentTechnique.Passes[0].End();
                effect.End();
                spriteBatch.End();
                spriteBatch.Begin();
                // Selectable difficulties above the current one, up to Max.
                for (int i = CurrentDifficulty + 1; i < Max + 1; i++)
                {
                    float Length = 512;
                    if (MessageFont.MeasureString(DifficultyStrings[i]).X > 256)
                    {
                        Length = MessageFont.MeasureString(DifficultyStrings[i]).X * 2;
                    }
                    Color Overlap = new Color(Color.White, .6f);
                    if (CurrentDifficulty == i && !MovingDown && !MovingUp)
                    {
                        Overlap = Color.White;
                    }
                    if (player.CompletedDifficulties[currentButton] > i) Overlap = new Color(0, 1, 0, Overlap.A / 255f);
                    spriteBatch.Draw(Button, new Rectangle((int)(view.Width / 2 - Length / 2 - DifficultyMovingPos + 300 * (i - CurrentDifficulty)),
                        view.Height - 100 - Button.Height / 2, (int)Length, Button.Height), Overlap);
                }
                // When Hard is locked its button is still drawn, greyed at 0.2 brightness and 0.6
                // alpha, under its label.
                if (Max == 1)
                {
                    int i = 2;
                    float Length = 512;
                    if (MessageFont.MeasureString(DifficultyStrings[i]).X > 256)
                    {
                        Length = MessageFont.MeasureString(DifficultyStrings[i]).X * 2;
                    }
                    Color Overlap = new Color(.2f, .2f, .2f, .6f);
                    if (CurrentDifficulty == i && !MovingDown && !MovingUp)
                    {
                        Overlap = Color.DarkGray;
                    }
                    if (player.CompletedDifficulties[currentButton] > i) Overlap = new Color(0, 1, 0, Overlap.A / 255f);
                    spriteBatch.Draw(Button, new Rectangle((int)(view.Width / 2 - Length / 2 - DifficultyMovingPos + 300 * (i - CurrentDifficulty)),
                        view.Height - 100 - Button.Height / 2, (int)Length, Button.Height), Overlap);
                }
            }
            else if (Credits)
            {
                string Skip = "Go Back";
                // B-button icon and red "Go Back" label at the bottom of the title-safe area, with
                // the icon to the left of the text.
                spriteBatch.Draw(Animations.ButtonB, new Vector2(view.Width / 2 - Animations.ButtonB.Width / 2 - MessageFont.MeasureString(Skip).X / 2,
                    view.TitleSafeArea.Y + view.TitleSafeArea.Height - 10 - Animations.ButtonB.Height), Color.White);
                spriteBatch.DrawString(MessageFont, Skip, new Vector2(view.Width / 2 + Animations.ButtonB.Width / 2 - MessageFont.MeasureString(Skip).X / 2,
                    view.TitleSafeArea.Y + view.TitleSafeArea.Height - 10 - Animations.ButtonB.Height + MessageFont.MeasureString(Skip).Y / 2), Color.Red);
                // Text is rebuilt every frame, and index ends as the number of lines filled.
                string[] CreditLines = new string[100];
                int index = 0;
                CreditLines[index] = "Lead Developer/Programmer:"; index++;
                CreditLines[index] = "                      Sam Rivera"; index++;
                CreditLines[index] = ""; index++;
                CreditLines[index] = ""; index++;
                CreditLines[index] = "Music:"; index++;
                CreditLines[index] = "      Amoeba Stage:"; index++;
                CreditLines[index] = "                      Lee Marlow - Beautiful Friendship"; index++;
                CreditLines[index] = "                      Lee Marlow and Kit Brenner - Catching Dreams"; index++;
                CreditLines[index] = "                      http://music.example"; index++;
                CreditLines[index] = "      Viral Stage:"; index++;
                CreditLines[index] = "                      Pat Ostrow - Ticklestick"; index++;
                CreditLines[index] = "                      Pat Ostrow - The Box"; index++;
                CreditLines[index] = "      Atomic Stage:"; index++;
                CreditLines[index] = "                      Pat Ostrow - Nickles and Dimes"; index++;
                CreditLines[index] = "      Defesive Stage:"; index++;
                CreditLines[index] = "                      Pat Ostrow - Newer Model"; index++;
                CreditLines[index] = "      Army Stage:"; index++;
                CreditLines[index] = "                      Pat Ostrow - Symphony of MiDi Orchestra"; index++;
                CreditLines[index] = "                      Pat Ostrow - What I've Done Today"; index++;
                CreditLines[index] = ""; index++;
                CreditLines[index] = ""; index++;
                CreditLines[index] = "Advanced Testing/Quality Inspection:"; index++;
                CreditLines[index] = "                      Dale Fenwick"; index++;
                CreditLines[index] = ""; index++;
                CreditLines[index] = ""; index++;
                CreditLines[index] = "Special Thanks To:"; index++;
                CreditLines[index] = "                      Alex"; index++;
                CreditLines[index] = "                      Blake"; index++;
                CreditLines[index] = "                      Casey"; index++;
                CreditLines[index] = "                      Drew"; index++;
                CreditLines[index] = "                      Eli"; index++;
                CreditLines[index] = "                      Finn"; index++;
                CreditLines[index] = "                      Gray"; index++;
                CreditLines[index] = "                      Harper"; index++;
                CreditLines[index] = "                      Indy"; index++;
                CreditLines[index] = "                      Jules"; index++;
                CreditLines[index] = "                      Kai"; index++;
                CreditLines[index] = ""; index++;
                CreditLines[index] = ""; index++;
                CreditLines[index] = ""; index++;
                CreditLines[index] = ""; index++;
                CreditLines[index] = "A new age is dawning . . ."; index++;
                CreditLines[index] = ""; index++;
                CreditLines[index] = "Bright Harbor Games"; index++;
                CreditLines[index] = ""; index++;
                CreditLines[index] = "http://www.brightharborgames.example"; index++;
                for (int i = 0; i < index; i++)
                {
                    // Lines are spaced by the height of "yP", which covers both ascender and
                    // descender, and start 10 pixels above the safe-area bottom, shifted by
                    // CreditScroll.
                    spriteBatch.DrawString(MessageFont, CreditLines[i], new Vector2(view.TitleSafeArea.X + 100, view.TitleSafeArea.Y + view.TitleSafeArea.Height - 10 + CreditScroll + MessageFont.MeasureString("yP").Y * i), Color.White);
                    // Once the bottom of the whole block (index lines) passes above the top of the
                    // viewport, the credits end and the stage carousel returns.
                    if (view.TitleSafeArea.Y + view.TitleSafeArea.Height - 10 + CreditScroll + MessageFont.MeasureString("yP").Y * index < view.Y)
                    {
                        Credits = false;
                        ShowButtons = true;
                    }
                }
            }
            // Closes whichever batch the branch left open; the trial form then draws in its own
            // batch so it lies over everything.
            spriteBatch.End();
            spriteBatch.Begin();
            frmTrial.Draw(spriteBatch);
            spriteBatch.End();
            // Advancing Fade here ties the pulse and wobble speed to the draw rate.
            Fade++;
            base.Draw(gameTime);
        }
        /// <summary>
        /// Runs when the storage selector completes and loads the save through OddsNEnds.LoadData
        /// into Animations.Storage. A failed or empty load keeps the current player unless nothing
        /// is unlocked, in which case a fresh one is made. StorageDeviceShown is set last, after
        /// player is assigned, which lets Update's storage step continue.
        /// </summary>
        void StorageDeviceCallback(IAsyncResult result)
        {
            object player = OddsNEnds.LoadData(result, ref Animations.Storage, typeof(Player), "Amoeba");
            if (player == null)
            {
                if (this.player.UnlockedStages == 0) this.player = new Player(random);
            }
            else this.player = (Player)player;
            StorageDeviceShown = true;
        }
    }
}
