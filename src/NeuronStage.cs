/*
 * Runs one play stage as an XNA drawable component. Assets load on a background thread while a
 * loading screen waits for Start. Each frame the stage then spawns atoms, goobers, ionic atoms and
 * time stoppers on a circle around the screen, steers the player, and builds strings from the
 * player to caught objects, which are pulled into the center mass. Absorbed atoms raise
 * ElectroStrength, whose setter advances and locks CurrentSubLevel, and wall contact lowers
 * Health, whose setter flashes the screen and ends the game at zero. The static
 * Animations.gameMenu holds the shared state (Loading, Playing, Paused, GameOver), which both
 * Update and Draw follow.
 */
using System ;
using System . Collections . Generic ;
using System . Linq ;
using System . Text ;
using System . Threading ;
using System . Xml . Linq ;
using Microsoft . Xna . Framework ;
using Microsoft . Xna . Framework . Content ;
using Microsoft . Xna . Framework . GamerServices ;
using Microsoft . Xna . Framework . Graphics ;
using Microsoft . Xna . Framework . Input ;
using Microsoft . Xna . Framework . Media ;

namespace Amoeba
{
    /// <summary>
    /// Component that owns the whole stage. LoadContent must run before Update or Draw. The entity
    /// lists stay null until the loader thread creates them, so the gameplay branches are entered
    /// only after the player starts from the loading screen.
    /// </summary>
    public class NeuronStage : DrawableGameComponent
    {
        /// <summary>
        /// Signature shared by both events; handlers receive the Player this stage was constructed
        /// with.
        /// </summary>
        public delegate void ToMainMenu ( Player player ) ;
        public delegate void CompletedStage ( Player player ) ;

        #region EVENTS

        
        /// <summary>
        /// Backing delegate for MainMenu. The explicit accessors let Update test it for null and
        /// invoke it directly, which happens only when Back is pressed while paused.
        /// </summary>
        ToMainMenu mainMenuHandler ;
        public event ToMainMenu MainMenu
        {
            add
            {
                mainMenuHandler += value ;
            }
            remove
            {
                mainMenuHandler -= value ;
            }
        }

        
        /// <summary>
        /// Backing delegate for StageComplete. Update invokes it with player on every update
        /// outside loading in which CurrentSubLevel equals SubLevels, so a handler that leaves the
        /// state unchanged is called again each frame.
        /// </summary>
        CompletedStage stageCompleteHandler ;
        public event CompletedStage StageComplete
        {
            add
            {
                stageCompleteHandler += value ;
            }
            remove
            {
                stageCompleteHandler -= value ;
            }
        }

        #endregion

        /// <summary>
        /// Number of frames a hint stays up. Update counts HintFrames down by one per playing
        /// frame, and Draw fades the text with the absolute sine of HintFrames / 12.
        /// </summary>
        const int HintDuration = 157 ;

        /// <summary>
        /// Backing field for collected strength; only the ElectroStrength setter should write it,
        /// so the sublevel floor and level-up rules hold.
        /// </summary>
        int electroStrength ;
        public int ElectroStrength
        {
            get
            {
                return electroStrength ;
            }

            // One sublevel is MaxElectroStrength / SubLevels using integer division: Easy 18/6 =
            // 3, Normal 24/6 = 4, Hard 30/6 = 5.
            set
            {
                // A decrease never drops below the start of the current sublevel. On Normal at
                // CurrentSubLevel 2 the floor is 4 * 2 = 8, so subtracting 2 from 9 stores 8, not
                // 7.
                if ( value < electroStrength )
                {
                    if ( value < ((MaxElectroStrength / SubLevels) * CurrentSubLevel) )
                        electroStrength = (MaxElectroStrength / SubLevels) * CurrentSubLevel ;
                    else
                        electroStrength = value ;
                }
                else
                {
                    // The level-up test reads the value stored before this assignment, so the
                    // sublevel advances on the increase after the threshold was reached. On Normal
                    // at sublevel 0 with 4 stored, setting 5 sees 4 >= 4 and moves to sublevel 1.
                    // At most one sublevel is gained per assignment.
                    if ( electroStrength >= ((MaxElectroStrength / SubLevels) * (CurrentSubLevel + 1)) )
                    {
                        ++CurrentSubLevel ;

                        // Show Growth
                        if ( !frmGrowthShowed )
                        {
                            // The flag is set before the difficulty test, so the growth message is
                            // offered only once per stage, and on Hard it is skipped for good
                            // rather than postponed.
                            frmGrowthShowed = true ;
                            if ( Animations.Difficulty != Difficulty.Hard )
                                frmGrowth . Show () ;
                        }
                    }

                    electroStrength = value ;
                }
            }
        }
        /// <summary>
        /// Total strength needed to finish, by difficulty. It also sizes the NeuronMeter built in
        /// the loader and is passed to CenterMass when drawing.
        /// </summary>
        public int MaxElectroStrength
        {
            get
            {
                if ( Animations . Difficulty == Difficulty . Easy )
                    return 18 ;
                if ( Animations . Difficulty == Difficulty . Normal )
                    return 24 ;
                return 30 ;
            }
        }
        /// <summary>
        /// Number of sublevels. Update treats CurrentSubLevel reaching this value as completion,
        /// and the setter divides MaxElectroStrength by it to get level sizes.
        /// </summary>
        public int SubLevels = 6 ;

        /// <summary>
        /// Strings from the player to caught objects. While IsStringing is true, the last entry is
        /// the string still following the player; earlier entries are already pulling.
        /// </summary>
        List<NeuronString> youStrings = new List<NeuronString> () ;

        /// <summary>
        /// Base odds for a goober spawn. Update rolls random.Next(0, GooberChance * (Goobers.Count
        /// + 1)) and spawns on 0, so on Normal with one goober present the chance per frame is 1 in
        /// 720.
        /// </summary>
        int GooberChance
        {
            get
            {
                if ( Animations . Difficulty == Difficulty . Easy )
                    return 440 ;
                if ( Animations . Difficulty == Difficulty . Normal )
                    return 360 ;
                return 280 ;
            }
        }
        /// <summary>
        /// Per-frame odds of 1 in this value for an ionic atom spawn, checked only above sublevel 3
        /// while fewer than three exist.
        /// </summary>
        int PElectChance
        {
            get
            {
                if ( Animations . Difficulty == Difficulty . Easy )
                    return 340 ;
                if ( Animations . Difficulty == Difficulty . Normal )
                    return 260 ;
                return 180 ;
            }
        }
        /// <summary>
        /// Per-frame odds of 1 in this value for a time stopper spawn, checked only above sublevel
        /// 2; unlike the other odds, this one grows with difficulty.
        /// </summary>
        int TimeStopperChance
        {
            get
            {
                if ( Animations . Difficulty == Difficulty . Easy )
                    return 800 ;
                if ( Animations . Difficulty == Difficulty . Normal )
                    return 1000 ;
                return 1200 ;
            }
        }
        /// <summary>
        /// Per-frame odds of 1 in 60 that a new atom spawns while time is running.
        /// </summary>
        int NeuronChance = 60 ;

        /// <summary>
        /// Length of a time stop in frames. The counter starts at 0 and the stop ends once it
        /// exceeds 180, so a stop lasts 181 playing frames. The hint divides the remainder by 30 to
        /// show seconds.
        /// </summary>
        int MaxTimeFrame = 180 ;
        /// <summary>
        /// Zero-based sublevel index, raised only by the ElectroStrength setter and reset by
        /// LoadAll. It gates spawns (goobers above 1, time stoppers above 2, ionic atoms above 3)
        /// and slows new atoms at 0.
        /// </summary>
        public int CurrentSubLevel ;
        /// <summary>
        /// While true, no new objects spawn, and each object's Update and Draw receive the flag.
        /// </summary>
        public bool TimeStopping ;
        const int TimeBeforeNextPlay = 0 ;

