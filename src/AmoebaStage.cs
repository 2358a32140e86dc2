/*
 * Runs one playable stage of an amoeba game as an XNA component. A background thread loads the
 * content and builds the world while a loading screen shows. After Start or Enter, three worker
 * threads keep refilling the world and steering rivals, while the game thread's Update moves
 * objects, reads input and checks the stage goals. The shared lists Others, Poisons and GCircles
 * are changed by both the game thread and the workers; each change takes a lock on the list
 * itself. The done flag stops the worker loops, and the StageComplete or MainMenu events hand the
 * player back to the caller.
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
using System.Threading;

namespace Amoeba
{
    /// <summary>
    /// As a DrawableGameComponent, its Update and Draw are called by the Game each frame once it is
    /// in Components, and both branch on Animations.gameMenu.
    /// </summary>
    public class AmoebaStage : Microsoft.Xna.Framework.DrawableGameComponent
    {
        #region Fields
        /// <summary>
        /// Cleared as the very last step of LoadAllThroughThread. Until then Update ignores Start
        /// and Enter on the loading screen, and Draw shows "Loading..." instead of "Press Start".
        /// </summary>
        bool Loading = true;

        #region Stage Obstacles
        /// <summary>
        /// Side length in pixels of one background grid tile. Half shrinks it during each zoom-out,
        /// and it resets to 128 / (Growth + 1) when the zoom-out ends, so 64 after the first one.
        /// </summary>
        int GridWidth = 128;
        /// <summary>
        /// Unzoomed tile size that every GridWidth value is derived from.
        /// </summary>
        int GridStartingWidth = 128;
        /// <summary>
        /// Radius of the stage 5 colony around BaseLocation. Being closer than this transfers
        /// circles, and each transferred circle is sent to a random point on a circle of this
        /// radius.
        /// </summary>
        int BaseRadius = 350;
        /// <summary>
        /// Target number of rivals. RefreshCircles adds one per pass while Others holds fewer,
        /// except while Goliath is set.
        /// </summary>
        int AmoebaCount = 20;
        // Drawn from by the game thread and the worker threads at once, so it is the thread-safe
        // shared generator: a lock would be held while circles made from it wait on the game
        // thread for their textures.
        Random random = Random.Shared;
        /// <summary>
        /// Built on the loading thread as a 64 by 64 tile whose top row and left column are faint
        /// white and the rest transparent, so tiling it draws grid lines.
        /// </summary>
        Texture2D GridTexture;
        #endregion

        #region Events
        /// <summary>
        /// Raised from the pause screen when Back is pressed, after done has been set.
        /// </summary>
        public delegate void ToMainMenu(Player player);
        public event ToMainMenu MainMenu;

        /// <summary>
        /// Raised with the player when a stage goal is met. done and LoadingEnd are set first, so
        /// the worker loops exit and Draw switches to the loading text.
        /// </summary>
        public delegate void CompletedStage(Player player);
        public event CompletedStage StageComplete;
        #endregion

        /// <summary>
        /// Rival amoebas. The game thread, the three workers and the split and remove handlers all
        /// add to or remove from it, each inside lock (Others).
        /// </summary>
        List<GeneratedAmoeba> Others = new List<GeneratedAmoeba>();
        /// <summary>
        /// Free poison particles and poisons shot by amoebas (those with Hostile set) share this
        /// one list. RefreshCircles and Update add to it; PoisonUpdates and Half remove from it.
        /// </summary>
        List<PoisonCircle> Poisons = new List<PoisonCircle>();
        /// <summary>
        /// Collectible circles. CircleUpdates removes those that are far away or eaten, and
        /// RefreshCircles tops the list back up to CircleCount.
        /// </summary>
        List<GeneratedCircle> GCircles = new List<GeneratedCircle>();
        /// <summary>
        /// Two songs loaded by the loading thread and played in turn by Update.
        /// </summary>
        Song[] AmoebaSong = new Song[2];
        /// <summary>
        /// Index of the song to play next; it wraps to 0 after the last one.
        /// </summary>
        int CurrentSong = 0;
        /// <summary>
        /// Minimum gap in milliseconds after StartTime before Update starts the next song.
        /// </summary>
        const int TimeBeforeNextPlay = 150;
        /// <summary>
        /// Time in milliseconds that the song gap is measured from. It is refreshed every frame
        /// while a song plays, so the gap counts from roughly when the last song stopped.
        /// </summary>
        int StartTime = 0;
        /// <summary>
        /// Set when a stage is completed. Draw's loading branch then shows "Loading..." and hides
        /// the stage story text.
        /// </summary>
        bool LoadingEnd = false;

        /// <summary>
        /// True while the pause screen is up; Draw prints the resume/exit prompt while it is set.
        /// </summary>
        bool isPaused;
        public Player player;
        /// <summary>
        /// Set true to end the loops of AmoebaAI, CircleUpdates and RefreshCircles, which check it
        /// once per pass.
        /// </summary>
        public bool done;

        /// <summary>
        /// Animated loading screen, updated and drawn while gameMenu is Loading.
        /// </summary>
        LoadingScreen loadScreen;
        /// <summary>
        /// Shader applied to the background grid. Draw selects its "Jello" technique and sets its
        /// "Fade" and "Potency" parameters.
        /// </summary>
        Effect effect;

        /// <summary>
        /// Updates spent in the Playing state. It drives the shader's Fade value and the hint's
        /// pulsing alpha, and the first 50 frames show the thumbstick hint.
        /// </summary>
        int Frame;

        #region Show once per stage
        /// <summary>
        /// Each flag records that a tutorial message has fired so it is not shown again; on Hard
        /// the flag is set but the form stays hidden. Only msgBoxTooBig is cleared again, on each
        /// update the player spends inside the colony.
        /// </summary>
        bool msgBoxCircle;
        bool msgBoxPoison;
        bool msgBoxAmeoba;
        bool msgBoxConsume;
        bool msgBoxEpinephrine;
        bool msgBoxShrink;
        bool msgBoxGoliath;
        bool msgBoxSplit;
        bool msgBoxColony;
        bool msgBoxTooBig;
        #endregion

        #region AmoebaForm Declarations
        /// <summary>
        /// Tutorial popups built in LoadMessages. Update feeds them input and Draw draws them on
        /// every playing frame, and they appear only after Show is called.
        /// </summary>
        AmoebaForm frmCircle;
        AmoebaForm frmPoison;
        AmoebaForm frmAmoeba;
        AmoebaForm frmConsume;
        AmoebaForm frmEpinephrine;
        AmoebaForm frmShrink;
        AmoebaForm frmGoliath;
        AmoebaForm frmGameOver;
        AmoebaForm frmSplit;
        AmoebaForm frmColony;
        AmoebaForm frmTooBig;
        #endregion

        #region Colony
        /// <summary>
        /// Colony centre for stage 5: the player's starting position, set by LoadAll.
        /// </summary>
        Vector2 BaseLocation;
        /// <summary>
        /// Text of the current hint. HintFrames counts down by one per Playing update, and Draw
        /// chooses a new hint once it reaches zero.
        /// </summary>
        string Hint;
        int HintFrames;
        /// <summary>
        /// Number of frames a normal hint stays up; the epinephrine hint uses 314 instead.
        /// </summary>
        const int HintDuration = 157;
        /// <summary>
        /// Circles taken from the player into the colony walls. Each flies to its place on the
        /// ring, and stage 5 ends once the count reaches BaseCirclesMax.
        /// </summary>
        List<Circle> BaseCircles;
        /// <summary>
        /// Arrow drawn toward the colony when the player has wandered more than a view height away.
        /// </summary>
        Arrow ColonyDirection;
        int Frames;
        /// <summary>
        /// Number of completed zoom-outs. Grid tiles are GridStartingWidth / (Growth + 1), and on
        /// stage 1 Goliath joins the rivals only once this is above zero.
        /// </summary>
        int Growth;

        /// <summary>
        /// Circles the colony needs on stage 5: 300, 400 or 500 from Easy to Hard.
        /// </summary>
        int BaseCirclesMax
        {
            get
            {
                if (Animations.Difficulty == Difficulty.Easy) return 300;
                else if (Animations.Difficulty == Difficulty.Normal) return 400;
                else return 500;
            }
        }
        #endregion

        #region Variables for Multithreading

        /// <summary>
        /// Used only on the game thread, in Draw.
        /// </summary>
        SpriteBatch spriteBatch;
        /// <summary>
        /// The player's cluster of amoebas. Its Position is the centre that every spawn band, cull
        /// distance and zoom is measured from.
        /// </summary>
        AmoebaCluster You;
        /// <summary>
        /// Stage 1's giant rival, built by the loading thread; null on other stages. While it is
        /// set, RefreshCircles adds no new rivals, and AmoebaAI and the rival update loop skip it
        /// because Update steers it directly.
        /// </summary>
        GeneratedAmoeba Goliath;
        /// <summary>
        /// Viewport captured once in LoadContent; all later layout uses this copy.
        /// </summary>
        Viewport view;
        /// <summary>
        /// Spawn and range distance read by every thread. Loading sets it to a quarter of the view
        /// width for the first few spawns, then to the screen diagonal plus 20, which stays. For
        /// 1280 by 720 that is (int)(1468.6 + 20) = 1488. Spawns fall between one and two times
        /// this from the player, objects beyond twice it are dropped, and the AI compares distances
        /// with fractions of it.
        /// </summary>
        int DistanceFromCorner;
        /// <summary>
        /// Worker threads, created by LoadThreads once play starts.
        /// </summary>
        System.Threading.Thread CircleThread;
        System.Threading.Thread AmoebaAIThread;
        System.Threading.Thread CircleUpdateThread;
        /// <summary>
        /// Pad state from the previous update, so Start and Back act only on the frame they go
        /// down.
        /// </summary>
        GamePadState PrevGP;
        /// <summary>
        /// Runs LoadAllThroughThread so the loading screen keeps animating while the world is
        /// built.
        /// </summary>
        System.Threading.Thread LoadThread;

        #endregion

        #region Epinephrine
        /// <summary>
        /// Number of free poisons that LoadCircles creates and RefreshCircles maintains; easier
        /// difficulties get more.
        /// </summary>
        int PoisonCount
        {
            get
            {
                if (Animations.Difficulty == Difficulty.Easy) return 200;
                else if (Animations.Difficulty == Difficulty.Normal) return 100;
                else return 50;
            }
        }

        /// <summary>
        /// Number of collectible circles that LoadCircles creates and RefreshCircles maintains,
        /// with the same values per difficulty as PoisonCount.
        /// </summary>
        int CircleCount
        {
            get
            {
                if (Animations.Difficulty == Difficulty.Easy) return 200;
                else if (Animations.Difficulty == Difficulty.Normal) return 100;
                else return 50;
            }
        }

        /// <summary>
        /// Epinephrine cap: 150, 75 or 50 from Easy to Hard.
        /// </summary>
        public float MaxEpinephrine
        {
            get
            {
                if (Animations.Difficulty == Difficulty.Easy) return 150;
                else if (Animations.Difficulty == Difficulty.Normal) return 75;
                else return 50;
            }
        }

        /// <summary>
        /// Static, so every AmoebaStage instance shares one value; LoadAll refills it to
        /// MaxEpinephrine.
        /// </summary>
        static float epinephrine;

        /// <summary>
        /// The setter clamps to 0..MaxEpinephrine, so callers can add or subtract freely. On
        /// Normal, 74.5 + 3 stores 75, and 0.5 - 1 stores 0.
        /// </summary>
        public float Epinephrine
        {
            get { return epinephrine; }
            set
            {
                if (value <= MaxEpinephrine)
                    epinephrine = value;
                else epinephrine = MaxEpinephrine;
                if (epinephrine < 0)
                    epinephrine = 0;
            }
        }
        #endregion

        /// <summary>
        /// Number of amoebas the player must hold to finish stage 3. It also appears in the story
        /// text and in the split hint.
        /// </summary>
        int AmoebasToSplitTo
        {
            get
            {
                if (Animations.Difficulty == Difficulty.Easy)
                    return 4;
                else if(Animations.Difficulty == Difficulty.Normal)
                    return 6;
                else
                    return 8;
            }
        }

        /// <summary>
        /// Font for tutorial, hint, pause and loading text; it is also passed to every AmoebaForm.
        /// </summary>
        SpriteFont MessageFont;
        /// <summary>
        /// True from the moment a song is started until MediaPlayer reports Playing, so Update does
        /// not start a second song in between.
        /// </summary>
        bool IsPlayingSong = false;
        #endregion

        /// <summary>
        /// Sets Animations.SizeBounds by difficulty before anything is generated: Easy 4 to 200,
        /// Normal 4 to 256, Hard 6 to 300. GenerateCircle narrows it briefly for each circle it
        /// makes.
        /// </summary>
        public AmoebaStage(Game game, Player player)
            : base(game)
        {
            this.player = player;
            if (Animations.Difficulty == Difficulty.Easy)
                Animations.SizeBounds = new OddsNEnds.DualAnswer(4, 200);
            else if (Animations.Difficulty == Difficulty.Normal)
                Animations.SizeBounds = new OddsNEnds.DualAnswer(4, 256);
            else
                Animations.SizeBounds = new OddsNEnds.DualAnswer(6, 300);
        }

        /// <summary>
        /// Adds nothing; base.Initialize is what makes XNA call LoadContent for a
        /// DrawableGameComponent.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Only cheap setup runs here; LoadAllThroughThread builds the world, and while gameMenu is
        /// Loading, Update and Draw take their loading branches. view must be read before the
        /// thread starts, because every generator uses it.
        /// </summary>
        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            view = Game.GraphicsDevice.Viewport;
            MessageFont = Game.Content.Load<SpriteFont>("MessageFont");
            loadScreen = new LoadingScreen(this.Game.GraphicsDevice, Game.Content);
            Goliath = null;
            Animations.gameMenu = GameMenu.Loading;
            LoadThread = new Thread(LoadAllThroughThread);
            LoadThread.Start();
        }

        #region Load
        /// <summary>
        /// Refills Poisons and GCircles with new lists. The first six of each kind (indices 0 to 5)
        /// spawn with DistanceFromCorner at a quarter of the view width, so they can be seen at
        /// once. After the sixth, it jumps to the screen diagonal plus 20, which puts the rest off
        /// screen. For a 1280 by 720 view, the first six land 320 to 639 pixels away on each axis
        /// and the rest 1488 to 2975.
        /// </summary>
        void LoadCircles()
        {
            Poisons = new List<PoisonCircle>();
            DistanceFromCorner = view.Width / 4;
            for (int i = 0; i < PoisonCount; i++)
            {
                PoisonCircle c = (PoisonCircle)GenerateCircle(typeof(PoisonCircle));
                Poisons.Add(c);
                if (i == 5) DistanceFromCorner = (int)(Math.Sqrt(Math.Pow(view.Width, 2) + Math.Pow(view.Height, 2)) + 20);
            }
            GCircles = new List<GeneratedCircle>();
            DistanceFromCorner = view.Width / 4;
            for (int i = 0; i < CircleCount; i++)
            {
                GeneratedCircle c = (GeneratedCircle)GenerateCircle(typeof(GeneratedCircle));
                GCircles.Add(c);
                if (i == 5) DistanceFromCorner = (int)(Math.Sqrt(Math.Pow(view.Width, 2) + Math.Pow(view.Height, 2)) + 20);
            }
        }

        /// <summary>
        /// Same near-then-far scheme for rivals, but only the first two use the near distance.
        /// GeneratePosition adds 180, so with a 1280-wide view they appear 500 to 819 pixels away
        /// on each axis.
        /// </summary>
        void LoadAmoebas()
        {
            Others = new List<GeneratedAmoeba>();
            DistanceFromCorner = view.Width / 4;
            for (int i = 0; i < AmoebaCount; i++)
            {
                Others.Add(GenerateAmoeba(random.Next()));
                if (i == 1) DistanceFromCorner = (int)(Math.Sqrt(Math.Pow(view.Width, 2) + Math.Pow(view.Height, 2)) + 20);
            }
        }

        /// <summary>
        /// Builds the player and the world. It runs on the loading thread at first, and again from
        /// Update when the stage restarts after game over. The player must exist before LoadAmoebas
        /// and LoadCircles, because every spawn position is computed relative to You.Position.
        /// </summary>
        void LoadAll()
        {
            Epinephrine = MaxEpinephrine;
            BaseCircles = new List<Circle>();

            You = new AmoebaCluster(player.AmoebaSeed, Game.Content);
            You.isPlayer = true;
            You.Position = new Vector2(view.Width / 2, view.Height / 2);
            // The player's single starting amoeba. Its ShrinkEvent drives Half, which zooms the
            // world out around the player.
            GeneratedAmoeba a = new GeneratedAmoeba(Vector2.Zero, You.Seed, Game.GraphicsDevice, 30, Game.Content);
            a.Player = true;
            a.ShrinkEvent += new GeneratedAmoeba.Shrink(Half);
            a.Update(You.Position, Vector2.Zero, false, true);
            You.AddAmoeba(a);
            a.GenerateComplexAmoebaTakeTwo(Game.GraphicsDevice, 30, null, true);
            // The fill colour is copied to both the amoeba and the cluster, and the colony arrow
            // is tinted with it too.
            You.Amoebas[0].FillColor = player.FillColor;
            You.FillColor = player.FillColor;
            ColonyDirection = new Arrow(Game.GraphicsDevice, You.Amoebas[0].FillColor);

            // Stage 3 begins with the player's amoeba already in binary fission.
            if (Animations.Stage == 3)
                You.Amoebas[0].GenerateBinaryFission();

            BaseLocation = You.Position;

            // Rivals are placed before circles. LoadCircles leaves DistanceFromCorner at its far
            // value for the rest of the stage.
            LoadAmoebas();
            LoadCircles();

            LoadEpinephrine(Game.GraphicsDevice);
        }

        /// <summary>
        /// Thread body started by LoadContent. It loads the songs and the shader, builds the grid
        /// tile, the world, Goliath (stage 1 only) and the tutorial forms, and only then clears
        /// Loading. SetProcessorAffinity is the XNA call that pins a thread to one hardware thread.
        /// </summary>
        void LoadAllThroughThread()
        {
            Thread.CurrentThread.SetProcessorAffinity(new int[] { 3 });
            AmoebaSong[0] = Game.Content.Load<Song>("modulogeek1");
            AmoebaSong[1] = Game.Content.Load<Song>("modulogeek2");
            effect = Game.Content.Load<Effect>("SoftSolid");
            // The colour data starts all zero, which is transparent. The first loop marks column 0
            // of every row, and the second marks row 0 from x = 1, since pixel 0 was already set.
            GridTexture = new Texture2D(Game.GraphicsDevice, 64, 64);
            Color[] dataG = new Color[GridTexture.Width * GridTexture.Height];
            for (int i = 0; i < GridTexture.Height; i++)
            {
                dataG[i * GridTexture.Width] = new Color(Color.White, 0.3f);
            }
            for (int i = 1; i < GridTexture.Width; i++)
            {
                dataG[i] = new Color(Color.White, 0.3f);
            }
            GridTexture.SetData(dataG);

            // LoadAll sets You and leaves DistanceFromCorner at its far value; both are used to
            // place Goliath below.
            LoadAll();

            if (Animations.Stage == 1)
            {
                // Goliath is placed DistanceFromCorner from the player along the player's
                // velocity. The tiny Y term keeps the vector from being zero, so with the player
                // at rest it points along (0, 1), straight down the screen, about 1488 pixels away
                // on a 1280 by 720 view.
                Goliath = new GeneratedAmoeba(You.Position + (OddsNEnds.NormalizeWithoutNA(new Vector2(You.velocity.X, You.velocity.Y + 0.0001f))) * DistanceFromCorner,
                    random.Next(), Game.GraphicsDevice, 30, Game.Content);
                Goliath.Size = 400;
                Goliath.StartingSize = 400;
                Goliath.StartingGrowth = Goliath.Size / 5;
                Goliath.fade = true;
                Goliath.outline = true;
                Goliath.fill = true;
                // Thirty frames loaded from the Amoeba400 folder, numbered 0 to 29.
                Goliath.Animation = new Texture2D[30];
                for (int i = 0; i < Goliath.Animation.Length; i++)
                    Goliath.Animation[i] = Game.Content.Load<Texture2D>(@"Amoeba\Amoeba400\" + i);
                // Each channel is 160 to 254 out of 255, so Goliath's colour is always pale.
                Goliath.FillColor = new Color(random.Next(160, 255) / 255.0f, random.Next(160, 255) / 255.0f, random.Next(160, 255) / 255.0f, 1.0f);
                Goliath.Passive = false;
                Goliath.MaxVelocity = 10000;
                Goliath.Acceleration = 0.6f;
                Goliath.VelocityDecrease = 1.3f;
                Goliath.VelocityDecrease = 0.9f;
            }


            LoadMessages();

            // Cleared last so that Update cannot start play, and with it the workers, before every
            // field above is set.
            Loading = false;
        }
        #endregion

        /// <summary>
        /// Called once from Update when Start or Enter is pressed after loading. It starts the
        /// three worker loops, which run until done is set, and finally pins the calling game
        /// thread to hardware thread 5.
        /// </summary>
        void LoadThreads()
        {
            CircleThread = new System.Threading.Thread(RefreshCircles);
            CircleThread.Start();
            AmoebaAIThread = new System.Threading.Thread(AmoebaAI);
            AmoebaAIThread.Start();
            CircleUpdateThread = new System.Threading.Thread(CircleUpdates);
            CircleUpdateThread.Start();
            Thread.CurrentThread.SetProcessorAffinity(new int[] { 5 });
        }

        /// <summary>
        /// Builds every tutorial form the same way: its text, a position half the title-safe width
        /// across and 100 down, and a close trigger. Every form reports closing through
        /// Animations.Messages_OnClose.
        /// </summary>
        void LoadMessages()
        {
            #region AmoebaForms
            frmCircle = new AmoebaForm(Game.GraphicsDevice,
                            "Particles are used for structure and mass in the microscopic world. Continue to collect them to grow big enough to consume another amoeba",
                            new Vector2(view.TitleSafeArea.Width / 2, 100),
                            true, MessageFont);
            // The A button image sits in the form's bottom-right corner, inset by the border
            // width; A or Enter closes the form.
            frmCircle.AddTrigger(true, Animations.ButtonA,
                new Vector2(frmCircle.Size.X - frmCircle.boarderWidth - Animations.ButtonA.Width, frmCircle.Size.Y - frmCircle.boarderWidth - Animations.ButtonA.Height),
                Animations.Messages_Trigger_Close, Buttons.A, Keys.Enter);
            frmCircle.OnClose += new AmoebaForm.Closed(Animations.Messages_OnClose);

            frmPoison = new AmoebaForm(Game.GraphicsDevice,
                            "The mutagen virus that has infected you has made you immune to all poisons. Shoot it at an enemy amoeba by pointing the right thumbstick in the direction you want it to go.",
                            new Vector2(view.TitleSafeArea.Width / 2, 100),
                            true, MessageFont);
            frmPoison.AddTrigger(true, Animations.ButtonA,
                new Vector2(frmPoison.Size.X - frmPoison.boarderWidth - Animations.ButtonA.Width, frmPoison.Size.Y - frmPoison.boarderWidth - Animations.ButtonA.Height),
                Animations.Messages_Trigger_Close, Buttons.A, Keys.Enter);
            frmPoison.OnClose += new AmoebaForm.Closed(Animations.Messages_OnClose);

            frmAmoeba = new AmoebaForm(Game.GraphicsDevice,
                            "It's a fact of nature: Survival of the fittest. If you're bigger than an amoeba, you eat it. Otherwise, run.",
                            new Vector2(view.TitleSafeArea.Width / 2, 100),
                            true, MessageFont);
            frmAmoeba.AddTrigger(true, Animations.ButtonA,
                new Vector2(frmAmoeba.Size.X - frmAmoeba.boarderWidth - Animations.ButtonA.Width, frmAmoeba.Size.Y - frmAmoeba.boarderWidth - Animations.ButtonA.Height),
                Animations.Messages_Trigger_Close, Buttons.A, Keys.Enter);
            frmAmoeba.OnClose += new AmoebaForm.Closed(Animations.Messages_OnClose);

            frmConsume = new AmoebaForm(Game.GraphicsDevice,
                            "When in a dire need you can consume you own circles to increase epinephrine with the left trigger. You shrink when you do it so use sparingly.",
                            new Vector2(view.TitleSafeArea.Width / 2, 100),
                            true, MessageFont);
            frmConsume.AddTrigger(true, Animations.ButtonA,
                new Vector2(frmConsume.Size.X - frmConsume.boarderWidth - Animations.ButtonA.Width, frmConsume.Size.Y - frmConsume.boarderWidth - Animations.ButtonA.Height),
                Animations.Messages_Trigger_Close, Buttons.A, Keys.Enter);
            frmConsume.OnClose += new AmoebaForm.Closed(Animations.Messages_OnClose);

            frmEpinephrine = new AmoebaForm(Game.GraphicsDevice,
                            "Epenephrine causes organisms to mask pain and do whatever it takes to survive. Pull the right trigger to consume epinephrine.",
                            new Vector2(view.TitleSafeArea.Width / 2, 100),
                            true, MessageFont);
            frmEpinephrine.AddTrigger(true, Animations.ButtonA,
                new Vector2(frmEpinephrine.Size.X - frmEpinephrine.boarderWidth - Animations.ButtonA.Width, frmEpinephrine.Size.Y - frmEpinephrine.boarderWidth - Animations.ButtonA.Height),
                Animations.Messages_Trigger_Close, Buttons.A, Keys.Enter);
            frmEpinephrine.OnClose += new AmoebaForm.Closed(Animations.Messages_OnClose);

            frmShrink = new AmoebaForm(Game.GraphicsDevice,
                            "The screen has zoomed out to fit your ever-growing amoeba",
                            new Vector2(view.TitleSafeArea.Width / 2, 100),
                            true, MessageFont);
            frmShrink.AddTrigger(true, Animations.ButtonA,
                new Vector2(frmShrink.Size.X - frmShrink.boarderWidth - Animations.ButtonA.Width, frmShrink.Size.Y - frmShrink.boarderWidth - Animations.ButtonA.Height),
                Animations.Messages_Trigger_Close, Buttons.A, Keys.Enter);
            frmShrink.OnClose += new AmoebaForm.Closed(Animations.Messages_OnClose);

            frmGoliath = new AmoebaForm(Game.GraphicsDevice,
                            "Remember when I told there's times when you should run? Well, RUN!",
                            new Vector2(view.TitleSafeArea.Width / 2, 100),
                            true, MessageFont);
            frmGoliath.AddTrigger(true, Animations.ButtonA,
                new Vector2(frmGoliath.Size.X - frmGoliath.boarderWidth - Animations.ButtonA.Width, frmGoliath.Size.Y - frmGoliath.boarderWidth - Animations.ButtonA.Height),
                Animations.Messages_Trigger_Close, Buttons.A, Keys.Enter);
            frmGoliath.OnClose += new AmoebaForm.Closed(Animations.Messages_OnClose);

            frmGameOver = new AmoebaForm(Game.GraphicsDevice,
                            "You were eaten by another amoeba. Press Start to try again.",
                            new Vector2(view.TitleSafeArea.Width / 2, 100),
                            true, MessageFont);
            // The game over form shows no button image and closes on Start or Enter; Update also
            // restarts the stage on those same keys.
            frmGameOver.AddTrigger(false, null,
                new Vector2(frmGameOver.Size.X - frmGameOver.boarderWidth - Animations.ButtonA.Width, frmGameOver.Size.Y - frmGameOver.boarderWidth - Animations.ButtonA.Height),
                Animations.Messages_Trigger_Close, Buttons.Start, Keys.Enter);
            frmGameOver.OnClose += new AmoebaForm.Closed(Animations.Messages_OnClose);

            frmSplit = new AmoebaForm(Game.GraphicsDevice,
                            "The amoebas external membrane cannot handle becoming much bigger. It has to split into two.",
                            new Vector2(view.TitleSafeArea.Width / 2, 100),
                            true, MessageFont);
            frmSplit.AddTrigger(true, Animations.ButtonA,
                new Vector2(frmSplit.Size.X - frmSplit.boarderWidth - Animations.ButtonA.Width, frmSplit.Size.Y - frmSplit.boarderWidth - Animations.ButtonA.Height),
                Animations.Messages_Trigger_Close, Buttons.A, Keys.Enter);
            frmSplit.OnClose += new AmoebaForm.Closed(Animations.Messages_OnClose);

            frmColony = new AmoebaForm(Game.GraphicsDevice,
                            "Build the colony by collected massive amounts of circles and moving within the colony perimeter. The circles will be extracted from the Amoeba and placed in the colony walls.",
                            new Vector2(view.TitleSafeArea.Width / 2, 100),
                            true, MessageFont);
            frmColony.AddTrigger(true, Animations.ButtonA,
                new Vector2(frmColony.Size.X - frmColony.boarderWidth - Animations.ButtonA.Width, frmColony.Size.Y - frmColony.boarderWidth - Animations.ButtonA.Height),
                Animations.Messages_Trigger_Close, Buttons.A, Keys.Enter);
            frmColony.OnClose += new AmoebaForm.Closed(Animations.Messages_OnClose);

            frmTooBig = new AmoebaForm(Game.GraphicsDevice,
                            "You have too many circles. Head back to the colony.",
                            new Vector2(view.TitleSafeArea.Width / 2, 100),
                            true, MessageFont);
            frmTooBig.AddTrigger(true, Animations.ButtonA,
                new Vector2(frmTooBig.Size.X - frmTooBig.boarderWidth - Animations.ButtonA.Width, frmTooBig.Size.Y - frmTooBig.boarderWidth - Animations.ButtonA.Height),
                Animations.Messages_Trigger_Close, Buttons.A, Keys.Enter);
            frmTooBig.OnClose += new AmoebaForm.Closed(Animations.Messages_OnClose);
            #endregion
        }

        #region Updates
        /// <summary>
        /// Worker loop that steers rivals every 40 milliseconds and resolves their contact with the
        /// player and with each other. It steers by writing a unit direction into each rival's
        /// ChangedVelocity and clearing NotDoingAnything. It does no work while gameMenu is
        /// GameOver.
        /// </summary>
        void AmoebaAI()
        {
            // Pins this worker to hardware thread 1.
            AmoebaAIThread.SetProcessorAffinity(new int[] { 1 });

            while (!done)
            {
                if (Animations.gameMenu != GameMenu.GameOver)
                {
                    Thread.Sleep(40);
                    // Offset where the rival-against-rival scan begins; it grows by one for each
                    // rival handled in this pass.
                    int start = 0;
                    for (int i = 0; i < Others.Count; i++)
                    {
                        // Stage 1 tutorial triggers. The rival tutorial fires the first time any
                        // rival comes within a third of DistanceFromCorner. The epinephrine
                        // tutorial needs a rival bigger than the player within a sixth. On Hard
                        // only the flag is set.
                        if (!msgBoxAmeoba && Animations.Stage == 1)
                        {
                            if ((You.Position - Others[i].Position).Length() < DistanceFromCorner / 3)
                            {
                                msgBoxAmeoba = true;
                                if (Animations.Difficulty != Difficulty.Hard)
                                    frmAmoeba.Show();
                            }
                        }
                        if (!msgBoxEpinephrine && Animations.Stage == 1)
                        {
                            if ((Others[i].Size > You.Amoebas[0].Size) && ((You.Position - Others[i].Position).Length() < DistanceFromCorner / 6))
                            {
                                msgBoxEpinephrine = true;
                                if (Animations.Difficulty != Difficulty.Hard)
                                    frmEpinephrine.Show();
                            }
                        }

                        GeneratedAmoeba a = Others[i];
                        if (a != Goliath)
                        {
                            // The rival is assumed idle until a rule below gives it a direction;
                            // idle rivals get a default target near the end of the pass.
                            a.NotDoingAnything = true;

                            // Rivals more than four times DistanceFromCorner away are either
                            // teleported back or dropped. random.Next(0, 4) gives 0 to 3, so roll
                            // == 1 is a one-in-four chance, and only rivals under 2.5 times the
                            // player's upper size bound qualify. Either way, the break ends this
                            // pass.
                            if ((a.Position - You.Position).Length() > DistanceFromCorner * 4)
                            {
                                int roll = random.Next(0, 4);
                                if (roll == 1 && a.Size < You.Amoebas[0].SizeBounds.High * 2.5f)
                                    a.Position = GeneratePosition(); //Teleport to the player's area
                                else
                                {
                                    lock (Others)
                                    {
                                        Others.Remove(a);
                                    }
                                    a = null; 
                                }
                                i--;
                                break;
                            }

                            // Contact with the player is checked only for rivals within
                            // DistanceFromCorner whose seed differs from the player's.
                            if (((a.Position - You.Position).Length() < DistanceFromCorner) && (a.Seed != You.Seed))
                            {
                                int rivalPoisons = a.Poisons;
                                for (int j = 0; j < You.Amoebas.Count; j++)
                                {
                                    GeneratedAmoeba c = You.Amoebas[j];
                                    // Each player amoeba within half of DistanceFromCorner is
                                    // compared using a 20% size margin. For c.Size 100, a rival
                                    // below 80 counts as smaller, one above 120 as bigger, and
                                    // anything between as even. A smaller rival chases only if its
                                    // poison surplus exceeds the area gap divided by 150. For
                                    // example, 10 poisons against 2 with a gap of 900 gives 8 > 6,
                                    // so it chases.
                                    if ((a.Position - c.Position).Length() < DistanceFromCorner / 2)
                                    {
                                        int playerPoisons = c.Poisons;
                                        //Bigger than + padding
                                        if (a.Size < c.Size - c.Size / 5)
                                        {
                                            if (rivalPoisons - playerPoisons > ((c.TotalArea - a.TotalArea) / 150) && !a.Passive)
                                            {
                                                a.NotDoingAnything = false;
                                                Vector2 vel = c.Position - a.Position;
                                                vel = OddsNEnds.NormalizeWithoutNA(vel);
                                                a.ChangedVelocity = vel;//Chase all
                                            }
                                            else
                                            {
                                                a.NotDoingAnything = false;
                                                Vector2 vel = a.Position - c.Position;
                                                vel = OddsNEnds.NormalizeWithoutNA(vel);
                                                a.ChangedVelocity = vel;//Run
                                            }
                                        }
                                        else if (a.Size > c.Size + c.Size / 5)
                                        {
                                            // A bigger rival runs only when the player's poison
                                            // surplus beats the area gap divided by 150. Otherwise
                                            // it chases, unless it is passive, in which case it
                                            // gets no direction here and stays idle.
                                            if (playerPoisons - rivalPoisons > ((a.TotalArea - c.TotalArea) / 150))
                                            {
                                                a.NotDoingAnything = false;
                                                Vector2 vel = (a.Position - c.Position);
                                                vel = OddsNEnds.NormalizeWithoutNA(vel);
                                                a.ChangedVelocity = vel;//Run
                                            }
                                            else
                                            {
                                                if (!a.Passive)
                                                {
                                                    a.NotDoingAnything = false;
                                                    Vector2 vel = c.Position - a.Position;
                                                    vel = OddsNEnds.NormalizeWithoutNA(vel);
                                                    a.ChangedVelocity = vel;//Chase
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Within the margin, poisons alone decide: a
                                            // non-passive rival with more poisons chases, and
                                            // every other case flees.
                                            if (rivalPoisons > playerPoisons && !a.Passive)
                                            {
                                                a.NotDoingAnything = false;
                                                Vector2 vel = c.Position - a.Position;
                                                vel = OddsNEnds.NormalizeWithoutNA(vel);
                                                a.ChangedVelocity = vel;//Chase
                                            }
                                            else
                                            {
                                                a.NotDoingAnything = false;
                                                Vector2 vel = a.Position - c.Position;
                                                vel = OddsNEnds.NormalizeWithoutNA(vel);
                                                a.ChangedVelocity = vel;//Run
                                            }
                                        }
                                    }
                                    // A cheap distance test comes first, then a per-pixel test on
                                    // the frames Animations.Textures[1, frame] at each amoeba's
                                    // collision rectangle and rotation.
                                    if ((a.Position - c.Position).Length() < c.Size + a.Size)
                                    {
                                        if (OddsNEnds.IsColiidingPerPixel(Animations.Textures[1, a.currentAnim], a.CollideRect, a.Rotation,
                                            Animations.Textures[1, c.currentAnim], c.CollideRect, c.Rotation))
                                        {
                                            // When the rival is equal or larger, it is passed to
                                            // the player amoeba's GetAbsorbed under lock
                                            // (You.Amoebas), and 3 epinephrine is added. Otherwise
                                            // the player amoeba is passed to the rival's
                                            // GetAbsorbed, except on stage 5 once the player's
                                            // first amoeba has reached TextureSizeForGrowth.
                                            if (a.Size >= c.Size)
                                            {
                                                lock (You.Amoebas)
                                                    c.GetAbsorbed(a.Position, ref a);
                                                Epinephrine += 3;
                                            }
                                            else if (!(Animations.Stage == 5 && !(You.Amoebas[0].Size < You.Amoebas[0].TextureSizeForGrowth)))
                                            {
                                                a.GetAbsorbed(c.Position, ref c);
                                            }
                                        }
                                    }
                                }
                            }

                            // Rivals above size 300 are dropped from the list, and the pass goes
                            // on with the rival that took its place.
                            if (a.Size > 300)
                            {
                                lock (Others)
                                {
                                    Others.Remove(a);
                                    i--;
                                }
                                continue;
                            }

                            // Rival-against-rival scan over pairs within two thirds of
                            // DistanceFromCorner. The smaller of a pair is sent straight away from
                            // the larger. If their pixels touch, the smaller one's GetAbsorbed is
                            // called with the larger, but only once the larger has reached twice
                            // its starting size. Equal sizes leave both alone.
                            if (a != null)
                            {
                                for (int j = start; j < Others.Count; j++)
                                {
                                    GeneratedAmoeba c = Others[j];
                                    if ((a != c) && ((a.Position - c.Position).Length() < DistanceFromCorner * 0.66f))
                                    {
                                        try
                                        {
                                            if (a.Size < c.Size)
                                            {
                                                if (OddsNEnds.IsColiidingPerPixel(Animations.Textures[1, a.currentAnim], a.CollideRect, a.Rotation,
                                                    Animations.Textures[1, c.currentAnim], c.CollideRect, c.Rotation))
                                                {
                                                    if (c.Size >= c.StartingSize * 2)
                                                        a.GetAbsorbed(c.Position, ref c);
                                                }
                                                a.NotDoingAnything = false;
                                                Vector2 vel = a.Position - c.Position;
                                                vel.Normalize();
                                                a.ChangedVelocity = vel;
                                            }
                                            else
                                            {
                                                if (a.Size > c.Size)
                                                {
                                                    if (OddsNEnds.IsColiidingPerPixel(Animations.Textures[1, a.currentAnim], a.CollideRect, a.Rotation,
                                                        Animations.Textures[1, c.currentAnim], c.CollideRect, c.Rotation))
                                                    {
                                                        if (a.Size >= a.StartingSize * 2)
                                                            c.GetAbsorbed(a.Position, ref a);
                                                    }
                                                    c.NotDoingAnything = false;
                                                    Vector2 vel = c.Position - a.Position;
                                                    vel.Normalize();
                                                    c.ChangedVelocity = vel;
                                                }
                                            }
                                        }
                                        catch { }
                                    }
                                }
                                start++;
                                // A rival no rule claimed heads for its ClosestG circle when
                                // within 1.5 times DistanceFromCorner of the player, and otherwise
                                // heads for the player.
                                if (a.NotDoingAnything)
                                {
                                    if (a.ClosestG != null && (a.Position - You.Position).Length() < DistanceFromCorner * 1.5f)
                                    {
                                        Vector2 vel = a.ClosestG.Position - a.Position;
                                        vel.Normalize();
                                        a.ChangedVelocity = vel;//Chase circles
                                    }
                                    else
                                    {
                                        Vector2 vel = You.Position - a.Position;
                                        vel.Normalize();
                                        a.ChangedVelocity = vel;//Chase
                                    }
                                }
                            }

                            // A rival grown past 1.9 times its starting size is dropped once it is
                            // farther than DistanceFromCorner from the player.
                            if (a.Size > a.StartingSize * 1.9f)
                            {
                                if ((a.Position - You.Position).Length() > DistanceFromCorner)
                                {
                                    lock (Others)
                                    {
                                        Others.Remove(a);
                                        i--;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs on the CircleUpdates thread after each circle pass, and handles only poisons of
        /// size 12 or less. Shot poisons expire after MaxDistance; otherwise they hit a rival of
        /// another seed by pixel test. Free poisons expire beyond twice DistanceFromCorner;
        /// otherwise a rival or the player picks them up by a circular test. Removals lock Poisons,
        /// and the rival scan holds lock (Others).
        /// </summary>
        void PoisonUpdates()
        {
            for (int i = 0; i < Poisons.Count; i++)
            {
                PoisonCircle c = Poisons[i];
                if (c.Hostile)
                {
                    if (c.distanceTravelled > c.MaxDistance)
                    {
                        lock (Poisons)
                        {
                            Poisons.Remove(c);
                        }
                        c = null;
                        i--;
                    }
                    else
                    {
                        if (c.Size <= 12)
                        {
                            bool byAmoeba = false;
                            lock (Others)
                            {
                                for (int j = 0; j < Others.Count; j++)
                                {
                                    GeneratedAmoeba a = Others[j];
                                    // A shot poison skips rivals of its own seed and rivals that
                                    // are splitting or halving. The distance test against a.Size
                                    // runs before the costlier pixel test.
                                    if (c.Seed != a.Seed && !a.Splitting && !a.Halving && (a.Position - c.Position).Length() < a.Size && OddsNEnds.IsColiidingPerPixel(Animations.Textures[1, a.currentAnim], a.CollideRect, a.Rotation,
                                        c.Texture, c.CollideRect, 0))
                                    {
                                        a.AddHostilePoison(c);
                                        lock (Poisons)
                                        {
                                            Poisons.Remove(c);
                                        }
                                        j--;
                                        byAmoeba = true;
                                        break;
                                    }
                                }
                            }
                            // The player is tested only if no rival took the poison and its seed
                            // is not the player's, so the player's own shots pass through.
                            if (!byAmoeba && c.Seed != You.Seed)
                                if (You.CircleCollision(c))
                                {
                                    lock (Poisons)
                                    {
                                        Poisons.Remove(c);
                                    }
                                    i--;
                                }
                        }
                    }
                }
                else
                {
                    if ((c.Position - You.Position).Length() > DistanceFromCorner * 2)
                    {
                        lock (Poisons)
                        {
                            Poisons.Remove(c);
                        }
                        c = null;
                        i--;
                    }
                    else
                    {
                        bool byAmoeba = false;
                        lock (Others)
                        {
                            for (int j = 0; j < Others.Count; j++)
                            {
                                GeneratedAmoeba a = Others[j];
                                if (c.Size <= 12)
                                {
                                    if (a.CircularCollide(c))
                                    {
                                        lock (Poisons)
                                        {
                                            Poisons.Remove(c);
                                        }
                                        j--;
                                        byAmoeba = true;
                                        break;
                                    }
                                }
                            }
                        }
                        if (c.Size <= 12)
                        {
                            if (!byAmoeba)
                                if (You.CircularCollide(c))
                                {
                                    lock (Poisons)
                                    {
                                        Poisons.Remove(c);
                                    }
                                    i--;
                                    // The first free poison the player picks up on stage 1 shows
                                    // the poison tutorial, except on Hard.
                                    if (!msgBoxPoison && Animations.Stage == 1)
                                    {
                                        msgBoxPoison = true;
                                        if (Animations.Difficulty != Difficulty.Hard)
                                            frmPoison.Show();
                                    }
                                }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Worker loop that runs every 40 milliseconds. It drops circles farther than twice
        /// DistanceFromCorner from the player, refreshes each rival's ClosestG, and lets rivals and
        /// then the player collect small circles, before calling PoisonUpdates. Removals lock
        /// GCircles, and rival scans lock Others.
        /// </summary>
        void CircleUpdates()
        {
            // Pins this worker to hardware thread 3.
            CircleUpdateThread.SetProcessorAffinity(new int[] { 3 });

            while (!done)
            {
                Thread.Sleep(40);

                for (int i = 0; i < GCircles.Count; i++)
                {
                    GeneratedCircle c = GCircles[i];
                    if (c != null)
                    {
                        if ((c.Position - You.Position).Length() > DistanceFromCorner * 2)
                        {
                            lock (GCircles)
                            {
                                GCircles.Remove(c);
                            }
                            c = null;
                            i--;
                        }
                        else if (c.Size <= 12)
                        {
                            bool byAmoeba = false;
                            lock (Others)
                            {
                                for (int j = 0; j < Others.Count; j++)
                                {
                                    GeneratedAmoeba a = Others[j];
                                    // A rival's target circle is replaced when it has none or the
                                    // old one has left GCircles. It is also replaced when this
                                    // circle is nearer the rival than the old target and also
                                    // nearer the player than the rival. AmoebaAI steers idle
                                    // rivals toward this target.
                                    if (a.ClosestG == null || (((a.Position - a.ClosestG.Position).Length() > (a.Position - c.Position).Length()) &&
                                        ((c.Position - You.Position).Length() < (a.Position - c.Position).Length())) || !GCircles.Contains(a.ClosestG))
                                    {
                                        a.ClosestG = c;
                                    }
                                    // A rival collects a circle only while it is under twice its
                                    // starting size and not splitting or halving. The circle must
                                    // also lie inside the rival's size radius and touch it per
                                    // pixel.
                                    if (!a.Splitting && !a.Halving && (a.Position - c.Position).Length() < a.Size)
                                        if (a.Size < a.StartingSize * 2)
                                            if (OddsNEnds.IsColiidingPerPixel(Animations.Textures[1, a.currentAnim], a.CollideRect, a.Rotation,
                                                c.Texture, c.CollideRect, 0))
                                            {
                                                a.AddGeneratedCircle(c);
                                                lock (GCircles)
                                                {
                                                    GCircles.Remove(c);
                                                }
                                                j--;
                                                byAmoeba = true;
                                                break;
                                            }
                                }
                            }
                            // On stage 5 the player cannot collect once the first amoeba has
                            // reached TextureSizeForGrowth, or when the player has no amoebas.
                            // Each collection adds 0.6 epinephrine and removes the circle under
                            // lock.
                            if (!(Animations.Stage == 5 && (You.Amoebas.Count <= 0 || !(You.Amoebas[0].Size < You.Amoebas[0].TextureSizeForGrowth))))
                                if (!byAmoeba)
                                    if (You.CircleCollision(c))
                                    {
                                        if (!msgBoxCircle && Animations.Stage == 1)
                                        {
                                            msgBoxCircle = true;
                                            if (Animations.Difficulty != Difficulty.Hard)
                                                frmCircle.Show();
                                        }
                                        Epinephrine += .6f;
                                        lock (GCircles)
                                        {
                                            GCircles.Remove(c);
                                        }
                                        i--;
                                    }
                        }
                    }
                    else
                    {
                        // Null entries are taken out and the index stepped back so the next entry
                        // is not skipped.
                        lock (GCircles)
                        {
                            GCircles.Remove(c);
                        }
                        i--;
                    }
                }
                PoisonUpdates();
            }
        }
        #endregion

        #region Refresh functions
        /// <summary>
        /// Worker loop that, every 40 milliseconds, adds at most one poison, one circle and one
        /// rival while each is below its target, so a depleted area refills over time. No rivals
        /// are added while Goliath is set.
        /// </summary>
        void RefreshCircles()
        {
            while (!done)
            {
                // New ones are made outside the locks: making a texture waits for the game
                // thread, which may be waiting on the same lock to draw.
                if (Poisons.Count < PoisonCount)
                {
                    PoisonCircle p = (PoisonCircle)GenerateCircle(typeof(PoisonCircle));
                    lock (Poisons)
                    {
                        Poisons.Add(p);
                    }
                }
                if (GCircles.Count < CircleCount)
                {
                    GeneratedCircle c = (GeneratedCircle)GenerateCircle(typeof(GeneratedCircle));
                    lock (GCircles)
                    {
                        GCircles.Add(c);
                    }
                }
                if (Others.Count < AmoebaCount && Goliath == null)
                {
                    int i = random.Next(0, 100);
                    GeneratedAmoeba a = GenerateAmoeba(random.Next());
                    lock (Others)
                    {
                        Others.Add(a);
                    }
                }
                Thread.Sleep(40);
            }
        }
        #endregion

        #region Generators
        /// <summary>
        /// Builds a poison or collectible circle at a random spot around the player. In five calls
        /// out of six (random.Next(0, 6) is 0 to 5), the shared SizeBounds upper limit is lowered
        /// to 12 during generation, so most circles come out small enough to be eaten. The saved
        /// bounds are put back right after.
        /// </summary>
        Circle GenerateCircle(Type t)
        {
            Circle a = null;
            OddsNEnds.DualAnswer restore = Animations.SizeBounds;
            if (random.Next(0, 6) != 0)
                Animations.SizeBounds = new OddsNEnds.DualAnswer(Animations.SizeBounds.Low, 12);

            if (t == typeof(PoisonCircle))
            {
                a = new PoisonCircle();
                ((PoisonCircle)a).Generate(random, Vector2.Zero, this.Game.GraphicsDevice);
            }
            else
            {
                // Each channel is drawn from 0 to 254 out of 255.
                Color color = new Color(random.Next(0, 255) / 255.0f, random.Next(0, 255) / 255.0f, random.Next(0, 255) / 255.0f);
                a = new GeneratedCircle();
                ((GeneratedCircle)a).Generate(color, random, new Rectangle(), this.Game.GraphicsDevice);
            }

            Animations.SizeBounds = restore;

            // random.Next(0, 6283) / 1000 spans 0 to just under 2π radians. Sin and cos each get
            // their own distance, drawn from DistanceFromCorner up to twice it, so points fall in
            // a band around the player rather than on one circle. With a distance of 320 and angle
            // 0, x is 0 and y is 320 to 639, below the player.
            float angle = random.Next(0, 6283) / 1000.0f;
            a.Position = new Vector2(random.Next(DistanceFromCorner, DistanceFromCorner * 2) * (float)Math.Sin(angle),
                                    random.Next(DistanceFromCorner, DistanceFromCorner * 2) * (float)Math.Cos(angle)) + You.Position;

            // Each component is -1, 0 or 1 plus a tiny offset, so the vector is never zero before
            // normalising; a (0, 0) roll gives about (0.707, 0.707).
            a.velocity = Vector2.Normalize(new Vector2(random.Next(-1, 2) + 0.00001f, random.Next(-1, 2) + 0.00001f));
            return a;
        }

        /// <summary>
        /// Re-rolls an existing circle in place. A poison gets newly generated data, and either
        /// kind is moved and given a new direction exactly as in the other overload.
        /// </summary>
        Circle GenerateCircle(Circle p)
        {
            Type t = p.GetType();

            if (t == typeof(PoisonCircle))
            {
                ((PoisonCircle)p).Generate(random, Vector2.Zero, this.Game.GraphicsDevice);
            }
            else
            {
                Color color = new Color(random.Next(32, 255) / 255.0f, random.Next(32, 255) / 255.0f, random.Next(32, 255) / 255.0f);
            }

            float angle = random.Next(0, 6283) / 1000.0f;
            p.Position = new Vector2(random.Next(DistanceFromCorner, DistanceFromCorner * 2) * (float)Math.Sin(angle),
                                    random.Next(DistanceFromCorner, DistanceFromCorner * 2) * (float)Math.Cos(angle)) + You.Position;

            p.velocity = Vector2.Normalize(new Vector2(random.Next(-1, 2) + 0.00001f, random.Next(-1, 2) + 0.00001f));
            return p;
        }
        #endregion

        /// <summary>
        /// Rival spawn point: the same band as GenerateCircle, pushed 180 pixels further out. With
        /// DistanceFromCorner 1488, each axis distance lies between 1668 and 3155.
        /// </summary>
        Vector2 GeneratePosition()
        {
            float angle = random.Next(0, 6283) / 1000.0f;
            return new Vector2(random.Next(DistanceFromCorner + 180, DistanceFromCorner * 2 + 180) * (float)Math.Sin(angle),
                                    random.Next(DistanceFromCorner + 180, DistanceFromCorner * 2 + 180) * (float)Math.Cos(angle)) + You.Position;
        }

        #region GenerateAmoeba
        /// <summary>
        /// Creates a rival with the given seed and hooks its split and remove events to this stage.
        /// It is made passive three times in four (random.Next(0, 4) != 0), and passive rivals skip
        /// the chase branches of AmoebaAI's player rules.
        /// </summary>
        GeneratedAmoeba GenerateAmoeba(int Seed)
        {
            GeneratedAmoeba a = new GeneratedAmoeba(GeneratePosition(), Seed, Game.GraphicsDevice, 30, Game.Content);
            a.Update(Vector2.Zero, Vector2.Zero, false, true);
            a.GenerateComplexAmoebaTakeTwo(Game.GraphicsDevice, 30, null, true);
            a.SplitEvent += new GeneratedAmoeba.Split(Others_SplitEvent);
            a.RemoveEvent += new GeneratedAmoeba.Remove(RemoveAmoeba);
            a.Passive = (random.Next(0, 4) != 0);
            a.Update(Vector2.Zero, Vector2.Zero, false, true);
            return a;
        }
        #endregion

        #region Splitting Subroutines
        /// <summary>
        /// Replaces a splitting rival with two halves. Each child's size is the diameter of a
        /// circle holding half the parent's area: TotalArea 20000 gives 2·√(10000/π) ≈ 112.8. The
        /// children sit on either side of the parent along its rotation, at
        /// size/2·(frames+1)/frames, about 58.3 for 30 frames. Each takes one of the two circle
        /// lists handed over, and hooks SplitEvent so it can split again.
        /// </summary>
        void Others_SplitEvent(GeneratedAmoeba Sender, List<Circle>[] c)
        {
            Vector2[] Positions = new Vector2[2];
            float size = (float)Math.Sqrt(Sender.TotalArea / 2 / Math.PI) * 2;
            Positions[1] = new Vector2(size / 2 * (Sender.Animation.Length - 1 + 2) / Sender.Animation.Length, 0);
            Positions[0] = -Positions[1];
            lock (Others)
            {
                Others.Remove(Sender);
            }
            for (int i = 0; i < 2; i++)
            {
                GeneratedAmoeba d = new GeneratedAmoeba(Positions[i], Sender.Seed, Sender.graphics, Sender.Animation.Length, Game.Content);
                d.Position = new Vector2(Positions[i].X * (float)Math.Cos(Sender.Rotation), Positions[i].X * (float)Math.Sin(Sender.Rotation)) + Sender.Position;
                d.GenerateComplexAmoebaTakeTwo(Sender.graphics, Sender.Animation.Length, size, true);
                d.Circles = c[i];
                d.SplitEvent += new GeneratedAmoeba.Split(Others_SplitEvent);
                lock (Others)
                {
                    Others.Add(d);
                }
            }
            Sender = null;
        }
        #endregion

        #region Shrink Methods
        /// <summary>
        /// ShrinkEvent handler for the player's amoeba, called with a step count from 1 up to
        /// You.HalfSpeed. Over those steps the world zooms out around the player to half scale:
        /// poisons, circles, rivals and the rivals' inner circles all move. Circles that end up
        /// under size 4 at the last step are removed. The first call on stage 1 also shows the
        /// shrink tutorial.
        /// </summary>
        void Half(int count)
        {
            if (!msgBoxShrink && Animations.Stage == 1)
            {
                msgBoxShrink = true;
                if (Animations.Difficulty != Difficulty.Hard)
                    frmShrink.Show();
            }
            // Step n uses GameSize = 1 − 0.5/HalfSpeed·n. Each position relative to the player is
            // divided by the previous step's factor and multiplied by the new one. With HalfSpeed
            // 10, step 4 moves distances from 0.85 to 0.8 of their original length.
            float GameSize = 1.0f - (0.5f / You.HalfSpeed) * (count);
            float GamePreviousSize = 1;
            if (count != 1)
                GamePreviousSize = 1.0f - (0.5f / You.HalfSpeed) * (count - 1);

            // Integer division happens first: with Growth 1 and GameSize 0.8, 128 / 2 * 0.8 =
            // 51.2, which is stored as 51.
            GridWidth = (int)(GridStartingWidth / (Growth + 1) * GameSize);

            for (int i = 0; i < Poisons.Count; i++)
            {
                PoisonCircle c = Poisons[i];
                c.Position -= You.Position;
                c.Position *= 1 / GamePreviousSize;
                c.Position *= GameSize;
                c.Position += You.Position;
                // Scale carries the zoom during the steps. At the last step, when GameSize is 0.5,
                // the size itself is halved and Scale goes back to 1, so the drawn result stays
                // the same.
                c.Scale = GameSize;
                if (count == You.HalfSpeed)
                {
                    c.Scale = 1;
                    c.Size /= 2;
                    if (c.Size < 4)
                    {
                        lock (Poisons)
                        {
                            Poisons.Remove(c);
                        }
                        c = null;
                        i--;
                    }
                }
            }
            for (int i = 0; i < GCircles.Count; i++)
            {
                GeneratedCircle c = GCircles[i];
                c.Position -= You.Position;
                c.Position *= 1 / GamePreviousSize;
                c.Position *= GameSize;
                c.Position += You.Position;
                c.Scale = GameSize;
                if (count == You.HalfSpeed)
                {
                    c.Scale = 1;
                    c.Size /= 2;
                    if (c.Size < 4)
                    {
                        i--;
                        lock (GCircles)
                        {
                            GCircles.Remove(c);
                        }
                        c = null;
                    }
                }
            }
            for (int i = 0; i < Others.Count; i++)
            {
                GeneratedAmoeba a = Others[i];
                a.Position -= You.Position;
                a.Position *= 1 / GamePreviousSize;
                a.Position *= GameSize;
                a.Position += You.Position;
                a.Scale = GameSize;
                bool StillAlive = true; //Determines if it was eaten by the player
                // A rival's inner circles are moved the same way, and their sizes are halved on
                // the last step.
                for (int j = 0; j < a.Circles.Count; j++)
                {
                    Circle b = a.Circles[j];
                    b.Position -= You.Position;
                    b.Position *= 1 / GamePreviousSize;
                    b.Position *= GameSize;
                    b.Position += You.Position;
                    if (count == You.HalfSpeed)
                    {
                        b.Size /= 2;
                        b.Scale = 1;
                    }
                }
                if (count == You.HalfSpeed)
                {
                    a.Scale = 1;
                    a.Size /= 2;
                }
                if (!StillAlive)
                {
                    lock (Others)
                    {
                        Others.Remove(a);
                    }
                    a = null;
                    break;
                }
            }
            // After the last step, Growth counts the finished zoom-out and the grid snaps to its
            // new base tile size.
            if (count == You.HalfSpeed)
            {
                Growth++;
                GridWidth = GridStartingWidth / (Growth + 1);
            }
        }

        /// <summary>
        /// RemoveEvent handler for rivals made by GenerateAmoeba; it takes the sender out of Others
        /// under its lock.
        /// </summary>
        void RemoveAmoeba(GeneratedAmoeba Sender)
        {
            lock (Others)
            {
                Others.Remove(Sender);
            }
            Sender = null;
        }
        #endregion

        protected override void UnloadContent()
        {
        }

        static Texture2D EpinephrineTex;
        /// <summary>
        /// Builds the 41 by 41 sprite used for the epinephrine bar: a disc of radius 20. Its colour
        /// cycles from navy at the centre to green halfway out and back to navy at the rim,
        /// following m = (cos(2π·d/r) + 1) / 2, while alpha falls as 1 − d/r. At d = 10, m = 0
        /// gives pure green at alpha 0.5. Pixels outside the disc stay transparent.
        /// </summary>
        public static void LoadEpinephrine(GraphicsDevice g)
        {
            int diameter = 40;
            Color one = Color.Navy;
            Color two = Color.Green;
            EpinephrineTex = new Texture2D(g, diameter + 1, diameter + 1);
            Color[] Data = new Color[EpinephrineTex.Width * EpinephrineTex.Height];
            int radius = diameter / 2;
            OddsNEnds.DualAnswer offset;
            for (int x = -radius; x <= radius; x++)
            {
                // For each column x, offset holds the disc's top and bottom rows at y = ±√(r² −
                // x²), truncated; x = 12 gives ±16.
                offset.High = (int)Math.Sqrt(Math.Pow(radius, 2) - Math.Pow(x, 2));
                offset.Low = (int)(-Math.Sqrt(Math.Pow(radius, 2) - Math.Pow(x, 2)));
                for (int y = (int)offset.High; y >= offset.Low; y--)
                {
                    Vector2 xy = new Vector2(x, y);
                    float per = xy.Length() / radius;
                    float m = (float)((Math.Cos(Math.PI * 2 * per) + 1) / 2);
                    // The index shifts x and y from −20..20 to 0..40. Multiplying by Height works
                    // because the texture is square.
                    Data[x + EpinephrineTex.Width / 2 + (y + EpinephrineTex.Height / 2) * EpinephrineTex.Height] = new Color((one.R * m + two.R * (1 - m)) / 256.0f, (one.G * m + two.G * (1 - m)) / 256.0f, (one.B * m + two.B * (1 - m)) / 256.0f, 1.0f - per);
                }
            }
            EpinephrineTex.SetData(Data);
        }

        /// <summary>
        /// Draws the bar centred on the bottom of the title-safe area, 40 pixels up. Its full
        /// length is half the safe width in whole sprites: with a safe width of 1152 that is 576 /
        /// 41 = 14. Whole sprites run from −(int)(14·per) to just below +(int)(14·per), and one
        /// extra sprite at each end takes the leftover fraction as alpha. At per 0.55, 7.7 gives
        /// seven sprites on each side plus two ends at alpha 0.7.
        /// </summary>
        public void DrawEpinephrine(SpriteBatch sb)
        {
            Rectangle r = sb.GraphicsDevice.Viewport.TitleSafeArea;
            int width = r.Width / 2;
            width /= EpinephrineTex.Width;
            float per = Epinephrine / MaxEpinephrine;
            int i = 0;
            for (i = -(int)(width * per); i < (int)(width * per); i++)
            {
                sb.Draw(EpinephrineTex, new Vector2(r.X + r.Width / 2 + i * EpinephrineTex.Width, r.Y + r.Height - 40), Color.White);
            }
            sb.Draw(EpinephrineTex, new Vector2(r.X + r.Width / 2 + i * EpinephrineTex.Width, r.Y + r.Height - 40),
                new Color(1, 1, 1, width * per - i));
            sb.Draw(EpinephrineTex, new Vector2(r.X + r.Width / 2 - (i + 1) * EpinephrineTex.Width, r.Y + r.Height - 40),
                new Color(1, 1, 1, width * per - i));
        }

        /// <summary>
        /// Runs each frame while the system Guide is closed. In the loading state it waits for
        /// Start or Enter once loading is done, then starts the music and the workers. Otherwise it
        /// handles music, pausing on controller loss, world updates and stage goals while Playing,
        /// the tutorial forms, input, and restarting after game over. Objects are moved here on the
        /// game thread, while the workers decide steering and collisions.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (!Guide.IsVisible)
            {
                if (Animations.gameMenu != GameMenu.Loading)
                {
                    GamePadState GP = GamePad.GetState(Animations.playerIndex);
                    KeyboardState Key = Keyboard.GetState();
                    // A controller game that loses its pad pauses at once.
                    if (Animations.Controller && (!GP.IsConnected))
                    {
                        Animations.gameMenu = GameMenu.Paused;
                        isPaused = true;
                    }
                    //Music
                    if (MediaPlayer.State == MediaState.Stopped && !IsPlayingSong &&
                        (gameTime.TotalRealTime.TotalMilliseconds > StartTime + TimeBeforeNextPlay))
                    {
                        // A new song starts only when the media player is stopped, no start is
                        // pending, and 150 milliseconds have passed since StartTime; the songs
                        // then cycle 0, 1, 0, and so on.
                        StartTime = (int)gameTime.TotalGameTime.TotalMilliseconds;
                        IsPlayingSong = true;
                        MediaPlayer.Play(AmoebaSong[CurrentSong]);
                        CurrentSong++;
                        if (CurrentSong >= AmoebaSong.Length)
                            CurrentSong = 0;
                    }
                    else if (MediaPlayer.State == MediaState.Playing)
                    {
                        // While a song plays, StartTime follows the clock and the pending flag
                        // clears, so the gap counts from when the song stops.
                        StartTime = (int)gameTime.TotalGameTime.TotalMilliseconds;
                        IsPlayingSong = false;
                    }

                    if (Animations.gameMenu == GameMenu.Playing)
                    {
                        // HintFrames and Frame move only while Playing, so hints and the shader
                        // fade freeze during pause.
                        HintFrames--;
                        Frame++;

                        lock (You.Amoebas)
                        {
                            // The split tutorial shows once on stage 3, when the first amoeba
                            // starts splitting. The list is locked because AmoebaAI also changes
                            // it.
                            if (Animations.Stage == 3 && You.Amoebas.Count > 0 && You.Amoebas[0].Splitting)
                            {
                                if (!msgBoxSplit)
                                {
                                    if (Animations.Difficulty != Difficulty.Hard)
                                        frmSplit.Show();
                                    msgBoxSplit = true;
                                }
                            }
                        }

                        Frames++;
                        You.Update();
                        // Epinephrine regenerates by 0.02 per update, clamped by the setter.
                        Epinephrine += 0.02f;

                        #region Stage Updates
                        // Stage 1: after the first zoom-out, Goliath joins Others, so it is drawn
                        // and other rivals meet it. Its speed is You's MaxObtainableVelocity /
                        // Goliath.Acceleration · 3, which is five times the player's top speed
                        // with Acceleration 0.6, so 4 becomes 20. Touching the player's first
                        // amoeba per pixel ends the stage.
                        if (Animations.Stage == 1 && Growth > 0)
                        {
                            if (Goliath != null)
                            {
                                if (!Others.Contains(Goliath))
                                    lock (Others)
                                    {
                                        Others.Add(Goliath);
                                    }
                                if ((Goliath.Position - You.Position).Length() < view.TitleSafeArea.Width / 2)
                                {
                                    if (!msgBoxGoliath && Animations.Stage == 1)
                                    {
                                        msgBoxGoliath = true;
                                        if (Animations.Difficulty != Difficulty.Hard)
                                            frmGoliath.Show();
                                    }
                                }
                                Goliath.velocity = OddsNEnds.NormalizeWithoutNA(You.Position - Goliath.Position) * (You.Amoebas[0].MaxObtainableVelocity / Goliath.Acceleration * 3);
                                Goliath.NotDoingAnything = false;
                                Goliath.Update(Vector2.Zero, Vector2.Zero, true, false);

                                if ((Goliath.Position - You.Position).Length() < (You.Amoebas[0].Size + Goliath.Size) / 2)
                                {
                                    if(OddsNEnds.IsColiidingPerPixel(Animations.Textures[1, Goliath.currentAnim], Goliath.CollideRect, Goliath.Rotation,
                                            Animations.Textures[1, You.Amoebas[0].currentAnim], You.Amoebas[0].CollideRect, You.Amoebas[0].Rotation))
                                    {
                                        Vector2 Towards = Goliath.Position - You.Amoebas[0].Position;
                                        Towards.Normalize();
                                        You.Amoebas[0].GetAbsorbed(Towards, ref Goliath);
                                        Epinephrine += 3;
                                        done = true;
                                        LoadingEnd = true;
                                        StageComplete(player);
                                    }
                                }
                            }
                        }
                        else if (Animations.Stage == 3 && You.Amoebas.Count >= AmoebasToSplitTo)
                        {
                            // Stage 3 ends once the player holds AmoebasToSplitTo amoebas,
                            // provided something listens to StageComplete.
                            if (StageComplete != null)
                            {
                                done = true;
                                LoadingEnd = true;
                                StageComplete(player);
                            }
                        }

                        // Stage 5: the colony stage. It warns when the first amoeba is full, moves
                        // circles into the walls inside the colony, and ends at BaseCirclesMax.
                        if (Animations.Stage == 5)
                        {
                            if (You.Amoebas.Count > 0 && You.Amoebas[0].Size >= You.Amoebas[0].TextureSizeForGrowth)
                            {
                                if (!msgBoxTooBig)
                                {
                                    msgBoxTooBig = true;
                                    if (Animations.Difficulty != Difficulty.Hard)
                                        frmTooBig.Show();
                                }
                            }
                            // Inside the colony radius, circles move from the player to the walls.
                            // j counts collectible circles seen, so the first three are always
                            // kept. Later ones go only while the amoeba stays above 25 plus the
                            // circle's size, and poisons always go. For example, with four circles
                            // of size 8 on an amoeba of size 50, the fourth moves, since 50 > 33.
                            if ((You.Position - BaseLocation).Length() < BaseRadius)
                            {
                                if (!msgBoxColony)
                                {
                                    msgBoxColony = true;
                                    if (Animations.Difficulty != Difficulty.Hard)
                                        frmColony.Show();
                                }
                                int j = 0;
                                for (int i = 0; i < You.Amoebas[0].Circles.Count; i++)
                                {
                                    Circle b = You.Amoebas[0].Circles[i];
                                    if ((j >= 3 && You.Amoebas[0].Size > 25 + b.Size)
                                        || ((b.GetType() == typeof(PoisonCircle))))
                                    {
                                        if (b.GetType() == typeof(PoisonCircle))
                                        {
                                            lock (You.Amoebas[0].Circles)
                                            {
                                                You.Amoebas[0].Circles.Remove(b);
                                            }
                                        }
                                        else You.Amoebas[0].RemoveGeneratedCircle((GeneratedCircle)b);
                                        // Each transferred circle aims at a random point on the
                                        // colony ring (angle 0 to 6.27 radians) and flies there at
                                        // speed 4 through its own Update. i is stepped back
                                        // because the circle has left the list.
                                        BaseCircles.Add(b);
                                        float angle = random.Next(0, 628) / 100.00f;
                                        b.EndPosition = new Vector2((float)Math.Cos(angle) * BaseRadius, (float)Math.Sin(angle) * BaseRadius) + BaseLocation;
                                        Vector2 Direction = b.EndPosition - b.Position;
                                        Direction.Normalize();
                                        b.velocity = Direction * 4;
                                        i--;
                                    }
                                    if (b.GetType() == typeof(GeneratedCircle))
                                        j++;
                                }
                                // Clearing the flag lets the too-big message fire again on the
                                // next fill.
                                msgBoxTooBig = false;
                            }
                            // The stage completes once enough circles are in the walls, provided
                            // something listens to StageComplete.
                            if (BaseCircles.Count >= BaseCirclesMax)
                            {
                                if (StageComplete != null)
                                {
                                    done = true;
                                    LoadingEnd = true;
                                    StageComplete(player);
                                }
                            }
                            for (int i = 0; i < BaseCircles.Count; i++)
                            {
                                BaseCircles[i].Update();
                            }
                            base.Game.Window.Title = BaseCircles.Count.ToString();
                        }
                        #endregion

                        // Moves every rival except Goliath, which was updated above.
                        for (int i = 0; i < Others.Count; i++)
                        {
                            GeneratedAmoeba a = Others[i];
                            if (a != Goliath)
                            {
                                bool isLess = false;
                                if ((a.Position - You.Position).Length() > DistanceFromCorner + a.Size)
                                    isLess = false;
                                a.Update(Vector2.Zero, Vector2.Zero, true,isLess);
                            }
                        }

                        try
                        {
                            // Shot poisons use the two-argument Update; free ones use the plain
                            // one.
                            for (int i = 0; i < Poisons.Count; i++)
                            {
                                PoisonCircle c = Poisons[i];
                                if (c.Hostile)
                                    c.Update(Vector2.Zero, Vector2.Zero);
                                else
                                    c.Update();
                            }
                        }
                        catch { }

                        for (int i = 0; i < GCircles.Count; i++)
                        {
                            GeneratedCircle c = GCircles[i];
                            if (c != null)
                                c.Update();
                        }
                    }
                    else if (Animations.gameMenu == GameMenu.GameOver)
                    {
                        // On game over the form is shown once; the restart itself is handled
                        // further down.
                        if (!frmGameOver.Visible)
                            frmGameOver.Show();
                    }

                    // The forms get input on every update outside the loading state.
                    frmShrink.Update(GP, Key);
                    frmPoison.Update(GP, Key);
                    frmGoliath.Update(GP, Key);
                    frmEpinephrine.Update(GP, Key);
                    frmConsume.Update(GP, Key);
                    frmCircle.Update(GP, Key);
                    frmAmoeba.Update(GP, Key);
                    frmGameOver.Update(GP, Key);
                    frmColony.Update(GP, Key);
                    frmTooBig.Update(GP, Key);
                    frmSplit.Update(GP, Key);

                    #region User Input
                    if (Animations.gameMenu == GameMenu.Playing)
                    {
                        if (GP.IsConnected)
                        {
                            // The stick is normalised, so any tilt pushes at full strength. Y is
                            // negated because the stick's up is positive while screen Y grows
                            // downward. The old velocity is divided by Acceleration before the
                            // push is added.
                            Vector2 leftThumb = GP.ThumbSticks.Left;
                            leftThumb = OddsNEnds.NormalizeWithoutNA(leftThumb);
                            if (leftThumb.Length() > 0)
                                You.velocity = (You.velocity / You.Acceleration) + new Vector2(leftThumb.X,-leftThumb.Y);

                            // Pushing the right stick past a 0.25 dead zone shoots toward it.
                            // Shoot returns null when no poison leaves, and shots are added to
                            // Poisons under its lock.
                            if (Vector2.Distance(Vector2.Zero, new Vector2(GP.ThumbSticks.Right.X, GP.ThumbSticks.Right.Y)) > 0.25f)
                            {
                                Vector2 rightThumb = GP.ThumbSticks.Right;
                                PoisonCircle c = You.Shoot(new Vector2(rightThumb.X, -rightThumb.Y));
                                if (c != null)
                                    lock (Poisons)
                                    {
                                        Poisons.Add(c);
                                    }
                            }

                            // The right trigger, while moving, spends 1 epinephrine per update to
                            // lower AccelAdjustmentPercent by 1. With under 1 left, stage 1 shows
                            // the consume tutorial instead.
                            if (GP.Triggers.Right > 0.2f && You.velocity != Vector2.Zero)
                            {
                                if (Epinephrine >= 1)
                                {
                                    Epinephrine -= 1;
                                    You.AccelAdjustmentPercent -= 1;
                                }
                                else
                                {
                                    if (!msgBoxConsume && Animations.Stage == 1)
                                    {
                                        msgBoxConsume = true;
                                        if (Animations.Difficulty != Difficulty.Hard)
                                            frmConsume.Show();
                                    }
                                }
                            }

                            // The left trigger turns internal circles into 0.1 epinephrine per
                            // successful update while below the cap.
                            if (GP.Triggers.Left > 0.2f && Epinephrine < MaxEpinephrine)
                            {
                                if (You.ConsumeInternalCircles())
                                    Epinephrine += 0.1f;
                            }

                            // Start pauses only on the frame it goes down, compared with PrevGP.
                            if (GP.IsButtonDown(Buttons.Start) && PrevGP.IsButtonUp(Buttons.Start))
                            {
                                Animations.gameMenu = GameMenu.Paused;
                                isPaused = true;
                            }
                        }
                        else
                        {
                            // Without a pad, the direction runs from the view centre to the
                            // cursor. The left button moves, the right button shoots, Space spends
                            // epinephrine and Shift consumes circles, mirroring the pad controls.
                            MouseState MouseL = Mouse.GetState();
                            Vector2 MouseP = new Vector2(MouseL.X - view.Width / 2, MouseL.Y - view.Height / 2);
                            MouseP = OddsNEnds.NormalizeWithoutNA(MouseP);
                            if (MouseL.LeftButton == ButtonState.Pressed)
                                You.velocity = (You.velocity / You.Acceleration) + new Vector2(MouseP.X, MouseP.Y);
                            if (MouseL.RightButton == ButtonState.Pressed)
                            {
                                PoisonCircle c = You.Shoot(new Vector2(MouseP.X, MouseP.Y));
                                if (c != null)
                                    lock (Poisons)
                                    {
                                        Poisons.Add(c);
                                    }
                            }
                            if (Key.IsKeyDown(Keys.Space))
                            {
                                if (Epinephrine >= 1 && You.velocity != Vector2.Zero)
                                {
                                    Epinephrine -= 1;
                                    You.AccelAdjustmentPercent -= 1;
                                }
                            }
                            if ((Key.IsKeyDown(Keys.LeftShift) || Key.IsKeyDown(Keys.RightShift)) && Epinephrine < MaxEpinephrine)
                            {
                                if (You.ConsumeInternalCircles())
                                    Epinephrine += 0.1f;
                            }
                        }
                    }
                    else if (Animations.gameMenu == GameMenu.Paused)
                    {
                        // While paused, Start resumes play. Back sets done, which stops the
                        // workers, then raises MainMenu.
                        if (isPaused)
                        {
                            if (GP.IsConnected)
                            {
                                if (GP.IsButtonDown(Buttons.Start) && PrevGP.IsButtonUp(Buttons.Start))
                                {
                                    isPaused = false;
                                    Animations.gameMenu = GameMenu.Playing;
                                }
                                else if (GP.IsButtonDown(Buttons.Back) && PrevGP.IsButtonUp(Buttons.Back))
                                {
                                    if (MainMenu != null)
                                    {
                                        done = true;
                                        MainMenu(player);
                                    }
                                }
                            }
                        }
                    }
                    if (Animations.gameMenu == GameMenu.GameOver)
                    {
                        // Start or Enter after game over rebuilds the world with LoadAll, returns
                        // to Playing, resets Growth and closes every form.
                        if ((GamePad.GetState(Animations.playerIndex).Buttons.Start == ButtonState.Pressed) || Keyboard.GetState().IsKeyDown(Keys.Enter))
                        {
                            LoadAll();
                            Animations.gameMenu = GameMenu.Playing;
                            Growth = 0;
                            frmShrink.Close();
                            frmPoison.Close();
                            frmGoliath.Close();
                            frmEpinephrine.Close();
                            frmConsume.Close();
                            frmCircle.Close();
                            frmAmoeba.Close();
                            frmGameOver.Close();
                            frmColony.Close();
                            frmTooBig.Close();
                            frmSplit.Close();
                        }
                    }
                    #endregion

                    // Saved last, so the edge checks on the next update compare with this frame's
                    // buttons.
                    PrevGP = GP;
                }
                else //If loading
                {
                    //Continue updating the loading animation
                    loadScreen.Update();

                    // Once loaded, Start on the pad or Enter on the keyboard begins play: the
                    // first song starts, CurrentSong moves on to the next, StartTime is set to 1,
                    // and LoadThreads starts the workers, so they never run before the world
                    // exists.
                    if (!Loading)
                    {
                        GamePadState GP = GamePad.GetState(Animations.playerIndex);
                        KeyboardState Key = Keyboard.GetState();
                        if (GP.IsConnected)
                        {
                            if (GP.IsButtonDown(Buttons.Start))
                            {
                                Animations.gameMenu = GameMenu.Playing;
                                StartTime = 1;
                                if (!IsPlayingSong)
                                {
                                    IsPlayingSong = true;
                                    MediaPlayer.Play(AmoebaSong[0]);
                                    CurrentSong++;
                                    PrevGP = GP;
                                }
                                LoadThreads();
                            }
                        }
                        else
                        {
                            if (Key.IsKeyDown(Keys.Enter))
                            {
                                Animations.gameMenu = GameMenu.Playing;
                                StartTime = 1;
                                if (!IsPlayingSong)
                                {
                                    IsPlayingSong = true;
                                    MediaPlayer.Play(AmoebaSong[0]);
                                    CurrentSong++;
                                }

                                LoadThreads();
                            }
                        }
                    }
                }
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Clears to black. While playing, it draws the scrolling grid through the shader in its
        /// own batch, then the player and nearby poisons, circles and rivals, the stage 5 colony,
        /// the epinephrine bar, the forms, the pause text and the current hint, and picks the next
        /// hint. While loading, it draws the loading screen, its status text and the stage's story.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);

            spriteBatch.Begin();

            if (Animations.gameMenu != GameMenu.Loading)
            {
                spriteBatch.End();
                // Fade is Frame / 30, so 60 frames gives 2.
                effect.Parameters["Fade"].SetValue(Frame / 30f);
                effect.CurrentTechnique = effect.Techniques["Jello"];
                effect.Parameters["Potency"].SetValue(0.02f);
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);

                effect.Begin();
                effect.CurrentTechnique.Passes[0].Begin();

                // Tiles are laid from the screen centre outward in steps of GridWidth and mirrored
                // into all four quadrants. The mirrored copies are skipped when i or j is 0, so
                // tiles on the axes are not drawn twice.
                for (int i = 0; i < view.Width / 2 + GridWidth * 2; i += GridWidth)
                {
                    for (int j = 0; j < view.Height / 2 + GridWidth * 2; j += GridWidth)
                    {
                        // The offset scrolls the grid with the player. C#'s % keeps the sign of
                        // the dividend, so an X of 300 with GridWidth 128 gives −44.
                        float x = -You.Position.X % GridWidth;
                        float y = -You.Position.Y % GridWidth;
                        spriteBatch.Draw(GridTexture, new Rectangle((int)(x + i + view.Width / 2), (int)(y + j + view.Height / 2), GridWidth, GridWidth), player.FillColor);

                        if (i != 0)
                        {
                            spriteBatch.Draw(GridTexture, new Rectangle((int)(x - i + view.Width / 2), (int)(y + j + view.Height / 2), GridWidth, GridWidth), player.FillColor);
                            if (j != 0)
                            {
                                spriteBatch.Draw(GridTexture, new Rectangle((int)(x - i + view.Width / 2), (int)(y - j + view.Height / 2), GridWidth, GridWidth), player.FillColor);
                            }
                        }
                        if (j != 0)
                        {
                            spriteBatch.Draw(GridTexture, new Rectangle((int)(x + i + view.Width / 2), (int)(y - j + view.Height / 2), GridWidth, GridWidth), player.FillColor);
                        }
                    }
                }

                effect.CurrentTechnique.Passes[0].End();
                effect.End();

                spriteBatch.End();
                spriteBatch.Begin();

                You.Draw(spriteBatch, You.PlayerOffset);
                // Each list is locked while drawn, so the workers cannot add or remove entries
                // mid-loop. Poisons and circles are drawn within DistanceFromCorner plus half
                // their size of the player, and rivals within DistanceFromCorner plus twice
                // theirs.
                lock (Poisons)
                {
                    for (int i = 0; i < Poisons.Count; i++)
                    {
                        PoisonCircle c = Poisons[i];
                        if ((c.Position - You.Position).Length() < DistanceFromCorner + c.Size / 2)
                            c.Draw(spriteBatch, You.PlayerOffset);
                    }
                }
                lock (GCircles)
                {
                    for (int i = 0; i < GCircles.Count; i++)
                    {
                        GeneratedCircle c = GCircles[i];
                        if ((c.Position - You.Position).Length() < DistanceFromCorner + c.Size / 2)
                            c.Draw(spriteBatch, You.PlayerOffset);
                    }
                }
                lock (Others)
                {
                    for (int i = 0; i < Others.Count; i++)
                    {
                        GeneratedAmoeba a = Others[i];
                        if ((a.Position - You.Position).Length() < (DistanceFromCorner + (a.Size * 2)))
                            a.Draw(spriteBatch, You.PlayerOffset);
                    }
                }

                if (Animations.Stage == 5)
                {
                    lock (BaseCircles)
                    {
                        for (int i = 0; i < BaseCircles.Count; i++)
                        {
                            BaseCircles[i].Draw(spriteBatch, You.PlayerOffset);
                        }
                    }
                    // When the colony is more than a view height away, the arrow sits between the
                    // screen centre and the edge in the colony's direction, at half the safe
                    // height minus 128, turned by that direction's angle plus π.
                    if ((BaseLocation - You.Position).Length() > view.Height)
                    {
                        Vector2 direction = OddsNEnds.NormalizeWithoutNA(BaseLocation - You.Position);
                        direction *= view.TitleSafeArea.Height / 2 - 128;
                        ColonyDirection.Position = direction + new Vector2(view.Width / 2, view.Height / 2);
                        ColonyDirection.Rotation = OddsNEnds.ATan(direction) + (float)Math.PI;
                        ColonyDirection.Draw(spriteBatch);
                    }

                    // Colony progress, such as 120/400, in the top-left of the safe area.
                    spriteBatch.DrawString(MessageFont, BaseCircles.Count + "/" + BaseCirclesMax, new Vector2(view.TitleSafeArea.X + 10, view.TitleSafeArea.Y + 10), Color.White);
                }

                DrawEpinephrine(spriteBatch);
                //AmoebaForms
                frmShrink.Draw(spriteBatch);
                frmPoison.Draw(spriteBatch);
                frmGoliath.Draw(spriteBatch);
                frmEpinephrine.Draw(spriteBatch);
                frmConsume.Draw(spriteBatch);
                frmCircle.Draw(spriteBatch);
                frmAmoeba.Draw(spriteBatch);
                frmGameOver.Draw(spriteBatch);
                frmColony.Draw(spriteBatch);
                frmTooBig.Draw(spriteBatch);
                frmSplit.Draw(spriteBatch);
                if (isPaused)
                {
                    string s = "Press Start to Continue or Back to Exit to Main Menu";
                    spriteBatch.DrawString(MessageFont, s,
                        new Vector2(view.Width / 2 - MessageFont.MeasureString(s).X / 2, view.Height / 2 - MessageFont.MeasureString(s).Y / 2), Color.White);
                }
                // The hint's alpha pulses as |sin(Frame / 12)|.
                if (HintFrames > 0)
                {
                    spriteBatch.DrawString(MessageFont, Hint, new Vector2(view.Width / 2 - MessageFont.MeasureString(Hint).X / 2, view.TitleSafeArea.Y + 10),
                        new Color(Color.White,
                        (float)Math.Abs((Math.Sin(Frame / 12.0f)))));
                }

                // Chooses the next hint once the current one runs out. The epinephrine hint wins
                // for 314 frames while its tutorial form is visible. On stage 5 the hint depends
                // on whether the player is in the colony or nearly full. Otherwise, in order: the
                // thumbstick hint for the first 50 frames, shooting once the first amoeba holds
                // more than 4 poisons, split progress on stage 3, and the left trigger when
                // epinephrine is under 5.
                if (HintFrames <= 0 && You.Amoebas.Count > 0 && frmEpinephrine.Visible)
                {
                    HintFrames = 314;
                    Hint = "Right Trigger uses Epinephrine.";
                }
                if (HintFrames <= 0 && You.Amoebas.Count > 0 && Animations.Stage == 5)
                {
                    if ((You.Position - BaseLocation).Length() < BaseRadius)
                    {
                        HintFrames = HintDuration;
                        Hint = "Circles are taken from you and added to the colony.";
                    }
                    else if (You.Amoebas[0].Size < You.Amoebas[0].TextureSizeForGrowth * 0.9f)
                    {
                        HintFrames = HintDuration;
                        Hint = "Collect more circles.";
                    }
                    else
                    {
                        HintFrames = HintDuration;
                        Hint = "Return to colony to add circles to the base.";
                    }

                }
                else if (Frame < 50)
                {
                    HintFrames = HintDuration;
                    Hint = "Left Thumbstick moves the amoeba.";
                }
                else if (HintFrames <= 0 && You.Amoebas.Count > 0 && You.Amoebas[0].Poisons > 4)
                {
                    HintFrames = HintDuration;
                    Hint = "Right Thumbstick shoots poisons.";
                }
                else if (HintFrames <= 0 && You.Amoebas.Count > 0 && You.Amoebas[0].Size > You.Amoebas[0].StartingSize * .5f && Animations.Stage == 3)
                {
                    HintFrames = HintDuration;
                    // For example, 8 needed on Hard with 3 amoebas held reads "5 more".
                    Hint = "Split until there are " + (AmoebasToSplitTo - You.Amoebas.Count).ToString() + " more amoebas.";
                }

                else if (HintFrames <= 0 && You.Amoebas.Count > 0 && Epinephrine < 5)
                {
                    HintFrames = HintDuration;
                    Hint = "Left Trigger consumes internal circles.";
                }
            }
            else
            {
                // Loading branch: the animated screen, then "Loading..." while loading or after a
                // stage ends, and "Press Start" once loading is done.
                loadScreen.Draw();
                if (Loading || LoadingEnd)
                {
                    string LoadingText = "Loading...";
                    spriteBatch.DrawString(MessageFont, LoadingText,
                    new Vector2(view.Width / 2 - MessageFont.MeasureString(LoadingText).X / 2, view.Height / 2 - MessageFont.MeasureString(LoadingText).Y / 2),
                    Color.White);
                }
                if (!Loading)
                {
                    string LoadingText = "Press Start";
                    spriteBatch.DrawString(MessageFont, LoadingText,
                    new Vector2(view.Width / 2 - MessageFont.MeasureString(LoadingText).X / 2, view.Height / 2 - MessageFont.MeasureString(LoadingText).Y / 2),
                    Color.White);
                }

                // The story text for the stage is wrapped to the safe width and hidden once
                // LoadingEnd is set. Line spacing is the measured height of "Ay".
                List<string> Lines = new List<string>();
                if (!LoadingEnd)
                {
                    #region Informational
                    if (Animations.Stage == 1)
                    {
                        Lines = AmoebaForm.WordWrap(MessageFont, "Amoebas have such a simple life...Not in this case of course. What kind of game would that make? This poor, helpless amoeba has been infected with a mutagen virus that you just happen to control. This virus has given the amoeba the ability to consume poisons into a ring around itself. The basic idea of the amoeba is the same, however. Consume as much as you can without getting eaten.", view.TitleSafeArea.Width);
                    }
                    else if (Animations.Stage == 3)
                    {
                        Lines = AmoebaForm.WordWrap(MessageFont, "Now that the amoeba has grown to an extreme size, the cell membrane is unable to maintain much more mass. Instead, the cell will split into two cells. The virus understands the concept of strength in numbers.  Continue to split until " + AmoebasToSplitTo + " amoebas are created. Then, the amoebas can build a colony to unite their kind.", view.TitleSafeArea.Width);
                    }
                    else
                    {
                        Lines = AmoebaForm.WordWrap(MessageFont, "Since the amoebas now have a large enough atomic brain mass to communicate properly, it's time to build a colony. Collect the circles and grow your amoeba until you have a massive amount of particles. Return to the colony location and use them to build walls. Once the walls are fortified, the infected amoeba population can continue to grow. They will need to be defended from jealous amoebas, of course.", view.TitleSafeArea.Width);
                    }
                    for (int i = 0; i < Lines.Count; i++)
                    {
                        spriteBatch.DrawString(MessageFont, Lines[i], new Vector2(view.TitleSafeArea.X, view.TitleSafeArea.Y + MessageFont.MeasureString("Ay").Y * i), Color.Cyan);
                    }
                    #endregion
                }
            }

            spriteBatch.End();

            base.Draw(gameTime);
        }
    }
}
