using System;
using System.Collections.Generic;
using System.Linq;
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
    /// One playable stage. It spawns pickups and hazards to the right of the player, runs
    /// collisions, powerups, tutorial forms and pause or restart input, and raises MainMenu or
    /// StageComplete. Its lists and meters are created on background threads in LoadContent, so
    /// Update and Draw must not touch them while gameMenu is Loading.
    /// </summary>
    public class VirusStage : DrawableGameComponent
    {
        /// <summary>
        /// Frames of stun added per stun rod hit. At 0.2 power per stunned frame, Normal gives 200
        /// × 0.2 = 40 power per hit.
        /// </summary>
        int StunDuration
        {
            get
            {
                if (Animations.Difficulty == Difficulty.Easy)
                {
                    return 125;
                }
                else if (Animations.Difficulty == Difficulty.Normal)
                {
                    return 200;
                }
                return 250;
            }
        }
        /// <summary>
        /// Starting white cell spawn factor. A larger number means rarer spawns, so Easy spawns the
        /// fewest. NewWBCChance is reset to this value on construction and on restart.
        /// </summary>
        float StartingWBCChance
        {
            get
            {
                if (Animations.Difficulty == Difficulty.Easy)
                {
                    return 200;
                }
                else if (Animations.Difficulty == Difficulty.Normal)
                {
                    return 160;
                }
                return 120;
            }
        }
        /// <summary>
        /// Frames of stun left. It counts down only while Stunned is true.
        /// </summary>
        int StunnedFrame = 0;
        int FlashFrame = 0;
        /// <summary>
        /// Length of a flash in frames. Draw fades out over the last 70 percent, that is 84 frames,
        /// and shows the white overlay during the first half, 60 frames.
        /// </summary>
        int FlashDuration = 120;
        /// <summary>
        /// Frames from the start of a plaque launch to the large blob. The walls flash while more
        /// than 300 frames are left, and small blobs appear between 300 and 90.
        /// </summary>
        int PlaqueLaunchingDuration = 600;
        /// <summary>
        /// Upper cap for BlurFrame, so the game over blur strength stops growing at 500 / 10 = 50.
        /// </summary>
        int BlurDuration = 500;
        /// <summary>
        /// Red cell spawn factor. It is never changed, so red cells always spawn at the same rate.
        /// </summary>
        float NewRBCChance = 45;
        /// <summary>
        /// Red cells needed per upgrade. Each pickup adds 100 / RequiredRBCs to the meter. On
        /// Normal at stage 0 that is 100 / 6 ≈ 16.7, so the sixth cell reaches 100.
        /// </summary>
        float RequiredRBCs
        {
            get
            {
                if(VirusUpgradeStage == 0)
                {
                    if (Animations.Difficulty == Difficulty.Easy)
                    {
                        return 4;
                    }
                    else if (Animations.Difficulty == Difficulty.Normal)
                    {
                        return 6;
                    }
                    return 8;
                }
                else if (VirusUpgradeStage == 1)
                {
                    if (Animations.Difficulty == Difficulty.Easy)
                    {
                        return 8;
                    }
                    else if (Animations.Difficulty == Difficulty.Normal)
                    {
                        return 12;
                    }
                    return 16;
                }
                else if (VirusUpgradeStage == 2)
                {
                    if (Animations.Difficulty == Difficulty.Easy)
                    {
                        return 20;
                    }
                    else if (Animations.Difficulty == Difficulty.Normal)
                    {
                        return 30;
                    }
                    return 40;
                }
                return 70;
            }
        }
        /// <summary>
        /// Amino acid spawn factor. It falls as the virus upgrades, so amino acids get more common.
        /// </summary>
        float NewAminoAcidChance
        {
            get
            {
                if (VirusUpgradeStage >= 2)
                {
                    if (Animations.Difficulty == Difficulty.Easy)
                    {
                        return 60;
                    }
                    else if (Animations.Difficulty == Difficulty.Normal)
                    {
                        return 90;
                    }
                    return 120;
                }
                else if (VirusUpgradeStage >= 1)
                {
                    if (Animations.Difficulty == Difficulty.Easy)
                    {
                        return 140;
                    }
                    else if (Animations.Difficulty == Difficulty.Normal)
                    {
                        return 200;
                    }
                    return 260;
                }
                return 400;
            }
        }
        /// <summary>
        /// A value of 0 turns trinity spawning off. It is also the test Draw uses to show the power
        /// meter, which therefore appears only from upgrade stage 2.
        /// </summary>
        float TrinityChance
        {
            get
            {
                if (VirusUpgradeStage >= 2)
                {
                    if (Animations.Difficulty == Difficulty.Easy)
                    {
                        return 120;
                    }
                    else if (Animations.Difficulty == Difficulty.Normal)
                    {
                        return 180;
                    }
                    return 240;
                }
                return 0;
            }
        }
        /// <summary>
        /// The vacuum, fast turn and time stopper factors are all 0 below stage 2, so those pickups
        /// never spawn before then.
        /// </summary>
        float VaccumChance
        {
            get
            {
                if (VirusUpgradeStage >= 2)
                {
                    if (Animations.Difficulty == Difficulty.Easy)
                    {
                        return 1200;
                    }
                    else if (Animations.Difficulty == Difficulty.Normal)
                    {
                        return 1600;
                    }
                    return 2000;
                }
                return 0;
            }
        }
        float FastTurnChance
        {
            get
            {
                if (VirusUpgradeStage >= 2)
                {
                    if (Animations.Difficulty == Difficulty.Easy)
                    {
                        return 1200;
                    }
                    else if (Animations.Difficulty == Difficulty.Normal)
                    {
                        return 1600;
                    }
                    return 2000;
                }
                return 0;
            }
        }
        float TimeStopperChance
        {
            get
            {
                if (VirusUpgradeStage >= 2)
                {
                    if (Animations.Difficulty == Difficulty.Easy)
                    {
                        return 1200;
                    }
                    else if (Animations.Difficulty == Difficulty.Normal)
                    {
                        return 1600;
                    }
                    return 2000;
                }
                return 0;
            }
        }
        /// <summary>
        /// Stun rods likewise spawn only from stage 2. Harder difficulties use smaller numbers,
        /// which means more rods.
        /// </summary>
        float StunRodChance
        {
            get
            {
                if (VirusUpgradeStage >= 2)
                {
                    if (Animations.Difficulty == Difficulty.Easy)
                    {
                        return 300;
                    }
                    else if (Animations.Difficulty == Difficulty.Normal)
                    {
                        return 225;
                    }
                    return 180;
                }
                return 0;
            }
        }
        /// <summary>
        /// Flash mines spawn at every stage. Only their tutorial form waits for stage 1.
        /// </summary>
        float FlashMineChance
        {
            get
            {
                if (Animations.Difficulty == Difficulty.Easy)
                {
                    return 300;
                }
                else if (Animations.Difficulty == Difficulty.Normal)
                {
                    return 200;
                }
                return 125;
            }
        }
        /// <summary>
        /// Plaque launches only once AminoAcidCount is at least 50. Since the count resets to 0 on
        /// completion, plaque stops right after a stage ends.
        /// </summary>
        float PlaqueLaunchChance
        {
            get
            {
                if (AminoAcidCount >= 50)
                {
                    if (Animations.Difficulty == Difficulty.Easy)
                    {
                        return 2000;
                    }
                    else if (Animations.Difficulty == Difficulty.Normal)
                    {
                        return 500;
                    }
                    return 350;
                }
                return 0;
            }
        }
        /// <summary>
        /// Setting 100 or more removes 100 and raises VirusUpgradeStage by one. Only one upgrade
        /// happens per set, so setting 250 leaves 150.
        /// </summary>
        public int RBCCount
        {
            get
            {
                return rbcs;
            }
            set
            {
                rbcs = value;
                if(rbcs >= 100)
                {
                    rbcs -= 100;
                    VirusUpgradeStage++;
                }
            }
        }
        /// <summary>
        /// Power is clamped to the range 0 to 100. PowerMeter.Count is kept separately and is not
        /// clamped here.
        /// </summary>
        public float Power
        {
            get
            {
                return power;
            }
            set
            {
                power = value;
                if (power > 100)
                {
                    power = 100;
                }
                else if (power < 0)
                {
                    power = 0;
                }
            }
        }
        /// <summary>
        /// Milliseconds to wait after a song stops before the next one starts.
        /// </summary>
        const int TimeBeforeNextPlay = 150;
        Song[] ViralSong = new Song[2];
        int StartTime = 0;
        int CurrentSong = 0;
        /// <summary>
        /// Frames a hint stays on screen. Its alpha follows |sin(HintFrames / 12)|, so it pulses
        /// while it counts down.
        /// </summary>
        const int HintDuration = 157;
        int rbcs;
        public int AminoAcidCount;
        float power;
        /// <summary>
        /// Stored uses of each powerup. One use is spent when a powerup is switched on, and power
        /// drains each frame after that.
        /// </summary>
        public int VaccumCount, FastTurnCount, VirusUpgradeStage, TimeStopperCount;
        /// <summary>
        /// mainMenu and stageComplete are the backing delegates for the MainMenu and StageComplete events.
        /// </summary>
        private ToMainMenu mainMenu;
        private CompletedStage stageComplete;
        bool isPaused = false;
        public Player player;
        GamePadState PrevGS;
        KeyboardState PrevKS;
        Effect effect;
        SpriteFont Kooteney;
        int PlaqueLaunchingFrame = 0;
        bool PlaqueLaunchingUpwards = false;
        int BlurFrame = 0;
        /// <summary>
        /// Set just before StageComplete is raised. Once set, the loading screen drops the story
        /// paragraph.
        /// </summary>
        bool EndLoading = false;
        RenderTarget2D PreBlurTarget;
        RenderTarget2D BlurTarget1;
        RenderTarget2D BlurTarget2;
        SpriteBatch spriteBatch;
        /// <summary>
        /// Cleared by the loader thread once everything is built. The loading screen waits for
        /// Start or Enter only after that.
        /// </summary>
        bool Loading = true;
        GeneratedVirus You;
        Background background;
        Texture2D FlashTexture;
        List<WhiteBloodCell> StorageWBC;
        List<WhiteBloodCell> WBC;
        List<RedBloodCell> RBC;
        List<Trinity> Trinities;
        List<Vaccum> Vaccums;
        List<TimeStopper> TimeStoppers;
        List<FastTurn> FastTurns;
        List<StunRod> StunRods;
        List<FlashMine> FlashMines;
        List<SmallPlaqueBlob> SmallPlaqueBlobs;
        List<LargePlaqueBlob> LargePlaqueBlobs;
        List<AminoAcid> AminoAcids;
        bool PlaqueLaunching = false;
        bool TimeStopping = false;
        bool FastTurning = false;
        bool Vaccuming = false;
        bool Stunned = false;
        bool Flashed = false;
        Meter RBCMeter;
        AminoAcidMeter AAMeter;
        Meter PowerMeter;
        Random random;
        Viewport view;
        ResolveTexture2D ResolveTex;
        Thread LoadThread1;
        Thread LoadThread2;
        Thread LoadThread3;
        Thread LoadThread;
        bool IsPlayingSong = false;
        SoundEffect Bloop1;
        SoundEffect Bloop2;
        /// <summary>
        /// Raised with the player when Back is pressed on the pause screen.
        /// </summary>
        public delegate void ToMainMenu(Player player);
        public event ToMainMenu MainMenu
        {
            add
            {
                mainMenu += value;
            }
            remove
            {
                mainMenu -= value;
            }
        }
        /// <summary>
        /// Raised with the player when the amino acid count reaches 100.
        /// </summary>
        public delegate void CompletedStage(Player player);
        public event CompletedStage StageComplete
        {
            add
            {
                stageComplete += value;
            }
            remove
            {
                stageComplete -= value;
            }
        }
        float NewWBCChance;
        SpriteFont MessageFont;
        /// <summary>
        /// Each tutorial form is offered once per stage instance. The flag is set even on Hard,
        /// where the form is never shown, so it is not offered again after a difficulty change.
        /// </summary>
        bool frmRBCShowed = false,
            frmWBCShowed = false,
            frmFlashShowed = false,
            frmNextStageShowed = false,
            frmAminoAcidShowed = false,
            frmPowerShowed = false,
            frmTrinityShowed = false,
            frmVaccumShowed = false, 
            frmTimeStopperShowed = false,
            frmFastTurnShowed = false,
            frmStunRodShowed = false,
            frmPlaqueShowed = false,
            frmWallsShowed = false;
        AmoebaForm frmRBC, frmWBC, frmFlash, frmNextStage, frmAminoAcid, frmPower, frmTrinity, frmVaccum, frmTimeStopper, 
            frmFastTurn, frmStunRod, frmPlaque, frmWalls;
        /// <summary>
        /// Text shown near the bottom while HintFrames is above 0. Draw refills it from game state
        /// when it runs out.
        /// </summary>
        string Hint;
        int HintFrames;
        /// <summary>
        /// The WBC chance is seeded here because NewWBCChance shrinks during play.
        /// </summary>
        public VirusStage(Game game, Player player) : base(game)
        {
            this.player = player;
            NewWBCChance = StartingWBCChance;
        }
        LoadingScreen loadScreen;
        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Runs on the game thread. It loads only what the loading screen needs and moves
        /// everything else to a worker thread, so the first frames can draw the loading animation.
        /// </summary>
        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(base.GraphicsDevice);//make a new spritebatch
            view = this.Game.GraphicsDevice.Viewport;//get the Viewport
            random = new Random();//make a new Random
            MessageFont = this.Game.Content.Load<SpriteFont>("MessageFont");//load a Message font
            
            //Loads the sound effects (from a file)
            SoundEffect.MasterVolume = 0.6f;//set the master volume
            Bloop1 = this.Game.Content.Load<SoundEffect>("bloop1");
            Bloop2 = this.Game.Content.Load<SoundEffect>("bloop2");
            loadScreen = new LoadingScreen(Game.GraphicsDevice, Game.Content);//setup the loading animation
            // Update and Draw check this state so they do not touch lists or meters that the
            // loader threads are still building.
            Animations.gameMenu = GameMenu.Loading;//change the game menu to the Loading screen so the Animations know to update things
            LoadThread = new Thread(new ThreadStart(LoadAllThroughThread));//start a new thread to load the game
            LoadThread.Start();
        }
        /// <summary>
        /// Worker thread entry point. The three helper threads must be joined before LoadAll,
        /// because LoadAll uses the lists, meters and spawn data they create. Loading is cleared
        /// last, so the Start prompt appears only once everything exists.
        /// </summary>
        private void LoadAllThroughThread()
        {
            // SetProcessorAffinity is the XNA call for choosing the Xbox 360 hardware thread to
            // run on. Each loader asks for its own one.
            Thread.CurrentThread.SetProcessorAffinity(new int[] { 5 });
            LoadThreads();//load these things through multiple threads to speed things up some
            LoadThread2.Join();//the content manager is not thread safe, so the pickups load theirs first
            //load all of the textures from the Content Pipeline
            effect = this.Game.Content.Load<Effect>("Effects");//load the effects (shaders)
            Kooteney = this.Game.Content.Load<SpriteFont>("Kooteney");//load the kooteney font
            ViralSong[0] = this.Game.Content.Load<Song>("Lemmon1");//load the first song
            ViralSong[1] = this.Game.Content.Load<Song>("Lemmon4");//load the second song
            You = new GeneratedVirus(Game.GraphicsDevice, player.FillColor, this.Game.Content);//create the virus visual
            if (background == null)
                background = new Background(Game.GraphicsDevice, this.Game.Content);//create the background (walls of the goliath amoeba)
            // Waits for the helper threads to finish their lists, meters and textures.
            LoadThread1.Join();
            LoadThread2.Join();
            LoadThread3.Join();
            LoadAll();
            Loading = false;
        }
        /// <summary>
        /// Starts the three helper threads. Their handles are kept so LoadAllThroughThread can join
        /// them.
        /// </summary>
        private void LoadThreads()
        {
            Thread.CurrentThread.SetProcessorAffinity(new int[] { 5 });//optimization
            LoadThread1 = new Thread(new ThreadStart(LoadBlurs));//load the Blur Stuff
            LoadThread1.Start();
            LoadThread2 = new Thread(new ThreadStart(LoadFirsts));//load the first of the many Lists
            LoadThread2.Start();
            LoadThread3 = new Thread(new ThreadStart(LoadLists));//load second of the many Lists
            LoadThread3.Start();
        }
        /// <summary>
        /// Render targets for the game over blur. The two blur targets are a quarter of the view
        /// size on each side, so each blur pass works on one sixteenth of the pixels.
        /// </summary>
        private void LoadBlurs()
        {
            Thread.CurrentThread.SetProcessorAffinity(new int[] { 3 });
            PreBlurTarget = new RenderTarget2D(Game.GraphicsDevice, view.Width, view.Height, false, Game.GraphicsDevice.PresentationParameters.BackBufferFormat, DepthFormat.None);
            BlurTarget1 = new RenderTarget2D(Game.GraphicsDevice, view.Width / 4, view.Height / 4, false, Game.GraphicsDevice.PresentationParameters.BackBufferFormat, DepthFormat.None);
            BlurTarget2 = new RenderTarget2D(Game.GraphicsDevice, view.Width / 4, view.Height / 4, false, Game.GraphicsDevice.PresentationParameters.BackBufferFormat, DepthFormat.None);
        }
        /// <summary>
        /// Creates one throwaway instance of each pickup type only when its shared static texture
        /// or animation is still null. That builds the shared art once, and later spawns reuse it.
        /// </summary>
        private void LoadFirsts()
        {
            Thread.CurrentThread.SetProcessorAffinity(new int[] { 1 });
            if(RedBloodCell.Texture == null)
                new RedBloodCell(Game.GraphicsDevice, random.Next(), this.Game.Content);//initialize red blood cell texture to avoid lag spikes when loading in game
            if(AminoAcid.Animation == null)
                new AminoAcid(Game.GraphicsDevice, random.Next());//initialize amino acid animation to avoid lag spikes when loading in game
            if(Trinity.Texture == null)
                new Trinity(Game.GraphicsDevice, random.Next(), this.Game.Content);//initialize trinity texture to avoid lag spikes when loading in game
            if(Vaccum.Animation == null)
                new Vaccum(Game.GraphicsDevice, random.Next());//initialize vaccum animation to avoid lag spikes when loading in game
            if(TimeStopper.Animation == null)
                new TimeStopper(Game.GraphicsDevice, random.Next(), this.Game.Content);//initialize time stopper animation to avoid lag spikes when loading in game
            if(FastTurn.Animation == null)
                new FastTurn(Game.GraphicsDevice, random.Next(), this.Game.Content);//initialize fast turn animation to avoid lag spikes when loading in game
            if(StunRod.Animation == null)
                new StunRod(Game.GraphicsDevice, random.Next());//initialize stun rod animation to avoid lag spikes when loading in game
            if(FlashMine.Animation == null)
                new FlashMine(Game.GraphicsDevice, random.Next(), true, this.Game.Content);//initialize flash mine animation to avoid lag spikes when loading in game
            if(SmallPlaqueBlob.Animation == null)
                new SmallPlaqueBlob(Game.GraphicsDevice, random.Next(), true, this.Game.Content);//initialize small plaque animation to avoid lag spikes when loading in game
            if(LargePlaqueBlob.Animation == null)
                new LargePlaqueBlob(Game.GraphicsDevice, random.Next(), true, this.Game.Content);//initialize large plaque animation to avoid lag spikes when loading in game
            StorageWBC = new List<WhiteBloodCell>();//creates a list to hold white blood cell animations, so the cell textures can be created beforehand to avoid lag spikes
            // The list was just created, so this always builds six cells.
            if (StorageWBC.Count < 6)
            {
                // Index n holds the animation for n + 3 waves. LoadWBC depends on that mapping
                // when it reads StorageWBC[Waves - 3].
                for (int x = 0; x < 6; x++)//make 6 different textures for different wave rotators, waves = 3, 4, 5, 6, 7, 8
                {
                    WhiteBloodCell w = new WhiteBloodCell(Game.GraphicsDevice, random.Next(), x + 3, this.Game.Content);//x + 3 = the amount of waves
                    w.Animation = w.GenerateWhiteBloodCell(64);//makes a new animation and stores it in Animations
                    StorageWBC.Add(w);//remember it for later
                }
            }
            AAMeter = new AminoAcidMeter(Game.GraphicsDevice, Color.White, this.Game.Content);//make a meter to see the amount of amino acids collected
        }
        /// <summary>
        /// Creates every per-stage list and both meters. The RBC meter must exist before the power
        /// meter, because the power meter's position is worked out from the RBC meter's texture
        /// size.
        /// </summary>
        private void LoadLists()
        {
            Thread.CurrentThread.SetProcessorAffinity(new int[] { 4 });
            WBC = new List<WhiteBloodCell>();//make an empty list to hold all white blood cells that will be created in game
            RBC = new List<RedBloodCell>();//make an empty list to hold all red blood cells that will be created in game
            AminoAcids = new List<AminoAcid>();//make an empty list to hold all amino acids that will be created in game
            Trinities = new List<Trinity>();//make an empty list to hold all trinities that will be created in game
            Vaccums = new List<Vaccum>();//make an empty list to hold all vaccums that will be created in game
            TimeStoppers = new List<TimeStopper>();//make an empty list to hold all time stoppers that will be created in game
            FastTurns = new List<FastTurn>();//make an empty list to hold all fast turns that will be created in game
            StunRods = new List<StunRod>();//make an empty list to hold all stun rods that will be created in game
            FlashMines = new List<FlashMine>();//make an empty list to hold all flash mines that will be created in game
            SmallPlaqueBlobs = new List<SmallPlaqueBlob>();//make an empty list to hold all small plaque that will be created in game
            LargePlaqueBlobs = new List<LargePlaqueBlob>();//make an empty list to hold all large plaque that will be created in game
            if (RBCMeter == null)
            {
                RBCMeter = new Meter(Game.GraphicsDevice, new Color(0.5f, 0, 0, 1));//make the RBC Meter
                RBCMeter.Position = new Vector2(view.X + view.TitleSafeArea.Width - 10 - RBCMeter.Texture.Width * RBCMeter.Scale, view.Height / 2 - RBCMeter.Texture.Height / 2 * RBCMeter.Scale);//position it so it is in the desired location
            }
            if (PowerMeter == null)
            {
                PowerMeter = new Meter(Game.GraphicsDevice, new Color(0.0f, 0.25f, 0.5f, 1));//make the Power Meter
                // Places the power meter one RBC meter width further left than the RBC meter's own
                // left edge, which leaves a gap of one meter width between them.
                PowerMeter.Position = new Vector2(view.X + view.TitleSafeArea.Width - 10 - RBCMeter.Texture.Width * 2 * RBCMeter.Scale - RBCMeter.Texture.Width * PowerMeter.Scale, view.Height / 2 - RBCMeter.Texture.Height / 2 * PowerMeter.Scale);//position it so it is in the desired location
            }
            LoadForms();
        }
        /// <summary>
        /// Builds the tutorial forms. Each one gets an A button or Enter trigger in its lower right
        /// corner, set in from the border, and shares the same close handler.
        /// </summary>
        private void LoadForms()
        {
            frmAminoAcid = new AmoebaForm(Game.GraphicsDevice, "Amino Acids are organic compounds found in DNA. If enough amino acids are collected, the DNA of an amoeba can be alterred to allow access to the virus.", new Vector2(view.TitleSafeArea.Width / 2, 100), true, MessageFont);
            frmAminoAcid.AddTrigger(true, Animations.ButtonA, new Vector2(frmAminoAcid.Size.X - frmAminoAcid.boarderWidth - Animations.ButtonA.Width, frmAminoAcid.Size.Y - frmAminoAcid.boarderWidth - Animations.ButtonA.Height), Animations.Messages_Trigger_Close, Buttons.A, Keys.Enter);
            frmAminoAcid.OnClose += Animations.Messages_OnClose;
            frmFastTurn = new AmoebaForm(Game.GraphicsDevice, "The Fast Turn Powerup allows you to quickly maneuver out of harms way. To use it press and hold the X button. Your power will drain as long as you keep it active.", new Vector2(view.TitleSafeArea.Width / 2, 100), true, MessageFont);

            frmFastTurn.AddTrigger(true, Animations.ButtonA, new Vector2(frmFastTurn.Size.X - frmFastTurn.boarderWidth - Animations.ButtonA.Width, frmFastTurn.Size.Y - frmFastTurn.boarderWidth - Animations.ButtonA.Height), Animations.Messages_Trigger_Close, Buttons.A, Keys.Enter);
            frmFastTurn.OnClose += Animations.Messages_OnClose;
            frmVaccum = new AmoebaForm(Game.GraphicsDevice, "The Vacuum Powerup is the most useful powerup in the game. To use it press and hold the Left Trigger. Your power will drain as long as you keep it active.", new Vector2(view.TitleSafeArea.Width / 2, 100), true, MessageFont);

            frmVaccum.AddTrigger(true, Animations.ButtonA, new Vector2(frmVaccum.Size.X - frmVaccum.boarderWidth - Animations.ButtonA.Width, frmVaccum.Size.Y - frmVaccum.boarderWidth - Animations.ButtonA.Height), Animations.Messages_Trigger_Close, Buttons.A, Keys.Enter);
            frmVaccum.OnClose += Animations.Messages_OnClose;
            frmTimeStopper = new AmoebaForm(Game.GraphicsDevice, "The Time Stopper Powerup allows you to stop all movement. To use it press and hold the Right Trigger. Your power will drain as long as you keep it active.", new Vector2(view.TitleSafeArea.Width / 2, 100), true, MessageFont);
            frmTimeStopper.AddTrigger(true, Animations.ButtonA, new Vector2(frmTimeStopper.Size.X - frmTimeStopper.boarderWidth - Animations.ButtonA.Width, frmTimeStopper.Size.Y - frmTimeStopper.boarderWidth - Animations.ButtonA.Height), Animations.Messages_Trigger_Close, Buttons.A, Keys.Enter);
            frmTimeStopper.OnClose += Animations.Messages_OnClose;
            frmTrinity = new AmoebaForm(Game.GraphicsDevice, "The Trinity is filled with viral nutrients that is required to make power. Collect these to use powerups.", new Vector2(view.TitleSafeArea.Width / 2, 100), true, MessageFont);

            frmTrinity.AddTrigger(true, Animations.ButtonA, new Vector2(frmTrinity.Size.X - frmTrinity.boarderWidth - Animations.ButtonA.Width, frmTrinity.Size.Y - frmTrinity.boarderWidth - Animations.ButtonA.Height), Animations.Messages_Trigger_Close, Buttons.A, Keys.Enter);
            frmTrinity.OnClose += Animations.Messages_OnClose;

            frmStunRod = new AmoebaForm(Game.GraphicsDevice, "The Stun Rod is your best friend or your worst enemy. Running into it will stun your movement for a time, but your power meter fills up for the duration.", new Vector2(view.TitleSafeArea.Width / 2, 100), true, MessageFont);

            frmStunRod.AddTrigger(true, Animations.ButtonA, new Vector2(frmStunRod.Size.X - frmStunRod.boarderWidth - Animations.ButtonA.Width, frmStunRod.Size.Y - frmStunRod.boarderWidth - Animations.ButtonA.Height), Animations.Messages_Trigger_Close, Buttons.A, Keys.Enter);
            frmStunRod.OnClose += Animations.Messages_OnClose;
            frmPower = new AmoebaForm(Game.GraphicsDevice, "The virus has mutated again. Now it is able to use high frequency energy waves, which allow it to accomplish incredible feats.", new Vector2(view.TitleSafeArea.Width / 2, 100), true, MessageFont);

            frmPower.AddTrigger(true, Animations.ButtonA, new Vector2(frmPower.Size.X - frmPower.boarderWidth - Animations.ButtonA.Width, frmPower.Size.Y - frmPower.boarderWidth - Animations.ButtonA.Height), Animations.Messages_Trigger_Close, Buttons.A, Keys.Enter);
            frmPower.OnClose += Animations.Messages_OnClose;
            frmFlash = new AmoebaForm(Game.GraphicsDevice, "The flash plasma will blind your virus if it gets within range of it. Stay away!", new Vector2(view.TitleSafeArea.Width / 2, 100), true, MessageFont);

            frmFlash.AddTrigger(true, Animations.ButtonA, new Vector2(frmFlash.Size.X - frmFlash.boarderWidth - Animations.ButtonA.Width, frmFlash.Size.Y - frmFlash.boarderWidth - Animations.ButtonA.Height), Animations.Messages_Trigger_Close, Buttons.A, Keys.Enter);
            frmFlash.OnClose += Animations.Messages_OnClose;
            frmNextStage = new AmoebaForm(Game.GraphicsDevice, "The virus has gained enough red blood cells and mutated to better adapt.", new Vector2(view.TitleSafeArea.Width / 2, 100), true, MessageFont);

            frmNextStage.AddTrigger(true, Animations.ButtonA, new Vector2(frmNextStage.Size.X - frmNextStage.boarderWidth - Animations.ButtonA.Width, frmNextStage.Size.Y - frmNextStage.boarderWidth - Animations.ButtonA.Height), Animations.Messages_Trigger_Close, Buttons.A, Keys.Enter);
            frmNextStage.OnClose += Animations.Messages_OnClose;
            frmWBC = new AmoebaForm(Game.GraphicsDevice, "The white blood cells are the main enemy of a virus. If touched by a white blood cell, your virus will be stuck forever.", new Vector2(view.TitleSafeArea.Width / 2, 100), true, MessageFont);

            frmWBC.AddTrigger(true, Animations.ButtonA, new Vector2(frmWBC.Size.X - frmWBC.boarderWidth - Animations.ButtonA.Width, frmWBC.Size.Y - frmWBC.boarderWidth - Animations.ButtonA.Height), Animations.Messages_Trigger_Close, Buttons.A, Keys.Enter);
            frmWBC.OnClose += Animations.Messages_OnClose;
            frmRBC = new AmoebaForm(Game.GraphicsDevice, "Red blood cells provide excellent nutrients for the virus to grow and develope.", new Vector2(view.TitleSafeArea.Width / 2, 100), true, MessageFont);

            frmRBC.AddTrigger(true, Animations.ButtonA, new Vector2(frmRBC.Size.X - frmRBC.boarderWidth - Animations.ButtonA.Width, frmRBC.Size.Y - frmRBC.boarderWidth - Animations.ButtonA.Height), Animations.Messages_Trigger_Close, Buttons.A, Keys.Enter);
            frmRBC.OnClose += Animations.Messages_OnClose;
            frmWalls = new AmoebaForm(Game.GraphicsDevice, "The walls inside the amoeba are made of antivirus slime. Don't get stuck.", new Vector2(view.TitleSafeArea.Width / 2, 100), true, MessageFont);

            frmWalls.AddTrigger(true, Animations.ButtonA, new Vector2(frmWalls.Size.X - frmWalls.boarderWidth - Animations.ButtonA.Width, frmWalls.Size.Y - frmWalls.boarderWidth - Animations.ButtonA.Height), Animations.Messages_Trigger_Close, Buttons.A, Keys.Enter);
            frmWalls.OnClose += Animations.Messages_OnClose;
            frmPlaque = new AmoebaForm(Game.GraphicsDevice, "Incoming plaque! Notice the yellow, flashing walls. Stay on alert.", new Vector2(view.TitleSafeArea.Width / 2, 100), true, MessageFont);

            frmPlaque.AddTrigger(true, Animations.ButtonA, new Vector2(frmPlaque.Size.X - frmPlaque.boarderWidth - Animations.ButtonA.Width, frmPlaque.Size.Y - frmPlaque.boarderWidth - Animations.ButtonA.Height), Animations.Messages_Trigger_Close, Buttons.A, Keys.Enter);
            frmPlaque.OnClose += Animations.Messages_OnClose;
        }
        /// <summary>
        /// Resets a run without rebuilding anything. The RBC meter shows the stored RBCCount, so
        /// restarting after game over keeps the upgrade stage and red cell progress.
        /// </summary>
        private void LoadAll()
        {
            RBCMeter.Count = RBCCount;//show the red blood cells collected so far on the meter
            PowerMeter.Count = 0;//initialize the power meter to empty
            AAMeter.Count = 0;//initialize the amino acid meter to empty
            // Puts the virus at the left edge of the title safe area, centred vertically.
            You.Position = new Vector2(view.TitleSafeArea.X + You.Width / 2f, view.TitleSafeArea.Y + view.TitleSafeArea.Height / 2 - You.Height / 2f);//put the player in the center of the view
            You.Rotation = 0f;//flat rotation
            You.Hits = 3;//the virus can take three hits again
            WBC.Clear();//clear all white blood cells
            RBC.Clear();//clear all red blood cells
            AminoAcids.Clear();//clear all amino acids
            Trinities.Clear();//clear all trinities
            Vaccums.Clear();//clear all vaccums
            TimeStoppers.Clear();//clear all time stoppers
            FastTurns.Clear();//clear all fast turns
            StunRods.Clear();//clear all stun rods
            FlashMines.Clear();//clear all flash mines
            SmallPlaqueBlobs.Clear();//clear all small plaque
            LargePlaqueBlobs.Clear();//clear all large plaque
        }
        /// <summary>
        /// Spawns a white cell one and a half safe area widths to the right of the scroll offset,
        /// at a random height kept clear of both walls by one cell height.
        /// </summary>
        private void LoadWBC()
        {
            Viewport view = Game.GraphicsDevice.Viewport;//refresh the viewport (if the window size changed)
            // Random.Next(3, 7) excludes the upper bound, so the cell gets 3 to 6 waves.
            // StorageWBC indexes 0 to 3 are used, and 4 and 5 never are.
            WhiteBloodCell NewWBC = new WhiteBloodCell(Game.GraphicsDevice, random.Next(), random.Next(3, 7), this.Game.Content);//create a new cell with 3 to 6 waves and a random seed
            NewWBC.Animation = StorageWBC[NewWBC.Waves - 3].Animation;//get another white blood cell texture already made because it's faster than making a new one everytime
            NewWBC.Position = new Vector2(You.Offset.X + view.TitleSafeArea.Width * 1.5f, random.Next(view.TitleSafeArea.Y + background.Top.Height + NewWBC.CollideRect.Height, view.TitleSafeArea.Y + view.TitleSafeArea.Height - (background.Top.Height + NewWBC.CollideRect.Height)));//put the cell half way across the screen to the right and at a random height
            WBC.Add(NewWBC);//add the cell to the list of all white blood cells
            // Tutorial forms are shown only while playing, so a spawn during loading or pause does
            // not use up the form.
            if (!frmWBCShowed && Animations.gameMenu == GameMenu.Playing)
            {
                frmWBCShowed = true;
                if (Animations.Difficulty != Difficulty.Hard)
                    frmWBC.Show();
            }
        }
        /// <summary>
        /// The spawners below place their item the same way as LoadWBC and show their tutorial form
        /// the first time, except on Hard.
        /// </summary>
        private void LoadRBC()
        {
            Viewport view = Game.GraphicsDevice.Viewport;
            RedBloodCell NewRBC = new RedBloodCell(Game.GraphicsDevice, random.Next(), this.Game.Content);//make a new red blood cell with a random seed and an empty texture to be set before added to the list
            NewRBC.Position = new Vector2(You.Offset.X + view.TitleSafeArea.Width * 1.5f, random.Next(view.TitleSafeArea.Y + background.Top.Height + NewRBC.CollideRect.Height, view.TitleSafeArea.Y + view.TitleSafeArea.Height - (background.Top.Height + NewRBC.CollideRect.Height)));//put the cell half way across the screen to the right and at a random height
            RBC.Add(NewRBC);//add the cell to the list of all red blood cells
            if (!frmRBCShowed && Animations.gameMenu == GameMenu.Playing)
            {
                frmRBCShowed = true;
                if (Animations.Difficulty != Difficulty.Hard)
                    frmRBC.Show();
            }
        }
        private void LoadAminoAcid()
        {
            Viewport view = Game.GraphicsDevice.Viewport;//refresh the viewport (if the window size changed)
            AminoAcid NewAminoAcid = new AminoAcid(Game.GraphicsDevice, random.Next());//create a new amino acid with a random seed, using the animation that has already been initialized before
            NewAminoAcid.Position = new Vector2(You.Offset.X + view.TitleSafeArea.Width * 1.5f, random.Next(view.TitleSafeArea.Y + background.Top.Height + NewAminoAcid.CollideRect.Height, view.TitleSafeArea.Y + view.TitleSafeArea.Height - (background.Top.Height + NewAminoAcid.CollideRect.Height)));//put the cell half way across the screen to the right and at a random height
            AminoAcids.Add(NewAminoAcid);//add the cell to the list of all amino acids
            if (!frmAminoAcidShowed && Animations.gameMenu == GameMenu.Playing)
            {
                frmAminoAcidShowed = true;
                if (Animations.Difficulty != Difficulty.Hard)
                    frmAminoAcid.Show();
            }
        }
        private void LoadVaccum()
        {
            Viewport view = Game.GraphicsDevice.Viewport;//refresh the viewport (if the window size changed)
            Vaccum NewVaccum = new Vaccum(Game.GraphicsDevice, random.Next());//create a new vaccum with a random seed
            NewVaccum.Position = new Vector2(You.Offset.X + view.TitleSafeArea.Width * 1.5f, random.Next(view.TitleSafeArea.Y + background.Top.Height + NewVaccum.CollideRect.Height, view.TitleSafeArea.Y + view.TitleSafeArea.Height - (background.Top.Height + NewVaccum.CollideRect.Height)));//put the cell half way across the screen to the right and at a random height
            Vaccums.Add(NewVaccum);//add the vaccum to the list of all vaccums
            if (!frmVaccumShowed && Animations.gameMenu == GameMenu.Playing)
            {
                frmVaccumShowed = true;
                if (Animations.Difficulty != Difficulty.Hard)
                    frmVaccum.Show();
            }
        }
        private void LoadTimeStopper()
        {
            Viewport view = Game.GraphicsDevice.Viewport;//refresh the viewport (if the window size changed)
            TimeStopper NewTimeStopper = new TimeStopper(Game.GraphicsDevice, random.Next(), this.Game.Content);//create a new time stopper with a random seed
            NewTimeStopper.Position = new Vector2(You.Offset.X + view.TitleSafeArea.Width * 1.5f, random.Next(view.TitleSafeArea.Y + background.Top.Height + NewTimeStopper.CollideRect.Height, view.TitleSafeArea.Y + view.TitleSafeArea.Height - (background.Top.Height + NewTimeStopper.CollideRect.Height)));//put the cell half way across the screen to the right and at a random height
            TimeStoppers.Add(NewTimeStopper);//add the time stopper to the list of all time stoppers
            if (!frmTimeStopperShowed && Animations.gameMenu == GameMenu.Playing)
            {
                frmTimeStopperShowed = true;
                if (Animations.Difficulty != Difficulty.Hard)
                    frmTimeStopper.Show();
            }
        }
        private void LoadFastTurn()
        {
            Viewport view = Game.GraphicsDevice.Viewport;//refresh the viewport (if the window size changed)
            FastTurn NewFastTurn = new FastTurn(Game.GraphicsDevice, random.Next(), this.Game.Content);//create a new fast turn with a random seed
            NewFastTurn.Position = new Vector2(You.Offset.X + view.TitleSafeArea.Width * 1.5f, random.Next(view.TitleSafeArea.Y + background.Top.Height + NewFastTurn.CollideRect.Height, view.TitleSafeArea.Y + view.TitleSafeArea.Height - (background.Top.Height + NewFastTurn.CollideRect.Height)));//put the cell half way across the screen to the right and at a random height
            FastTurns.Add(NewFastTurn);//add the fast turn to the list of all fast turns
            if (!frmFastTurnShowed && Animations.gameMenu == GameMenu.Playing)
            {
                frmFastTurnShowed = true;
                if (Animations.Difficulty != Difficulty.Hard)
                    frmFastTurn.Show();
            }
        }
        private void LoadTrinity()
        {
            Viewport view = Game.GraphicsDevice.Viewport;//refresh the viewport (if the window size changed)
            Trinity NewTrinity = new Trinity(Game.GraphicsDevice, random.Next(), this.Game.Content);//create a new trinity with a random seed
            NewTrinity.Position = new Vector2(You.Offset.X + view.TitleSafeArea.Width * 1.5f, random.Next(view.TitleSafeArea.Y + background.Top.Height + NewTrinity.CollideRect.Height, view.TitleSafeArea.Y + view.TitleSafeArea.Height - (background.Top.Height + NewTrinity.CollideRect.Height)));//put the cell half way across the screen to the right and at a random height
            Trinities.Add(NewTrinity);//add the trinity to the list of all trinities
            if (!frmTrinityShowed && Animations.gameMenu == GameMenu.Playing)
            {
                frmTrinityShowed = true;
                if (Animations.Difficulty != Difficulty.Hard)
                    frmTrinity.Show();
            }
        }
        private void LoadStunRod()
        {
            Viewport view = Game.GraphicsDevice.Viewport;//refresh the viewport (if the window size changed)
            StunRod NewStunRod = new StunRod(Game.GraphicsDevice, random.Next());//create a new stun rod with a random seed
            NewStunRod.Position = new Vector2(You.Offset.X + view.TitleSafeArea.Width * 1.5f, random.Next(view.TitleSafeArea.Y + background.Top.Height + NewStunRod.CollideRect.Height, view.TitleSafeArea.Y + view.TitleSafeArea.Height - (background.Top.Height + NewStunRod.CollideRect.Height)));//put the cell half way across the screen to the right and at a random height
            StunRods.Add(NewStunRod);//add the stun rod to the list of all stun rods
            if (!frmStunRodShowed && Animations.gameMenu == GameMenu.Playing)
            {
                frmStunRodShowed = true;
                if (Animations.Difficulty != Difficulty.Hard)
                    frmStunRod.Show();
            }
        }
        /// <summary>
        /// The spawn height range runs to 32 pixels below the inner edge of the bottom wall, so a
        /// mine can start inside the wall band.
        /// </summary>
        private void LoadFlashMine()
        {
            Viewport view = Game.GraphicsDevice.Viewport;//refresh the viewport (if the window size changed)
            Vector2 flashMinePos = new Vector2(You.Offset.X + view.TitleSafeArea.Width * 1.5f, random.Next(view.TitleSafeArea.Y + background.Top.Height + 32, view.TitleSafeArea.Y + view.TitleSafeArea.Height - (background.Top.Height - 32)));//put the cell half way across the screen to the right and at a random height
            // The bool passed in is whether the mine lies in the lower half of the safe area.
            FlashMine NewFlashMine = new FlashMine(Game.GraphicsDevice, random.Next(), (flashMinePos.Y > view.TitleSafeArea.Height / 2 + view.Y), Game.Content);//create a new flash mine with a random seed
            NewFlashMine.Position = flashMinePos;//put the flash mine half way across the screen to the right and at a random height
            FlashMines.Add(NewFlashMine);//add the flash mine to the list of all flash mines
            // The flash mine tutorial also waits for upgrade stage 1, so a mine spawned earlier
            // does not use it up.
            if (!frmFlashShowed && VirusUpgradeStage >= 1 && Animations.gameMenu == GameMenu.Playing)
            {
                frmFlashShowed = true;
                if (Animations.Difficulty != Difficulty.Hard)
                    frmFlash.Show();
            }
        }
        /// <summary>
        /// The first call only starts a launch: it picks a direction and starts the 600 frame
        /// countdown. Later calls during that launch add small blobs from the middle of the screen.
        /// </summary>
        private void LoadSmallPlaqueBlob()
        {
            Viewport view = Game.GraphicsDevice.Viewport;//refresh the viewport (if the window size changed)
            if (!PlaqueLaunching)//if no plaque has been launched already
            {
                PlaqueLaunchingUpwards = random.Next(0, 2) == 0;//choose a random way to spawn the plaque up or down
                PlaqueLaunching = true;//set this to launching plaque
                PlaqueLaunchingFrame = PlaqueLaunchingDuration;//set the duration at the start of launching
                if (!frmPlaqueShowed && Animations.gameMenu == GameMenu.Playing)
                {
                    frmPlaqueShowed = true;
                    if (Animations.Difficulty != Difficulty.Hard)
                        frmPlaque.Show();
                }
            }
            else //if one has already been launched, this is one of the normal small ones
            {
                SmallPlaqueBlob NewSmallPlaqueBlob = new SmallPlaqueBlob(Game.GraphicsDevice, random.Next(), PlaqueLaunchingUpwards, this.Game.Content);//create a new small plaque blob with a random seed
                if (PlaqueLaunchingUpwards)//if it's launched upwards make it spawn below
                {
                    // Small blobs start one texture width left of the scroll offset, 10 percent of
                    // the safe area height above the middle when launched upwards, or below it
                    // when launched downwards.
                    NewSmallPlaqueBlob.Position = new Vector2(You.Offset.X - NewSmallPlaqueBlob.Texture.Width, view.TitleSafeArea.Y + view.TitleSafeArea.Height / 2 - view.TitleSafeArea.Height * 0.1f);
                }
                else //if it's launched downwards make it spawn above
                {
                    NewSmallPlaqueBlob.Position = new Vector2(You.Offset.X - NewSmallPlaqueBlob.Texture.Width, view.TitleSafeArea.Y + view.TitleSafeArea.Height / 2 + view.TitleSafeArea.Height * 0.1f);
                }
                SmallPlaqueBlobs.Add(NewSmallPlaqueBlob);//add it to a list of all small plaque blobs
            }
        }
        /// <summary>
        /// Called when the launch countdown reaches 0. The large blob starts 1.6 safe area widths
        /// ahead, one collision height in from the top wall for an upward launch, or from the
        /// bottom wall for a downward one.
        /// </summary>
        private void LoadLargePlaqueBlob()
        {
            Viewport view = Game.GraphicsDevice.Viewport;//refresh the viewport (if the window size changed)
            LargePlaqueBlob NewLargePlaqueBlob = new LargePlaqueBlob(Game.GraphicsDevice, random.Next(), PlaqueLaunchingUpwards, this.Game.Content);//create a new large plaque blob with a random seed
            if (PlaqueLaunchingUpwards)//if it's launched upwards make it spawn below
            {
                NewLargePlaqueBlob.Position = new Vector2(You.Offset.X + view.TitleSafeArea.X + view.TitleSafeArea.Width * 1.6f, view.TitleSafeArea.Y + NewLargePlaqueBlob.CollideRect.Height);//make it 0.6 a screen away past the player and near the top of the screen
            }
            else //if it's launched downwards make it spawn above
            {
                NewLargePlaqueBlob.Position = new Vector2(You.Offset.X + view.TitleSafeArea.X + view.TitleSafeArea.Width * 1.6f, view.TitleSafeArea.Y + view.TitleSafeArea.Height - NewLargePlaqueBlob.CollideRect.Height);//make it 0.6 a screen away past the player and near the bottom of the screen of the screen
            }
            LargePlaqueBlobs.Add(NewLargePlaqueBlob);//add it to a list of all large plaque blobs
        }
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// One frame of stage logic. Nothing runs while the system guide is open, and in that case
        /// PrevGS and PrevKS are not updated either.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (!Microsoft.Xna.Framework.GamerServices.Guide.IsVisible)//check to make sure the user didn't open up the guide (mini start menu if you hold a controller) because then the game instantly starts up
            {
                GamePadState gs = GamePad.GetState(Animations.playerIndex);
                KeyboardState ks = Keyboard.GetState();
                Viewport view = Game.GraphicsDevice.Viewport;
                if (Animations.gameMenu != GameMenu.Loading)
                {
                    // A new song starts only from upgrade stage 1, when the player is stopped and
                    // at least TimeBeforeNextPlay ms have passed. The two songs alternate.
                    if (VirusUpgradeStage >= 1 && MediaPlayer.State == MediaState.Stopped && !IsPlayingSong && (gameTime.TotalRealTime.TotalMilliseconds > StartTime + TimeBeforeNextPlay || StartTime == 0))
                    {
                        // when song ends, starts another song
                        StartTime = (int)gameTime.TotalGameTime.TotalMilliseconds;
                        IsPlayingSong = true;

                        MediaPlayer.Play(ViralSong[CurrentSong]);

                        CurrentSong++;

                        if (CurrentSong >= ViralSong.Length)
                            CurrentSong = 0;
                    }
                    else if (MediaPlayer.State == MediaState.Playing)
                    {
                        StartTime = (int)gameTime.TotalGameTime.TotalMilliseconds;
                        IsPlayingSong = false;
                    }
                    // If the game is set to use a controller and it drops out, the game pauses so
                    // play does not carry on without input.
                    if (Animations.Controller && !gs.IsConnected)//if the player unplugged the controller, pause (detects wireless as well)
                    {
                        Animations.gameMenu = GameMenu.Paused;
                        isPaused = true;
                    }
                    // All spawning, movement and collision below runs only while not paused, so
                    // pausing freezes the whole field.
                    // At game over it plays on behind the blur, but red cells and amino acids no
                    // longer count.
                    if (Animations.gameMenu != GameMenu.Paused && Animations.gameMenu != GameMenu.Loading)
                    {
                        HintFrames--;

                        You.Update(VirusUpgradeStage);//makes sure the virus animation is still working
                        // Each item loop below follows the same order: pull toward the player
                        // while vacuuming, test for pickup, bounce off a wall, move, then remove
                        // it if it reports done or is behind the scroll offset. Removing at index
                        // r shifts the next item into r.
                        for (int r = 0; r < RBC.Count; ++r)//check to see if you have collided with altering powerups to alter gameplay
                        {
                            if (Vaccuming)//vaccum powe rup
                            {
                                // Points the item at the player's world position, which is screen
                                // position plus offset, at twice the player's speed.
                                Vector2 toPlayer = You.Position + You.Offset - RBC[r].Position;
                                toPlayer.Normalize();
                                RBC[r].Velocity = toPlayer * (You.Speed * 2);
                            }
                            // A cheap distance check between centres rules out far items before
                            // the per-pixel test.
                            if ((RBC[r].Position - You.Offset - You.Position).Length() < You.Rect.Width / 2 + RBC[r].CollideRect.Width / 2)//when close to player
                            {
                                // Moves the item's collision rectangle into screen space, the same
                                // space as You.Rect, by subtracting the scroll offset.
                                Rectangle rect = new Rectangle((int)(RBC[r].CollideRect.X - You.Offset.X), (int)(RBC[r].CollideRect.Y - You.Offset.Y), RBC[r].CollideRect.Width, RBC[r].CollideRect.Height);
                                // Collectible is cleared on pickup, so one cell counts once even
                                // if it stays overlapped over later frames.
                                if (RBC[r].Collectible && Animations.gameMenu != GameMenu.GameOver && OddsNEnds.IsColiidingPerPixel(You.Texture, You.Rect, You.Rotation, RedBloodCell.Texture, rect, 0))//collide with RBC
                                {
                                    RBCMeter.Count += 100 / RequiredRBCs;
                                    Bloop2.Play();
                                    // The upgrade test uses 99 rather than 100, so float rounding,
                                    // such as 6 × 16.666, cannot stop an upgrade.
                                    if (RBCMeter.Count >= 99)
                                    {
                                        RBCMeter.Count = 0;
                                        // Setting 100 through the RBCCount setter resets it to 0
                                        // and raises VirusUpgradeStage. The forms below check the
                                        // stage after that increment.
                                        RBCCount = 100;
                                        if (!frmNextStageShowed && VirusUpgradeStage == 1 && Animations.gameMenu == GameMenu.Playing)
                                        {
                                            frmNextStageShowed = true;
                                            if (Animations.Difficulty != Difficulty.Hard)
                                                frmNextStage.Show();
                                        }
                                        else if (!frmPowerShowed && VirusUpgradeStage == 2 && Animations.gameMenu == GameMenu.Playing)
                                        {
                                            frmPowerShowed = true;
                                            if (Animations.Difficulty != Difficulty.Hard)
                                                frmPower.Show();
                                        }
                                    }
                                    else
                                    {
                                        // Below the threshold the meter value is saved, truncated,
                                        // so LoadAll can show it again after a restart.
                                        RBCCount = (int)RBCMeter.Count;
                                    }
                                    RBC[r].Collectible = false;
                                }
                            }
                            // Bottom wall test. The background is made of tiles one texture wide.
                            // rmod is the tile under the item, and the tile texture cycles through
                            // TextureBottom. For example, with 256 pixel tiles an X of 1000 gives
                            // tile 3, centred at x = 3 × 256 + 128 = 896.
                            if (RBC[r].Position.Y + RBC[r].CollideRect.Height / 2 > view.TitleSafeArea.Y + view.TitleSafeArea.Height - background.Bottom.Height)
                            {
                                int rmod = (int)RBC[r].Position.X / background.Bottom.Width;
                                Texture2D texture = background.TextureBottom[rmod % background.TextureBottom.Length];
                                if (OddsNEnds.IsColiidingPerPixel(texture, new Rectangle(rmod * texture.Width + texture.Width / 2, view.TitleSafeArea.Y + view.TitleSafeArea.Height - texture.Height / 2, texture.Width, texture.Height), 0, RedBloodCell.Texture, RBC[r].CollideRect, 0))
                                {
                                    // Flips the vertical speed and then moves three steps at once,
                                    // so the item leaves the wall before the next test and cannot
                                    // bounce back and forth inside it.
                                    RBC[r].Velocity.Y = RBC[r].Velocity.Y * -1;
                                    RBC[r].Position += RBC[r].Velocity * 3;
                                }
                            }
                            else if (RBC[r].Position.Y - RBC[r].CollideRect.Height / 2 < view.TitleSafeArea.Y + background.Top.Height)
                            {
                                int rmod = (int)RBC[r].Position.X / background.Bottom.Width;
                                // TextureTop is indexed modulo the length of TextureBottom, so
                                // both arrays must be at least as long as TextureBottom.
                                Texture2D texture = background.TextureTop[rmod % background.TextureBottom.Length];
                                if (OddsNEnds.IsColiidingPerPixel(texture, new Rectangle(rmod * texture.Width + texture.Width / 2, view.TitleSafeArea.Y + texture.Height / 2, texture.Width, texture.Height), 0, RedBloodCell.Texture, RBC[r].CollideRect, 0))
                                {
                                    RBC[r].Velocity.Y = RBC[r].Velocity.Y * -1;
                                    RBC[r].Position += RBC[r].Velocity * 3;
                                }
                            }
                            if (RBC[r].Update(TimeStopping))//detects when off screen
                                RBC.Remove(RBC[r]);
                            else
                            {
                                if (RBC[r].CollideRect.Right < You.Offset.X)//detects when behind screen
                                {
                                    RBC.Remove(RBC[r]);
                                }
                            }
                        }
                        // Spawn test. Next(0, n) == 0 is true with chance 1 in n, where n = chance
                        // × 20 / Speed. For example, 45 × 4 = 180 gives 1 in 180 per frame. A
                        // faster virus makes n smaller, so spawns come more often and keep up with
                        // the scroll. If n falls to 1 or less, the test is true every frame.
                        if (NewRBCChance != 0 && random.Next(0, (int)(NewRBCChance * (20 / You.Speed))) == 0)//chance to launch new red blood cell, only
                            LoadRBC();
                        for (int w = 0; w < WBC.Count; ++w)//check to see if you have collided with white blood cells
                        {
                            if ((WBC[w].Position - You.Offset - You.Position).Length() < You.Rect.Width / 2 + WBC[w].CollideRect.Width / 2)//if close to player
                            {
                                Rectangle rect = new Rectangle((int)(WBC[w].CollideRect.X - You.Offset.X), (int)(WBC[w].CollideRect.Y - You.Offset.Y), WBC[w].CollideRect.Width, WBC[w].CollideRect.Height);
                                if (OddsNEnds.IsColiidingPerPixel(You.Texture, You.Rect, You.Rotation, WBC[w].Texture, rect, WBC[w].Rotation))//pixel collision with white blood cell, bad
                                {
                                    // Damage is applied every frame the overlap lasts. The cell is
                                    // frozen in place, so it stays stuck to the virus.
                                    You.Hits -= WBC[w].Damage;
                                    WBC[w].Velocity = Vector2.Zero;
                                    WBC[w].Frozen = true;
                                }
                            }
                            if (WBC[w].Position.Y + WBC[w].CollideRect.Height / 2 > view.TitleSafeArea.Y + view.TitleSafeArea.Height - background.Bottom.Height)//collide with bottom wall of stomach
                            {
                                int rmod = (int)WBC[w].Position.X / background.Bottom.Width;
                                Texture2D texture = background.TextureBottom[rmod % background.TextureBottom.Length];
                                if (OddsNEnds.IsColiidingPerPixel(texture, new Rectangle(rmod * texture.Width + texture.Width / 2, view.TitleSafeArea.Y + view.TitleSafeArea.Height - texture.Height / 2, texture.Width, texture.Height), 0, WBC[w].Texture, WBC[w].CollideRect, WBC[w].Rotation))
                                {
                                    WBC[w].Velocity.Y = WBC[w].Velocity.Y * -1;
                                    WBC[w].Position += WBC[w].Velocity * 3;
                                }
                            }
                            else if (WBC[w].Position.Y - WBC[w].CollideRect.Height / 2 < view.TitleSafeArea.Y + background.Top.Height)//collide with top wall of stomach
                            {
                                int rmod = (int)WBC[w].Position.X / background.Bottom.Width;
                                Texture2D texture = background.TextureTop[rmod % background.TextureBottom.Length];
                                if (OddsNEnds.IsColiidingPerPixel(texture, new Rectangle(rmod * texture.Width + texture.Width / 2, view.TitleSafeArea.Y + texture.Height / 2, texture.Width, texture.Height), 0, WBC[w].Texture, WBC[w].CollideRect, WBC[w].Rotation))
                                {
                                    WBC[w].Velocity.Y = WBC[w].Velocity.Y * -1;
                                    WBC[w].Position += WBC[w].Velocity * 3;
                                }
                            }
                            WBC[w].Update(TimeStopping);
                            // White cells are removed only once behind the player, not when their
                            // own Update returns true.
                            if (WBC[w].CollideRect.Right < You.Offset.X)
                            {
                                WBC.Remove(WBC[w]);
                                // Each white cell that passes lowers the factor by 1 percent,
                                // which makes spawns more frequent. From 160, 50 passed cells
                                // leave about 160 × 0.99^50 ≈ 97.
                                if (NewWBCChance != 0)//make waves a bit more spread apart from each other
                                    NewWBCChance *= 0.99f;
                            }

                        }
                        if (NewWBCChance != 0 && random.Next(0, (int)(NewWBCChance * (20 / You.Speed))) == 0)//chance to launch new white blood cell, only
                            LoadWBC();//load the new white blood cell
                        for (int t = 0; t < Trinities.Count; ++t)//check to see if you have collided with altering powerups to alter gameplay
                        {
                            if (Vaccuming)//vaccum powe rup
                            {
                                Vector2 toPlayer = You.Position + You.Offset - Trinities[t].Position;
                                toPlayer.Normalize();
                                Trinities[t].Velocity = toPlayer * (You.Speed * 2);
                            }
                            if ((Trinities[t].Position - You.Offset - You.Position).Length() < You.Rect.Width / 2 + Trinities[t].CollideRect.Width / 2)//when close to player
                            {
                                Rectangle rect = new Rectangle((int)(Trinities[t].CollideRect.X - You.Offset.X), (int)(Trinities[t].CollideRect.Y - You.Offset.Y), Trinities[t].CollideRect.Width, Trinities[t].CollideRect.Height);
                                if (Trinities[t].Collectible && OddsNEnds.IsColiidingPerPixel(You.Texture, You.Rect, You.Rotation, Trinity.Texture, rect, 0))//collide with Trinity
                                {
                                    Bloop2.Play();
                                    // Each trinity adds 5 to both the meter and Power. Power stops
                                    // at 100 and the meter does not.
                                    PowerMeter.Count += 5;
                                    Power += 5;
                                    Trinities[t].Collectible = false;
                                }
                            }
                            if (Trinities[t].Position.Y + Trinities[t].CollideRect.Height / 2 > view.TitleSafeArea.Y + view.TitleSafeArea.Height - background.Bottom.Height)//collide with bottom wall generally
                            {
                                int rmod = (int)Trinities[t].Position.X / background.Bottom.Width;
                                Texture2D texture = background.TextureBottom[rmod % background.TextureBottom.Length];
                                if (OddsNEnds.IsColiidingPerPixel(texture, new Rectangle(rmod * texture.Width + texture.Width / 2, view.TitleSafeArea.Y + view.TitleSafeArea.Height - texture.Height / 2, texture.Width, texture.Height), 0, Trinity.Texture, Trinities[t].CollideRect, 0))
                                {
                                    Trinities[t].Velocity.Y = Trinities[t].Velocity.Y * -1;
                                    Trinities[t].Position += Trinities[t].Velocity * 3;
                                }
                            }
                            else if (Trinities[t].Position.Y - Trinities[t].CollideRect.Height / 2 < view.TitleSafeArea.Y + background.Top.Height)//collide with top wall generally
                            {
                                int rmod = (int)Trinities[t].Position.X / background.Bottom.Width;
                                Texture2D texture = background.TextureTop[rmod % background.TextureBottom.Length];
                                if (OddsNEnds.IsColiidingPerPixel(texture, new Rectangle(rmod * texture.Width + texture.Width / 2, view.TitleSafeArea.Y + texture.Height / 2, texture.Width, texture.Height), 0, Trinity.Texture, Trinities[t].CollideRect, 0))
                                {
                                    Trinities[t].Velocity.Y = Trinities[t].Velocity.Y * -1;
                                    Trinities[t].Position += Trinities[t].Velocity * 3;
                                }
                            }
                            if (Trinities[t].Update(TimeStopping))//detects when off screen
                                Trinities.Remove(Trinities[t]);
                            else
                            {
                                if (Trinities[t].CollideRect.Right < You.Offset.X)//detects when behind screen
                                    Trinities.Remove(Trinities[t]);
                            }
                        }
                        if (TrinityChance != 0 && random.Next(0, (int)(TrinityChance * (20 / You.Speed))) == 0)//chance to launch new trinity
                            LoadTrinity();
                        for (int v = 0; v < Vaccums.Count; ++v)//check to see if you have collided with altering powerups to alter gameplay
                        {
                            if (Vaccuming)//vaccum powe rup
                            {
                                Vector2 toPlayer = You.Position + You.Offset - Vaccums[v].Position;
                                toPlayer.Normalize();
                                Vaccums[v].Velocity = toPlayer * (You.Speed * 2);
                            }
                            if ((Vaccums[v].Position - You.Offset - You.Position).Length() < You.Rect.Width / 2 + Vaccums[v].CollideRect.Width / 2)//when close to player
                            {
                                Rectangle rect = new Rectangle((int)(Vaccums[v].CollideRect.X - You.Offset.X), (int)(Vaccums[v].CollideRect.Y - You.Offset.Y), Vaccums[v].CollideRect.Width, Vaccums[v].CollideRect.Height);
                                if (Vaccums[v].Collectible && OddsNEnds.IsColiidingPerPixel(You.Texture, You.Rect, You.Rotation, Vaccums[v].Texture, rect, Vaccums[v].Rotation))//collide with Vaccum
                                {
                                    Bloop2.Play();
                                    VaccumCount++;
                                    Vaccums[v].Collectible = false;
                                }
                            }
                            if (Vaccums[v].Position.Y + Vaccums[v].CollideRect.Height / 2 > view.TitleSafeArea.Y + view.TitleSafeArea.Height - background.Bottom.Height)//collide with bottom wall generally
                            {
                                int rmod = (int)Vaccums[v].Position.X / background.Bottom.Width;
                                Texture2D texture = background.TextureBottom[rmod % background.TextureBottom.Length];
                                if (OddsNEnds.IsColiidingPerPixel(texture, new Rectangle(rmod * texture.Width + texture.Width / 2, view.TitleSafeArea.Y + view.TitleSafeArea.Height - texture.Height / 2, texture.Width, texture.Height), 0, Vaccums[v].Texture, Vaccums[v].CollideRect, Vaccums[v].Rotation))//detects pixel collision with wall
                                {
                                    Vaccums[v].Velocity.Y = Vaccums[v].Velocity.Y * -1;
                                    Vaccums[v].Position += Vaccums[v].Velocity * 3;
                                }
                            }
                            else if (Vaccums[v].Position.Y - Vaccums[v].CollideRect.Height / 2 < view.TitleSafeArea.Y + background.Top.Height)//collide with top wall generally
                            {
                                int rmod = (int)Vaccums[v].Position.X / background.Bottom.Width;
                                Texture2D texture = background.TextureTop[rmod % background.TextureBottom.Length];
                                if (OddsNEnds.IsColiidingPerPixel(texture, new Rectangle(rmod * texture.Width + texture.Width / 2, view.TitleSafeArea.Y + texture.Height / 2, texture.Width, texture.Height), 0, Vaccums[v].Texture, Vaccums[v].CollideRect, Vaccums[v].Rotation))//detects pixel collision with wall
                                {
                                    Vaccums[v].Velocity.Y = Vaccums[v].Velocity.Y * -1;
                                    Vaccums[v].Position += Vaccums[v].Velocity * 3;
                                }
                            }
                            if (Vaccums[v].Update(TimeStopping))//detects when off screen
                                Vaccums.Remove(Vaccums[v]);
                            else
                            {
                                if (Vaccums[v].CollideRect.Right < You.Offset.X)//detects when behind screen
                                    Vaccums.Remove(Vaccums[v]);
                            }
                        }
                        if (VaccumChance != 0 && random.Next(0, (int)(VaccumChance * (20 / You.Speed))) == 0)//chance to launch new vaccum
                            LoadVaccum();
                        for (int y = 0; y < TimeStoppers.Count; ++y)//check to see if you have collided with altering powerups to alter gameplay
                        {
                            if (Vaccuming)//vaccum powe rup
                            {
                                Vector2 toPlayer = You.Position + You.Offset - TimeStoppers[y].Position;
                                toPlayer.Normalize();
                                TimeStoppers[y].Velocity = toPlayer * (You.Speed * 2);
                            }
                            if ((TimeStoppers[y].Position - You.Offset - You.Position).Length() < You.Rect.Width / 2 + TimeStoppers[y].CollideRect.Width / 2)//when close to player
                            {
                                Rectangle rect = new Rectangle((int)(TimeStoppers[y].CollideRect.X - You.Offset.X), (int)(TimeStoppers[y].CollideRect.Y - You.Offset.Y), TimeStoppers[y].CollideRect.Width, TimeStoppers[y].CollideRect.Height);
                                if (TimeStoppers[y].Collectible && OddsNEnds.IsColiidingPerPixel(You.Texture, You.Rect, You.Rotation, TimeStoppers[y].Texture, rect, 0))//collide with Time Stopper
                                {
                                    Bloop2.Play();
                                    TimeStopperCount++;
                                    TimeStoppers[y].Collectible = false;
                                }
                            }
                            if (TimeStoppers[y].Position.Y + TimeStoppers[y].CollideRect.Height / 2 > view.TitleSafeArea.Y + view.TitleSafeArea.Height - background.Bottom.Height)//collide with bottom wall generally
                            {
                                int rmod = (int)TimeStoppers[y].Position.X / background.Bottom.Width;
                                Texture2D texture = background.TextureBottom[rmod % background.TextureBottom.Length];
                                if (OddsNEnds.IsColiidingPerPixel(texture, new Rectangle(rmod * texture.Width + texture.Width / 2, view.TitleSafeArea.Y + view.TitleSafeArea.Height - texture.Height / 2, texture.Width, texture.Height), 0, TimeStoppers[y].Texture, TimeStoppers[y].CollideRect, 0))//detects pixel collision with wall
                                {
                                    TimeStoppers[y].Velocity.Y = TimeStoppers[y].Velocity.Y * -1;
                                    TimeStoppers[y].Position += TimeStoppers[y].Velocity * 3;
                                }
                            }
                            else if (TimeStoppers[y].Position.Y - TimeStoppers[y].CollideRect.Height / 2 < view.TitleSafeArea.Y + background.Top.Height)//collide with top wall generally
                            {
                                int rmod = (int)TimeStoppers[y].Position.X / background.Bottom.Width;
                                Texture2D texture = background.TextureTop[rmod % background.TextureBottom.Length];
                                if (OddsNEnds.IsColiidingPerPixel(texture, new Rectangle(rmod * texture.Width + texture.Width / 2, view.TitleSafeArea.Y + texture.Height / 2, texture.Width, texture.Height), 0, TimeStoppers[y].Texture, TimeStoppers[y].CollideRect, 0))//detects pixel collision with wall
                                {
                                    TimeStoppers[y].Velocity.Y = TimeStoppers[y].Velocity.Y * -1;
                                    TimeStoppers[y].Position += TimeStoppers[y].Velocity * 3;
                                }
                            }
                            if (TimeStoppers[y].Update(TimeStopping))//detects when off screen
                                TimeStoppers.Remove(TimeStoppers[y]);
                            else
                            {
                                if (TimeStoppers[y].CollideRect.Right < You.Offset.X)//detects when behind screen
                                    TimeStoppers.Remove(TimeStoppers[y]);
                            }
                        }
                        if (TimeStopperChance != 0 && random.Next(0, (int)(TimeStopperChance * (20 / You.Speed))) == 0)//chance to launch new time stopper
                            LoadTimeStopper();
                        for (int f = 0; f < FastTurns.Count; ++f)//check to see if you have collided with altering powerups to alter gameplay
                        {
                            if (Vaccuming)//vaccum powe rup
                            {
                                Vector2 toPlayer = You.Position + You.Offset - FastTurns[f].Position;
                                toPlayer.Normalize();
                                FastTurns[f].Velocity = toPlayer * (You.Speed * 2);
                            }
                            if ((FastTurns[f].Position - You.Offset - You.Position).Length() < You.Rect.Width / 2 + FastTurns[f].CollideRect.Width / 2)//when close to player
                            {
                                Rectangle rect = new Rectangle((int)(FastTurns[f].CollideRect.X - You.Offset.X), (int)(FastTurns[f].CollideRect.Y - You.Offset.Y), FastTurns[f].CollideRect.Width, FastTurns[f].CollideRect.Height);
                                if (FastTurns[f].Collectible && OddsNEnds.IsColiidingPerPixel(You.Texture, You.Rect, You.Rotation, FastTurns[f].Texture, rect, FastTurns[f].Rotation))//collide with Fast Turn
                                {
                                    Bloop2.Play();
                                    FastTurnCount++;
                                    FastTurns[f].Collectible = false;
                                }
                            }
                            if (FastTurns[f].Position.Y + FastTurns[f].CollideRect.Height / 2 > view.TitleSafeArea.Y + view.TitleSafeArea.Height - background.Bottom.Height)//collide with bottom wall generally
                            {
                                int rmod = (int)FastTurns[f].Position.X / background.Bottom.Width;
                                Texture2D texture = background.TextureBottom[rmod % background.TextureBottom.Length];
                                if (OddsNEnds.IsColiidingPerPixel(texture, new Rectangle(rmod * texture.Width + texture.Width / 2, view.TitleSafeArea.Y + view.TitleSafeArea.Height - texture.Height / 2, texture.Width, texture.Height), 0, FastTurns[f].Texture, FastTurns[f].CollideRect, FastTurns[f].Rotation))//detects pixel collision with wall
                                {
                                    FastTurns[f].Velocity.Y = FastTurns[f].Velocity.Y * -1;
                                    FastTurns[f].Position += FastTurns[f].Velocity * 3;
                                }
                            }
                            else if (FastTurns[f].Position.Y - FastTurns[f].CollideRect.Height / 2 < view.TitleSafeArea.Y + background.Top.Height)//collide with top wall generally
                            {
                                int rmod = (int)FastTurns[f].Position.X / background.Bottom.Width;
                                Texture2D texture = background.TextureTop[rmod % background.TextureBottom.Length];
                                if (OddsNEnds.IsColiidingPerPixel(texture, new Rectangle(rmod * texture.Width + texture.Width / 2, view.TitleSafeArea.Y + texture.Height / 2, texture.Width, texture.Height), 0, FastTurns[f].Texture, FastTurns[f].CollideRect, FastTurns[f].Rotation))//detects pixel collision with wall
                                {
                                    FastTurns[f].Velocity.Y = FastTurns[f].Velocity.Y * -1;
                                    FastTurns[f].Position += FastTurns[f].Velocity * 3;
                                }
                            }
                            if (FastTurns[f].Update(TimeStopping))//detects when off screen
                                FastTurns.Remove(FastTurns[f]);
                            else
                            {
                                if (FastTurns[f].CollideRect.Right < You.Offset.X)//detects when behind screen
                                    FastTurns.Remove(FastTurns[f]);
                            }
                        }
                        if (FastTurnChance != 0 && random.Next(0, (int)(FastTurnChance * (20 / You.Speed))) == 0)//chance to launch new fast turn
                            LoadFastTurn();
                        for (int s = 0; s < StunRods.Count; ++s)//check to see if you have collided with altering powerups to alter gameplay
                        {
                            if ((StunRods[s].Position - You.Offset - You.Position).Length() < You.Rect.Width / 2 + StunRods[s].CollideRect.Width / 2)//when close to player
                            {
                                Rectangle rect = new Rectangle((int)(StunRods[s].CollideRect.X - You.Offset.X), (int)(StunRods[s].CollideRect.Y - You.Offset.Y), StunRods[s].CollideRect.Width, StunRods[s].CollideRect.Height);
                                if (StunRods[s].Collectible && OddsNEnds.IsColiidingPerPixel(You.Texture, You.Rect, You.Rotation, StunRods[s].Texture, rect, 0))//collide with Stun Rod
                                {
                                    Stunned = true;//make you stunned
                                    // Hits during a stun add on, so two Normal hits in a row give
                                    // 400 frames.
                                    if (StunnedFrame > 0)
                                        StunnedFrame += StunDuration;
                                    else
                                        StunnedFrame = StunDuration;
                                    StunRods[s].Collectible = false;
                                }
                            }
                            if (StunRods[s].Position.Y + StunRods[s].CollideRect.Height / 2 > view.TitleSafeArea.Y + view.TitleSafeArea.Height - background.Bottom.Height)//collide with bottom wall generally
                            {
                                int rmod = (int)StunRods[s].Position.X / background.Bottom.Width;
                                Texture2D texture = background.TextureBottom[rmod % background.TextureBottom.Length];
                                if (OddsNEnds.IsColiidingPerPixel(texture, new Rectangle(rmod * texture.Width + texture.Width / 2, view.TitleSafeArea.Y + view.TitleSafeArea.Height - texture.Height / 2, texture.Width, texture.Height), 0, StunRods[s].Texture, StunRods[s].CollideRect, 0))
                                {
                                    StunRods[s].Velocity.Y = StunRods[s].Velocity.Y * -1;
                                    StunRods[s].Position += StunRods[s].Velocity * 3;
                                }
                            }
                            else if (StunRods[s].Position.Y - StunRods[s].CollideRect.Height / 2 < view.TitleSafeArea.Y + background.Top.Height)//collide with top wall generally
                            {
                                int rmod = (int)StunRods[s].Position.X / background.Bottom.Width;
                                Texture2D texture = background.TextureTop[rmod % background.TextureBottom.Length];
                                if (OddsNEnds.IsColiidingPerPixel(texture, new Rectangle(rmod * texture.Width + texture.Width / 2, view.TitleSafeArea.Y + texture.Height / 2, texture.Width, texture.Height), 0, StunRods[s].Texture, StunRods[s].CollideRect, 0))
                                {
                                    StunRods[s].Velocity.Y = StunRods[s].Velocity.Y * -1;
                                    StunRods[s].Position += StunRods[s].Velocity * 3;
                                }
                            }
                            if (StunRods[s].Update(TimeStopping))//detects when off screen
                                StunRods.Remove(StunRods[s]);
                            else
                            {
                                if (StunRods[s].CollideRect.Right < You.Offset.X)//detects when behind screen
                                    StunRods.Remove(StunRods[s]);
                            }

                        }
                        if (StunRodChance != 0 && random.Next(0, (int)(StunRodChance * (20 / You.Speed))) == 0)//chance to launch new stun rod
                            LoadStunRod();
                        // A stun adds 0.2 power per frame, so a Normal stun of 200 frames adds 40.
                        // That is why the stun rod tutorial calls it a source of power.
                        if (Stunned)//gives power after you are stunned
                        {
                            Power += 0.2f;
                            PowerMeter.Count += 0.2f;
                            StunnedFrame--;
                            if (StunnedFrame <= 0)
                                Stunned = false;
                        }
                        for (int f = 0; f < FlashMines.Count; ++f)//check to see if you have collided with altering powerups to alter gameplay
                        {
                            if ((FlashMines[f].Position - You.Offset - You.Position).Length() < You.Rect.Width / 2 + FlashMines[f].CollideRect.Width / 2)//when close to player
                            {
                                Rectangle rect = new Rectangle((int)(FlashMines[f].CollideRect.X - You.Offset.X), (int)(FlashMines[f].CollideRect.Y - You.Offset.Y), FlashMines[f].CollideRect.Width, FlashMines[f].CollideRect.Height);
                                // The flash has no per-pixel test. It fires within four mine
                                // texture widths of the player's world position, and the mine is
                                // then spent. A flash cannot be extended while one is running.
                                if (!Flashed && FlashMines[f].Collectible && (You.Position + You.Offset - FlashMines[f].Position).Length() < FlashMines[f].Texture.Width * 4)//when flashed
                                {
                                    Flashed = true;
                                    // Clearing FlashTexture makes the next Draw capture a new
                                    // screen image.
                                    FlashTexture = null;
                                    FlashFrame = FlashDuration;
                                    FlashMines[f].Collectible = false;
                                }
                            }
                            if (FlashMines[f].Position.Y + FlashMines[f].CollideRect.Height / 2 > view.TitleSafeArea.Y + view.TitleSafeArea.Height - background.Bottom.Height)//collide with bottom wall generally
                            {
                                int rmod = (int)FlashMines[f].Position.X / background.Bottom.Width;
                                Texture2D texture = background.TextureBottom[rmod % background.TextureBottom.Length];
                                if (OddsNEnds.IsColiidingPerPixel(texture, new Rectangle(rmod * texture.Width + texture.Width / 2, view.TitleSafeArea.Y + view.TitleSafeArea.Height - texture.Height / 2, texture.Width, texture.Height), 0, FlashMines[f].Texture, FlashMines[f].CollideRect, 0))//detects pixel collision with wall
                                {
                                    // A mine touching a wall is spent instead of bouncing.
                                    FlashMines[f].Collectible = false;
                                }
                            }
                            else if (FlashMines[f].Position.Y - FlashMines[f].CollideRect.Height / 2 < view.TitleSafeArea.Y + background.Top.Height)//collide with top wall generally
                            {
                                int rmod = (int)FlashMines[f].Position.X / background.Bottom.Width;
                                Texture2D texture = background.TextureTop[rmod % background.TextureBottom.Length];
                                if (OddsNEnds.IsColiidingPerPixel(texture, new Rectangle(rmod * texture.Width + texture.Width / 2, view.TitleSafeArea.Y + texture.Height / 2, texture.Width, texture.Height), 0, FlashMines[f].Texture, FlashMines[f].CollideRect, 0))//detects pixel collision with wall
                                {
                                    FlashMines[f].Collectible = false;
                                }
                            }
                            if (FlashMines[f].Update(TimeStopping))//detects when off screen
                                FlashMines.Remove(FlashMines[f]);
                            else
                            {
                                if (FlashMines[f].CollideRect.Right < You.Offset.X)//detects when behind screen
                                    FlashMines.Remove(FlashMines[f]);
                            }
                        }
                        if (FlashMineChance != 0 && random.Next(0, (int)(FlashMineChance * (20 / You.Speed))) == 0)//chance to launch new flash mine
                            LoadFlashMine();
                        // The flash overlay runs out after FlashDuration frames, and then the
                        // captured image is dropped.
                        if (Flashed)//stops the player from seeing things when flashed
                        {
                            FlashFrame--;
                            if (FlashFrame <= 0)
                            {
                                Flashed = false;
                                if (FlashTexture != null)
                                    FlashTexture.Dispose();
                                FlashTexture = null;
                            }
                        }
                        for (int lpb = 0; lpb < LargePlaqueBlobs.Count; ++lpb)//check to see if you have collided with plaque (very bad)
                        {
                            if ((LargePlaqueBlobs[lpb].Position - You.Offset - You.Position).Length() < You.Rect.Width / 2 + LargePlaqueBlobs[lpb].CollideRect.Width / 2)//if close to player
                            {
                                Rectangle rect = new Rectangle((int)(LargePlaqueBlobs[lpb].CollideRect.X - You.Offset.X), (int)(LargePlaqueBlobs[lpb].CollideRect.Y - You.Offset.Y), LargePlaqueBlobs[lpb].CollideRect.Width, LargePlaqueBlobs[lpb].CollideRect.Height);
                                // Touching a large blob ends the game at once. Its separate
                                // collision texture is used, not its drawn one.
                                if (LargePlaqueBlobs[lpb].Collectible && OddsNEnds.IsColiidingPerPixel(You.Texture, You.Rect, You.Rotation, LargePlaqueBlobs[lpb].CollideText, rect, LargePlaqueBlobs[lpb].Rotation))//you lose if you collided with plaque, that's bad
                                {
                                    Animations.gameMenu = GameMenu.GameOver;
                                    LargePlaqueBlobs[lpb].Velocity = Vector2.Zero;
                                    LargePlaqueBlobs[lpb].Frozen = true;
                                }
                            }
                            if (LargePlaqueBlobs[lpb].Update(TimeStopping))//detects when off screen
                                LargePlaqueBlobs.Remove(LargePlaqueBlobs[lpb]);
                            else
                            {
                                if (LargePlaqueBlobs[lpb].CollideRect.Right < You.Offset.X)//if the plaque is off screen and behind remove from list
                                {
                                    LargePlaqueBlobs.Remove(LargePlaqueBlobs[lpb]);
                                    // A launch ends only when the large blob passes behind the
                                    // player, so plaque launches never overlap.
                                    PlaqueLaunching = false;//set to false so another can spawn in the future
                                }
                            }
                        }
                        for (int spb = 0; spb < SmallPlaqueBlobs.Count; ++spb)//check to see if you have collided with plaque (very bad)
                        {
                            if ((SmallPlaqueBlobs[spb].Position - You.Offset - You.Position).Length() < You.Rect.Width / 2 + SmallPlaqueBlobs[spb].CollideRect.Width / 2)//if close to player
                            {
                                Rectangle rect = new Rectangle((int)(SmallPlaqueBlobs[spb].CollideRect.X - You.Offset.X), (int)(SmallPlaqueBlobs[spb].CollideRect.Y - You.Offset.Y), SmallPlaqueBlobs[spb].CollideRect.Width, SmallPlaqueBlobs[spb].CollideRect.Height);
                                if (SmallPlaqueBlobs[spb].Collectible && OddsNEnds.IsColiidingPerPixel(You.Texture, You.Rect, You.Rotation, SmallPlaqueBlobs[spb].Texture, rect, SmallPlaqueBlobs[spb].Rotation))//collide with plaque, which is also bad in this case to because it's going to collide with it anyways eventually
                                {
                                    Animations.gameMenu = GameMenu.GameOver;
                                    SmallPlaqueBlobs[spb].Frozen = true;
                                    SmallPlaqueBlobs[spb].Velocity = Vector2.Zero;
                                }
                            }
                            if (SmallPlaqueBlobs[spb].Position.Y + SmallPlaqueBlobs[spb].CollideRect.Height / 2 > view.TitleSafeArea.Y + view.TitleSafeArea.Height - background.Bottom.Height)//collide with bottom wall generally
                            {
                                int rmod = (int)SmallPlaqueBlobs[spb].Position.X / background.Bottom.Width;
                                Texture2D texture = background.TextureBottom[rmod % background.TextureBottom.Length];
                                if (OddsNEnds.IsColiidingPerPixel(texture, new Rectangle(rmod * texture.Width + texture.Width / 2, view.TitleSafeArea.Y + view.TitleSafeArea.Height - texture.Height / 2, texture.Width, texture.Height), 0, SmallPlaqueBlobs[spb].Texture, SmallPlaqueBlobs[spb].CollideRect, SmallPlaqueBlobs[spb].Rotation))
                                {
                                    SmallPlaqueBlobs[spb].Velocity.Y = SmallPlaqueBlobs[spb].Velocity.Y * -1;
                                    SmallPlaqueBlobs[spb].Position += SmallPlaqueBlobs[spb].Velocity * 3;
                                }
                            }
                            else if (SmallPlaqueBlobs[spb].Position.Y - SmallPlaqueBlobs[spb].CollideRect.Height / 2 < view.TitleSafeArea.Y + background.Top.Height)//collide with top wall generally
                            {
                                int rmod = (int)SmallPlaqueBlobs[spb].Position.X / background.Bottom.Width;
                                Texture2D texture = background.TextureTop[rmod % background.TextureBottom.Length];
                                if (OddsNEnds.IsColiidingPerPixel(texture, new Rectangle(rmod * texture.Width + texture.Width / 2, view.TitleSafeArea.Y + texture.Height / 2, texture.Width, texture.Height), 0, SmallPlaqueBlobs[spb].Texture, SmallPlaqueBlobs[spb].CollideRect, SmallPlaqueBlobs[spb].Rotation))
                                {
                                    SmallPlaqueBlobs[spb].Velocity.Y = SmallPlaqueBlobs[spb].Velocity.Y * -1;
                                    SmallPlaqueBlobs[spb].Position += SmallPlaqueBlobs[spb].Velocity * 3;
                                }
                            }
                            if (SmallPlaqueBlobs[spb].Update(TimeStopping))//detects when finished
                                SmallPlaqueBlobs.Remove(SmallPlaqueBlobs[spb]);
                            else
                            {
                                // Small blobs drift off to the right, so they are removed once
                                // past one and a half view widths ahead.
                                if (SmallPlaqueBlobs[spb].CollideRect.Left > view.TitleSafeArea.X + view.Width * 1.5f + You.Offset.X)//if it has left the screen, delete
                                    SmallPlaqueBlobs.Remove(SmallPlaqueBlobs[spb]);
                            }
                        }
                        // Starts a launch at random when none is running. During a launch it adds
                        // a small blob every 30 frames while the countdown is between 61 and 300,
                        // which gives blobs at 300, 270, down to 90: nine in all.
                        if ((!PlaqueLaunching && PlaqueLaunchChance != 0 && random.Next(0, (int)(PlaqueLaunchChance * (20 / You.Speed))) == 0) || (PlaqueLaunching && PlaqueLaunchingFrame % 30 == 0 && PlaqueLaunchingFrame != 0 && PlaqueLaunchingFrame > 60 && PlaqueLaunchingFrame <= 300))//if another plaque hasn't entered, and a random chance to launch new plaque, or every 30 frames after launch until the last one is
                        {
                            LoadSmallPlaqueBlob();
                        }
                        // The countdown also keeps going in frames where no blob spawns. Reaching
                        // 0 brings the large blob.
                        if (PlaqueLaunchingFrame > 0)
                        {
                            PlaqueLaunchingFrame--;
                            if (PlaqueLaunchingFrame == 0)//when ready to spawn the large plaque
                            {
                                LoadLargePlaqueBlob();
                            }
                        }
                        for (int aa = 0; aa < AminoAcids.Count; ++aa)//pick up amino acids to empower your virus with special powerups
                        {
                            if (Vaccuming)//vaccum powe rup
                            {
                                Vector2 toPlayer = You.Position + You.Offset - AminoAcids[aa].Position;
                                toPlayer.Normalize();
                                AminoAcids[aa].Velocity = toPlayer * (You.Speed * 2);
                            }
                            if ((AminoAcids[aa].Position - You.Offset - You.Position).Length() < You.Rect.Width / 2 + AminoAcids[aa].CollideRect.Width / 2)//when close to player
                            {
                                Rectangle rect = new Rectangle((int)(AminoAcids[aa].CollideRect.X - You.Offset.X), (int)(AminoAcids[aa].CollideRect.Y - You.Offset.Y), AminoAcids[aa].CollideRect.Width, AminoAcids[aa].CollideRect.Height);
                                // The amino acid animates, so the test uses the frame currently
                                // shown.
                                if (AminoAcids[aa].Collectible && Animations.gameMenu != GameMenu.GameOver && OddsNEnds.IsColiidingPerPixel(You.Texture, You.Rect, You.Rotation, AminoAcid.Animation[(int)AminoAcids[aa].Frame], rect, 0))//collide with amino acid, here's where you're getting the acid you need
                                {
                                    Bloop1.Play();
                                    AAMeter.Count += 13F;
                                    // Each amino acid adds 13, so the eighth reaches 104 and
                                    // completes the stage. The count resets to 0, the extra is
                                    // lost, and the meter is not reset here.
                                    AminoAcidCount += 13;
                                    if (AminoAcidCount >= 100)
                                    {
                                        AminoAcidCount = 0;
                                        // EndLoading is set only when a handler is attached.
                                        // Without one, the count still resets to 0 but nothing
                                        // else happens.
                                        if (stageComplete != null)
                                        {
                                            EndLoading = true;
                                            stageComplete(player);
                                        }
                                    }
                                    AminoAcids[aa].Collectible = false;
                                }
                            }
                            if (AminoAcids[aa].Position.Y + AminoAcids[aa].CollideRect.Height / 2 > view.TitleSafeArea.Y + view.TitleSafeArea.Height - background.Bottom.Height)//collide with bottom wall generally
                            {
                                int rmod = (int)AminoAcids[aa].Position.X / background.Bottom.Width;
                                Texture2D texture = background.TextureBottom[rmod % background.TextureBottom.Length];
                                if (OddsNEnds.IsColiidingPerPixel(texture, new Rectangle(rmod * texture.Width + texture.Width / 2, view.TitleSafeArea.Y + view.TitleSafeArea.Height - texture.Height / 2, texture.Width, texture.Height), 0, AminoAcid.Animation[(int)AminoAcids[aa].Frame], AminoAcids[aa].CollideRect, 0))
                                {
                                    AminoAcids[aa].Velocity.Y = AminoAcids[aa].Velocity.Y * -1;
                                    AminoAcids[aa].Position += AminoAcids[aa].Velocity * 3;
                                }
                            }
                            else if (AminoAcids[aa].Position.Y - AminoAcids[aa].CollideRect.Height / 2 < view.TitleSafeArea.Y + background.Top.Height)//collide with top wall generally
                            {
                                int rmod = (int)AminoAcids[aa].Position.X / background.Bottom.Width;
                                Texture2D texture = background.TextureTop[rmod % background.TextureBottom.Length];
                                if (OddsNEnds.IsColiidingPerPixel(texture, new Rectangle(rmod * texture.Width + texture.Width / 2, view.TitleSafeArea.Y + texture.Height / 2, texture.Width, texture.Height), 0, AminoAcid.Animation[(int)AminoAcids[aa].Frame], AminoAcids[aa].CollideRect, 0))
                                {
                                    AminoAcids[aa].Velocity.Y = AminoAcids[aa].Velocity.Y * -1;
                                    AminoAcids[aa].Position += AminoAcids[aa].Velocity * 3;
                                }
                            }
                            if (AminoAcids[aa].Update(TimeStopping))//detects when off screen
                                AminoAcids.Remove(AminoAcids[aa]);
                            else
                            {
                                if (AminoAcids[aa].CollideRect.Right < You.Offset.X)//detects when behind screen
                                {
                                    AminoAcids.Remove(AminoAcids[aa]);
                                }
                            }
                        }
                        if (NewAminoAcidChance != 0 && random.Next(0, (int)(NewAminoAcidChance * (20 / You.Speed))) == 0)//chance to launch new amino acid
                            LoadAminoAcid();
                        // The wall tutorial appears the first time the player comes within one
                        // wall height of either wall band.
                        if (!frmWallsShowed && Animations.gameMenu == GameMenu.Playing && ((You.Position.Y < background.TopRect.Bottom + background.Top.Height) || (You.Position.Y > background.BottomRect.Top - background.Top.Height)))//if the player is going to interact with walls for the first time
                        {
                            frmWallsShowed = true;
                            if (Animations.Difficulty != Difficulty.Hard)
                                frmWalls.Show();
                        }
                        // Leaving the title safe area vertically counts as a loss.
                        if ((You.Rect.Top < view.TitleSafeArea.Y || You.Rect.Bottom > (view.TitleSafeArea.Y + view.TitleSafeArea.Height)))//if the player is off screen somehow (not meant to happen)
                        {
                            Animations.gameMenu = GameMenu.GameOver;//then you lost
                        }
                        else if (You.Rect.Center.Y + ((You.Rect.Width / 2) * (float)Math.Sin(Math.PI / 8)) > view.TitleSafeArea.Y + (view.TitleSafeArea.Height - background.BottomRect.Height))
                        {
                            if (You.Rect.Center.Y > (view.TitleSafeArea.Y + view.TitleSafeArea.Height) || (OddsNEnds.IsColiidingPerPixel(You.Texture, You.Rect, You.Rotation, background.Bottom, background.BottomRect, 0)))//player hits the bottom wall
                            {
                                Animations.gameMenu = GameMenu.GameOver;//sets the game to game over state so it doesn't update
                            }
                        }
                        else if (You.Rect.Center.Y - ((You.Rect.Width / 2) * (float)Math.Sin(Math.PI / 8)) < view.TitleSafeArea.Y + background.Top.Height)
                        {
                            if (You.Rect.Center.Y < view.TitleSafeArea.Y || (OddsNEnds.IsColiidingPerPixel(You.Texture, You.Rect, You.Rotation, background.Top, background.TopRect, 0)))//player hits the top wall
                            {
                                Animations.gameMenu = GameMenu.GameOver;//sets the game to game over state so it doesn't update
                            }
                        }
                        AAMeter.Update();//make the meter update with the amount of amino acids
                    }
                    // Forms update even while paused or at game over, so an open tutorial can
                    // still be closed.
                    frmRBC.Update(gs, ks);
                    frmWBC.Update(gs, ks);
                    frmFlash.Update(gs, ks);
                    frmNextStage.Update(gs, ks);
                    frmAminoAcid.Update(gs, ks);
                    frmPower.Update(gs, ks);
                    frmTrinity.Update(gs, ks);
                    frmVaccum.Update(gs, ks);
                    frmTimeStopper.Update(gs, ks);
                    frmFastTurn.Update(gs, ks);
                    frmStunRod.Update(gs, ks);
                    frmPlaque.Update(gs, ks);
                    frmWalls.Update(gs, ks);
                    // Input is read only while playing. A form opened by Show above is expected to
                    // change gameMenu, which stops movement while it is open.
                    if (Animations.gameMenu == GameMenu.Playing)
                    {
                        if (gs.IsConnected)
                        {
                            if (!Stunned)
                            {
                                if (Math.Abs(gs.ThumbSticks.Left.X) > 0.2f)//player moves forward horizontally
                                {
                                    // Math.Abs(v) / v turns the stick value into -1 or +1, so
                                    // movement is a fixed 5 pixels per frame beyond the 0.2 dead
                                    // zone. X stays between half a width and two widths in from
                                    // the safe area's left edge.
                                    You.Position.X += 5f * (Math.Abs(gs.ThumbSticks.Left.X) / gs.ThumbSticks.Left.X);
                                    if (You.Position.X < view.TitleSafeArea.X + You.Width / 2f)
                                        You.Position.X = view.TitleSafeArea.X + You.Width / 2f;
                                    else if (You.Position.X > view.TitleSafeArea.X + You.Width * 2)
                                        You.Position.X = view.TitleSafeArea.X + You.Width * 2;
                                }
                                if (Math.Abs(gs.ThumbSticks.Left.Y) > 0.2f)//player turns/moves/swivels vertically
                                {
                                    int turnFactor = 1;
                                    if (Animations.Difficulty == Difficulty.Easy)
                                        turnFactor = 2;
                                    if (FastTurning)
                                        turnFactor = 4;
                                    You.Rotation -= You.RotationAmount * (Math.Abs(gs.ThumbSticks.Left.Y) / gs.ThumbSticks.Left.Y) * turnFactor;
                                    // Tilt is kept within ±pi/8 radians (22.5°) and keeps its
                                    // sign.
                                    if (Math.Abs(You.Rotation) > Math.PI / 8)
                                        You.Rotation = (float)((Math.PI / 8) * (Math.Abs(You.Rotation) / You.Rotation));
                                }
                                else if (You.Rotation != 0)//player turns back to normal
                                {
                                    int turnFactor = 1;
                                    if (Animations.Difficulty == Difficulty.Easy)
                                        turnFactor = 2;
                                    if (FastTurning)
                                        turnFactor = 4;
                                    // The return step is RotationAmount × pi/8 × turnFactor, in the
                                    // direction of the current tilt. It snaps to 0 once under
                                    // 0.01, so it cannot swing back and forth past level.
                                    You.Rotation -= You.RotationAmount * (float)(((Math.PI / 8) * (Math.Abs(You.Rotation) / You.Rotation))) * turnFactor;//turns back to normal in desired direction
                                    if (Math.Abs(You.Rotation) < 0.01f)//to make it look nicer it stops when reaches 0 so it doesn't overshoot in other direction, and switches directions back and forth
                                        You.Rotation = 0;
                                }
                                //_________________
                                // The below powerups work, but require power to use
                                // The below powerups are 1. Vacuum, 2. Time Stopper, and 3. Fast Turn
                                //_________________
                                if (gs.Triggers.Left >= 0.2f)//vaccum rbc, trinities, and stun rods
                                {
                                    // The first press uses up one stored vacuum. After that it
                                    // stays on while held, as long as Power is above 0, at a cost
                                    // of 0.1 per frame. From 100 that is 1000 frames.
                                    if ((VaccumCount > 0 || Vaccuming) && Power > 0)
                                    {
                                        if (!Vaccuming)
                                            VaccumCount--;
                                        Power -= 0.1f;
                                        PowerMeter.Count = Power;
                                        Vaccuming = true;
                                    }
                                    else
                                    {
                                        Vaccuming = false;
                                        HintFrames = HintDuration;
                                        Hint = "Power is required to use PowerUps.";
                                    }
                                }
                                else if(gs.Triggers.Left <= 0.1f)
                                    Vaccuming = false;
                                if (gs.IsButtonDown(Buttons.X))//fast turn
                                {
                                    if ((FastTurnCount > 0 || FastTurning) && Power > 0)
                                    {
                                        if (!FastTurning)
                                            FastTurnCount--;
                                        // Fast turn costs half as much as the other powerups, 0.05
                                        // per frame.
                                        Power -= 0.05f;
                                        PowerMeter.Count = Power;
                                        FastTurning = true;
                                    }
                                    else
                                    {
                                        FastTurning = false;
                                        HintFrames = HintDuration;
                                        Hint = "Power is required to use PowerUps.";
                                    }
                                }
                                else if (gs.IsButtonUp(Buttons.X))
                                    FastTurning = false;
                                if (gs.Triggers.Right >= 0.2f)//time stopper
                                {
                                    if ((TimeStopperCount > 0 || TimeStopping) && Power > 0)
                                    {
                                        if (!TimeStopping)
                                            TimeStopperCount--;
                                        Power -= 0.1f;
                                        PowerMeter.Count = Power;
                                        TimeStopping = true;
                                    }
                                    else
                                    {
                                        TimeStopping = false;
                                        HintFrames = HintDuration;
                                        Hint = "Power is required to use PowerUps.";
                                    }
                                }
                                else if (gs.Triggers.Right <= 0.1f)
                                    TimeStopping = false;
                            }
                            else
                            {
                                Vaccuming = false;
                                FastTurning = false;
                                TimeStopping = false;
                            }
                            // Compared with the previous state, so holding Start pauses only once
                            // and does not resume again on the next frame.
                            if (gs.IsButtonDown(Buttons.Start) && PrevGS.IsButtonUp(Buttons.Start))//pauses the game
                            {
                                Animations.gameMenu = GameMenu.Paused;
                                isPaused = true;
                            }
                        }
                        else
                        {
                            // Keyboard path. It mirrors the controller path but has no pause key,
                            // and the fast turn multiplier is 2 instead of 4.
                            if (!Stunned)
                            {
                                if (ks.IsKeyDown(Keys.Left))//player moves forwards
                                {
                                    You.Position.X += -5f;
                                    if (You.Position.X < view.TitleSafeArea.X + You.Width / 2f)
                                        You.Position.X = view.TitleSafeArea.X + You.Width / 2f;
                                }
                                if (ks.IsKeyDown(Keys.Right))//player moves/strafes backwards
                                {
                                    You.Position.X += 5f;
                                    if (You.Position.X > view.TitleSafeArea.X + You.Width * 2)
                                        You.Position.X = view.TitleSafeArea.X + You.Width * 2;
                                }
                                if (ks.IsKeyDown(Keys.Up) || ks.IsKeyDown(Keys.Down))//player turns vertically
                                {
                                    int turnFactor = 1;
                                    if (FastTurning)
                                        turnFactor = 2;
                                    if (ks.IsKeyDown(Keys.Up))
                                    {
                                        You.Rotation += -You.RotationAmount * turnFactor;
                                        if (Math.Abs(You.Rotation) > Math.PI / 8)
                                            You.Rotation = (float)((Math.PI / 8) * (Math.Abs(You.Rotation) / You.Rotation));
                                    }
                                    else if (ks.IsKeyDown(Keys.Down))
                                    {
                                        You.Rotation += You.RotationAmount * turnFactor;
                                        if (Math.Abs(You.Rotation) > Math.PI / 8)
                                            You.Rotation = (float)((Math.PI / 8) * (Math.Abs(You.Rotation) / You.Rotation));
                                    }
                                }
                                else
                                    if (You.Rotation != 0)//player turns back to normal
                                {
                                    int turnFactor = 1;
                                    if (FastTurning)
                                        turnFactor = 2;
                                    You.Rotation -= You.RotationAmount * (float)(((Math.PI / 8) * (Math.Abs(You.Rotation) / You.Rotation))) * turnFactor;//turns back to normal in desired direction
                                    if (Math.Abs(You.Rotation) < 0.01f)//to make it look nicer it stops when reaches 0 so it doesn't overshoot in other direction, and switches directions back and forth
                                        You.Rotation = 0;
                                }
                                //_________________
                                // The below powerups work, but require power to use
                                // The below powerups are 1. Vacuum, 2. Time Stopper, and 3. Fast Turn
                                //_________________
                                if (ks.IsKeyDown(Keys.LeftShift))//vaccum rbc, trinities, and stun rods
                                {
                                    if ((VaccumCount > 0 || Vaccuming) && Power > 0)
                                    {
                                        if (!Vaccuming)
                                            VaccumCount--;
                                        Power -= 0.1f;
                                        PowerMeter.Count = Power;
                                        Vaccuming = true;
                                    }
                                    else
                                    {
                                        Vaccuming = false;
                                        HintFrames = HintDuration;
                                        Hint = "Power is required to use PowerUps.";
                                    }
                                }
                                else if (gs.Triggers.Left <= 0.1f)
                                    Vaccuming = false;
                                if (ks.IsKeyDown(Keys.LeftControl))//fast turn
                                {
                                    if ((FastTurnCount > 0 || FastTurning) && Power > 0)
                                    {
                                        if (!FastTurning)
                                            FastTurnCount--;
                                        Power -= 0.05f;
                                        PowerMeter.Count = Power;
                                        FastTurning = true;
                                    }
                                    else
                                    {
                                        FastTurning = false;
                                        HintFrames = HintDuration;
                                        Hint = "Power is required to use PowerUps.";
                                    }
                                }
                                else if (gs.IsButtonUp(Buttons.X))
                                    FastTurning = false;
                                if (ks.IsKeyDown(Keys.CapsLock))//time stopper
                                {
                                    if ((TimeStopperCount > 0 || TimeStopping) && Power > 0)
                                    {
                                        if (!TimeStopping)
                                            TimeStopperCount--;
                                        Power -= 0.1f;
                                        PowerMeter.Count = Power;
                                        TimeStopping = true;
                                    }
                                    else
                                    {
                                        TimeStopping = false;
                                        HintFrames = HintDuration;
                                        Hint = "Power is required to use PowerUps.";
                                    }
                                }
                                else if (gs.Triggers.Left <= 0.1f)
                                    TimeStopping = false;
                            }
                            else
                            {
                                Vaccuming = false;
                                FastTurning = false;
                                TimeStopping = false;
                            }
                        }
                    }
                    else if (Animations.gameMenu == GameMenu.Paused)//while paused, check these inputs to either resume the game or exit to the main menu
                    {
                        // isPaused separates a pause from Start or a disconnect from other Paused
                        // states that this class does not set. Only its own pauses accept resume
                        // or exit here.
                        if (isPaused)
                        {
                            if (gs.IsConnected)
                            {
                                if (gs.IsButtonDown(Buttons.Start) && PrevGS.IsButtonUp(Buttons.Start))//resume the game
                                {
                                    isPaused = false;
                                    Animations.gameMenu = GameMenu.Playing;
                                }
                                else if (gs.IsButtonDown(Buttons.Back) && PrevGS.IsButtonUp(Buttons.Back))//exit to the Main Menu
                                {
                                    if (mainMenu != null)
                                        mainMenu(player);
                                }
                            }
                        }
                    }
                    else if (Animations.gameMenu == GameMenu.GameOver)//check for inputs at the game over screen
                    {
                        if (gs.IsConnected)
                        {
                            // Restart clears this run's counters and timed effects but keeps
                            // VirusUpgradeStage and RBCCount. NewWBCChance goes back to its
                            // starting value so the extra spawns from the last run are dropped.
                            if (gs.IsButtonDown(Buttons.Start))//restart the game
                            {
                                AminoAcidCount = 0;
                                Power = 0;
                                FastTurnCount = 0;
                                VaccumCount = 0;
                                TimeStopperCount = 0;

                                Stunned = false;
                                Flashed = false;
                                PlaqueLaunching = false;
                                if (FlashTexture != null)
                                    FlashTexture.Dispose();
                                FlashTexture = null;
                                PlaqueLaunchingFrame = 0;
                                StunnedFrame = 0;
                                FlashFrame = 0;
                                BlurFrame = 0;
                                HintFrames = 0;
                                NewWBCChance = StartingWBCChance;
                                LoadAll();
                                Animations.gameMenu = GameMenu.Playing;
                            }
                        }
                        else
                        {
                            if (ks.IsKeyDown(Keys.Enter))
                            {
                                AminoAcidCount = 0;
                                Power = 0;
                                FastTurnCount = 0;
                                VaccumCount = 0;
                                TimeStopperCount = 0;

                                Stunned = false;
                                Flashed = false;
                                PlaqueLaunching = false;
                                if (FlashTexture != null)
                                    FlashTexture.Dispose();
                                FlashTexture = null;
                                PlaqueLaunchingFrame = 0;
                                StunnedFrame = 0;
                                FlashFrame = 0;
                                BlurFrame = 0;
                                HintFrames = 0;
                                NewWBCChance = StartingWBCChance;
                                LoadAll();
                                Animations.gameMenu = GameMenu.Playing;
                            }
                        }
                    }
                    //make the Plaque blur thing work
                    if (Animations.gameMenu == GameMenu.GameOver)
                    {
                        BlurFrame++;
                        if (BlurFrame > BlurDuration)
                            BlurFrame = BlurDuration;
                    }
                }
                else
                {
                    loadScreen.Update();//update the loading animation
                    // Play starts only after the loader thread has finished. PrevGS and PrevKS are
                    // set so the Start or Enter press that began play does not also count as a
                    // pause on the next frame.
                    if (!Loading)
                    {
                        if (gs.IsConnected)
                        {
                            if (gs.IsButtonDown(Buttons.Start))
                            {
                                Animations.gameMenu = GameMenu.Playing;
                                PrevGS = gs;
                            }
                        }
                        else
                        {
                            if (ks.IsKeyDown(Keys.Enter))
                            {
                                Animations.gameMenu = GameMenu.Playing;
                                PrevKS = ks;
                            }
                        }
                    }
                }
                // Saved every frame so presses are caught on their first frame.
                PrevKS = ks;
                PrevGS = gs;
            }
            
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            if (Animations.gameMenu != GameMenu.Loading)
            {
                // Captures the screen once when a flash begins, before this frame clears it. The
                // frozen image is then shown in black and white for the rest of the flash.
                if (Flashed && FlashTexture == null)
                {
                    ResolveTex = new ResolveTexture2D(Game.GraphicsDevice,
                        GraphicsDevice.PresentationParameters.BackBufferWidth,
                        GraphicsDevice.PresentationParameters.BackBufferHeight,
                        1, SurfaceFormat.Color);

                    Game.GraphicsDevice.ResolveBackBuffer(ResolveTex);//makes a copy of the screen

                    int[] data = new int[ResolveTex.Width * ResolveTex.Height];//makes a copy of it's texture
                    ResolveTex.GetData<int>(data);

                    //puts the copy into a texture to draw later
                    FlashTexture = new Texture2D(Game.GraphicsDevice, ResolveTex.Width, ResolveTex.Height);
                    FlashTexture.SetData<int>(data);
                    ResolveTex.Dispose();
                }
                GraphicsDevice.Clear(Color.Black);//make the screen black first
                Viewport view = Game.GraphicsDevice.Viewport;
                // At game over, the whole scene is drawn into PreBlurTarget so it can be blurred
                // before it reaches the screen.
                if (Animations.gameMenu == GameMenu.GameOver)
                {
                    GraphicsDevice.SetRenderTarget(0, PreBlurTarget);//renders the PreBlurTarget so that the background remains unmodified
                    GraphicsDevice.Clear(Color.Black);//makes the render target black like the screen before it
                }
                spriteBatch.Begin();//begin drawing these textures
                You.Draw(spriteBatch, Stunned);//draws your virus at the center of the screen
                for (int c = 0; c < WBC.Count; ++c)//draw all white blood cells to the screen
                {
                    WBC[c].Draw(spriteBatch, You.Offset);
                }
                for (int c = 0; c < RBC.Count; ++c)//draw all red blood cells to the screen
                {
                    RBC[c].Draw(spriteBatch, You.Offset, false);
                }
                for (int c = 0; c < AminoAcids.Count; ++c)//draw all amino acids to the screen
                {
                    AminoAcids[c].Draw(spriteBatch, You.Offset);
                }
                for (int c = 0; c < Trinities.Count; ++c)//draw all trinities to the screen
                {
                    Trinities[c].Draw(spriteBatch, You.Offset);
                }
                for (int c = 0; c < Vaccums.Count; ++c)//draw all vaccums to the screen
                {
                    Vaccums[c].Draw(spriteBatch, You.Offset);
                }
                for (int c = 0; c < TimeStoppers.Count; ++c)//draw all time stoppers to the screen
                {
                    TimeStoppers[c].Draw(spriteBatch, You.Offset);
                }
                for (int c = 0; c < FastTurns.Count; ++c)//draw all fast turns to the screen
                {
                    FastTurns[c].Draw(spriteBatch, You.Offset);
                }
                for (int c = 0; c < StunRods.Count; ++c)//draw all stun rods to the screen
                {
                    StunRods[c].Draw(spriteBatch, You.Offset);
                }
                for (int c = 0; c < FlashMines.Count; ++c)//draw all flash mines to the screen
                {
                    FlashMines[c].Draw(spriteBatch, You.Offset);
                }
                for (int c = 0; c < SmallPlaqueBlobs.Count; ++c)//draw all small plaque to the screen
                {
                    SmallPlaqueBlobs[c].Draw(spriteBatch, You.Offset);
                }
                for (int c = 0; c < LargePlaqueBlobs.Count; ++c)//draw all large plaque to the screen
                {
                    LargePlaqueBlobs[c].Draw(spriteBatch, You.Offset);
                }
                // The walls pulse yellow while more than 300 frames of the launch remain. Their
                // alpha moves between 0.25 and 0.5 as sin(frame / 4) goes from -1 to 1.
                if (PlaqueLaunching && PlaqueLaunchingFrame > 300)//if a big bad plaque is on it's way, flash the walls yellow
                {
                    if (Animations.gameMenu != GameMenu.GameOver)
                    {
                        background.Draw(spriteBatch, new Vector2(You.Offset.X + You.Position.X, You.Offset.Y), You.Position.X, new Color(1f, 0.78431374f, 0f, (float)(Math.Sin(PlaqueLaunchingFrame / 4f) + 1d) / 8f + 0.25f));
                    }
                    else
                    {
                        background.Draw(spriteBatch, new Vector2(You.Offset.X, You.Offset.Y), 0, new Color(1f, 0.78431374f, 0f, (float)(Math.Sin(PlaqueLaunchingFrame / 4f) + 1d) / 8f + 0.25f));
                    }
                }
                else
                {
                    // At game over, the background is drawn with no horizontal player shift.
                    if (Animations.gameMenu != GameMenu.GameOver)
                    {
                        background.Draw(spriteBatch, new Vector2(You.Offset.X + You.Position.X, You.Offset.Y), You.Position.X, new Color(0.2f, 0.2f, 1f));//draw the stomach
                    }
                    else
                    {
                        background.Draw(spriteBatch, new Vector2(You.Offset.X, You.Offset.Y), 0, new Color(0.2f, 0.2f, 1f));
                    }
                }
                if (TrinityChance != 0)
                    PowerMeter.Draw(spriteBatch);//draw the power meter to the screen
                RBCMeter.Draw(spriteBatch);//draw the red blood cell meter to the screen
                AAMeter.Draw(spriteBatch);//draw the amino acid meter to the screen
                // Counts how many powerup rows have been drawn. Each row moves down by one time
                // stopper icon height plus 10, and all rows use that icon's size so they line up.
                int y = 0;
                if(TimeStopperCount > 0)
                {
                    string Message = TimeStopperCount.ToString() + ": Hold Right Trigger";
                    spriteBatch.Draw(TimeStopper.Animation[0], new Vector2(view.TitleSafeArea.X + 10, view.TitleSafeArea.Y + 10), Color.White);
                    spriteBatch.DrawString(MessageFont, Message, new Vector2(view.TitleSafeArea.X + 20 + TimeStopper.Animation[0].Width, view.TitleSafeArea.Y + 10 + TimeStopper.Animation[0].Height / 2 - MessageFont.MeasureString(Message).Y / 2), Color.White);
                    y++;
                }
                if (FastTurnCount > 0)
                {
                    string Message = FastTurnCount.ToString() + ": Hold X";
                    spriteBatch.Draw(FastTurn.Animation[0], new Vector2(view.TitleSafeArea.X + 10, view.TitleSafeArea.Y + 10 + (TimeStopper.Animation[0].Height + 10) * y), Color.White);
                    spriteBatch.DrawString(MessageFont, Message, new Vector2(view.TitleSafeArea.X + 20 + TimeStopper.Animation[0].Width, view.TitleSafeArea.Y + 10 + (TimeStopper.Animation[0].Height + 10) * y + TimeStopper.Animation[0].Height / 2 - MessageFont.MeasureString(Message).Y / 2), Color.White);
                    y++;
                }
                if (VaccumCount > 0)
                {
                    string Message = VaccumCount.ToString() + ": Hold Left Trigger";
                    spriteBatch.Draw(Vaccum.Animation[0], new Rectangle(view.TitleSafeArea.X + 10, view.TitleSafeArea.Y + 10 + (TimeStopper.Animation[0].Height + 10) * y, TimeStopper.Animation[0].Width, TimeStopper.Animation[0].Height), Color.White);
                    spriteBatch.DrawString(MessageFont, Message, new Vector2(view.TitleSafeArea.X + 20 + TimeStopper.Animation[0].Width, view.TitleSafeArea.Y + 10 + (TimeStopper.Animation[0].Height + 10) * y + TimeStopper.Animation[0].Height / 2 - MessageFont.MeasureString(Message).Y / 2), Color.White);
                    y++;
                }
                if(HintFrames > 0)
                {
                    spriteBatch.DrawString(MessageFont, Hint, new Vector2(view.Width / 2 - MessageFont.MeasureString(Hint).X / 2, view.TitleSafeArea.Y + view.TitleSafeArea.Height - 10 - MessageFont.MeasureString(Hint).Y), new Color(Color.White, (float)Math.Abs(Math.Sin(HintFrames / 12f))));
                }
                // While the white cell form is open, its hint is refilled every frame, so it shows
                // for as long as the form does.
                if(frmWBC.Visible)
                {
                    HintFrames = HintDuration;
                    Hint = "Avoid White Blood Cells.";
                }
                else if(HintFrames <= 0 && PlaqueLaunching)
                {
                    HintFrames = PlaqueLaunchingFrame;
                    Hint = "Incoming plaque!";
                }
                else if(HintFrames <= 0 && Stunned)
                {
                    HintFrames = StunnedFrame;
                    Hint = "You have been stunned.";
                }
                else if (HintFrames <= 0 && (TimeStopperCount > 0 || VaccumCount > 0 || FastTurnCount > 0) && PowerMeter.Count < 5)
                {
                    HintFrames = HintDuration;
                    Hint = "Collect Power from Trinities or Stun Rods.";
                }
                else if (HintFrames <= 0 && VirusUpgradeStage == 0 && RBCMeter.Count <= 50)
                {
                    HintFrames = 60;
                    Hint = "Collect Red Blood Cells.";
                }
                else if (HintFrames <= 0 && VirusUpgradeStage == 2 && AAMeter.Count < 40)
                {
                    HintFrames = 50;
                    Hint = "Collect Amino Acids.";
                }
                spriteBatch.End();//stops drawing newly queued textures (called "batched")
                if (Flashed && FlashTexture != null)//flashes stuff for flashes.
                {
                    float alpha;
                    // The grey image stays fully visible for the first 30 percent of the flash,
                    // then fades along a quarter sine. For example, with 120 frames it is full
                    // until frame 84 is left, and about 0.71 when 42 frames are left.
                    if (FlashFrame > FlashDuration * 0.7f)
                        alpha = 1f;
                    else
                        alpha = (float)Math.Sin((FlashFrame / (FlashDuration * 0.7f)) * (Math.PI / 2));
                    effect.Parameters["Alpha"].SetValue(alpha);
                    effect.CurrentTechnique = effect.Techniques["BlackandWhite"];
                    spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None);
                    effect.Begin();
                    effect.CurrentTechnique.Passes[0].Begin();
                    spriteBatch.Draw(FlashTexture, new Rectangle(0, 0, view.Width, view.Height), new Color(1f, 1f, 1f, alpha));
                    effect.CurrentTechnique.Passes[0].End();
                    effect.End();
                    spriteBatch.End();
                    spriteBatch.Begin();
                    // The white overlay shows only during the first half and fades from 1 to 0 as
                    // FlashFrame drops from 120 to 60.
                    if (FlashFrame > FlashDuration / 2)
                    {
                        alpha = (float)Math.Sin(((FlashFrame - FlashDuration / 2) / (float)(FlashDuration / 2)) * (Math.PI / 2));
                        spriteBatch.Draw(FlashMine.WhiteFlash, new Rectangle(0, 0, view.Width, view.Height), new Color(1f, 1f, 1f, alpha));
                    }
                    spriteBatch.End();
                }
                // The forms are drawn after the flash so a tutorial stays readable while blinded.
                spriteBatch.Begin();
                frmRBC.Draw(spriteBatch);
                frmWBC.Draw(spriteBatch);
                frmFlash.Draw(spriteBatch);
                frmNextStage.Draw(spriteBatch);
                frmAminoAcid.Draw(spriteBatch);
                frmPower.Draw(spriteBatch);
                frmTrinity.Draw(spriteBatch);
                frmVaccum.Draw(spriteBatch);
                frmTimeStopper.Draw(spriteBatch);
                frmFastTurn.Draw(spriteBatch);
                frmStunRod.Draw(spriteBatch);
                frmPlaque.Draw(spriteBatch);
                frmWalls.Draw(spriteBatch);
                spriteBatch.End();
                // Separable blur: a horizontal pass into a quarter size target, a vertical pass
                // into another, then the result is stretched to full screen. Delta is one texel of
                // the full view, and the downscale also softens the image.
                if (Animations.gameMenu == GameMenu.GameOver)//make the background blur
                {
                    effect.Parameters["BlurAmount"].SetValue(BlurFrame / 10f);
                    effect.Parameters["Delta"].SetValue(new Vector2(1f / view.Width, 0));
                    effect.CurrentTechnique = effect.Techniques["Blur"];
                    GraphicsDevice.SetRenderTarget(0, BlurTarget1);
                    spriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Deferred, SaveStateMode.None);
                    effect.Begin();
                    effect.CurrentTechnique.Passes[0].Begin();
                    spriteBatch.Draw(PreBlurTarget.GetTexture(), new Rectangle(0, 0, view.Width / 4, view.Height / 4), Color.White);
                    effect.CurrentTechnique.Passes[0].End();
                    effect.End();
                    spriteBatch.End();
                    GraphicsDevice.SetRenderTarget(0, BlurTarget2);
                    spriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Deferred, SaveStateMode.None);
                    effect.Parameters["Delta"].SetValue(new Vector2(0f, 1f / view.Height));
                    effect.Begin();
                    effect.CurrentTechnique.Passes[0].Begin();
                    spriteBatch.Draw(BlurTarget1.GetTexture(), new Rectangle(0, 0, view.Width / 4, view.Height / 4), Color.White);
                    effect.CurrentTechnique.Passes[0].End();
                    effect.End();
                    spriteBatch.End();
                    // Sets the target back to the back buffer before the blurred scene and the
                    // game over text are drawn.
                    GraphicsDevice.SetRenderTarget(0, null);
                    spriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Deferred, SaveStateMode.None);
                    spriteBatch.Draw(BlurTarget2.GetTexture(), new Rectangle(0, 0, view.Width, view.Height), Color.White);
                    spriteBatch.End();
                    spriteBatch.Begin();//draws game over text
                    spriteBatch.DrawString(Kooteney, "You Lost", new Vector2(view.TitleSafeArea.X + view.TitleSafeArea.Width / 2 - Kooteney.MeasureString("You Lost").X / 2, view.TitleSafeArea.Y + view.TitleSafeArea.Height / 2 - Kooteney.MeasureString("You Lost").Y), Color.Black);
                    spriteBatch.DrawString(MessageFont, "Press Start", new Vector2(view.TitleSafeArea.X + view.TitleSafeArea.Width / 2 - MessageFont.MeasureString("Press Start").X / 2, view.TitleSafeArea.Y + view.TitleSafeArea.Height / 2 + Kooteney.MeasureString("You Lost").Y), Color.Black);
                    spriteBatch.End();
                }
                if (isPaused)
                {
                    spriteBatch.Begin();
                    string str = "Press Start to Continue or Back to Exit to Main Menu";
                    spriteBatch.DrawString(MessageFont, str, new Vector2(view.Width / 2 - MessageFont.MeasureString(str).X / 2, view.Height / 2 - MessageFont.MeasureString(str).Y / 2), Color.White);
                    spriteBatch.End();
                }
            }
            else
            {
                GraphicsDevice.Clear(Color.Black);//clear the screen
                spriteBatch.Begin();
                loadScreen.Draw();//draws amoeba stuff
                if (Loading)
                {
                    string str = "Loading...";
                    spriteBatch.DrawString(MessageFont, str, new Vector2(view.Width / 2 - MessageFont.MeasureString(str).X / 2, view.Height / 2 - MessageFont.MeasureString(str).Y / 2), Color.White);
                }
                if(Loading == false)
                {
                    string str = "Press Start";
                    spriteBatch.DrawString(MessageFont, str, new Vector2(view.Width / 2 - MessageFont.MeasureString(str).X / 2, view.Height / 2 - MessageFont.MeasureString(str).Y / 2), Color.White);
                }
                // The story paragraph shows on the first load only. After the stage is completed,
                // EndLoading leaves the list empty.
                List<string> Paragraph = new List<string>();
                if(EndLoading == false)
                {
                    Paragraph = AmoebaForm.WordWrap(MessageFont, "As the virus infected amoeba was consumed by the bigger, faster, and all around better amoeba called Goliath, the virus inside suddenly became aware of an opportunity to infest a more sustainable host. If the virus was able to somehow alter the DNA of Goliath, it could easily take control. The virus might improve its own body in the process.", view.TitleSafeArea.Width);
                }
                for (int x = 0; x < Paragraph.Count; ++x)
                {
                    // Each line moves down by the height of "Ay", a sample with both a tall letter
                    // and a descender.
                    spriteBatch.DrawString(MessageFont, Paragraph[x], new Vector2(view.TitleSafeArea.X, view.TitleSafeArea.Y + MessageFont.MeasureString("Ay").Y * x), Color.Cyan);
                }
                spriteBatch.End();
            }

            base.Draw(gameTime);
        }
    }
}