        /// <summary>
        /// Starting and restart health by difficulty; each frame the player is past a wall costs 1.
        /// </summary>
        int MaxHealth
        {
            get
            {
                if ( Animations . Difficulty == Difficulty . Easy )
                    return 45 ;
                if ( Animations . Difficulty == Difficulty . Normal )
                    return 30 ;
                return 20 ;
            }
        }
        int health ;
        /// <summary>
        /// Private property, so every loss goes through the setter's flash and game-over logic.
        /// </summary>
        int Health
        {
            get
            {
                return health ;
            }
            set
            {
                // Only a loss starts the red flash, so raising health in LoadAll does not flash.
                // Resetting FlashFrame to 0 lets Update see exactly 1.0 later in the same frame,
                // which starts vibration and the walls message.
                if ( value < health )
                {
                    FlashingRed = true ;
                    FlashFrame = 0 ;
                }

                health = value ;

                // Zero or below switches the shared state to GameOver; Update then waits for Start
                // or Enter and calls LoadAll. Vibration is cleared here because the playing-state
                // input code that normally turns it off stops running.
                if ( health <= 0 )
                {

                    Animations . gameMenu = GameMenu . GameOver ;
                    frmGameOver . Show () ;
                    GamePad . SetVibration ( Animations . playerIndex , 0 , 0 ) ;
                }
            }
        }
        /// <summary>
        /// Set together with the Paused state. Draw uses it to show the pause text, and Update
        /// requires it before reading the resume and exit buttons.
        /// </summary>
        bool isPaused ;
        /// <summary>
        /// Pad state from the previous update, used to react when Start or Back first goes down
        /// rather than while it is held.
        /// </summary>
        GamePadState PrevGS ;
        /// <summary>
        /// Inset in pixels from the title-safe area at which the walls begin. It also shrinks the
        /// background's inner size by twice this value.
        /// </summary>
        int boundaryAddition = 10 ;

        public Player player ;

        SpriteBatch spriteBatch ;
        Random random ;
        NeuroBackground bkg ;
        /// <summary>
        /// True while the last string is still following the player. It blocks starting another
        /// string and is cleared when the string reaches the center or a moving atom, or is
        /// dropped.
        /// </summary>
        bool IsStringing = false ;
        NeuronMeter ROYGBIV ;
        List<Neuron> Neurons ;
        List<Goober> Goobers ;
        List<ProtoElectron> PElects ;
        List<NeuronTimeStopper> TimeStoppers ;
        CenterMass Center ;

        /// <summary>
        /// Text of the current hint; Draw chooses it, and HintFrames below counts its remaining
        /// frames.
        /// </summary>
        string Hint ;
        int HintFrames ;
        /// <summary>
        /// Frames elapsed in the current time stop.
        /// </summary>
        int TimeStoppingFrame ;

        /// <summary>
        /// Shared timer for the red damage overlay and for low-health blinking. Update advances it
        /// while FlashingRed, and Draw advances it further when health is low.
        /// </summary>
        float FlashFrame ;
        bool FlashingRed ;
        /// <summary>
        /// The player's object, steered and kept inside the walls by Update.
        /// </summary>
        GeneratedNeuron You ;
        /// <summary>
        /// One-pixel texture stretched over the whole viewport for the damage overlay.
        /// </summary>
        Texture2D FlashTex ;
        Viewport view ;

        LoadingScreen loadScreen ;
        /// <summary>
        /// Set once the stage is completed; the loading screen then stops drawing the story text.
        /// </summary>
        bool EndLoading = false ;
        /// <summary>
        /// Cleared by the loader thread as its last step. Start or Enter on the loading screen is
        /// accepted only after that.
        /// </summary>
        bool Loading = true ;
        Thread LoadThread ;
        /// <summary>
        /// Song start gate, compared in milliseconds against total real time. It is set to 1 when
        /// loading ends and when play begins, and later to the game time at which the song was last
        /// started.
        /// </summary>
        int StartTime = 0 ;

        Song NeuroSong ;
        /// <summary>
        /// Set when Play is called and cleared once the media player reports Playing, so a later
        /// Stopped state starts the song again, which loops it.
        /// </summary>
        bool IsPlayingSong = false ;

        SpriteFont MessageFont ;

        #region Forms

        /// <summary>
        /// One tutorial message per mechanic, built in LoadForm. Each is shown at most once per
        /// stage, the first time its mechanic appears, and never on Hard; frmGameOver is shown
        /// every time health runs out.
        /// </summary>
        AmoebaForm frmNeuro ;
        AmoebaForm frmGoober ;
        AmoebaForm frmProto ;
        AmoebaForm frmWalls ;
        AmoebaForm frmTimeStopper ;
        AmoebaForm frmGrowth ;
        AmoebaForm frmBlinking ;
        AmoebaForm frmGameOver ;

        /// <summary>
        /// Once-only flags for the tutorial messages. LoadAll does not reset them, so a restart
        /// after game over shows none of them again.
        /// </summary>
        bool frmNeuroShowed = false ;
        bool frmGooberShowed = false ;
        bool frmProtoShowed = false ;
        bool frmWallsShowed = false ;
        bool frmTimeStopperShowed = false ;
        bool frmBlinkingShowed = false ;
        bool frmGrowthShowed = false ;

        #endregion

        public NeuronStage ( Game game , Player player )
            : base ( game )
        {
            this . player = player ;
            // Assigns the backing field directly, so the Health setter, which uses frmGameOver,
            // does not run before the forms exist.
            this . health = this . MaxHealth ;
        }

        public override void Initialize ()
        {
            base . Initialize () ;
            // Stops any vibration left over from an earlier screen.
            GamePad . SetVibration ( Animations . playerIndex , 0 , 0 ) ;
        }

        /// <summary>
        /// Prepares only what the loading screen needs on this thread, sets the shared state to
        /// Loading and hands the rest to a background thread, so the loading screen can draw while
        /// assets load.
        /// </summary>
        protected override void LoadContent ()
        {
            this . view = Game . GraphicsDevice . Viewport ;

            // Just For Preliminary Loading
            this . spriteBatch = new SpriteBatch ( Game . GraphicsDevice ) ;
            this . spriteBatch . Dispose () ;
            this . spriteBatch = new SpriteBatch ( this . GraphicsDevice ) ;
            this . view = Game . GraphicsDevice . Viewport ;

            this . MessageFont = Game . Content . Load<SpriteFont> ( "MessageFont" ) ;
            this . loadScreen = new LoadingScreen ( Game . GraphicsDevice , Game . Content ) ;

            // Update and Draw test this state to choose the loading branch, which touches only the
            // objects created above.
            Animations . gameMenu = GameMenu . Loading ;

            // The thread writes fields that Update and Draw later read. Loading is cleared last,
            // and gameplay starts only after the player presses Start, which requires Loading to
            // be false.
            this . LoadThread = new Thread ( LoadAllThroughThread ) ;
            this . LoadThread . Start () ;
        }

