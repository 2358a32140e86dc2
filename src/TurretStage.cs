/*
 * A turret-defence stage for an amoeba game. LoadContent starts a background thread that builds
 * the turrets, colony and message forms while a loading screen runs. Once the thread clears
 * Loading, Start or Enter switches the shared Animations.gameMenu to Playing. Each Playing frame
 * moves photons, poison-layer circles, fired poisons and falling amoebas, resolves their
 * collisions, spawns amoebas for the current wave, and ends the wave when none remain. Between
 * waves, gameplay freezes and an upgrade menu waits for a choice. Draw renders the same lists and
 * also picks the next random hint, so Update and Draw both change HintFrames.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;
using System.Threading;

namespace Amoeba
{
    public class TurretStage : DrawableGameComponent
    {
        #region Variables
        /// <summary>
        /// Number of frames a hint stays on screen. Draw resets HintFrames to this value when it
        /// picks a hint, and Update counts it down once per Playing frame.
        /// </summary>
        private const int HintDuration = 157;

        /// <summary>
        /// Passed to both turrets' Update every gameplay frame. It starts at 50, 40 or 30 by
        /// difficulty, and each accepted Y upgrade adds 10 while it is below 70, so every
        /// difficulty tops out at exactly 70.
        /// </summary>
        public int TurretOverheatAmount;
        /// <summary>
        /// Size of the current wave: 4, 6 or 8 amoebas per wave number by difficulty. For example,
        /// Normal on wave 3 gives 6 × 3 = 18 amoebas.
        /// </summary>
        public int TurretAmoebaAmount
        {
            get
            {
                if (Animations.Difficulty == Difficulty.Easy)
                    return 4 * TurretWave;
                else if (Animations.Difficulty == Difficulty.Normal)
                    return 6 * TurretWave;
                else
                    return 8 * TurretWave;
            }
        }
        /// <summary>
        /// Incremented when a wave ends. StageComplete is raised once it exceeds 4, that is, after
        /// the fourth wave.
        /// </summary>
        public int TurretWave = 1;
        /// <summary>
        /// Passed to each turret's Shoot. Each X upgrade adds 3, and landing on exactly 14 adds
        /// another 3, so the sequence is 5, 8, 11, 17. Once it is at least 14 the upgrade is
        /// refused and greyed out.
        /// </summary>
        public int TurretShootingPower = 5;
        /// <summary>
        /// Counts poison layers generated so far. GeneratePoisonLayer doubles the circle count once
        /// this is 2 or more, which means from the third layer on.
        /// </summary>
        public int TurretPoisonLayers = 0;

        /// <summary>
        /// Text of the current hint, drawn only while HintFrames is positive.
        /// </summary>
        private string Hint;

        /// <summary>
        /// Decremented every Playing frame and allowed to go negative. Draw shows the hint only
        /// while it is above zero and chooses a new one only once it is zero or below.
        /// </summary>
        private int HintFrames = 0;

        /// <summary>
        /// Raised from the pause screen when Back is newly pressed, and only if a handler is
        /// attached.
        /// </summary>
        public delegate void ToMainMenu(Player player);
        /// <summary>
        /// Occurs when the player exits to the main menu from the pause screen.
        /// </summary>
        public event ToMainMenu MainMenu;

        /// <summary>
        /// Raised when TurretWave passes 4, only if a handler is attached. EndLoading is set just
        /// before it is raised.
        /// </summary>
        public delegate void CompletedStage(Player player);
        /// <summary>
        /// Occurs when the player beats the 4th wave of enemies.
        /// </summary>
        public event CompletedStage StageComplete;

        /// <summary>
        /// Gamepad state from the previous frame, used to act on Start and Back only on the frame
        /// they go down. It is also stored on the Start press that leaves the loading screen, so
        /// that press is not read again as a pause.
        /// </summary>
        private GamePadState PrevGS;

        /// <summary>
        /// Playlist for the stage. CurrentSong cycles through it and wraps to 0, so with one entry
        /// it always replays the same song.
        /// </summary>
        private Song[] TurretSong = new Song[1];
        private int CurrentSong = 0;

        /// <summary>
        /// Set whenever the game pauses. Pause input is handled only while it and GameMenu.Paused
        /// are both true, and it makes Draw show the resume/exit prompt.
        /// </summary>
        private bool isPaused = false;

        /// <summary>
        /// The player for this stage.
        /// </summary>
        public Player player;

        /// <summary>
        /// Used for the random number generator.
        /// </summary>
        private Random random;

        /// <summary>
        /// The elements that make up the stage.
        /// </summary>
        public BkgBase bkg;

        /// <summary>
        /// Created in LoadContent. Draw uses it for a single Begin/End pass per frame.
        /// </summary>
        private SpriteBatch spriteBatch;
        /// <summary>
        /// Viewport captured in LoadContent. All positions, spawn ranges and menu layout are
        /// computed from it and its title safe area.
        /// </summary>
        private Viewport view;

        /// <summary>
        /// Placed at the bottom-left and bottom-right corners of the title safe area by the loading
        /// thread.
        /// </summary>
        private GeneratedTurret LeftTurret, RightTurret;

        /// <summary>
        /// PCircs holds poisons fired by the turrets; it is cleared at each wave end. PLayer holds
        /// the circles of bought poison layers, which sweep back and forth above the colony and
        /// persist across waves.
        /// </summary>
        private List<PoisonCircle> PCircs, PLayer;
        /// <summary>
        /// Amoebas currently on screen. AmoebaCount counts how many this wave has generated, so the
        /// difference gives how many have left the screen.
        /// </summary>
        private List<GeneratedAmoeba> Amoebas;
        /// <summary>
        /// Photons released by killed amoebas. Each one that falls off the bottom adds one to
        /// player.CondensedLightPhotons, and a wave cannot end while any are still falling.
        /// </summary>
        private List<Photon> Photons;

        /// <summary>
        /// Iterated by both Update and Draw; created by the loading thread.
        /// </summary>
        private List<AmoebaForm> Messages;

        /// <summary>
        /// True between waves. It stops the gameplay block in Update, shows the upgrade menu in
        /// Draw, and is cleared only when an upgrade is accepted.
        /// </summary>
        private bool WaveComplete;

        /// <summary>
        /// Current upgrade highlight. Each select press sets exactly one of the three flags, and
        /// accepting clears all three.
        /// </summary>
        private bool BSelected, XSelected, YSelected;

        /// <summary>
        /// Amount of amoebas generated in the current wave.
        /// </summary>
        private int AmoebaCount = 0;

        /// <summary>
        /// Loading stays true until the loading thread has finished everything, so Start is ignored
        /// until then. IsPlayingSong stops Play from being called again before MediaPlayer reports
        /// Playing. EndLoading hides the story text on the loading screen once the stage has been
        /// completed.
        /// </summary>
        private bool Loading = true, IsPlayingSong, EndLoading = false;

        /// <summary>
        /// The loading screen information.
        /// </summary>
        private LoadingScreen loadScreen;

        /// <summary>
        /// The thread that loads all the content.
        /// </summary>
        private Thread LoadThread;

        /// <summary>
        /// Used to determine which difficulty the turret will generate based upon.
        /// </summary>
        private int AmoebaChance
        {
            // Sets the spawn odds in Update as random.Next(0, AmoebaChance / TurretAmoebaAmount *
            // 3) == 0, using integer division. For example, Normal wave 1 gives 800 / 6 = 133,
            // times 3 is 399, so there is a 1 in 399 chance per frame. Hard wave 4 gives 640 / 32
            // = 20, times 3 is 60, so there is a 1 in 60 chance.
            get
            {
                if (Animations.Difficulty == Difficulty.Easy)
                    return 1000;
                else if (Animations.Difficulty == Difficulty.Normal)
                    return 800;
                else
                    return 640;
            }
        }

        /// <summary>
        /// Loaded in LoadContent so the loading text can be drawn right away, and loaded again on
        /// the loading thread.
        /// </summary>
        private SpriteFont MessageFont;

        /// <summary>
        /// Tutorial forms. The first three are each shown at most once per stage, tracked by the
        /// flags below, and are skipped on Hard. frmGameOver is shown every time the colony is
        /// emptied.
        /// </summary>
        AmoebaForm frmTurret;
        AmoebaForm frmEatCircles;
        AmoebaForm frmUpgrades;
        AmoebaForm frmGameOver;

        bool frmTurretShowed, frmEatCirclesShowed, frmUpgradesShowed;
        #endregion

        /// <summary>
        /// Stores the player and sets the difficulty-based overheat amount. LoadAll repeats that
        /// setting on each reset.
        /// </summary>
        public TurretStage(Game game, Player player)
            : base(game)
        {
            this.player = player;

            if (Animations.Difficulty == Difficulty.Easy)
                TurretOverheatAmount = 50;
            else if (Animations.Difficulty == Difficulty.Normal)
                TurretOverheatAmount = 40;
            else
                TurretOverheatAmount = 30;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Runs on the game thread. It must finish the viewport, sprite batch, font and Loading
        /// state before the loading thread starts, because Update and Draw run during loading and
        /// read them.
        /// </summary>
        protected override void LoadContent()
        {
            // Load the sprite batch
            view = Game.GraphicsDevice.Viewport;
            // Created before the viewport is read again below; both reads return the same device
            // viewport.
            spriteBatch = new SpriteBatch(Game.GraphicsDevice);

            // Get the view size
            view = Game.GraphicsDevice.Viewport;

            // Loaded synchronously because Draw needs it for the "Loading..." text while the
            // thread is still working.
            MessageFont = Game.Content.Load<SpriteFont>("MessageFont");

            // Drives the animated background shown until the player presses Start.
            loadScreen = new LoadingScreen(Game.GraphicsDevice, Game.Content);

            // Set the gamemode
            Animations.gameMenu = GameMenu.Loading;

            // Set before the thread starts so the Start check in Update cannot run ahead of the
            // content.
            Loading = true;

            // The thread runs LoadAllThroughThread. While gameMenu is Loading, Update and Draw
            // touch only the loading screen and text, not the lists the thread is filling.
            LoadThread = new Thread(LoadAllThroughThread);
            LoadThread.Start();
        }

        /// <summary>
        /// Initializes all the fields of the game class and creates/positions the stage elements.
        /// </summary>
        private void LoadAll()
        {
            PCircs = new List<PoisonCircle>();
            PLayer = new List<PoisonCircle>();
            Amoebas = new List<GeneratedAmoeba>();
            Photons = new List<Photon>();

            // A new background seeded from random rebuilds the colony's circles, which is what
            // restores the base after a game over.
            bkg = new BkgBase(random.Next(), view.Width, Game.GraphicsDevice, view);

            AmoebaCount = 0;
            TurretWave = 1;
            TurretPoisonLayers = 0;
            TurretShootingPower = 5;

            if (Animations.Difficulty == Difficulty.Easy)
                TurretOverheatAmount = 50;
            else if (Animations.Difficulty == Difficulty.Normal)
                TurretOverheatAmount = 40;
            else
                TurretOverheatAmount = 30;
        }

        /// <summary>
        /// Loading order matters: random must exist before the turrets and LoadAll use it, and the
        /// font must exist before LoadForms measures text. Loading is cleared last, so Update lets
        /// the player start only after every object is built.
        /// </summary>
        private void LoadAllThroughThread()
        {
            Messages = new List<AmoebaForm>();

            MessageFont = Game.Content.Load<SpriteFont>("MessageFont");

            TurretSong[0] = Game.Content.Load<Song>("Lemmon5");

            random = new Random();
            // Each turret gets its own random seed and is tinted with the player's fill colour.
            LeftTurret = new GeneratedTurret(random.Next(), Game.GraphicsDevice, player.FillColor);
            // Offset by half the base rectangle from the safe area's left edge and from the
            // viewport bottom given by view.Y plus the safe-area height. This keeps the left base
            // inside the bottom-left corner.
            LeftTurret.Position = new Vector2(view.TitleSafeArea.X + LeftTurret.BaseRect.Width / 2,
                view.Y + view.TitleSafeArea.Height - LeftTurret.BaseRect.Height / 2);

            // Mirrors the left turret, offset by half its base from the safe area's right edge.
            RightTurret = new GeneratedTurret(random.Next(), Game.GraphicsDevice, player.FillColor);
            RightTurret.Position = new Vector2(view.TitleSafeArea.X + view.TitleSafeArea.Width - RightTurret.BaseRect.Width / 2,
                view.Y + view.TitleSafeArea.Height - RightTurret.BaseRect.Height / 2);

            LoadAll();

            GeneratedAmoeba TestAmoeba = new GeneratedAmoeba(Vector2.Zero, 0, Game.GraphicsDevice, 30, Game.Content);
            TestAmoeba.fade = true;
            TestAmoeba.outline = true;
            TestAmoeba.fill = true;
            TestAmoeba.StartingSize = 20f;
            TestAmoeba.StartingGrowth = 6f;
            TestAmoeba.GenerateComplexAmoebaTakeTwo(Game.GraphicsDevice, 30, 40f, false);

            // Needs MessageFont and view, both set above.
            LoadForms();

            // Written last; Update polls this flag to allow leaving the loading screen.
            Loading = false;
        }

        /// <summary>
        /// Builds the four message forms, all centred at half the safe-area width and y = 100. Each
        /// gets a close trigger at the bottom-right inside its border, computed as form size minus
        /// border width minus button size. All four report closing to Animations.Messages_OnClose.
        /// </summary>
        public void LoadForms()
        {
            frmTurret = new AmoebaForm(Game.GraphicsDevice, "Defend your colony by shooting the oncoming waves of amoebas. Point the left and right thumbsticks in the direction you want to shoot and pull the corresponding trigger.",
                new Vector2(view.TitleSafeArea.Width / 2, 100), true, MessageFont);
            // Closed by A on a gamepad or Enter on a keyboard, with the A button image drawn at
            // the computed corner.
            frmTurret.AddTrigger(true, Animations.ButtonA, new Vector2(frmTurret.Size.X - frmTurret.boarderWidth - Animations.ButtonA.Width, frmTurret.Size.Y - frmTurret.boarderWidth - Animations.ButtonA.Height), Animations.Messages_Trigger_Close, Buttons.A, Keys.Enter);
            frmTurret.OnClose += Animations.Messages_OnClose;

            frmEatCircles = new AmoebaForm(Game.GraphicsDevice, "If the amoebas reach the colony, they will consume the circles that make up your base until they cannot eat anymore.",
                new Vector2(view.TitleSafeArea.Width / 2, 100), true, MessageFont);
            frmEatCircles.AddTrigger(true, Animations.ButtonA, new Vector2(frmEatCircles.Size.X - frmEatCircles.boarderWidth - Animations.ButtonA.Width, frmEatCircles.Size.Y - frmEatCircles.boarderWidth - Animations.ButtonA.Height), Animations.Messages_Trigger_Close, Buttons.A, Keys.Enter);
            frmEatCircles.OnClose += Animations.Messages_OnClose;

            frmUpgrades = new AmoebaForm(Game.GraphicsDevice, "After each wave, You will have the opportunity to upgrade your attack or defenses. Choose wisely since this cannot be undone.",
                new Vector2(view.TitleSafeArea.Width / 2, 100), true, MessageFont);
            frmUpgrades.AddTrigger(true, Animations.ButtonA, new Vector2(frmUpgrades.Size.X - frmUpgrades.boarderWidth - Animations.ButtonA.Width, frmUpgrades.Size.Y - frmUpgrades.boarderWidth - Animations.ButtonA.Height), Animations.Messages_Trigger_Close, Buttons.A, Keys.Enter);
            frmUpgrades.OnClose += Animations.Messages_OnClose;

            frmGameOver = new AmoebaForm(Game.GraphicsDevice, "The amoebas have eaten your entire colony. Press Start to try again.",
                new Vector2(view.TitleSafeArea.Width / 2, 100), true, MessageFont);
            // The game-over form draws no button image and closes on Start or Enter, matching the
            // keys the restart code in Update checks.
            frmGameOver.AddTrigger(false, null, new Vector2(frmGameOver.Size.X - frmGameOver.boarderWidth - Animations.ButtonA.Width, frmGameOver.Size.Y - frmGameOver.boarderWidth - Animations.ButtonA.Height), Animations.Messages_Trigger_Close, Buttons.Start, Keys.Enter);
            frmGameOver.OnClose += Animations.Messages_OnClose;
        }

        /// <summary>
        /// Generates the circle poisons on top of the players base.
        /// </summary>
        public void GeneratePoisonLayer()
        {
            // Determine the stage's length.
            int Rad = view.Width;
            OddsNEnds.DualAnswer BackupSize = Animations.SizeBounds;
            Animations.SizeBounds = new OddsNEnds.DualAnswer(4, 12);

            // Create a set amount based in the players upgrades
            int MaxNum = Rad / 128;
            if (TurretPoisonLayers >= 2)
                MaxNum *= 2;

            for (int i = 0; i < MaxNum; i++)
            {
                // Calculate the position.
                Vector2 pos = Vector2.Zero;
                // X is drawn from 7 to Rad − 7, then shifted so the arch below is centred on x =
                // 0.
                pos.X = random.Next(7, Rad - 6);
                pos.X -= Rad / 2;

                // Use the formula to generate a circle. Go upwards and set its position to the point.
                pos.Y = -(float)Math.Sqrt(Math.Pow(Rad * 3 / 4, 2) - Math.Pow(pos.X, 2)) / 16f + Rad * 4 / 7 - 60;
                pos.X += Rad / 2;

                // Generate the circle and set its random characteristics.
                PoisonCircle Circ = new PoisonCircle();
                Color C = new Color(random.Next(64, 256) / 256f, random.Next(64, 256) / 256f, random.Next(64, 256) / 256f, 1.0f);
                Circ.Generate(random, Circ.Position, Game.GraphicsDevice);
                // 1 means moving right and 0 means moving left. Update flips it at the viewport
                // edges.
                Circ.Forward = random.Next(0, 2);
                // Horizontal speed from 6.00 to 11.99 pixels per frame; only the X component is
                // ever used.
                Circ.velocity = new Vector2((float)random.Next(600, 1200) / 100, 0);
                Circ.Position = pos;
                PLayer.Add(Circ);
            }

            // Return to the old size bounds.
            Animations.SizeBounds = BackupSize;

            // Counted after generating, so the doubling above applies from the third call on.
            TurretPoisonLayers++;
        }

        /// <summary>
        /// Does nothing but base.Update while the system Guide is visible. Otherwise it branches on
        /// Animations.gameMenu. The loading screen waits for Start. Playing runs gameplay or the
        /// upgrade menu. Paused waits for Start or Back. GameOver waits for a restart. The message
        /// forms are updated in every non-loading state.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (!Guide.IsVisible)
            {
                GamePadState GS;
                // Grab GamePAd and Keyboard.
                GS = GamePad.GetState(Animations.playerIndex);
                KeyboardState KS = Keyboard.GetState();

                if (Animations.gameMenu != GameMenu.Loading)
                {
                    // Song Control.
                    if (MediaPlayer.State == MediaState.Stopped && !IsPlayingSong)
                    {
                        IsPlayingSong = true;
                        MediaPlayer.Play(TurretSong[CurrentSong]);
                        CurrentSong++;
                        if (CurrentSong > TurretSong.Length - 1)
                            CurrentSong = 0;
                    }
                    else if (MediaPlayer.State == MediaState.Playing)
                        IsPlayingSong = false;

                    // Pause the game if the controller gets disconnected.
                    if (Animations.Controller && !GS.IsConnected)
                    {
                        Animations.gameMenu = GameMenu.Paused;
                        isPaused = true;
                    }

                    // Update all game component if the game is in progress.
                    if (Animations.gameMenu == GameMenu.Playing)
                    {
                        // Shows the first tutorial on the first Playing frame, except on Hard; the
                        // flag stops it being shown again.
                        if (!frmTurretShowed)
                        {
                            frmTurretShowed = true;
                            if (Animations.Difficulty != Difficulty.Hard)
                                frmTurret.Show();
                        }

                        HintFrames--;

                        if (!WaveComplete)
                        {
                            LeftTurret.Update(TurretOverheatAmount);
                            RightTurret.Update(TurretOverheatAmount);

                            // Photons fall until they are one photon-height below the viewport. On
                            // removal, i-- keeps the loop on the element that shifted into slot i.
                            for (int i = 0; i < Photons.Count; i++)
                            {
                                Photons[i].Update();
                                if (Photons[i].Position.Y > view.Height + Photons[i].Rect.Height)
                                {
                                    Photons.Remove(Photons[i]);
                                    i--;
                                    player.CondensedLightPhotons++;
                                }
                            }

                            // Poison-layer circles bounce between 0 and view.Width. A circle that
                            // crosses the right edge flips to 0, and the second check then moves
                            // it back left in the same frame.
                            for (int i = 0; i < PLayer.Count; i++)
                            {
                                if (PLayer[i].Forward == 1)
                                {
                                    PLayer[i].Position.X += PLayer[i].velocity.X;

                                    if (PLayer[i].Position.X > view.Width)
                                        PLayer[i].Forward = 0;
                                }
                                if (PLayer[i].Forward == 0)
                                {
                                    PLayer[i].Position.X -= PLayer[i].velocity.X;

                                    if (PLayer[i].Position.X < 0)
                                        PLayer[i].Forward = 1;
                                }

                                // Calculate the position. Create a mirror effect.
                                PLayer[i].Position.X -= view.Width / 2;
                                PLayer[i].Position.Y = -(float)Math.Sqrt(Math.Pow(view.Width * 3 / 4, 2) - Math.Pow(PLayer[i].Position.X, 2)) / 16f + view.Width * 4 / 7 - 60 - view.TitleSafeArea.Y * 1.25f;
                                PLayer[i].Position.X += view.Width / 2;
                            }

                            // Fired poisons move by their own Update. Any that go outside the
                            // bounds tested below is removed, with i-- for the list shift.
                            for (int i = 0; i < PCircs.Count; i++)
                            {
                                PCircs[i].Update(Vector2.Zero, Vector2.Zero);

                                if (PCircs[i].Position.X < view.TitleSafeArea.X || PCircs[i].Position.X > view.TitleSafeArea.X + view.TitleSafeArea.Width ||
                                    PCircs[i].Position.Y < view.TitleSafeArea.Y || PCircs[i].Position.Y > view.TitleSafeArea.Y + view.TitleSafeArea.Width)
                                {
                                    PCircs.Remove(PCircs[i]);
                                    i--;
                                }
                            }

                            bkg.Update();

                            // Every amoeba falls straight down at 10 pixels per frame, because
                            // velocity is overwritten each frame, and its animation frame wraps at
                            // the end of its Animation array.
                            for (int i = 0; i < Amoebas.Count; i++)
                            {
                                Amoebas[i].velocity = new Vector2(0, 10);
                                Amoebas[i].Position += Amoebas[i].velocity;

                                Amoebas[i].currentAnim++;
                                if (Amoebas[i].currentAnim >= Amoebas[i].Animation.Length)
                                    Amoebas[i].currentAnim = 0;

                                // Cleared once this amoeba has been removed. After that, i points
                                // at a different amoeba, so the later loops must not run for it.
                                bool Work = true;

                                // An amoeba more than twice its size past the safe-area bottom is
                                // dropped without a photon. It still counts as generated, so it
                                // counts toward ending the wave.
                                if (Amoebas[i].Position.Y > view.TitleSafeArea.Y + view.TitleSafeArea.Height + Amoebas[i].Size * 2)
                                {
                                    Amoebas.Remove(Amoebas[i]);
                                    i--;
                                    continue;
                                }
                                else
                                {
                                    // A hit needs both a cheap distance test (centre distance
                                    // under the amoeba's Size) and a per-pixel test against the
                                    // shared texture Animations.Textures[1, currentAnim]. The
                                    // poison is absorbed and removed. The amoeba dies only when
                                    // its Size is below 5 and its Circles count equals its Poisons
                                    // count. It then releases a photon falling at twice its
                                    // velocity, (0, 20).
                                    for (int j = 0; j < PCircs.Count; j++)
                                    {
                                        if ((Amoebas[i].Position - PCircs[j].Position).Length() < Amoebas[i].Size &&
                                            OddsNEnds.IsColiidingPerPixel(Animations.Textures[1, Amoebas[i].currentAnim], Amoebas[i].CollideRect, Amoebas[i].Rotation,
                                            PCircs[j].Texture, PCircs[j].CollideRect, PCircs[j].Rotation))
                                        {
                                            Amoebas[i].AddHostilePoison(PCircs[j]);
                                            PCircs.Remove(PCircs[j]);
                                            j--;
                                            if (Amoebas[i].Size < 5 && Amoebas[i].Circles.Count - Amoebas[i].Poisons == 0)
                                            {
                                                Photon p = new Photon(random.Next(), Game.GraphicsDevice);
                                                p.Position = Amoebas[i].Position;
                                                p.Velocity = Amoebas[i].velocity * 2;
                                                Photons.Add(p);

                                                Amoebas.Remove(Amoebas[i]);
                                                i--;
                                                Work = false;
                                                break;
                                            }
                                        }
                                    }

                                    // Same test against poison-layer circles, skipped if the
                                    // amoeba already died above. The layer circle is consumed.
                                    // Here the death test is Size below 5 alone, and the photon
                                    // falls at (0, 10).
                                    for (int j = 0; j < PLayer.Count && Work; j++)
                                    {
                                        if ((Amoebas[i].Position - PLayer[j].Position).Length() < Amoebas[i].Size &&
                                            OddsNEnds.IsColiidingPerPixel(Animations.Textures[1, Amoebas[i].currentAnim], Amoebas[i].CollideRect, Amoebas[i].Rotation,
                                            PLayer[j].Texture, PLayer[j].CollideRect, PLayer[j].Rotation))
                                        {
                                            Amoebas[i].AddHostilePoison(PLayer[j]);
                                            PLayer.Remove(PLayer[j]);
                                            j--;
                                            if (Amoebas[i].Size < 5)
                                            {
                                                Photon p = new Photon(random.Next(), Game.GraphicsDevice);
                                                p.Position = Amoebas[i].Position;
                                                p.Velocity = Amoebas[i].velocity;
                                                Photons.Add(p);

                                                Amoebas.Remove(Amoebas[i]);
                                                i--;
                                                Work = false;
                                                break;
                                            }
                                        }
                                    }

                                    // A surviving amoeba eats colony circles only while its Size
                                    // is under twice its StartingSize. Each eaten circle moves
                                    // from bkg.Circs into the amoeba. The first meal shows the
                                    // colony tutorial, except on Hard.
                                    if (Work)
                                    {
                                        for (int j = 0; j < bkg.Circs.Count; j++)
                                        {
                                            if (Amoebas[i].Size < Amoebas[i].StartingSize * 2 && (Amoebas[i].Position - bkg.Circs[j].Position).Length() < Amoebas[i].Size &&
                                                OddsNEnds.IsColiidingPerPixel(Animations.Textures[1, Amoebas[i].currentAnim], Amoebas[i].CollideRect, Amoebas[i].Rotation,
                                                bkg.Circs[j].Texture, bkg.Circs[j].CollideRect, 0))
                                            {
                                                Amoebas[i].AddGeneratedCircle(bkg.Circs[j]);
                                                bkg.Circs.Remove(bkg.Circs[j]);
                                                j--;

                                                if (!frmEatCirclesShowed)
                                                {
                                                    frmEatCirclesShowed = true;
                                                    if (Animations.Difficulty != Difficulty.Hard)
                                                        frmEatCircles.Show();
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // Creates a new amoeba if the random operation is 0 or there are no amoebas, and there are some left.
                            if ((random.Next(0, AmoebaChance / TurretAmoebaAmount * 3) == 0 || Amoebas.Count == 0) && AmoebaCount < TurretAmoebaAmount)
                            {
                                AmoebaCount++;
                                GeneratedAmoeba Amoeba =
                                    new GeneratedAmoeba(new Vector2(random.Next(view.TitleSafeArea.X + LeftTurret.BaseRect.Width / 2, view.TitleSafeArea.X + view.TitleSafeArea.Width - RightTurret.BaseRect.Width / 2), -100),
                                        random.Next(), Game.GraphicsDevice, 30, Game.Content);
                                Amoeba.GenerateComplexAmoebaTakeTwo(Amoeba.graphics, 30, null, true);
                                if (Amoeba.Size < 20)
                                    Amoeba.Size = 20;
                                Amoeba.CirclesRemovedWithPoison = 2;
                                Amoebas.Add(Amoeba);
                            }
                            else
                            {
                                // Send a message to the player to advance.
                                if (AmoebaCount + Amoebas.Count == TurretAmoebaAmount && !frmUpgradesShowed)
                                {
                                    if (!frmUpgradesShowed)
                                    {
                                        frmUpgradesShowed = true;
                                        if (Animations.Difficulty != Difficulty.Hard)
                                            frmUpgrades.Show();
                                    }
                                }
                                // Or set the amoeba and hint/wave varaibles to not let this part of the update to reactivate.
                                else
                                {
                                    // The wave ends only when all amoebas were generated, none are
                                    // on screen and no photons are still falling. Clearing PCircs
                                    // drops any shots in flight. HintFrames = 0 lets Draw pick an
                                    // upgrade hint at once. After wave 4, TurretWave becomes 5 and
                                    // StageComplete is raised.
                                    if (AmoebaCount == TurretAmoebaAmount && Amoebas.Count == 0 && Photons.Count == 0)
                                    {
                                        WaveComplete = true;
                                        HintFrames = 0;
                                        PCircs = new List<PoisonCircle>();

                                        TurretWave++;

                                        if (TurretWave > 4)
                                        {
                                            if (StageComplete != null)
                                            {
                                                EndLoading = true;
                                                StageComplete(player);
                                            }
                                        }
                                        AmoebaCount = 0;
                                    }
                                }
                            }

                            // If the player has no circles, then the game takes them to the game over screen.
                            if (bkg.Circs.Count == 0)
                            {
                                Animations.gameMenu = GameMenu.GameOver;
                                frmGameOver.Show();
                            }
                            else if (bkg.Circs.Count <= 5)
                            {
                                for (int i = 0; i < bkg.Circs.Count; i++)
                                {
                                    bkg.Circs[i].velocity = new Vector2(14, 0);
                                }
                            }

                            for (int i = 0; i < Messages.Count; i++)
                            {
                                Messages[i].Update(GS, KS);
                            }

                            // Stick Y is flipped because screen Y grows downward. The 0.14 length
                            // test acts as a dead zone before the stick angle is applied.
                            if (GS.IsConnected)
                            {
                                // Left Thumbstick
                                Vector2 Dir = OddsNEnds.NormalizeWithoutNA(GS.ThumbSticks.Left);
                                Dir.Y *= -1;
                                if (Dir.Length() > .14f)
                                {
                                    // Left turret aim is kept within 0 to π/2. An angle outside
                                    // that range snaps to 0 when the stick points left and to π/2
                                    // otherwise.
                                    float Ang = OddsNEnds.ATan(Dir);
                                    if (Ang <= MathHelper.PiOver2 && Ang >= 0)
                                        LeftTurret.Rotation = Ang;
                                    else if (Dir.X < 0)
                                        LeftTurret.Rotation = 0;
                                    else
                                        LeftTurret.Rotation = MathHelper.PiOver2;
                                }
                                // A trigger past 0.2 fires. Shoot returns false when it produces
                                // no poison, and only a produced poison is added to PCircs.
                                if (GS.Triggers.Left > .2f)
                                {
                                    PoisonCircle p;
                                    if (LeftTurret.Shoot(out p, TurretShootingPower))
                                        PCircs.Add(p);
                                }

                                // Right Thumbstick
                                Vector2 Dir2 = OddsNEnds.NormalizeWithoutNA(GS.ThumbSticks.Right);
                                Dir2.Y *= -1;
                                if (Dir2.Length() > .14f)
                                {
                                    // Right turret aim is kept within 3π/2 to 2π, or exactly 0.
                                    // Otherwise it snaps to 0 when the stick points right and to
                                    // 3π/2 when it points left.
                                    float Ang = OddsNEnds.ATan(Dir2);
                                    if ((Ang >= Math.PI * 3 / 2 && Ang <= Math.PI * 2) || Ang == 0)
                                        RightTurret.Rotation = Ang;
                                    else if (Dir2.X > 0)
                                        RightTurret.Rotation = 0;
                                    else
                                        RightTurret.Rotation = MathHelper.PiOver2 * 3;
                                }
                                if (GS.Triggers.Right > .2f)
                                {
                                    PoisonCircle p;
                                    if (RightTurret.Shoot(out p, TurretShootingPower))
                                        PCircs.Add(p);
                                }
                            }
                            else
                            {
                                if (KS.IsKeyDown(Keys.A))
                                    LeftTurret.Rotation -= .05f;
                                if (KS.IsKeyDown(Keys.D))
                                    LeftTurret.Rotation += .05f;

                                if (KS.IsKeyDown(Keys.Left))
                                    RightTurret.Rotation -= .05f;
                                if (KS.IsKeyDown(Keys.Right))
                                    RightTurret.Rotation += .05f;

                                if (KS.IsKeyDown(Keys.Space))
                                {
                                    PoisonCircle p;
                                    if (LeftTurret.Shoot(out p, TurretShootingPower))
                                        PCircs.Add(p);
                                    if (RightTurret.Shoot(out p, TurretShootingPower))
                                        PCircs.Add(p);
                                }
                            }
                        }

                        // Upgrade menu. B, X or Y selects an option, and A (or A/Enter on a
                        // keyboard) accepts it. Accepting is checked first in the chain, so a
                        // select press on the same frame is ignored. A capped option (overheat at
                        // 70, firing power at 14 or more) is not applied, and the menu stays open.
                        if (WaveComplete)
                        {
                            if (GS.IsConnected)
                            {
                                if (GS.IsButtonDown(Buttons.A))
                                {
                                    if (BSelected)
                                    {
                                        // Adding a poison layer has no cap; each accept appends a
                                        // full new layer to PLayer.
                                        GeneratePoisonLayer();
                                        WaveComplete = false;

                                        BSelected = false;
                                        XSelected = false;
                                        YSelected = false;
                                    }
                                    else if (YSelected && TurretOverheatAmount < 70)
                                    {
                                        TurretOverheatAmount += 10;
                                        WaveComplete = false;

                                        BSelected = false;
                                        XSelected = false;
                                        YSelected = false;
                                    }
                                    else if (XSelected && TurretShootingPower < 14)
                                    {
                                        // 11 + 3 lands on 14, which becomes 17. The path is
                                        // therefore 5 → 8 → 11 → 17, after which the < 14 guard
                                        // blocks further upgrades.
                                        TurretShootingPower += 3;
                                        if (TurretShootingPower == 14)
                                            TurretShootingPower += 3;

                                        WaveComplete = false;

                                        BSelected = false;
                                        XSelected = false;
                                        YSelected = false;
                                    }
                                }
                                else if (GS.IsButtonDown(Buttons.B))
                                {
                                    BSelected = true;
                                    XSelected = false;
                                    YSelected = false;
                                }
                                else if (GS.IsButtonDown(Buttons.X))
                                {
                                    BSelected = false;
                                    XSelected = true;
                                    YSelected = false;
                                }
                                else if (GS.IsButtonDown(Buttons.Y))
                                {
                                    BSelected = false;
                                    XSelected = false;
                                    YSelected = true;
                                }
                            }
                            else
                            {
                                if (KS.IsKeyDown(Keys.A) || KS.IsKeyDown(Keys.Enter))
                                {
                                    if (BSelected)
                                    {
                                        GeneratePoisonLayer();
                                        WaveComplete = false;

                                        BSelected = false;
                                        XSelected = false;
                                        YSelected = false;
                                    }
                                    else if (YSelected && TurretOverheatAmount < 70)
                                    {
                                        TurretOverheatAmount += 10;
                                        WaveComplete = false;

                                        BSelected = false;
                                        XSelected = false;
                                        YSelected = false;
                                    }
                                    else if (XSelected && TurretShootingPower < 14)
                                    {
                                        TurretShootingPower += 3;
                                        if (TurretShootingPower == 14)
                                            TurretShootingPower += 3;

                                        WaveComplete = false;

                                        BSelected = false;
                                        XSelected = false;
                                        YSelected = false;
                                    }
                                }
                                else if (KS.IsKeyDown(Keys.B))
                                {
                                    BSelected = true;
                                    XSelected = false;
                                    YSelected = false;
                                }
                                else if (KS.IsKeyDown(Keys.X))
                                {
                                    BSelected = false;
                                    XSelected = true;
                                    YSelected = false;
                                }
                                else if (KS.IsKeyDown(Keys.Y))
                                {
                                    BSelected = false;
                                    XSelected = false;
                                    YSelected = true;
                                }
                            }
                        }

                        // Go to pause.
                        if (GS.IsButtonDown(Buttons.Start) && PrevGS.IsButtonUp(Buttons.Start))
                        {
                            Animations.gameMenu = GameMenu.Paused;
                            isPaused = true;
                        }
                    }
                    // Pause game.
                    else if (Animations.gameMenu == GameMenu.Paused)
                    {
                        // Resume and exit respond only to gamepad Start or Back presses that are
                        // new this frame. Back raises MainMenu.
                        if (isPaused)
                        {
                            if (GS.IsConnected)
                            {
                                // Continue game if start is down.
                                if (GS.IsButtonDown(Buttons.Start) && PrevGS.IsButtonUp(Buttons.Start))
                                {
                                    isPaused = false;
                                    Animations.gameMenu = GameMenu.Playing;
                                }
                                else if (GS.IsButtonDown(Buttons.Back) && PrevGS.IsButtonUp(Buttons.Back))
                                {
                                    if (MainMenu != null)
                                        MainMenu(player);
                                }
                            }
                        }
                    }
                    // Forms are updated in every non-loading state, including pause and game over,
                    // so the game-over form can respond to Start.
                    frmEatCircles.Update(GS, KS);
                    frmTurret.Update(GS, KS);
                    frmUpgrades.Update(GS, KS);
                    frmGameOver.Update(GS, KS);

                    // Restart is level-triggered on Start or Enter. LoadAll rebuilds the colony
                    // and resets the waves and upgrades, then play resumes.
                    if (Animations.gameMenu == GameMenu.GameOver)
                    {
                        // Reset the game.
                        if (GS.IsConnected)
                        {
                            if (GS.IsButtonDown(Buttons.Start))
                            {
                                LoadAll();
                                Animations.gameMenu = GameMenu.Playing;
                            }
                        }
                        else
                        {
                            if (KS.IsKeyDown(Keys.Enter))
                            {
                                LoadAll();
                                Animations.gameMenu = GameMenu.Playing;
                            }
                        }
                    }
                    // Saved last so the next frame's edge tests compare against this frame.
                    PrevGS = GS;
                }
                else
                {
                    // While loading, only the loading screen animates. After the thread clears
                    // Loading, Start (gamepad) or Enter (keyboard) begins play and starts the
                    // first song directly.
                    loadScreen.Update();
                    if (!Loading)
                    {
                        if (GS.IsConnected)
                        {
                            if (GS.IsButtonDown(Buttons.Start))
                            {
                                // Stored before switching so the Playing branch's pause check does
                                // not see this same Start press as new.
                                PrevGS = GS;
                                Animations.gameMenu = GameMenu.Playing;

                                if (!IsPlayingSong)
                                {
                                    IsPlayingSong = true;
                                    MediaPlayer.Play(TurretSong[0]);
                                    CurrentSong++;
                                    if (CurrentSong > TurretSong.Length - 1)
                                        CurrentSong = 0;
                                }
                            }
                        }
                        else
                        {
                            if (KS.IsKeyDown(Keys.Enter))
                            {
                                Animations.gameMenu = GameMenu.Playing;
                                if (!IsPlayingSong)
                                {
                                    IsPlayingSong = true;
                                    MediaPlayer.Play(TurretSong[0]);
                                    CurrentSong++;
                                    if (CurrentSong > TurretSong.Length - 1)
                                        CurrentSong = 0;
                                }
                            }
                        }
                    }
                }
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Clears to black and draws everything in one SpriteBatch pass, in call order. Photons,
        /// amoebas, shots and the poison layer come first, then the colony and turrets on top, then
        /// the menu, forms and text. Draw also chooses the next hint, so hint timing depends on it
        /// running each frame.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Clear background.
            Game.GraphicsDevice.Clear(Color.Black);

            // Start Sprite Batch
            spriteBatch.Begin();

            if (Animations.gameMenu != GameMenu.Loading)
            {
                // Draw Game:
                for (int i = 0; i < Photons.Count; i++)
                {
                    Photons[i].Draw(spriteBatch, Vector2.Zero);
                }

                for (int i = 0; i < Amoebas.Count; i++)
                {
                    Amoebas[i].Draw(spriteBatch, Vector2.Zero);
                }

                for (int i = 0; i < PCircs.Count; i++)
                {
                    PCircs[i].Draw(spriteBatch, Vector2.Zero);
                }

                for (int i = 0; i < PLayer.Count; i++)
                {
                    PLayer[i].Draw(spriteBatch, Vector2.Zero);
                }

                bkg.Draw(spriteBatch);

                LeftTurret.Draw(spriteBatch);
                RightTurret.Draw(spriteBatch);

                for (int i = 0; i < Messages.Count; i++)
                {
                    Messages[i].Draw(spriteBatch);
                }

                // Upgrade menu layout around the screen centre. "Wave" sits just above the middle
                // and "Complete" at the middle. BCenter, the width of "Complete", pushes the X
                // option to the left and B to the right. Y is drawn above and A below.
                if (WaveComplete)
                {
                    string WaveStr = "Wave";
                    Vector2 Wave = Vector2.Zero;
                    Wave.X = view.Width / 2 - MessageFont.MeasureString(WaveStr).X / 2;
                    Wave.Y = view.Height / 2 - MessageFont.MeasureString(WaveStr).Y;

                    string CompleteStr = "Complete";
                    Vector2 Complete = Vector2.Zero;
                    Complete.X = view.Width / 2 - MessageFont.MeasureString(CompleteStr).X / 2;
                    Complete.Y = view.Height / 2;

                    // Draw to screen.
                    spriteBatch.DrawString(MessageFont, WaveStr, Wave, Color.Cyan);
                    spriteBatch.DrawString(MessageFont, CompleteStr, Complete, Color.Cyan);

                    int BCenter = (int)MessageFont.MeasureString(CompleteStr).X;
                    int BHeight = (int)MessageFont.MeasureString(WaveStr).Y;

                    // Upgrade Options
                    Color XDraw = Color.White;
                    // Green marks the selection; dark grey overrides it once firing power is 14 or
                    // more, the same limit Update enforces.
                    if (XSelected)
                        XDraw = Color.Green;
                    if (TurretShootingPower >= 14)
                        XDraw = new Color(.2f, .2f, .2f);
                    spriteBatch.Draw(Animations.ButtonX, new Vector2(view.Width / 2 - BCenter / 2 - Animations.ButtonX.Width * 3, view.Height / 2 - Animations.ButtonX.Height / 2), Color.White);

                    string UpgradePower = "Upgrade Firing Power";
                    spriteBatch.DrawString(MessageFont, UpgradePower, new Vector2(view.Width / 2 - BCenter / 2 - Animations.ButtonX.Width * 3 - MessageFont.MeasureString(UpgradePower).X, view.Height / 2 - Animations.ButtonX.Height / 2), XDraw);

                    Color YDraw = Color.White;
                    if (YSelected)
                        YDraw = Color.Green;
                    // Greyed once overheat reaches 70, the cap Update enforces.
                    if (TurretOverheatAmount >= 70)
                        YDraw = new Color(.2f, .2f, .2f);
                    spriteBatch.Draw(Animations.ButtonY, new Vector2(view.Width / 2 - Animations.ButtonY.Width / 2, view.Height / 2 - Animations.ButtonY.Height * 3), Color.White);

                    string OverheatStr = "Upgrade Burst Amount";
                    spriteBatch.DrawString(MessageFont, OverheatStr, new Vector2(view.Width / 2 - MessageFont.MeasureString(OverheatStr).X / 2, view.Height / 2 - Animations.ButtonY.Height * 3 - MessageFont.MeasureString(OverheatStr).Y), YDraw);

                    Color BDraw = Color.White;
                    if (BSelected)
                        BDraw = Color.Green;
                    spriteBatch.Draw(Animations.ButtonB, new Vector2(view.Width / 2 + BCenter / 2 + Animations.ButtonB.Width * 2, view.Height / 2 - Animations.ButtonB.Height / 2), Color.White);

                    string PoisPer = "Add Poison Layer";
                    spriteBatch.DrawString(MessageFont, PoisPer, new Vector2(view.Width / 2 + BCenter / 2 + Animations.ButtonB.Width * 3, view.Height / 2 - Animations.ButtonB.Height / 2), BDraw);

                    // "Accept" stays dark until one option is selected.
                    Color Dark = new Color(.2f, .2f, .2f, 1f);
                    if (BSelected || XSelected || YSelected)
                        Dark = Color.White;
                    spriteBatch.Draw(Animations.ButtonA, new Vector2(view.Width / 2 - Animations.ButtonA.Width / 2, view.Height / 2 + Animations.ButtonA.Height * 2), Color.White);
                    string AccStr = "Accept";
                    spriteBatch.DrawString(MessageFont, AccStr, new Vector2(view.Width / 2 - MessageFont.MeasureString(AccStr).X / 2, view.Height / 2 + Animations.ButtonA.Height * 3), Dark);
                }

                frmTurret.Draw(spriteBatch);
                frmUpgrades.Draw(spriteBatch);
                frmEatCircles.Draw(spriteBatch);
                frmGameOver.Draw(spriteBatch);

                if (isPaused)
                {
                    string msg = "Press Start to Continue or Back to Exit to Main Menu";
                    spriteBatch.DrawString(MessageFont, msg, new Vector2(view.Width / 2 - MessageFont.MeasureString(msg).X / 2,
                        view.Height / 2 - MessageFont.MeasureString(msg).Y / 2),
                        Color.White);
                }
                // Alpha is |sin(HintFrames / 12)|, which repeats every 12π ≈ 37.7 frames. A full
                // 157-frame hint therefore pulses about four times.
                if (HintFrames > 0)
                {
                    spriteBatch.DrawString(MessageFont, Hint, new Vector2(view.Width / 2 - MessageFont.MeasureString(Hint).X / 2,
                        view.TitleSafeArea.Y + view.TitleSafeArea.Height - 10 - MessageFont.MeasureString(Hint).Y), new Color(Color.White, (float)Math.Abs(Math.Sin(HintFrames / 12f))));
                }

                // During a wave, values 0–5 each pick a hint, so once the last hint expires there
                // is about a 6 in 1200 chance per frame of a new one. Between waves, every value
                // 0–2 is a hint, so one is picked as soon as HintFrames reaches 0.
                int ChanceMsg;
                if (!WaveComplete)
                    ChanceMsg = random.Next(0, 1200);
                else
                    ChanceMsg = random.Next(0, 3);

                // While the first tutorial is open, this hint is refreshed every frame, so it
                // stays at full duration until the form closes.
                if (frmTurret.Visible)
                {
                    HintFrames = HintDuration;
                    Hint = "Left and Right Thumbsticks control Turrets.";
                }
                else if (!WaveComplete && HintFrames <= 0 && ChanceMsg == 0)
                {
                    HintFrames = HintDuration;
                    Hint = "The triggers shoot the poisons.";
                }
                else if (!WaveComplete && HintFrames <= 0 && ChanceMsg == 1)
                {
                    HintFrames = HintDuration;
                    Hint = "There are unlimited poisons.";
                }
                else if (!WaveComplete && HintFrames <= 0 && ChanceMsg == 2)
                {
                    HintFrames = HintDuration;
                    Hint = "Continue to defend the colony while amoebas are generated.";
                }
                else if (!WaveComplete && HintFrames <= 0 && ChanceMsg == 3)
                {
                    HintFrames = HintDuration;
                    // Wave size minus amoebas that have left the screen. For example, a wave of 6
                    // with 4 generated and 1 on screen gives 6 − 3 = 3 left.
                    Hint = "There are " + (TurretAmoebaAmount - (AmoebaCount - Amoebas.Count)).ToString() + " amoebas left to kill.";
                }
                else if (!WaveComplete && HintFrames <= 0 && ChanceMsg == 4)
                {
                    HintFrames = HintDuration;
                    Hint = "Amoeba will eat the colonial circles if they reach them.";
                }
                else if (!WaveComplete && HintFrames <= 0 && ChanceMsg == 5)
                {
                    HintFrames = HintDuration;
                    // Counts every generated amoeba no longer on screen, including any that fell
                    // past the bottom.
                    Hint = "You have destroyed " + (AmoebaCount - Amoebas.Count).ToString() + " amoebas.";
                }
                else if (WaveComplete && HintFrames <= 0 && ChanceMsg == 0)
                {
                    HintFrames = HintDuration;
                    Hint = "Fire Power determines how fast the poisons shoot.";
                }
                else if (WaveComplete && HintFrames <= 0 && ChanceMsg == 1)
                {
                    HintFrames = HintDuration;
                    Hint = "Burst Amount determines how many poisons are shot in each set.";
                }
                else if (WaveComplete && HintFrames <= 0 && ChanceMsg == 2)
                {
                    HintFrames = HintDuration;
                    Hint = "Poison Layer is a row of poisons above your colony.";
                }
            }
            else // Game is loading
            {
                // The loading screen shows "Loading..." until the thread finishes, then "Press
                // Start". The story text is word-wrapped to the safe-area width.
                loadScreen.Draw();

                if (Loading)
                {
                    string loading = "Loading...";
                    spriteBatch.DrawString(MessageFont, loading, new Vector2(view.Width / 2 - MessageFont.MeasureString(loading).X / 2,
                        view.Height / 2 - MessageFont.MeasureString(loading).Y / 2),
                        Color.White);
                }
                if (!Loading)
                {
                    string loading = "Press Start";
                    spriteBatch.DrawString(MessageFont, loading, new Vector2(view.Width / 2 - MessageFont.MeasureString(loading).X / 2,
                        view.Height / 2 - MessageFont.MeasureString(loading).Y / 2),
                        Color.White);
                }
                if (!EndLoading)
                {
                    List<string> msgs = AmoebaForm.WordWrap(MessageFont, "The colony needs time to generate amoebas. " +
                        "While it generates, use the turrets to fend off oncoming amoebas. If an amoeba gets to the colony, " +
                        "it will consume circles until it is unable to hold anymore. Also, mutations within the amoeba due to the virus gave it the ability to create unlimited poisons for the turrets to utilize.", view.TitleSafeArea.Width);
                    for (int i = 0; i < msgs.Count; i++)
                    {
                        // Each wrapped line is stepped down by the measured height of "Ay", which
                        // serves as one line height.
                        spriteBatch.DrawString(MessageFont, msgs[i], new Vector2(view.TitleSafeArea.X, view.TitleSafeArea.Y + MessageFont.MeasureString("Ay").Y * i), Color.Cyan);
                    }
                }
            }

            // Ends the single batch begun above; every branch's drawing happens between Begin and
            // End.
            spriteBatch.End();

            base.Draw(gameTime);
        }
    }
}