        void LoadAllThroughThread ()
        {
            // Xbox 360 call that pins this thread to hardware thread 5.
            Thread . CurrentThread . SetProcessorAffinity ( new[] { 5 } ) ;

            this . random = new Random () ;

            // A single maroon pixel; Draw stretches and tints it for the damage overlay.
            this . FlashTex = new Texture2D ( Game . GraphicsDevice , 1 , 1 ) ;
            FlashTex . SetData ( new[] { Color . Maroon } ) ;

            this . NeuroSong = Game . Content . Load<Song> ( "Lemmon2" ) ;

            this . Neurons = new List<Neuron> () ;
            this . Goobers = new List<Goober> () ;
            this . PElects = new List<ProtoElectron> () ;
            this . TimeStoppers = new List<NeuronTimeStopper> () ;

            // Each object gets its own seed, drawn from the shared Random.
            this . You = new GeneratedNeuron ( Game . GraphicsDevice , random . Next () , player . FillColor ) ;
            // The player starts at the center of the title-safe area, the same spot LoadAll
            // restores on restart.
            this . You . Position = new Vector2 ( view . TitleSafeArea . X + view . TitleSafeArea . Width / 2 , view . TitleSafeArea . Y + view . TitleSafeArea . Height / 2 ) ;

            this . Center = new CenterMass ( Game . GraphicsDevice , random . Next () ) ;
            this . Center . Position = new Vector2 ( view . Width / 2 , view . Height / 2 ) ;

            ProtoElectron c = new ProtoElectron ( Game . GraphicsDevice , random . Next () ) ;
            Neuron n = new Neuron ( Game . GraphicsDevice , random . Next () ) ;

            // The meter is scaled to the difficulty's maximum strength and placed centered
            // horizontally, 100 pixels above the bottom of the title-safe area.
            this . ROYGBIV = new NeuronMeter ( Game . GraphicsDevice , this . MaxElectroStrength ) ;
            this . ROYGBIV . Position = new Vector2 ( this . view . Width / 2 - this . ROYGBIV . Tex . Width / 2 , this . view . TitleSafeArea . Y + this . view . TitleSafeArea . Height - 100 ) ;

            TimeStopper tStopper = new TimeStopper ( Game . GraphicsDevice , random . Next () , Game . Content ) ;

            // The background gets the full viewport size and the playable inner size: the
            // title-safe area minus boundaryAddition on each side.
            bkg = new NeuroBackground ( random , Game . GraphicsDevice , view . Width , view . Height , view . TitleSafeArea . Width - boundaryAddition * 2 , view . TitleSafeArea . Height - boundaryAddition * 2 ) ;

            // The forms use MessageFont, which LoadContent loaded before this thread started.
            LoadForm () ;

            // A start time of 1 ms lets the song begin as soon as play starts.
            StartTime = 1 ;

            this . Loading = false ;
        }
        /// <summary>
        /// Spawns an atom on the circle through the screen corners and aims it at the center. With
        /// a 1280 by 720 viewport the radius is sqrt(640² + 360²) ≈ 734 pixels, so the atom appears
        /// just off-screen.
        /// </summary>
        void LoadNeuron ()
        {
            Neuron n = new Neuron ( Game . GraphicsDevice , random . Next () ) ;

            // Random angle from 0 to 6.27 radians in steps of 0.01, nearly a full turn.
            float angle = random . Next ( 0 , 628 ) / 100.0f ;
            Vector2 Middle = new Vector2 ( view . Width / 2 , view . Height / 2 ) ;
            n . Position . X = ( float ) (Math . Cos ( angle ) * Math . Sqrt ( Math . Pow ( view . Width / 2 , 2 ) + Math . Pow ( view . Height / 2 , 2 ) )) ;
            n . Position . Y = ( float ) (Math . Sin ( angle ) * Math . Sqrt ( Math . Pow ( view . Width / 2 , 2 ) + Math . Pow ( view . Height / 2 , 2 ) )) ;
            // The offset above is relative to the screen middle; adding Middle makes it an
            // absolute position.
            n . Position += Middle ;

            // Aims at the center, then adds a random -0.70 to 0.69 on each axis and normalizes
            // again, so the atom drifts off-center but keeps its full speed.
            Vector2 constructVelocity = Middle - n . Position ;
            constructVelocity = OddsNEnds . NormalizeWithoutNA ( constructVelocity ) ;
            constructVelocity += new Vector2 ( random . Next ( -70 , 70 ) / 100f , random . Next ( -70 , 70 ) / 100f ) ;
            constructVelocity = OddsNEnds . NormalizeWithoutNA ( constructVelocity ) ;

            // During the first sublevel, atoms move at two thirds of their MaxVeloc.
            if ( CurrentSubLevel < 1 )
                n . Velocity = constructVelocity * n . MaxVeloc * (2.0f / 3.0f) ;
            else
                n . Velocity = constructVelocity * n . MaxVeloc ;

            Neurons . Add ( n ) ;

            // Show Forms
            if ( !frmNeuroShowed )
            {
                // The atom tutorial appears with the first spawn. On Hard the flag is still set,
                // so the tutorial never appears.
                frmNeuroShowed = true ;
                if ( Animations . Difficulty != Difficulty . Hard )
                    frmNeuro . Show () ;
            }
        }
        /// <summary>
        /// Spawns a goober on the same corner circle as LoadNeuron, aimed straight at the center at
        /// a fixed speed of 3.5 with no random offset.
        /// </summary>
        void LoadGoober ()
        {
            Goober g = new Goober ( Game . GraphicsDevice , random . Next () ) ;

            float angle = random . Next ( 0 , 628 ) / 100.0f ;
            Vector2 Middle = new Vector2 ( view . Width / 2 , view . Height / 2 ) ;
            g . Position . X = ( float ) (Math . Cos ( angle ) * Math . Sqrt ( Math . Pow ( view . Width / 2 , 2 ) + Math . Pow ( view . Height / 2 , 2 ) )) ;
            g . Position . Y = ( float ) (Math . Sin ( angle ) * Math . Sqrt ( Math . Pow ( view . Width / 2 , 2 ) + Math . Pow ( view . Height / 2 , 2 ) )) ;
            g . Position += Middle ;

            Vector2 constructVelocity = Middle - g . Position ;
            constructVelocity = OddsNEnds . NormalizeWithoutNA ( constructVelocity ) ;
            g . Velocity = constructVelocity * 3.5f ;

            Goobers . Add ( g ) ;

            // Show Forms
            if ( !frmGooberShowed )
            {
                frmGooberShowed = true ;
                if ( Animations . Difficulty != Difficulty . Hard )
                    frmGoober . Show () ;
            }
        }
        /// <summary>
        /// Spawns an ionic atom on the corner circle, aimed straight at the center at a fixed speed
        /// of 1.5.
        /// </summary>
        void LoadPElect ()
        {
            ProtoElectron p = new ProtoElectron ( Game . GraphicsDevice , random . Next () ) ;

            float angle = random . Next ( 0 , 628 ) / 100.0f ;
            Vector2 Middle = new Vector2 ( view . Width / 2 , view . Height / 2 ) ;
            p . Position . X = ( float ) (Math . Cos ( angle ) * Math . Sqrt ( Math . Pow ( view . Width / 2 , 2 ) + Math . Pow ( view . Height / 2 , 2 ) )) ;
            p . Position . Y = ( float ) (Math . Sin ( angle ) * Math . Sqrt ( Math . Pow ( view . Width / 2 , 2 ) + Math . Pow ( view . Height / 2 , 2 ) )) ;
            p . Position += Middle ;

            Vector2 constructVelocity = Middle - p . Position ;
            constructVelocity = OddsNEnds . NormalizeWithoutNA ( constructVelocity ) ;
            p . Velocity = constructVelocity * 1.5f ;

            PElects . Add ( p ) ;

            // Show Forms
            if ( !frmProtoShowed )
            {
                frmProtoShowed = true ;
                if ( Animations . Difficulty != Difficulty . Hard )
                    frmProto . Show () ;
            }
        }
        /// <summary>
        /// Spawns a time stopper as LoadNeuron does, but always at full MaxVeloc.
        /// </summary>
        void LoadTimeStopper ()
        {
            NeuronTimeStopper tStop = new NeuronTimeStopper ( Game . GraphicsDevice , random . Next () ) ;

            float angle = random . Next ( 0 , 628 ) / 100.0f ;
            Vector2 Middle = new Vector2 ( view . Width / 2 , view . Height / 2 ) ;
            tStop . Position . X = ( float ) (Math . Cos ( angle ) * Math . Sqrt ( Math . Pow ( view . Width / 2 , 2 ) + Math . Pow ( view . Height / 2 , 2 ) )) ;
            tStop . Position . Y = ( float ) (Math . Sin ( angle ) * Math . Sqrt ( Math . Pow ( view . Width / 2 , 2 ) + Math . Pow ( view . Height / 2 , 2 ) )) ;
            tStop . Position += Middle ;

            Vector2 constructVelocity = Middle - tStop . Position ;
            constructVelocity = OddsNEnds . NormalizeWithoutNA ( constructVelocity ) ;
            constructVelocity += new Vector2 ( random . Next ( -70 , 70 ) / 100f , random . Next ( -70 , 70 ) / 100f ) ;
            constructVelocity = OddsNEnds . NormalizeWithoutNA ( constructVelocity ) ;
            tStop . Velocity = constructVelocity * tStop . MaxVeloc ;

            TimeStoppers . Add ( tStop ) ;

            // Show Forms
            if ( !frmTimeStopperShowed )
            {
                frmTimeStopperShowed = true ;
                if ( Animations . Difficulty != Difficulty . Hard )
                    frmTimeStopper . Show () ;
            }
        }

        /// <summary>
        /// Restores a fresh stage after game over. CurrentSubLevel must be reset before
        /// ElectroStrength, or the setter would floor 0 at the old sublevel's start. Health goes
        /// through its setter, and since the value rises, neither a flash nor game over follows.
        /// </summary>
        void LoadAll ()
        {
            Neurons . Clear () ;
            youStrings . Clear () ;
            Goobers . Clear () ;
            PElects . Clear () ;
            TimeStoppers . Clear () ;
            CurrentSubLevel = 0 ;
            ElectroStrength = 0 ;
            You . Position = new Vector2 ( view . TitleSafeArea . X + view . TitleSafeArea . Width / 2 , view . TitleSafeArea . Y + view . TitleSafeArea . Height / 2 ) ;
            You . Velocity = Vector2 . Zero ;
            Health = MaxHealth ;
        }

        /// <summary>
        /// Builds the tutorial and game-over messages. Each gets a close trigger placed at the
        /// bottom-right corner inside its border, and each shares Animations.Messages_OnClose.
        /// </summary>
        void LoadForm ()
        {

            // Forms
            frmNeuro = new AmoebaForm ( Game . GraphicsDevice , "Collect these atoms by running an electron rope from them to the center mass." , new Vector2 ( view . TitleSafeArea . Width / 2 , 100 ) , true , MessageFont ) ;
            // The tutorial messages show the A button image and close on A or Enter.
            frmNeuro . AddTrigger ( true , Animations . ButtonA , new Vector2 ( frmNeuro . Size . X - frmNeuro . boarderWidth - Animations . ButtonA . Width , frmNeuro . Size . Y - frmNeuro . boarderWidth - Animations . ButtonA . Height ) , Animations . Messages_Trigger_Close , Buttons . A , Keys . Enter ) ;
            frmNeuro . OnClose += Animations . Messages_OnClose ;

            frmProto = new AmoebaForm ( Game . GraphicsDevice , "Ionic atoms have a charge. They will constantly repel you. Don't get too close or you'll lose control. It is also impossible to string electrons to them." , new Vector2 ( view . TitleSafeArea . Width / 2 , 100 ) , true , MessageFont ) ;
            frmProto . AddTrigger ( true , Animations . ButtonA , new Vector2 ( frmProto . Size . X - frmProto . boarderWidth - Animations . ButtonA . Width , frmProto . Size . Y - frmProto . boarderWidth - Animations . ButtonA . Height ) , Animations . Messages_Trigger_Close , Buttons . A , Keys . Enter ) ;
            frmProto . OnClose += Animations . Messages_OnClose ;

            frmGoober = new AmoebaForm ( Game . GraphicsDevice , "The pink goobers will attach to the center and consume some atomic mass. String them to a moving atom and watch them get taken away." , new Vector2 ( view . TitleSafeArea . Width / 2 , 100 ) , true , MessageFont ) ;
            frmGoober . AddTrigger ( true , Animations . ButtonA , new Vector2 ( frmGoober . Size . X - frmGoober . boarderWidth - Animations . ButtonA . Width , frmGoober . Size . Y - frmGoober . boarderWidth - Animations . ButtonA . Height ) , Animations . Messages_Trigger_Close , Buttons . A , Keys . Enter ) ;
            frmGoober . OnClose += Animations . Messages_OnClose ;

            frmWalls = new AmoebaForm ( Game . GraphicsDevice , "It is simple. Walls hurt so stay away. If you hit the wall too many times you lose." , new Vector2 ( view . TitleSafeArea . Width / 2 , 100 ) , true , MessageFont ) ;
            frmWalls . AddTrigger ( true , Animations . ButtonA , new Vector2 ( frmWalls . Size . X - frmWalls . boarderWidth - Animations . ButtonA . Width , frmWalls . Size . Y - frmWalls . boarderWidth - Animations . ButtonA . Height ) , Animations . Messages_Trigger_Close , Buttons . A , Keys . Enter ) ;
            frmWalls . OnClose += Animations . Messages_OnClose ;

            frmTimeStopper = new AmoebaForm ( Game . GraphicsDevice , "Time stoppers are back. String them to the center to stop time and allow you to string everything up." , new Vector2 ( view . TitleSafeArea . Width / 2 , 100 ) , true , MessageFont ) ;
            frmTimeStopper . AddTrigger ( true , Animations . ButtonA , new Vector2 ( frmTimeStopper . Size . X - frmTimeStopper . boarderWidth - Animations . ButtonA . Width , frmTimeStopper . Size . Y - frmTimeStopper . boarderWidth - Animations . ButtonA . Height ) , Animations . Messages_Trigger_Close , Buttons . A , Keys . Enter ) ;
            frmTimeStopper . OnClose += Animations . Messages_OnClose ;

            frmGrowth = new AmoebaForm ( Game . GraphicsDevice , "The center mass is growing. Once you reach a new energy level you cannot be pushed back to the previous one." , new Vector2 ( view . TitleSafeArea . Width / 2 , 100 ) , true , MessageFont ) ;
            frmGrowth . AddTrigger ( true , Animations . ButtonA , new Vector2 ( frmGrowth . Size . X - frmGrowth . boarderWidth - Animations . ButtonA . Width , frmGrowth . Size . Y - frmGrowth . boarderWidth - Animations . ButtonA . Height ) , Animations . Messages_Trigger_Close , Buttons . A , Keys . Enter ) ;
            frmGrowth . OnClose += Animations . Messages_OnClose ;

            frmBlinking = new AmoebaForm ( Game . GraphicsDevice , "Your health is running low. Notice that your flashing to black. The faster the flashes, the lower you are on health. Stay away from those walls!" , new Vector2 ( view . TitleSafeArea . Width / 2 , 100 ) , true , MessageFont ) ;
            frmBlinking . AddTrigger ( true , Animations . ButtonA , new Vector2 ( frmBlinking . Size . X - frmBlinking . boarderWidth - Animations . ButtonA . Width , frmBlinking . Size . Y - frmBlinking . boarderWidth - Animations . ButtonA . Height ) , Animations . Messages_Trigger_Close , Buttons . A , Keys . Enter ) ;
            frmBlinking . OnClose += Animations . Messages_OnClose ;

            frmGameOver = new AmoebaForm ( Game . GraphicsDevice , "Your microorganism has his the wall too many times and has been destroyed. Press Start to try again." , new Vector2 ( view . TitleSafeArea . Width / 2 , 100 ) , true , MessageFont ) ;
            // The game-over message has no button image and closes on Start or Enter, the same
            // keys Update uses to restart.
            frmGameOver . AddTrigger ( false , null , new Vector2 ( frmGameOver . Size . X - frmGameOver . boarderWidth - Animations . ButtonA . Width , frmGameOver . Size . Y - frmGameOver . boarderWidth - Animations . ButtonA . Height ) , Animations . Messages_Trigger_Close , Buttons . Start , Keys . Enter ) ;
            frmGameOver . OnClose += Animations . Messages_OnClose ;
        }

        /// <summary>
        /// Per-frame logic, skipped entirely while the system guide is open. Outside loading it
        /// runs the simulation when playing, then the forms, then input for the current state.
        /// During loading it waits for Start or Enter once the loader has finished.
        /// </summary>
        public override void Update ( GameTime gameTime )
        {
            if ( !Guide . IsVisible )
            {
                GamePadState gs = GamePad . GetState ( Animations . playerIndex ) ;
                KeyboardState KB = Keyboard . GetState () ;

                if ( Animations . gameMenu != GameMenu . Loading )
                {

                    // Play Song
                    if ( MediaPlayer . State == MediaState . Stopped && !IsPlayingSong && gameTime . TotalRealTime . TotalMilliseconds > StartTime )
                    {
                        // Records when the song started. IsPlayingSong prevents a second Play call
                        // in the frames before the media player reports Playing.
                        StartTime = ( int ) gameTime . TotalGameTime . TotalMilliseconds ;
                        IsPlayingSong = true ;
                        MediaPlayer . Play ( NeuroSong ) ;
                    }
                    else if ( MediaPlayer . State == MediaState . Playing )
                        IsPlayingSong = false ;

                    // Completion is checked before the simulation, on every update outside
                    // loading. EndLoading also hides the story text if the loading screen is shown
                    // again.
                    if ( CurrentSubLevel == SubLevels )
                    {
                        if ( stageCompleteHandler != null )
                        {
                            EndLoading = true ;
                            stageCompleteHandler ( player ) ;
                        }
                    }

                    // When Animations.Controller is set and the pad is disconnected, play pauses
                    // every frame. Resuming needs a connected pad, so play stays paused until the
                    // pad is back.
                    if ( Animations . Controller && !gs . IsConnected )
                    {
                        Animations . gameMenu = GameMenu . Paused ;
                        isPaused = true ;
                    }

                    if ( Animations . gameMenu == GameMenu . Playing )
                    {
                        // Decrement the Hint Message
                        --HintFrames ;

                        // In Game Functions
                        #region While Lesson is Occuring

                        #region Neuron Functions

                        for ( int i = 0 ; i < Neurons . Count ; ++i )
                        {
                            // Check if you and neuron intersect
                            if ( !Neurons [i] . strung && !IsStringing && You . Rect . Intersects ( Neurons [i] . Rect ) && OddsNEnds . IsColiidingPerPixel ( You . Texture , You . Rect , You . Rotation , Neurons [i] . Texture , Neurons [i] . Rect , Neurons [i] . Rotation ) )
                            {
                                // Set IsStringing
                                IsStringing = true ;

                                // Create the new String
                                NeuronString neuronStr = new NeuronString ( Game . GraphicsDevice , view . Width , view . Height , Vector2 . Zero , You . FillColor , Neurons [i] ) ;
                                // The first point anchors the string at the atom, which stops in
                                // place. Each frame then appends the player's position until the
                                // string is attached.
                                neuronStr . AddPoint ( Neurons [i] . Position ) ;
                                youStrings . Add ( neuronStr ) ;

                                Neurons [i] . strung = true ;
                                Neurons [i] . Velocity = Vector2 . Zero ;
                            }

                            // Check if you can string to a moving Goober
                            else if ( !Neurons [i] . strung && IsStringing && youStrings . Count > 0 &&
                                youStrings [youStrings . Count - 1] . neuron . GetType () == typeof ( Goober ) &&
                                You . Rect . Intersects ( Neurons [i] . Rect ) &&
                                OddsNEnds . IsColiidingPerPixel ( You . Texture , You . Rect , You . Rotation , Neurons [i] . Texture , Neurons [i] . Rect , Neurons [i] . Rotation ) )
                            {
                                // Joins a free atom to a string that started at a goober. The
                                // string ends at the atom, starts pulling and takes the atom's
                                // velocity, so the goober is carried along.
                                Neurons [i] . strung = true ;
                                youStrings [youStrings . Count - 1] . AddPoint ( Neurons [i] . Position ) ;
                                youStrings [youStrings . Count - 1] . Pulling = true ;

                                youStrings [youStrings . Count - 1] . Velocity = Neurons [i] . Velocity ;
                                IsStringing = false ;
                            }

                            // An atom whose own Update returns true is removed and adds 1
                            // strength. The --i keeps the loop on the element that shifted into
                            // this slot.
                            if ( Neurons [i] . Update ( TimeStopping ) )
                            {
                                Neurons . Remove ( Neurons [i] ) ;
                                --i ;

                                ElectroStrength += 1 ;
                            }
                            else
                            {
                                // Atoms farther from the middle than the corner radius are dropped
                                // without any change to strength.
                                if ( ( Neurons [i] . Position - new Vector2 ( view . Width / 2 , view . Height / 2 ) ) . Length () > (Math . Sqrt ( Math . Pow ( view . Width / 2 , 2 ) + Math . Pow ( view . Height / 2 , 2 ) )) )
                                {
                                    Neurons . Remove ( Neurons [i] ) ;
                                    --i ;
                                }
                            }
                        }

                        // No atom spawns while time is stopped.
                        if ( random . Next ( 0 , NeuronChance ) == 0 && !TimeStopping )
                            LoadNeuron () ;

                        #endregion

                        #region Goober Functions

                        // A goober can start a string only when it is neither absorbing nor
                        // already strung. Unlike atoms, a goober cannot be joined onto an existing
                        // string.
                        for ( int i = 0 ; i < Goobers . Count ; ++i )
                        {
                            // Check if you and goober intersect
                            if ( !Goobers [i] . Absorbing && !Goobers [i] . strung && !IsStringing && You . Rect . Intersects ( Goobers [i] . Rect ) && OddsNEnds . IsColiidingPerPixel ( You . Texture , You . Rect , You . Rotation , Goobers [i] . Texture , Goobers [i] . Rect , Goobers [i] . Rotation ) )
                            {
                                // Set IsStringing
                                IsStringing = true ;

                                // Create the new String
                                NeuronString neuronStr = new NeuronString ( Game . GraphicsDevice , view . Width , view . Height , Vector2 . Zero , You . FillColor , Goobers [i] ) ;
                                neuronStr . AddPoint ( Goobers [i] . Position ) ;
                                youStrings . Add ( neuronStr ) ;

                                Goobers [i] . strung = true ;
                                Goobers [i] . Velocity = Vector2 . Zero ;
                            }

                            // Check how or if it moves
                            if ( Goobers [i] . Update ( TimeStopping ) )
                            {
                                // A goober whose own Update returns true costs 2 strength, though
                                // the setter's floor keeps the current sublevel.
                                Goobers . Remove ( Goobers [i] ) ;
                                --i ;
                                ElectroStrength -= 2 ;
                            }
                            else if ( !Goobers [i] . strung && ( Goobers [i] . Position - new Vector2 ( view . Width / 2 , view . Height / 2 ) ) . Length () > ( Math . Sqrt ( Math . Pow ( view . Width / 2 , 2 ) + Math . Pow ( view . Height / 2 , 2 ) ) ) )
                            {
                                // A free goober leaving the circle is removed. When it is the
                                // target of the last string and IsStringing is set, that string is
                                // dropped as well.
                                Goober removedGoober = Goobers [i] ;
                                Goobers . Remove ( Goobers [i] ) ;
                                --i ;
                                if ( youStrings . Count > 0 && youStrings [youStrings . Count - 1] . neuron == removedGoober && IsStringing )
                                {
                                    IsStringing = false ;
                                    youStrings . Remove ( youStrings [youStrings . Count - 1] ) ;
                                }
                            }
                            else
                            {
                                // Check if a goober comes in contact
                                if ( ( !Goobers [i] . strung || Goobers [i] . Centered ) && Center . Rect . Intersects ( Goobers [i] . Rect ) && OddsNEnds . IsColiidingPerPixel ( Goobers [i] . Texture , Goobers [i] . Rect , Goobers [i] . Rotation , Center . Texture , Center . Rect , Center . Rotation ) )
                                {
                                    // A goober touching the center while free, or after its string
                                    // delivered it (Centered), starts absorbing. Its velocity is
                                    // cut to unit length and its acceleration constant set to
                                    // zero.
                                    Goobers [i] . Absorbing = true ;
                                    Goobers [i] . Velocity = OddsNEnds . NormalizeWithoutNA ( Goobers [i] . Velocity ) ;
                                    Goobers [i] . AccelConstant = 0 ;
                                }
                            }
                        }

                        // Spawn odds shrink as goobers accumulate. On Normal they are 1 in 360
                        // with none, 1 in 720 with one and 1 in 1080 with two; at most three
                        // exist, and only above sublevel 1.
                        if ( random . Next ( 0 , GooberChance * ( Goobers . Count + 1 ) ) == 0 && Goobers . Count < 3 && CurrentSubLevel > 1 && !TimeStopping )
                            LoadGoober () ;

                        #endregion

                        #region Center Functions

                        // The center mass receives the current and total sublevels and the
                        // time-stop flag.
                        Center . Update ( CurrentSubLevel , this . SubLevels , TimeStopping ) ;

                        // Remove improper strings
                        if ( youStrings . Count > 0 && youStrings [youStrings . Count - 1] . neuron == null )
                        {
                            // A last string whose target is null is discarded, together with the
                            // stringing state.
                            youStrings . Remove ( youStrings [youStrings . Count - 1] ) ;
                            IsStringing = false ;
                        }
                        // Keeps IsStringing consistent once every string has been removed.
                        if ( IsStringing && youStrings . Count == 0 )
                            IsStringing = false ;

                        // Update points or check if attached to center
                        for ( int i = 0 ; i < youStrings . Count ; ++i )
                        {
                            // Touching the center attaches a string: the center becomes its last
                            // point and it starts pulling. A goober is marked Centered, so the
                            // goober loop lets it absorb while strung. Unlike the other checks,
                            // this test is per-pixel only, without the rectangle pre-check.
                            if ( !youStrings [i] . Pulling && OddsNEnds . IsColiidingPerPixel ( You . Texture , You . Rect , You . Rotation , Center . Texture , Center . Rect , Center . Rotation ) )
                            {
                                if ( youStrings [i] . neuron . GetType () == typeof ( Goober ) )
                                    ( ( Goober ) youStrings [i] . neuron ) . Centered = true ;
                                youStrings [i] . AddPoint ( Center . Position ) ;
                                IsStringing = false ;
                                youStrings [i] . Pulling = true ;
                            }
                            else
                            {
                                if ( !youStrings [i] . Pulling )
                                {
                                    // Until attached, a string grows by one point per frame at the
                                    // player's position, tracing the path drawn.
                                    youStrings [i] . AddPoint ( You . Position ) ;
                                }
                            }

                            if ( youStrings [i] != null )
                                youStrings [i] . Update ( TimeStopping ) ;

                            // Check if neuron is consumed
                            if ( youStrings [i] . neuron . GetType () == typeof ( Neuron ) && Center . Rect . Intersects ( ( ( Neuron ) youStrings [i] . neuron ) . Rect ) && OddsNEnds . IsColiidingPerPixel ( Center . Texture , Center . Rect , Center . Rotation , ( ( Neuron ) youStrings [i] . neuron ) . Texture , ( ( Neuron ) youStrings [i] . neuron ) . Rect , youStrings [i] . neuron . Rotation ) )
                            {
                                ( ( Neuron ) youStrings [i] . neuron ) . Absorbing = true ;
                                // Once the atom is absorbing, its string is removed. The strength
                                // is counted in the atom loop, which adds 1 when an atom's Update
                                // returns true.
                                youStrings . Remove ( youStrings [i] ) ;
                                --i ;
                            }

                            // Check if Time Stopper consumer is consumed
                            else if ( youStrings [i] . neuron . GetType () == typeof ( NeuronTimeStopper ) && Center . Rect . Intersects ( ( ( NeuronTimeStopper ) youStrings [i] . neuron ) . Rect ) && OddsNEnds . IsColiidingPerPixel ( Center . Texture , Center . Rect , Center . Rotation , ( ( NeuronTimeStopper ) youStrings [i] . neuron ) . Texture , ( ( NeuronTimeStopper ) youStrings [i] . neuron ) . Rect , youStrings [i] . neuron . Rotation ) )
                            {
                                ( ( NeuronTimeStopper ) youStrings [i] . neuron ) . Absorbing = true ;
                                // Same for time stoppers; the time stop itself begins in the
                                // time-stopper loop, when that stopper's Update returns true.
                                youStrings . Remove ( youStrings [i] ) ;
                                --i ;
                            }

                            // Check if you snap out of the center too far to grab electrons
                            else if ( youStrings [i] . Points . Count > 2500 )
                            {
                                // After more than 2500 points the string is given up and its
                                // target sent back toward the center. Non-goobers get the same
                                // random offset and speed rule as a new atom; a goober aims
                                // straight at the center at its MaxVeloc.
                                Vector2 construct = Center . Position - youStrings [i] . neuron . Position ;
                                construct = OddsNEnds . NormalizeWithoutNA ( construct ) ;
                                if ( youStrings [i] . neuron . GetType () != typeof ( Goober ) )
                                {
                                    construct += new Vector2 ( random . Next ( -70 , 70 ) / 100f , random . Next ( -70 , 70 ) / 100f ) ;
                                    construct = OddsNEnds . NormalizeWithoutNA ( construct ) ;
                                    if ( CurrentSubLevel < 1 )
                                        youStrings [i] . neuron . Velocity = construct * youStrings [i] . neuron . MaxVeloc * (2.0f / 3.0f) ;
                                    else
                                        youStrings [i] . neuron . Velocity = construct * youStrings [i] . neuron . MaxVeloc ;
                                }
                                else
                                    youStrings [i] . neuron . Velocity = construct * youStrings [i] . neuron . MaxVeloc ;

                                // Clearing strung lets the player catch the object again.
                                youStrings [i] . neuron . strung = false ;
                                youStrings . Remove ( youStrings [i] ) ;
                                --i ;
                            }
                        }

                        #endregion

                        #region ProtoElectron Functions

                        for ( int i = 0 ; i < PElects . Count ; ++i )
                        {
                            // Each ionic atom pushes the player directly away from it by a fixed
                            // 2.5, whatever the distance: at 100 or at 10 pixels apart the added
                            // vector has length 2.5.
                            You . MagneticVelocity += ( You . Position - PElects [i] . Position ) * ( 2.5f / ( You . Position - PElects [i] . Position ) . Length () ) ;

                            // An ionic atom whose Update returns true costs 2 strength, floored at
                            // the current sublevel.
                            if ( PElects [i] . Update ( TimeStopping ) )
                            {
                                PElects . Remove ( PElects [i] ) ;
                                --i ;
                                ElectroStrength -= 2 ;
                            }
                            else if ( ( PElects [i] . Position - new Vector2 ( view . Width / 2 , view . Height / 2 ) ) . Length () > (Math . Sqrt ( Math . Pow ( view . Width / 2 , 2 ) + Math . Pow ( view . Height / 2 , 2 ) )) )
                            {
                                PElects . Remove ( PElects [i] ) ;
                                --i ;
                            }
                        }

                        // Ionic atoms spawn only above sublevel 3, with at most three at once.
                        if ( random . Next ( 0 , PElectChance ) == 0 && PElects . Count < 3 && CurrentSubLevel > 3 && !TimeStopping )
                            LoadPElect () ;

                        #endregion

                        #region TimeStopper Functions

                        // Update generated time stoppers
                        for ( int i = 0 ; i < this . TimeStoppers . Count ; ++i )
                        {
                            // Check if you and time stopper intersect
                            if ( !TimeStoppers [i] . strung && !IsStringing && You . Rect . Intersects ( TimeStoppers [i] . Rect ) && OddsNEnds . IsColiidingPerPixel ( You . Texture , You . Rect , You . Rotation , TimeStoppers [i] . Texture , TimeStoppers [i] . Rect , TimeStoppers [i] . Rotation ) )
                            {
                                // Set IsStringing
                                IsStringing = true ;

                                // Create the new String
                                NeuronString neuronStr = new NeuronString ( Game . GraphicsDevice , view . Width , view . Height , Vector2 . Zero , You . FillColor , TimeStoppers [i] ) ;
                                // Starts a string exactly as for atoms: anchored at the stopper,
                                // which stops moving.
                                neuronStr . AddPoint ( TimeStoppers [i] . Position ) ;
                                youStrings . Add ( neuronStr ) ;

                                TimeStoppers [i] . strung = true ;
                                TimeStoppers [i] . Velocity = Vector2 . Zero ;
                            }

                            // Check if you can string to a moving Goober
                            else if ( !TimeStoppers [i] . strung && IsStringing && youStrings . Count > 0 &&
                                youStrings [youStrings . Count - 1] . neuron . GetType () == typeof ( Goober ) &&
                                You . Rect . Intersects ( TimeStoppers [i] . Rect ) &&
                                OddsNEnds . IsColiidingPerPixel ( You . Texture , You . Rect , You . Rotation , TimeStoppers [i] . Texture , TimeStoppers [i] . Rect , TimeStoppers [i] . Rotation ) )
                            {
                                // Mirrors the atom case: a time stopper can also end a string that
                                // started at a goober.
                                TimeStoppers [i] . strung = true ;
                                youStrings [youStrings . Count - 1] . AddPoint ( TimeStoppers [i] . Position ) ;
                                youStrings [youStrings . Count - 1] . Pulling = true ;

                                youStrings [youStrings . Count - 1] . Velocity = TimeStoppers [i] . Velocity ;
                                IsStringing = false ;
                            }

                            // When a time stopper's Update returns true it is removed, and a time
                            // stop starts from frame 0; a stop already running is restarted.
                            if ( TimeStoppers [i] . Update ( TimeStopping ) )
                            {
                                TimeStoppers . Remove ( TimeStoppers [i] ) ;
                                --i ;

                                TimeStopping = true ;
                                TimeStoppingFrame = 0 ;
                            }
                            else
                            {
                                if ( ( TimeStoppers [i] . Position - new Vector2 ( view . Width / 2 , view . Height / 2 ) ) . Length () > (Math . Sqrt ( Math . Pow ( view . Width / 2 , 2 ) + Math . Pow ( view . Height / 2 , 2 ) )) )
                                {
                                    TimeStoppers . Remove ( TimeStoppers [i] ) ;
                                    --i ;
                                }
                            }
                        }

                        // Time stoppers spawn only above sublevel 2 and, unlike goobers and ionic
                        // atoms, have no count limit.
                        if ( random . Next ( 0 , TimeStopperChance ) == 0 && CurrentSubLevel > 2 && !TimeStopping )
                            LoadTimeStopper () ;

                        // Update time stopping
                        if ( TimeStopping )
                        {
                            ++TimeStoppingFrame ;
                            // The counter passes 180 after 181 frames, and then time runs again.
                            if ( TimeStoppingFrame > MaxTimeFrame )
                            {
                                TimeStoppingFrame = 0 ;
                                TimeStopping = false ;
                            }
                        }

                        #endregion

                        // Update HUD
                        ROYGBIV . Update ( ElectroStrength ) ;
                        // Input is read later in this method, so the player moves using the
                        // acceleration set in the previous update.
                        You . Update () ;

                        // Check for boundaries
                        if ( You . Position . X < view . TitleSafeArea . X + boundaryAddition )
                        {
                            // A wall hit puts the player back inside by half its texture width
                            // plus 1, and costs 1 health for each frame of contact.
                            You . Position . X = view . TitleSafeArea . X + 1 + You . Texture . Width / 2 + boundaryAddition ;
                            // X velocity is reversed and doubled when below 1.0, that is, moving
                            // left or only slowly right; for example -3 becomes 6.
                            if ( You . Velocity . X < 1.0f )
                                You . Velocity = new Vector2 ( You . Velocity . X * -2 , You . Velocity . Y ) ;
                            Health -= 1 ;
                        }
                        else if ( You . Position . X > view . TitleSafeArea . X + view . TitleSafeArea . Width - boundaryAddition )
                        {
                            You . Position . X = view . TitleSafeArea . X + view . TitleSafeArea . Width - 1 - You . Texture . Width / 2 - boundaryAddition ;
                            if ( You . Velocity . X > 1.0f )
                                You . Velocity = new Vector2 ( You . Velocity . X * -2 , You . Velocity . Y ) ;
                            Health -= 1 ;
                        }

                        if ( You . Position . Y < view . TitleSafeArea . Y + boundaryAddition )
                        {
                            // The top and bottom walls mirror the left and right ones on the Y
                            // axis.
                            You . Position . Y = view . TitleSafeArea . Y + 1 + You . Texture . Width / 2 + boundaryAddition ;
                            if ( You . Velocity . Y < 1.0f )
                                You . Velocity = new Vector2 ( You . Velocity . X , You . Velocity . Y * -2 ) ;
                            Health -= 1 ;
                        }
                        else if ( You . Position . Y > view . TitleSafeArea . Y + view . TitleSafeArea . Height - boundaryAddition )
                        {
                            You . Position . Y = view . TitleSafeArea . Y + view . TitleSafeArea . Height - 1 - You . Texture . Width / 2 - boundaryAddition ;
                            if ( You . Velocity . Y > 1.0f )
                                You . Velocity = new Vector2 ( You . Velocity . X , You . Velocity . Y * -2 ) ;
                            Health -= 1 ;
                        }

                        // Continue flashing
                        if ( FlashingRed )
                            FlashFrame += 1.0f ;
                        // The red flash ends 30 frames after the last damage. Draw also adds to
                        // FlashFrame at low health, so the flash can end sooner.
                        if ( FlashFrame > 30.0f )
                        {
                            FlashingRed = false ;
                            FlashFrame = 0 ;
                        }

                        #endregion
                    }

                    // Update Forms
                    frmNeuro . Update ( gs , KB ) ;
                    frmGoober . Update ( gs , KB ) ;
                    frmProto . Update ( gs , KB ) ;
                    frmWalls . Update ( gs , KB ) ;
                    frmTimeStopper . Update ( gs , KB ) ;
                    frmBlinking . Update ( gs , KB ) ;
                    frmGrowth . Update ( gs , KB ) ;
                    frmGameOver . Update ( gs , KB ) ;

                    // In Game Controls
                    #region While Lesson

                    if ( Animations . gameMenu == GameMenu . Playing )
                    {
                        if ( gs . IsConnected )
                        {
                            // Normalizing means any tilt gives full acceleration in its direction.
                            // Y is negated because the stick reports up as positive, while screen
                            // Y grows downward.
                            Vector2 direction = OddsNEnds . NormalizeWithoutNA ( gs . ThumbSticks . Left ) ;
                            You . Acceleration = new Vector2 ( direction . X * You . AccelConstant , -direction . Y * You . AccelConstant ) ;
                        }
                        else
                        {
                            // Without a connected pad the arrow keys steer; with opposite keys
                            // held, the later check wins (Right over Left, Down over Up).
                            // Normalizing gives diagonals the same magnitude as single keys before
                            // scaling by AccelConstant.
                            You . Acceleration = new Vector2 ( ) ;
                            if ( KB . IsKeyDown ( Keys . Left ) )
                                You . Acceleration . X = -1.0f ;
                            if ( KB . IsKeyDown ( Keys . Right ) )
                                You . Acceleration . X = 1.0f ;
                            if ( KB . IsKeyDown ( Keys . Up ) )
                                You . Acceleration . Y = -1.0f ;
                            if ( KB . IsKeyDown ( Keys . Down ) )
                                You . Acceleration . Y = 1.0f ;
                            You . Acceleration = OddsNEnds . NormalizeWithoutNA ( You . Acceleration ) ;
                            You . Acceleration *= You . AccelConstant ;
                        }

                        // Check if you just hit its limits
                        if ( FlashingRed && FlashFrame == 1.0f )
                        {
                            // FlashFrame is exactly 1.0 only in an update where damage was taken,
                            // since the setter reset it and this update added 1. Vibration runs in
                            // those frames and is turned off in every other playing frame.
                            if ( !frmWallsShowed )
                            {
                                frmWallsShowed = true ;
                                if ( Animations . Difficulty != Difficulty . Hard )
                                    frmWalls . Show () ;
                            }
                            // Set controller 0 to vibrating
                            GamePad . SetVibration ( Animations . playerIndex , 1.0f , 1.0f ) ;
                        }
                        else
                        {
                            GamePad . SetVibration ( Animations . playerIndex , 0.0f , 0.0f ) ;
                        }

                        // Bring up pause menu
                        if ( gs . IsButtonDown ( Buttons . Start ) && PrevGS . IsButtonUp ( Buttons . Start ) )
                        {
                            // The pause opens only when Start first goes down; PrevGS holds the
                            // state from the previous update.
                            Animations . gameMenu = GameMenu . Paused ;
                            isPaused = true ;
                        }
                    }

                    else if ( Animations . gameMenu == GameMenu . Paused )
                    {
                        // Check if paused
                        if ( isPaused )
                        {
                            // Check if connected
                            if ( gs . IsConnected )
                            {

                                // Continue
                                if ( gs . IsButtonDown ( Buttons . Start ) && PrevGS . IsButtonUp ( Buttons . Start ) )
                                {
                                    // Resume and exit are read only from a connected pad; the
                                    // keyboard has no way out of pause here.
                                    isPaused = false ;
                                    Animations . gameMenu = GameMenu . Playing ;
                                }

                                // Leave Lesson
                                else if ( gs . IsButtonDown ( Buttons . Back ) && PrevGS . IsButtonUp ( Buttons . Back ) )
                                {
                                    // Exits to the main menu through the event; nothing happens if
                                    // there is no subscriber.
                                    if ( mainMenuHandler != null )
                                        mainMenuHandler ( player ) ;
                                }
                            }
                        }
                    }
                    else if ( Animations . gameMenu == GameMenu . GameOver )
                    {
                        // Check if connected
                        if ( gs . IsConnected )
                        {
                            // Restart
                            if ( gs . IsButtonDown ( Buttons . Start ) )
                            {
                                // Restart checks Start while held rather than its first press.
                                // LoadAll resets the stage before play resumes.
                                LoadAll () ;
                                Animations . gameMenu = GameMenu . Playing ;
                            }
                        }
                        else
                        {
                            // Restart
                            if ( KB . IsKeyDown ( Keys . Enter ) )
                            {
                                LoadAll () ;
                                Animations . gameMenu = GameMenu . Playing ;
                            }
                        }
                    }
                    #endregion

                    // Stored after all input handling, so the next update can detect new presses.
                    PrevGS = gs ;
                }
                else
                {
                    // Show loading screen
                    loadScreen . Update () ;
                    if ( !Loading )
                    {
                        // Check if connected
                        if ( gs . IsConnected )
                        {
                            // Start playing
                            if ( gs . IsButtonDown ( Buttons . Start ) )
                            {
                                // Saving this state makes the Start press that began play count as
                                // already held next update, so it does not also open the pause
                                // menu.
                                PrevGS = gs ;
                                Animations . gameMenu = GameMenu . Playing ;

                                // Start!!
                                StartTime = 1 ;

                                if ( !IsPlayingSong )
                                {
                                    IsPlayingSong = true ;
                                    MediaPlayer . Play ( NeuroSong ) ;
                                }
                            }
                        }
                        else
                        {
                            // Start playing
                            if ( KB . IsKeyDown ( Keys . Enter ) )
                            {
                                Animations . gameMenu = GameMenu . Playing ;

                                // Start!!
                                StartTime = 1 ;

                                if ( !IsPlayingSong )
                                {
                                    IsPlayingSong = true ;
                                    MediaPlayer . Play ( NeuroSong ) ;
                                }
                            }
                        }
                    }
                }
            }

            base . Update ( gameTime ) ;

        }

        /// <summary>
        /// Draws either the loading screen or the stage in a single sprite batch, where later draws
        /// appear on top. Draw also advances FlashFrame at low health and picks the next hint, so
        /// it changes some frame state.
        /// </summary>
        public override void Draw ( GameTime gameTime )
        {
            Game . GraphicsDevice . Clear ( Color . Black ) ;

            spriteBatch . Begin () ;

            // Stage layers, bottom to top: background, strings, objects, player, center mass,
            // meter, damage overlay, forms, then the pause and hint text.
            if ( Animations . gameMenu != GameMenu . Loading )
            {
                // Draw Background
                bkg . Draw ( spriteBatch ) ;

                // Draw Strings
                for ( int i = 0 ; i < youStrings . Count ; ++i )
                    youStrings [i] . Draw ( spriteBatch ) ;

                // Draw Neurons
                for ( int i = 0 ; i < Neurons . Count ; ++i )
                    Neurons [i] . Draw ( spriteBatch , TimeStopping ) ;

                // Draw Goobers
                for ( int i = 0 ; i < Goobers . Count ; ++i )
                    Goobers [i] . Draw ( spriteBatch , TimeStopping ) ;

                // Draw Protons
                for ( int i = 0 ; i < PElects . Count ; ++i )
                    PElects [i] . Draw ( spriteBatch , TimeStopping ) ;

                // Draw Time Stoppers
                for ( int i = 0 ; i < TimeStoppers . Count ; ++i )
                    TimeStoppers [i] . Draw ( spriteBatch ) ;

                // Draw Generated
                bool Blinking = false ;
                // Below 30% health, FlashFrame advances faster as health drops. At 6 of 30 the
                // ratio is 0.2, so the step is 0.2 * (0.3 / 0.2) = 0.3 per draw.
                if ( ( float ) health / ( float ) MaxHealth < 0.3f )
                    FlashFrame += 0.2f * (0.3f / ( (float) health / (float) MaxHealth )) ;
                // The player blinks while the sine exceeds 0.9 * ratio / 0.3. At ratio 0.2 the
                // threshold is 0.6; at a ratio of 1/3 or more the threshold reaches 1, so blinking
                // cannot happen.
                if ( Math . Sin ( FlashFrame ) > 0.9f * ((float) health / (float) MaxHealth / 0.3f) )
                {
                    Blinking = true ;

                    if ( !frmBlinkingShowed )
                    {
                        frmBlinkingShowed = true ;
                        if ( Animations . Difficulty != Difficulty . Hard )
                            frmBlinking . Show () ;
                    }
                }

                // The player sprite is drawn with the blink state computed just above.
                You . Draw ( spriteBatch , Blinking ) ;

                // Draw CenterMass
                Center . Draw ( spriteBatch , ElectroStrength , MaxElectroStrength , TimeStopping ) ;

                // Draw ROYGBIV for electrons
                ROYGBIV . Draw ( spriteBatch ) ;

                // Draw Border
                if ( FlashingRed )
                {
                    // Overlay alpha is the square of 1 - FlashFrame / 60: about 0.97 at frame 1
                    // and 0.25 at frame 30.
                    spriteBatch . Draw ( FlashTex , new Rectangle ( view . X , view . Y , view . Width , view . Height ) , new Color ( Color . White , ( float ) Math . Pow ( 1.0f - FlashFrame / 60.0f , 2 ) ) ) ;
                }

                // Draw Forms
                frmNeuro . Draw ( spriteBatch ) ;
                frmGoober . Draw ( spriteBatch ) ;
                frmProto . Draw ( spriteBatch ) ;
                frmWalls . Draw ( spriteBatch ) ;
                frmTimeStopper . Draw ( spriteBatch ) ;
                frmBlinking . Draw ( spriteBatch ) ;
                frmGrowth . Draw ( spriteBatch ) ;
                frmGameOver . Draw ( spriteBatch ) ;

                // Draw pause if it is paused
                if ( isPaused )
                {
                    // Pause text is centered on the viewport using its measured size.
                    string message = "Press Start to Continue or Back to Exit to Main Menu" ;
                    spriteBatch . DrawString ( MessageFont , message , new Vector2 ( view . Width / 2 - MessageFont . MeasureString ( message ) . X / 2 , view . Height / 2 - MessageFont . MeasureString ( message ) . Y / 2 ) , Color . White ) ;
                }

                // Draw hint
                if ( HintFrames > 0 )
                {
                    // The hint is centered horizontally, 10 pixels above the bottom of the
                    // title-safe area, and its alpha pulses with the absolute sine of HintFrames /
                    // 12.
                    spriteBatch . DrawString ( MessageFont , Hint , new Vector2 ( view . Width / 2 - MessageFont . MeasureString ( Hint ) . X / 2 , view . TitleSafeArea . Y + view . TitleSafeArea . Height - 10 - MessageFont . MeasureString ( Hint ) . Y ) , new Color ( Color . White , ( float ) Math . Abs ( Math . Sin ( HintFrames / 12.0f ) ) ) ) ;
                }
                // During a time stop the hint is rewritten every frame with the seconds left, for
                // example 6 at frame 0 and 3 at frame 90.
                if ( TimeStopping )
                {
                    HintFrames = HintDuration ;
                    Hint = "Time is stopped for " + ( (MaxTimeFrame - TimeStoppingFrame) / 30.0f ) + " more seconds." ;
                }
                // The later branches choose a new hint only after the previous one has run out,
                // preferring goobers, then time stoppers, then low health.
                if ( SubLevels < 1 )
                {
                    HintFrames = HintDuration ;
                    Hint = "Attach Atoms to the Center Mass." ;
                }
                else if ( HintFrames <= 0 && Goobers . Count > 0 )
                {
                    HintFrames = HintDuration ;
                    Hint = "Attach the Pink Goober to an Atom" ;
                }
                else if ( HintFrames <= 0 && TimeStoppers . Count > 0 )
                {
                    HintFrames = HintDuration ;
                    Hint = "Time Stoppers should be attached to the center." ;
                }
                else if ( HintFrames <= 0 && frmBlinkingShowed )
                {
                    HintFrames = HintDuration ;
                    Hint = "Your health is running low." ;
                }
            }
            else
            {
                // Loading Code
                loadScreen . Draw () ;
                // Until the loader finishes, the text reads "Loading..."; after that it asks for
                // Start, which Update is waiting for.
                if ( Loading )
                {
                    string loadMessage = "Loading..." ;
                    spriteBatch . DrawString ( MessageFont , loadMessage , new Vector2 ( view . Width / 2 - MessageFont . MeasureString ( loadMessage ) . X / 2 , view . Height / 2 - MessageFont . MeasureString ( loadMessage ) . Y / 2 ) , Color . White ) ;
                }
                if ( !Loading )
                {
                    string loadMessage = "Press Start" ;
                    spriteBatch . DrawString ( MessageFont , loadMessage , new Vector2 ( view . Width / 2 - MessageFont . MeasureString ( loadMessage ) . X / 2 , view . Height / 2 - MessageFont . MeasureString ( loadMessage ) . Y / 2 ) , Color . White ) ;
                }

                // The story text is wrapped to the title-safe width and drawn one line at a time;
                // the line spacing is the measured height of the sample string "Ay".
                List<string> Lines = new List<string> () ;
                if ( !EndLoading )
                {
                    // Neuro
                    Lines = AmoebaForm . WordWrap ( MessageFont , "The infected amoeba population is growing. The amoebas, however, do not contain enough brain matter to communicate properly. The only way for an amoeba to increase intelligence, is to increase atomic mass in the nucleus. The virus released a microorganism inside the nucleus to control the flow of atoms. Collect the atoms into the center mass to increase the size and the energy output." , view . TitleSafeArea . Width ) ;
                }
                for ( int i = 0 ; i < Lines . Count ; ++i )
                {
                    spriteBatch . DrawString ( MessageFont , Lines [i] , new Vector2 ( view . TitleSafeArea . X , view . TitleSafeArea . Y + MessageFont . MeasureString ( "Ay" ) . Y * i ) , Color . Cyan ) ;
                }
            }

            // End flushes everything queued since Begin, in call order.
            spriteBatch . End () ;

            // Drawing ends here
            base . Draw ( gameTime ) ;
        }
    }
}
