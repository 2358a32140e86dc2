/*
 * Runs the game's last stage as an XNA drawable component. LoadContent loads the font and loading
 * screen, then starts a worker thread that builds textures, songs, the player's cluster and the
 * menus, and finally clears Loading; Start or Enter then switches Animations.gameMenu to Playing.
 * Each playing frame, Update moves the player's cluster You and the enemy clusters in Others, and
 * settles melee hits, poison shots and colony-wall attacks. It also spawns enemies whose strength
 * follows player.FinalLevel. Photons and particles earned there are spent through two selection
 * forms that write upgrades into the shared Player, and Draw renders the grid, clusters, radar and
 * HUD.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.GamerServices;
using System.Threading;

namespace Amoeba
{
    /// <summary>
    /// State is split between the shared Animations.gameMenu value (Loading, Playing, Paused,
    /// GameOver) and local flags such as isPaused, frmUpgradeShowing and frmColonyShowing. Update
    /// reads all of them to decide which branch handles input, so a new mode needs both set
    /// consistently.
    /// </summary>
    public class FinalStage : DrawableGameComponent
    {
        /// <summary>
        /// Amoeba count given back to the player when Start is pressed on the game-over screen; one
        /// health entry of 50 is created per amoeba at that point.
        /// </summary>
        int StartingYouCount = 50;
        /// <summary>
        /// Update calls LoadOther whenever random.Next(0, NewOtherChance) is 0. Starting at 1 makes
        /// the first playing frame spawn an enemy. LoadOther then raises it to 40, so later spawns
        /// come on about one frame in 40 while fewer than three clusters exist.
        /// </summary>
        int NewOtherChance = 1;
        /// <summary>
        /// A new enemy cluster gets a colony when random.Next(0, OtherBaseChance) is 0 and
        /// FinalLevel is above 0. With 2 that is about half of them. A value of 0 or less turns
        /// colonies off, because the guard in LoadOther checks for it first.
        /// </summary>
        int OtherBaseChance = 2;
        /// <summary>
        /// Recomputed every playing frame from how close enemies are. When true, thumbstick
        /// steering is ignored and the HUD offers Disengage.
        /// </summary>
        bool IsAttacking;
        /// <summary>
        /// Seconds left in the cooldown started by pressing Y. While it is above 0, IsAttacking is
        /// forced false and the HUD shows "Attack (n)".
        /// </summary>
        int AttackingTimeLeft;
        /// <summary>
        /// Whole seconds of game time at the moment Y was pressed, used to count AttackingTimeLeft
        /// down from 4.
        /// </summary>
        int StartAttackTime;
        /// <summary>
        /// True while the thumbstick or left mouse button is steering the player's cluster.
        /// </summary>
        bool ManualMove = false;
        /// <summary>
        /// Toggled by the Y key on the keyboard path; turning it off drops You.PursuingCluster.
        /// </summary>
        bool Aggressive = false;
        /// <summary>
        /// 100×100 white disc built by GenerateRadarCircle and drawn tinted as the radar
        /// background. Stretched to 4×4, it also serves as each radar dot.
        /// </summary>
        Texture2D Radar;
        /// <summary>
        /// Frames a hint stays up. Draw fades it with |sin(HintFrames / 12)|, so 157 frames is
        /// about 13 radians, roughly four pulses.
        /// </summary>
        const int HintDuration = 157;
        /// <summary>
        /// Pixel size of one background grid tile; the 64×64 GridTexture is stretched to this size.
        /// </summary>
        int GridWidth = 128;
        int GridStartingWidth = 128;
        /// <summary>
        /// Feedback line under the upgrade form, set by frmUpgrade_OnClick and cleared when the
        /// form closes.
        /// </summary>
        string FormStatusString = "";
        /// <summary>
        /// Feedback line under the colony form, set by frmColony_OnClick and cleared when the form
        /// closes.
        /// </summary>
        string ColonyStatusString = "";

        /// <summary>
        /// Raised with the Player when Back is pressed in the pause menu, after the amoeba count
        /// and healths have been copied into it.
        /// </summary>
        public delegate void ToMainMenu(Player player);
        public event ToMainMenu MainMenu;
        /// <summary>
        /// Marks the pause menu proper. Opening a form also sets gameMenu to Paused but leaves this
        /// false, so the pause text is drawn only for Start or a disconnected pad.
        /// </summary>
        bool isPaused;
        /// <summary>
        /// Shared progress record. LoadYou reads stats and saved healths from it, the form handlers
        /// spend its currencies, and Update keeps its amoeba counts in step with You.
        /// </summary>
        public Player player;
        /// <summary>
        /// 1×1 white texture, tinted and stretched for the per-amoeba health bars.
        /// </summary>
        Texture2D blankTexture;
        /// <summary>
        /// Text of the hint currently fading on screen, chosen at random in Draw.
        /// </summary>
        string Hint;
        /// <summary>
        /// Counts down once per playing frame in Update; Draw shows Hint while it is positive and
        /// may pick a new one once it is 0 or below.
        /// </summary>
        int HintFrames;

        /// <summary>
        /// Arrow drawn on a ring around the screen centre, pointing toward the player's own colony.
        /// </summary>
        Arrow ArrowBase;

        /// <summary>
        /// The player's cluster. Its amoebas come from Player data in LoadYou and are rebuilt the
        /// same way after a game over.
        /// </summary>
        AmoebaCluster You;
        /// <summary>
        /// Enemy clusters, at most three at a time because LoadOther only adds while Count &lt; 3.
        /// Update removes a cluster when it is far away or empty without a standing wall.
        /// </summary>
        List<AmoebaCluster> Others;

        SpriteBatch spriteBatch;

        Texture2D ButtonA;
        Texture2D ButtonB;
        Texture2D ButtonX;
        Texture2D ButtonY;
        Texture2D CircleIcon;

        SpriteFont MessageFont;

        /// <summary>
        /// Previous pad state, so each button acts once per press, on the frame it goes from up to
        /// down.
        /// </summary>
        GamePadState PrevGP;
        /// <summary>
        /// Previous keyboard state, used the same way for the Y toggle.
        /// </summary>
        KeyboardState PrevKS;

        /// <summary>
        /// 64×64 texture with a faint left column and top row only; tiled, these L shapes form the
        /// grid.
        /// </summary>
        Texture2D GridTexture;

        /// <summary>
        /// "SoftSolid" effect; Draw uses its "Jello" technique with the Fade and Potency parameters
        /// for the grid.
        /// </summary>
        Effect effect;

        /// <summary>
        /// Counts playing frames and is passed to the shader as Fade = Frame / 30, e.g. 1.0 after
        /// 30 frames.
        /// </summary>
        int Frame;

        //Cost statics which can be changed
        const int SpeedCost = 10;
        /// <summary>
        /// Upgrade-form prices in photons; the same constants appear in the form labels built by
        /// LoadForms.
        /// </summary>
        const int DefenseCost = 15;
        const int AttackCost = 20;
        /// <summary>
        /// Each cap is checked before its step is added. It decides whether a purchase goes through
        /// and does not clamp the result.
        /// </summary>
        const int MaxSpeed = 8;
        const int MaxAttack = 10;
        const int MaxDefense = 15;

        /// <summary>
        /// Colony-form prices are in pairs. Circ costs are taken from player.UsableCircles, shown
        /// as particles; Photon costs are taken from player.CondensedLightPhotons.
        /// </summary>
        const int ColonyCircleCost = 10;
        const int AmoebaGeneratorCircCost = 350;
        const int AmoebaGeneratorPhotonCost = 100;
        const int AmoebaCircCost = 50;
        const int AmoebaPhotonCost = 2;
        const int AmoebaMaxHealthCircCost = 500;
        const int AmoebaMaxHealthPhotonCost = 100;
        /// <summary>
        /// RefreshfrmColony stops offering the health upgrade once player.AmoebaHealth equals this
        /// exactly. Each purchase adds 10, so from 50 it takes five purchases.
        /// </summary>
        const int MaxHealth = 100;

        const int RangedAmoebaGeneratorCircCost = 2000;
        const int RangedAmoebaGeneratorPhotonCost = 600;
        const int RangedAmoebaCircCost = 100;
        const int RangedAmoebaPhotonCost = 50;
        const int ReloadAmunitionCircCost = 500;
        const int MaxAmmoUpgradeCircCost = 1500;
        const int MaxAmmoUpgradePhotonCost = 300;
        /// <summary>
        /// The max-ammo upgrade is offered while player.MaxAmmo differs from this and a ranged
        /// generator exists. Each purchase adds 100, starting from 1000 after a restart.
        /// </summary>
        const int MaxMaxAmmo = 15000;

        const int ColonyHealingAuraCircCost = 1600;
        const int ColonyHealingAuraPhotonCost = 300;

        const int ColonyHealingRateCircCost = 1300;
        const int ColonyHealingRatePhotonCost = 250;
        /// <summary>
        /// The healing-rate upgrade is offered while the rate is below this; each purchase adds 10.
        /// </summary>
        const int MaxHealingRate = 100;

        const int ColonyPoisonFieldCircCost = 2000;
        const int ColonyPoisonFieldPhotonCost = 200;
        const int ColonyPoisonRateCircCost = 1400;
        const int ColonyPoisonRatePhotonCost = 300;
        /// <summary>
        /// The poison-rate upgrade is offered while the rate differs from this; each purchase adds
        /// 1, from 1 after a restart.
        /// </summary>
        const int MaxPoisonRate = 3;

        const int FiringSpeedCircCost = 1400;
        const int FiringSpeedPhotonCost = 300;
        /// <summary>
        /// Each firing-speed purchase lowers player.AmoebaFiringSpeed by 1. It is offered while the
        /// value is above 10, and the status line reports 30 divided by the value.
        /// </summary>
        const int MinFiringSpeed = 10;

        /// <summary>
        /// While true, Update routes pad input to frmUpgrade and Draw shows it and hides the normal
        /// HUD prompts.
        /// </summary>
        bool frmUpgradeShowing;
        AmoebaSelectionForm frmUpgrade;

        /// <summary>
        /// Same role for frmColony, which can only be opened while standing inside the player's own
        /// colony.
        /// </summary>
        bool frmColonyShowing;
        AmoebaSelectionForm frmColony;

        /// <summary>
        /// Two songs played in turn. CurrentSong indexes the next one to start and wraps to 0 past
        /// the end.
        /// </summary>
        Song[] FinalSong = new Song[2];
        int CurrentSong = 0;
        /// <summary>
        /// Set when a song is started and cleared once MediaPlayer reports Playing. It keeps the
        /// Stopped state seen just after a Play call from starting another song.
        /// </summary>
        bool IsPlayingSong;

        const int TimeBeforeNextPlay = 150;

        AmoebaForm frmGameOver;
        AmoebaForm frmInstructions;
        /// <summary>
        /// Makes sure the instructions open only the first time play starts.
        /// </summary>
        bool frmInstructionsShowed;
        LoadingScreen loadScreen;
        Thread LoadThread;
        /// <summary>
        /// Cleared by the worker thread as its last step. Update and Draw treat every field the
        /// thread fills as ready once this is false.
        /// </summary>
        bool Loading = true;
        Photon photon;
        /// <summary>
        /// Created on the worker thread and then used by Update, Draw and the form handlers.
        /// </summary>
        Random random;
        /// <summary>
        /// Viewport captured once in LoadContent; all layout and spawn distances use it.
        /// </summary>
        Viewport view;

        /// <summary>
        /// Only stores the Player; content is loaded later, when XNA calls LoadContent.
        /// </summary>
        public FinalStage(Game game, Player player)
            : base(game)
        {
            this.player = player;
        }

        /// <summary>
        /// base.Initialize is what makes XNA call LoadContent for a DrawableGameComponent.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Loads on the calling thread only what the loading screen needs (sprite batch, viewport,
        /// loading screen, font). The rest goes to a worker thread.
        /// </summary>
        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(this.Game.GraphicsDevice);

            view = this.Game.GraphicsDevice.Viewport;

            loadScreen = new LoadingScreen(this.Game.GraphicsDevice, this.Game.Content);

            // The font is loaded before the thread starts, because LoadForms on that thread builds
            // its forms with it.
            MessageFont = Game.Content.Load<SpriteFont>("MessageFont");

            // Switches Update and Draw into their loading branches until the player presses Start
            // after loading ends.
            Animations.gameMenu = GameMenu.Loading;

            // The thread runs LoadAllThroughThread, which sets Loading false when done.
            LoadThread = new Thread(LoadAllThroughThread);
            LoadThread.Start();
        }

        /// <summary>
        /// Marks a filled disc of white pixels in a new 100×100 texture; pixels left unset keep the
        /// array's default colour.
        /// </summary>
        void GenerateRadarCircle()
        {
            Radar = new Texture2D(Game.GraphicsDevice, 100, 100);

            Color[] data = new Color[Radar.Width * Radar.Height];

            for (int x = 0; x < Radar.Width; x++)
            {
                // Half-height of the disc's column x, with radius (100 − 1) / 2 = 49 in integer
                // division. At x = 50 it is 49. For a column more than 49 from the centre the
                // square root is of a negative number and gives NaN.
                float halfW = (float)Math.Sqrt(Math.Pow((Radar.Width - 1) / 2, 2) - Math.Pow(x - Radar.Width / 2, 2));
                int y = (int)halfW;
                // With a NaN half-height this comparison is false, so columns outside the radius
                // stay empty. Otherwise rows from +halfW down to just above −halfW are filled,
                // e.g. 49 down to −48 at the centre.
                while (y > -halfW)
                {
                    // The row is y + 50, at most 99 and at least 2, so the index stays inside the
                    // 10,000-entry array.
                    data[(x) + (y + Radar.Width / 2) * Radar.Width] = Color.White;
                    y--;
                }
            }

            Radar.SetData(data);
        }

        /// <summary>
        /// Runs on the worker thread started by LoadContent. It must fill every field Update and
        /// Draw use before it clears Loading at the end.
        /// </summary>
        void LoadAllThroughThread()
        {
            // Pins the worker to hardware thread 5 using XNA's Xbox processor-affinity call.
            System.Threading.Thread.CurrentThread.SetProcessorAffinity(new int[] { 5 });

            // Created first, because the photon, LoadYou and the circle icon all draw from it.
            random = new Random();

            // One opaque white pixel, tinted at draw time.
            blankTexture = new Texture2D(Game.GraphicsDevice, 1, 1);
            Color[] BlankPixels = new Color[1];
            BlankPixels[0] = new Color(255, 255, 255, 255);
            blankTexture.SetData(BlankPixels);

            GenerateRadarCircle();

            // Photon texture used as the HUD icon beside the photon count.
            photon = new Photon(random.Next(), Game.GraphicsDevice);



            // The player's cluster is built from player.AmoebaSeed; LoadYou fills it below.
            You = new AmoebaCluster(player.AmoebaSeed, Game.Content);
            You.CircleUpdate = false;
            You.isPlayer = true;

            // Starts empty; the first playing frame spawns an enemy because NewOtherChance starts
            // at 1.
            Others = new List<AmoebaCluster>();

            FinalSong[0] = Game.Content.Load<Song>("Lemmon3");
            FinalSong[1] = Game.Content.Load<Song>("Lemmon6");

            ButtonA = Game.Content.Load<Texture2D>("ButtonA");
            ButtonB = Game.Content.Load<Texture2D>("ButtonB");
            ButtonX = Game.Content.Load<Texture2D>("ButtonX");
            ButtonY = Game.Content.Load<Texture2D>("ButtonY");

            // Shader for the background grid; Draw reads its "Fade" and "Potency" parameters and
            // "Jello" technique by name.
            effect = Game.Content.Load<Effect>("SoftSolid");

            // Builds the particle icon shown next to the UsableCircles count, in the player's fill
            // colour.
            GeneratedCircle circ = new GeneratedCircle();
            circ.graphicsDevice = Game.GraphicsDevice;
            circ.random = new Random(random.Next());
            circ.Size = 64;
            circ.circleColor = player.FillColor;
            // Generate runs only when Fill was not already set on the new circle; Fill is set
            // first so the icon comes out solid.
            if (!circ.Fill)
            {
                circ.Fill = true;
                circ.Generate(player.FillColor, random, new Rectangle(32, 32, 32, 32), Game.GraphicsDevice);
            }
            CircleIcon = circ.Texture;

            // Seeds the previous-input states so the first playing frame does not see an old press
            // as new.
            PrevGP = GamePad.GetState(Animations.playerIndex);
            PrevKS = Keyboard.GetState();

            // LoadYou needs random, You and the player's fill colour, all set above.
            LoadYou();

            ArrowBase = new Arrow(Game.GraphicsDevice, player.FillColor);

            // LoadForms needs the button textures loaded above and the font loaded in LoadContent.
            LoadForms();

            GridTexture = new Texture2D(Game.GraphicsDevice, 64, 64);

            Color[] GridPixels = new Color[GridTexture.Width * GridTexture.Height];
            // Sets column 0 of every row (index i × 64) to white at 30% alpha.
            for (int i = 0; i < GridTexture.Height; i++)
            {
                GridPixels[i * GridTexture.Width] = new Color(Color.White, 0.3f);
            }

            // Sets row 0 for columns 1 to 63. Pixel 0 was already set by the first loop, so it
            // starts at 1.
            for (int i = 1; i < GridTexture.Width; i++)
            {
                GridPixels[i] = new Color(Color.White, 0.3f);

            }

            GridTexture.SetData(GridPixels);

            // Last step: from here on Update and Draw leave the loading screen logic and may use
            // every field set above.
            Loading = false;
        }
        /// <summary>
        /// Rebuilds the player's amoebas from Player data. It creates player.Ameobas amoebas at
        /// random offsets within ±120 and gives amoeba i the saved health player.AmoebaHealths[i],
        /// so that list needs at least that many entries. The first player.RangedAmoebas amoebas
        /// become ranged. It runs once on the worker thread and again after a game over, once the
        /// Player has been reset.
        /// </summary>
        void LoadYou()
        {
            for (int i = 0; i < player.Ameobas; i++)
            {
                GeneratedAmoeba amoeba = new GeneratedAmoeba(new Vector2(random.Next(-120, 120), random.Next(-120, 120)), player.AmoebaSeed, Game.GraphicsDevice, 20, Game.Content);
                // Each of the player's amoebas generates its own animation, unlike enemy clusters,
                // where only the first does.
                amoeba.GenerateComplexAmoebaTakeTwo(Game.GraphicsDevice, 20, 16, false);
                amoeba.FillColor = player.FillColor;
                amoeba.Size = 32;
                amoeba.Health = player.AmoebaHealths[i];
                amoeba.AtkRange = player.AmoebaAtkRange;
                // Ranged amoebas are placed at the front of the list, matching the count Update
                // keeps in player.RangedAmoebas.
                if (i < player.RangedAmoebas)
                {
                    amoeba.Ranged = true;
                }
                You.AddAmoeba(amoeba);
            }
            // Cluster-wide stats come from Player; the per-amoeba attack and defense copied in
            // GenerateYouAmoeba come from these.
            You.Speed = player.AmoebaSpeed;
            You.Defense = player.AmoebaDefense;
            You.Attack = player.AmoebaAtkStrength;
            You.FiringPower = player.AmoebaFiringPower;
            You.FiringSpeed = player.AmoebaFiringSpeed;
            You.Range = player.AmoebaAtkRange;

            // A saved colony is rebuilt at the origin. Its size argument is player.ColonyCircs /
            // 0.50265485, the same quotient AddCircsToColony uses for Radius; for example 100
            // circs give (int)198.9 = 198.
            if (player.HasColony)
            {
                You.Colony = new AmoebaColony(random.Next(), (int)(player.ColonyCircs / 0.50265485f), Game.GraphicsDevice, Vector2.Zero);
            }
        }

        /// <summary>
        /// Adds count new wall circles to the player's colony. It needs You.Colony to be non-null,
        /// which holds because the only caller is reached through the colony form, which opens only
        /// inside the colony.
        /// </summary>
        void AddCircsToColony(int count)
        {
            // Animations.SizeBounds is shared, so it is set to 4–12 only for these circles and
            // restored after the loop.
            OddsNEnds.DualAnswer oldBounds = Animations.SizeBounds;
            Animations.SizeBounds = new OddsNEnds.DualAnswer(4, 12);
            for (int i = 0; i < count; i++)
            {
                GeneratedCircle circ = new GeneratedCircle();
                // Each circle starts on the colony's horizontal diameter, at a random fraction
                // from −1.00 to 0.99 of the radius from the centre.
                circ.Position = You.Colony.Position + new Vector2((random.Next(-100, 100) / 100f) * You.Colony.Radius, 0);
                // Random colour. The bounds rectangle is one pixel tall and spans the full
                // diameter at the colony's Y.
                circ.Generate(new Color(random.Next(0, 255) / 255f, random.Next(0, 255) / 255f, random.Next(0, 255) / 255f), random, new Rectangle((int)(You.Colony.Position.X - You.Colony.Radius), (int)You.Colony.Position.Y, You.Colony.Radius * 2, 1), Game.GraphicsDevice);
                // random.Next(0, 2) gives 0 or 1; 0 is turned into −1, so Forward is always ±1.
                circ.Forward = random.Next(0, 2);
                if (circ.Forward == 0)
                    circ.Forward = -1;
                // Horizontal speed from 7.00 to 10.99.
                circ.velocity = new Vector2(random.Next(700, 1100) / 100f, 0);

                You.Colony.Circs.Add(circ);
            }
            Animations.SizeBounds = oldBounds;

            // Keeps Player in step with the wall so a saved colony can be rebuilt with the same
            // size.
            player.ColonyCircs = You.Colony.Circs.Count;
            // Radius is recomputed only while it is under 40% of the view width, 512 px on a
            // 1280-wide view. The new value, e.g. 300 / 0.50265485 ≈ 596, may pass that mark,
            // after which the radius no longer changes.
            if (You.Colony.Radius < view.Width * (4.0f / 10.0f))
                You.Colony.Radius = (int)((float)player.ColonyCircs / 0.50265485f);
        }
        /// <summary>
        /// Adds one amoeba to the player's cluster at the offset of a randomly picked existing
        /// amoeba, so the cluster needs at least one. It gets full player.AmoebaHealth and the
        /// cluster's current speed, attack and defense.
        /// </summary>
        void GenerateYouAmoeba(bool Ranged)
        {
            GeneratedAmoeba youamoeba = new GeneratedAmoeba(You.Amoebas[random.Next(0, You.Amoebas.Count)].Position - You.Position, player.AmoebaSeed, Game.GraphicsDevice, 20, Game.Content);
            youamoeba.ParentPos = You.Position;
            youamoeba.FillColor = player.FillColor;
            youamoeba.GenerateComplexAmoebaTakeTwo(Game.GraphicsDevice, 20, 16, false);
            youamoeba.FillColor = player.FillColor;
            youamoeba.Size = 32;
            // New amoebas get the full max health, while LoadYou restores each amoeba's saved
            // health instead.
            youamoeba.Health = player.AmoebaHealth;
            youamoeba.Ranged = Ranged;
            youamoeba.AtkRange = player.AmoebaAtkRange;
            youamoeba.Speed = You.Speed;
            youamoeba.Atkstrength = You.Attack;
            youamoeba.Defense = You.Defense;
            youamoeba.AtkFiringPower = player.AmoebaFiringPower;
            youamoeba.AtkSpeed = player.AmoebaFiringSpeed;
            You.AddAmoeba(youamoeba);
        }

        /// <summary>
        /// Builds the three forms and hooks their handlers. frmColony starts with empty texts;
        /// RefreshfrmColony fills them each time the form is opened or clicked.
        /// </summary>
        void LoadForms()
        {
            // The upgrade labels carry the photon prices; frmUpgrade_OnClick treats index 0 as
            // speed, 1 as defense and 2 as attack.
            frmUpgrade = new AmoebaSelectionForm(MessageFont, ButtonX, ButtonB, ButtonY, ButtonA,
                "Upgrade", "Amoebas", "Speed [" + SpeedCost.ToString() + " Photons]", "Defense [" + DefenseCost.ToString() + " Photons]", "Attack [" + AttackCost + " Photons]");
            frmUpgrade.OnClick += new AmoebaSelectionForm.Click(frmUpgrade_OnClick);

            // frmColony_OnClick reads index 0 as LeftText, 1 as TopText and 2 as RightText. It
            // acts on each text's opening words, so the labels set in RefreshfrmColony and the
            // StartsWith checks must stay identical.
            frmColony = new AmoebaSelectionForm(MessageFont, ButtonX, ButtonB, ButtonY, ButtonA,
                "Colony", "Menu", "", "", "");
            frmColony.OnClick += new AmoebaSelectionForm.Click(frmColony_OnClick);

            frmInstructions = new AmoebaForm(Game.GraphicsDevice, "Congratulations, this is the final stage. Attack amoebas until you can upgrade your speed to 2.0. Once that's done, capture a colony and upgrade/attack as you wish. Holding the thumbstick disables attacking but manually moves your amoeba. If you let go of the thumbstick and have the amoebas set to aggressive, they will attack automatically.",
                    new Vector2(view.TitleSafeArea.Width / 2, 100), true, MessageFont);
            // The close trigger sits in the form's bottom-right corner inside the border and fires
            // on pad A or Enter.
            frmInstructions.AddTrigger(true, Animations.ButtonA, new Vector2(frmInstructions.Size.X - frmInstructions.boarderWidth - Animations.ButtonA.Width, frmInstructions.Size.Y - frmInstructions.boarderWidth - Animations.ButtonA.Height), Animations.Messages_Trigger_Close, Buttons.A, Keys.Enter);
            frmInstructions.OnClose += new AmoebaForm.Closed(Animations.Messages_OnClose);

            // The game-over form is shown from Update when gameMenu is GameOver; the restart
            // itself is done by Update when Start is pressed.
            frmGameOver = new AmoebaForm(Game.GraphicsDevice, "All of your amoebas were eaten. Press Start to start over.", new Vector2(view.TitleSafeArea.Width / 2, 100), true, MessageFont);
            frmGameOver.AddTrigger(true, Animations.ButtonA, new Vector2(frmGameOver.Size.X - frmGameOver.boarderWidth - Animations.ButtonA.Width, frmGameOver.Size.Y - frmGameOver.boarderWidth - Animations.ButtonA.Height), Animations.Messages_Trigger_Close, Buttons.Start, Keys.Enter);
        }

        /// <summary>
        /// Fills the three colony-form slots with one randomly picked option each. Every slot has a
        /// fallback that is always offered: creating or using the amoeba generator on the left, the
        /// ranged generator on the right, and colony size on top. The other options are offered
        /// only while their prerequisite holds and their cap is not reached.
        /// </summary>
        void RefreshfrmColony()
        {
            string Left = "";
            string Right = "";
            string Top = "";

            {
                // count is 1 for the fallback plus one per extra option that currently applies, so
                // rand = random.Next(0, count) stays below the number of choices.
                int count = 1;

                if (player.AmoebaHealth != MaxHealth)
                    count++;
                if (player.MaxAmmo != MaxMaxAmmo && player.RangedAmoebaGenerator)
                    count++;

                int rand = random.Next(0, count);

                if (rand == 0)
                {
                    // Once the generator exists, the fallback becomes building amoebas with it
                    // instead of buying it.
                    if (player.AmoebaGenerator)
                        Left = "Generate Amoeba [" + AmoebaCircCost + " particles and " + AmoebaPhotonCost + " photons]";
                    else
                        Left = "Create Amoeba Generator [" + AmoebaGeneratorCircCost + "particles and " + AmoebaGeneratorPhotonCost + "photons]";
                }
                // When a branch's option does not apply, rand is bumped so the next check gets a
                // chance. rand can therefore reach a value above count − 1.
                if (rand == 1)
                {
                    if (player.AmoebaHealth != MaxHealth)
                        Left = "Increase Amoeba Health [" + AmoebaMaxHealthCircCost + " particles and " + AmoebaMaxHealthPhotonCost + " photons]";
                    else
                        rand++;
                }
                // Example: health is at max and max ammo applies, so count = 2. A roll of 1 finds
                // health unavailable, steps to 2, and shows the ammo upgrade.
                if (rand == 2)
                {
                    if (player.MaxAmmo != MaxMaxAmmo && player.RangedAmoebaGenerator)
                        Left = "Increase Amoeba Max Ammo [" + MaxAmmoUpgradeCircCost + " particles and " + MaxAmmoUpgradePhotonCost + " photons]";
                }

                count = 1;

                // Right slot: a refill only when ammo is below max and a ranged generator exists,
                // plus the aura and poison field while not yet owned.
                if (player.Ammo != player.MaxAmmo && player.RangedAmoebaGenerator)
                    count++;
                if (!player.ColonyHealingAura)
                    count++;
                if (!player.ColonyPoisonField)
                    count++;

                rand = random.Next(0, count);
                if (rand == 0)
                {
                    // Same pattern as the left slot: the ranged generator is bought first and then
                    // used to build ranged amoebas.
                    if (player.RangedAmoebaGenerator)
                        Right = "Generate Ranged Amoeba [" + RangedAmoebaCircCost + " particles and " + RangedAmoebaPhotonCost + " photons]";
                    else
                        Right = "Create Ranged Amoeba Generator [" + RangedAmoebaGeneratorCircCost + " particles and " + RangedAmoebaGeneratorPhotonCost + "photons]";
                }
                if (rand == 1)
                {
                    if (player.Ammo != player.MaxAmmo && player.RangedAmoebaGenerator)
                        Right = "Refill 100 Poisons(Ammo) [" + ReloadAmunitionCircCost + " particles]";
                    else
                        rand++;
                }
                if (rand == 2)
                {
                    if (!player.ColonyHealingAura)
                        Right = "Create Healing Aura [" + ColonyHealingAuraCircCost + " particles and " + ColonyHealingAuraPhotonCost + " photons]";
                    else
                        rand++;
                }
                if (rand == 3)
                {
                    if (!player.ColonyPoisonField)
                        Right = "Create Poison Field [" + ColonyPoisonFieldCircCost + " particles and " + ColonyPoisonFieldPhotonCost + " photons]";
                }

                // Top slot: healing rate needs the aura, poison rate needs the field, and firing
                // speed needs the ranged generator.
                count = 1;
                if (player.ColonyHealingRate < MaxHealingRate && player.ColonyHealingAura)
                    count++;
                if (player.ColonyPoisonRate != MaxPoisonRate && player.ColonyPoisonField)
                    count++;
                if (player.AmoebaFiringSpeed > MinFiringSpeed && player.RangedAmoebaGenerator)
                    count++;

                rand = random.Next(0, count);
                if (rand == 0)
                {
                    Top = "Increase Colony Size [" + ColonyCircleCost + " particles]";
                }
                if (rand == 1)
                {
                    if (player.ColonyHealingRate < MaxHealingRate && player.ColonyHealingAura)
                        Top = "Increase Healing Rate [" + ColonyHealingRateCircCost + " particles and " + ColonyHealingRatePhotonCost + "photons]";
                    else
                        rand++;
                }
                if (rand == 2)
                {
                    if (player.ColonyPoisonRate != MaxPoisonRate && player.ColonyPoisonField)
                        Top = "Increase Poison Rate [" + ColonyPoisonRateCircCost + " particles and " + ColonyPoisonRatePhotonCost + "photons]";
                    else
                        rand++;
                }
                // If the steps land here with firing speed unavailable, the slot falls back to
                // colony size.
                if (rand == 3)
                {
                    if (player.AmoebaFiringSpeed > MinFiringSpeed && player.RangedAmoebaGenerator)
                        Top = "Increase Firing Speed [" + FiringSpeedCircCost + " particles and " + FiringSpeedPhotonCost + "photons]";
                    else
                    {
                        Top = "Increase Colony Size [" + ColonyCircleCost + " particles]";
                    }
                }



            }

            // The form shows whatever these strings hold; an empty string leaves that slot blank.
            frmColony.RightText = Right;
            frmColony.LeftText = Left;
            frmColony.TopText = Top;
        }

        /// <summary>
        /// Applies the colony option chosen by button index: 0 for the left text, 2 for the right,
        /// 1 for the top. Each purchase checks photons, then particles, deducts both only when both
        /// suffice, and reports the result in ColonyStatusString. The option is found by the
        /// label's opening words, so the texts from RefreshfrmColony decide what happens.
        /// </summary>
        void frmColony_OnClick(int Index)
        {
            if (Index == 0)
            {
                if (frmColony.LeftText.StartsWith("Generate Amoeba"))
                {
                    if (player.CondensedLightPhotons >= AmoebaPhotonCost)
                    {
                        if (player.UsableCircles >= AmoebaCircCost)
                        {
                            player.CondensedLightPhotons -= AmoebaPhotonCost;
                            player.UsableCircles -= AmoebaCircCost;
                            ColonyStatusString = "Amoeba Generated";
                            // GenerateYouAmoeba picks a spawn point from an existing amoeba, so
                            // the cluster must not be empty here.
                            GenerateYouAmoeba(false);
                            // Updates the saved count at once; Update also copies it every playing
                            // frame.
                            player.Ameobas = You.Amoebas.Count;
                        }
                        else
                            ColonyStatusString = "Not enough Particles. Required: " + AmoebaCircCost;
                    }
                    else
                        ColonyStatusString = "Not enough Photons. Required: " + AmoebaPhotonCost;
                }
                if (frmColony.LeftText.StartsWith("Create Amoeba Generator"))
                {
                    if (player.CondensedLightPhotons >= AmoebaGeneratorPhotonCost)
                    {
                        if (player.UsableCircles >= AmoebaGeneratorCircCost)
                        {
                            player.CondensedLightPhotons -= AmoebaGeneratorPhotonCost;
                            player.UsableCircles -= AmoebaGeneratorCircCost;
                            ColonyStatusString = "Amoeba Generaterator Created";
                            player.AmoebaGenerator = true;
                        }
                        else
                            ColonyStatusString = "Not enough Particles. Required: " + AmoebaGeneratorCircCost;
                    }
                    else
                        ColonyStatusString = "Not enough Photons. Required: " + AmoebaGeneratorPhotonCost;
                }
                if (frmColony.LeftText.StartsWith("Increase Amoeba Health"))
                {
                    if (player.CondensedLightPhotons >= AmoebaMaxHealthPhotonCost)
                    {
                        if (player.UsableCircles >= AmoebaMaxHealthCircCost)
                        {
                            player.CondensedLightPhotons -= AmoebaMaxHealthPhotonCost;
                            player.UsableCircles -= AmoebaMaxHealthCircCost;
                            // Raises the max health used by new amoebas and the healing aura;
                            // amoebas already alive keep their current health.
                            player.AmoebaHealth += 10;
                            ColonyStatusString = "Max Amoeba Health Increased to " + player.AmoebaHealth;
                        }
                        else
                            ColonyStatusString = "Not enough Particles. Required: " + AmoebaMaxHealthCircCost;
                    }
                    else
                        ColonyStatusString = "Not enough Photons. Required: " + AmoebaMaxHealthPhotonCost;
                }
                if (frmColony.LeftText.StartsWith("Increase Amoeba Max Ammo"))
                {
                    if (player.CondensedLightPhotons >= MaxAmmoUpgradePhotonCost)
                    {
                        if (player.UsableCircles >= MaxAmmoUpgradeCircCost)
                        {
                            player.CondensedLightPhotons -= MaxAmmoUpgradePhotonCost;
                            player.UsableCircles -= MaxAmmoUpgradeCircCost;
                            player.MaxAmmo += 100;
                            ColonyStatusString = "Max Ammunition Increased to " + player.MaxAmmo;
                        }
                        else
                            ColonyStatusString = "Not enough Particles. Required: " + MaxAmmoUpgradeCircCost;
                    }
                    else
                        ColonyStatusString = "Not enough Photons. Required: " + MaxAmmoUpgradePhotonCost;
                }
            }
            else if (Index == 2)
            {
                if (frmColony.RightText.StartsWith("Generate Ranged Amoeba"))
                {
                    if (player.CondensedLightPhotons >= RangedAmoebaPhotonCost)
                    {
                        if (player.UsableCircles >= RangedAmoebaCircCost)
                        {
                            player.CondensedLightPhotons -= RangedAmoebaPhotonCost;
                            player.UsableCircles -= RangedAmoebaCircCost;
                            ColonyStatusString = "Ranged Amoeba Generated";
                            // player.Ameobas and player.RangedAmoebas are not changed here. Update
                            // recounts both from You on the next playing frame.
                            GenerateYouAmoeba(true);
                        }
                        else
                            ColonyStatusString = "Not enough Particles. Required: " + RangedAmoebaCircCost;
                    }
                    else
                        ColonyStatusString = "Not enough Photons. Required: " + RangedAmoebaPhotonCost;
                }
                if (frmColony.RightText.StartsWith("Create Ranged Amoeba Generator"))
                {
                    if (player.CondensedLightPhotons >= RangedAmoebaGeneratorPhotonCost)
                    {
                        if (player.UsableCircles >= RangedAmoebaGeneratorCircCost)
                        {
                            player.CondensedLightPhotons -= RangedAmoebaGeneratorPhotonCost;
                            player.UsableCircles -= RangedAmoebaGeneratorCircCost;
                            ColonyStatusString = "Amoeba Generator Created";
                            player.RangedAmoebaGenerator = true;
                        }
                        else
                            ColonyStatusString = "Not enough Particles. Required: " + RangedAmoebaGeneratorCircCost;
                    }
                    else
                        ColonyStatusString = "Not enough Photons. Required: " + RangedAmoebaGeneratorPhotonCost;
                }
                if (frmColony.RightText.StartsWith("Refill 100 Poisons"))
                {
                    if (player.UsableCircles >= ReloadAmunitionCircCost)
                    {
                        player.UsableCircles -= ReloadAmunitionCircCost;
                        // Refill is capped at max, e.g. 950 + 100 = 1050 becomes 1000 when MaxAmmo
                        // is 1000.
                        player.Ammo += 100;
                        if (player.Ammo > player.MaxAmmo)
                            player.Ammo = player.MaxAmmo;
                        ColonyStatusString = "Ammo Added. Current Ammo: " + player.Ammo;
                    }
                    else
                        ColonyStatusString = "Not enough Particles. Required: " + ReloadAmunitionCircCost;
                }
                if (frmColony.RightText.StartsWith("Create Healing Aura"))
                {
                    if (player.CondensedLightPhotons >= ColonyHealingAuraPhotonCost)
                    {
                        if (player.UsableCircles >= ColonyHealingAuraCircCost)
                        {
                            player.CondensedLightPhotons -= ColonyHealingAuraPhotonCost;
                            player.UsableCircles -= ColonyHealingAuraCircCost;
                            ColonyStatusString = "Colony Healing Aura Enabled";
                            player.ColonyHealingAura = true;
                        }
                        else
                            ColonyStatusString = "Not enough Particles. Required: " + ColonyHealingAuraCircCost;
                    }
                    else
                        ColonyStatusString = "Not enough Photons. Required: " + ColonyHealingAuraPhotonCost;
                }
                if (frmColony.RightText.StartsWith("Create Poison Field"))
                {
                    if (player.CondensedLightPhotons >= ColonyPoisonFieldPhotonCost)
                    {
                        if (player.UsableCircles >= ColonyPoisonFieldCircCost)
                        {
                            player.CondensedLightPhotons -= ColonyPoisonFieldPhotonCost;
                            player.UsableCircles -= ColonyPoisonFieldCircCost;
                            ColonyStatusString = "Colony Poison Field Enabled";
                            player.ColonyPoisonField = true;
                        }
                        else
                            ColonyStatusString = "Not enough Particles. Required: " + ColonyPoisonFieldCircCost;
                    }
                    else
                        ColonyStatusString = "Not enough Photons. Required: " + ColonyPoisonFieldPhotonCost;
                }
            }
            else if (Index == 1)
            {
                if (frmColony.TopText.StartsWith("Increase Colony Size"))
                {
                    if (player.UsableCircles >= ColonyCircleCost)
                    {
                        player.UsableCircles -= ColonyCircleCost;
                        // The total is computed before the circles are added, e.g. 40 existing +
                        // 10 reports 50.
                        ColonyStatusString = ColonyCircleCost + " Circles added to Colony Wall. Total: " + (You.Colony.Circs.Count + ColonyCircleCost);
                        AddCircsToColony(ColonyCircleCost);
                        player.ColonyCircs = You.Colony.Circs.Count;
                    }
                    else
                        ColonyStatusString = "Not enough Particles. Required: " + ColonyCircleCost;
                }
                if (frmColony.TopText.StartsWith("Increase Healing Rate"))
                {
                    if (player.CondensedLightPhotons >= ColonyHealingRatePhotonCost)
                    {
                        if (player.UsableCircles >= ColonyHealingRateCircCost)
                        {
                            player.CondensedLightPhotons -= ColonyHealingRatePhotonCost;
                            player.UsableCircles -= ColonyHealingRateCircCost;
                            // The rate is added per frame to each of the player's amoebas inside
                            // the colony that is below max health (see Update).
                            player.ColonyHealingRate += 10;
                            ColonyStatusString = "Colony Healing Rate increased to " + player.ColonyHealingRate;

                        }
                        else
                            ColonyStatusString = "Not enough Particles. Required: " + ColonyHealingRateCircCost;
                    }
                    else
                        ColonyStatusString = "Not enough Photons. Required: " + ColonyHealingRatePhotonCost;
                }
                if (frmColony.TopText.StartsWith("Increase Poison Rate"))
                {
                    if (player.CondensedLightPhotons >= ColonyPoisonRatePhotonCost)
                    {
                        if (player.UsableCircles >= ColonyPoisonRateCircCost)
                        {
                            player.CondensedLightPhotons -= ColonyPoisonRatePhotonCost;
                            player.UsableCircles -= ColonyPoisonRateCircCost;
                            player.ColonyPoisonRate++;
                            ColonyStatusString = "Colony Poison Rate increased to " + player.ColonyPoisonRate;

                        }
                        else
                            ColonyStatusString = "Not enough Particles. Required: " + ColonyPoisonRateCircCost;
                    }
                    else
                        ColonyStatusString = "Not enough Photons. Required: " + ColonyPoisonRatePhotonCost;
                }
                if (frmColony.TopText.StartsWith("Increase Firing Speed"))
                {
                    if (player.CondensedLightPhotons >= FiringSpeedPhotonCost)
                    {
                        if (player.UsableCircles >= FiringSpeedCircCost)
                        {
                            player.CondensedLightPhotons -= FiringSpeedPhotonCost;
                            player.UsableCircles -= FiringSpeedCircCost;
                            // A lower value means faster firing; the upgrade is no longer offered
                            // once it reaches 10.
                            player.AmoebaFiringSpeed -= 1;
                            ColonyStatusString = "Colony Firing Speed increased to " + ((int)((30 / player.AmoebaFiringSpeed) * 100)) / 100f;

                        }
                        else
                            ColonyStatusString = "Not enough Particles. Required: " + FiringSpeedCircCost;
                    }
                    else
                        ColonyStatusString = "Not enough Photons. Required: " + FiringSpeedPhotonCost;
                }
            }

            // Options are re-rolled after every click, whether or not the purchase went through.
            RefreshfrmColony();
        }

        /// <summary>
        /// Spends photons on cluster stats while the upgrade form is open, and copies each new
        /// value into Player so it survives reloads. It also advances player.FinalLevel, which sets
        /// how strong new enemies and colonies are.
        /// </summary>
        void frmUpgrade_OnClick(int Index)
        {
            if (frmUpgradeShowing)
            {
                if (Index == 0)
                {
                    if (player.CondensedLightPhotons >= SpeedCost)
                    {
                        // The cap is checked before adding 0.2, so the purchase succeeds whenever
                        // speed is still below 8.
                        if (You.Speed < MaxSpeed)
                        {
                            You.Speed += .2f;
                            player.AmoebaSpeed = You.Speed;
                            FormStatusString = "Amoeba Speed Upgraded to " + ((int)(You.Speed * 100)) / 100f;
                            player.CondensedLightPhotons -= SpeedCost;

                            // Level 0 ends once speed reaches 2; only then can defense and attack
                            // push FinalLevel further, and colonies start spawning.
                            if (player.FinalLevel == 0 && player.AmoebaSpeed >= 2)
                                player.FinalLevel = 1;
                        }
                        else
                            FormStatusString = "Speed is already at Maximum";
                    }
                    else
                        FormStatusString = "Not Enough Condensed Light Photons. Required: " + SpeedCost + " Photons";
                }
                else if (Index == 1)
                {
                    if (player.CondensedLightPhotons >= DefenseCost)
                    {
                        if (You.Defense < MaxDefense)
                        {
                            You.Defense += .3f;
                            player.AmoebaDefense = You.Defense;
                            FormStatusString = "Amoeba Defense Upgraded to " + ((int)(You.Defense * 100)) / 100f;
                            player.CondensedLightPhotons -= DefenseCost;
                            // Defense raises the level when Defense / 3 goes past it, e.g. at
                            // level 1 a rise from 2.9 to 3.2 gives 1.07 > 1, so level 2. At most
                            // one level is gained per purchase.
                            if (player.FinalLevel > 0 && (You.Defense / 3) > player.FinalLevel)
                                player.FinalLevel++;
                        }
                        else
                            FormStatusString = "Defense is already at Maximum";
                    }
                    else
                        FormStatusString = "Not Enough Condensed Light Photons. Required: " + DefenseCost + " Photons";
                }
                else if (Index == 2)
                {
                    if (player.CondensedLightPhotons >= AttackCost)
                    {
                        if (You.Attack < MaxAttack)
                        {
                            You.Attack += .2f;
                            player.AmoebaAtkStrength = You.Attack;
                            FormStatusString = "Amoeba Attack Upgraded to " + You.Attack;
                            player.CondensedLightPhotons -= AttackCost;

                            // Attack uses Attack / 2. At level 2 the attack must pass 4 for level
                            // 3.
                            if (player.FinalLevel > 0 && (You.Attack / 2) > player.FinalLevel)
                                player.FinalLevel++;
                        }
                        else
                            FormStatusString = "Attack is already at Maximum";
                    }
                    else
                        FormStatusString = "Not Enough Condensed Light Photons. Required: " + AttackCost + " Photons";
                }
            }
        }

        /// <summary>
        /// Builds an enemy colony at Position whose wall-circle count grows with FinalLevel: 80,
        /// 160, 300, 450 and 600 for levels 1 to 5, and 800 for any other value. LoadOther calls it
        /// only when FinalLevel is above 0, so in practice the last case covers level 6 and up.
        /// </summary>
        AmoebaColony LoadColony(Vector2 Position)
        {
            AmoebaColony Colony;

            int CircCount;
            if (player.FinalLevel == 1)
                CircCount = 80;
            else if (player.FinalLevel == 2)
                CircCount = 160;
            else if (player.FinalLevel == 3)
                CircCount = 300;
            else if (player.FinalLevel == 4)
                CircCount = 450;
            else if (player.FinalLevel == 5)
                CircCount = 600;
            else
                CircCount = 800;

            Colony = new AmoebaColony(random.Next(), CircCount, Game.GraphicsDevice, Position);

            return Colony;
        }

        /// <summary>
        /// Spawns one enemy cluster while fewer than three exist. Its ranged chance, health,
        /// attack, defense, speed, firing speed, amoeba count and colony all come from
        /// player.FinalLevel. It also sets NewOtherChance to 40, slowing further spawns.
        /// </summary>
        public void LoadOther()
        {
            if (Others.Count < 3)
            {
                NewOtherChance = 40;

                int Seed = random.Next();
                AmoebaCluster other = new AmoebaCluster(Seed, Game.Content);

                // The ranged chance rises from 1 in 5 at level 3 to 1 in 2 above level 5; below
                // level 3 HasRanged is not set here.
                if (player.FinalLevel == 3)
                    other.HasRanged = random.Next(0, 5) == 0;
                else if (player.FinalLevel == 4)
                    other.HasRanged = random.Next(0, 4) == 0;
                else if (player.FinalLevel == 5)
                    other.HasRanged = random.Next(0, 3) == 0;
                else if (player.FinalLevel > 5)
                    other.HasRanged = random.Next(0, 2) == 0;

                float Health,
                    Attack,
                    Defense,
                    Speed;

                // These four tables set the stats given to every amoeba (health, attack, defense)
                // and to the cluster (speed).
                if (player.FinalLevel < 2)
                    Health = 20;
                else if (player.FinalLevel == 2)
                    Health = 25;
                else if (player.FinalLevel == 3)
                    Health = 30;
                else if (player.FinalLevel == 4)
                    Health = 40;
                else
                    Health = 50;

                if (player.FinalLevel == 0)
                    Attack = .3f;
                else if (player.FinalLevel == 1)
                    Attack = .6f;
                else if (player.FinalLevel == 2)
                    Attack = 1.2f;
                else if (player.FinalLevel == 3)
                    Attack = 2.0f;
                else if (player.FinalLevel == 4)
                    Attack = 2.6f;
                else if (player.FinalLevel == 5)
                    Attack = 3.4f;
                else
                    Attack = 4.2f;

                if (player.FinalLevel < 2)
                    Defense = .6f;
                else if (player.FinalLevel == 2)
                    Defense = 1;
                else if (player.FinalLevel == 3)
                    Defense = 1.4f;
                else if (player.FinalLevel == 4)
                    Defense = 2.2f;
                else if (player.FinalLevel == 5)
                    Defense = 3.0f;
                else
                    Defense = 4.0f;

                if (player.FinalLevel < 2)
                    Speed = 1.0f;
                else if (player.FinalLevel == 2)
                    Speed = 2.0f;
                else if (player.FinalLevel == 3)
                    Speed = 3.0f;
                else
                    Speed = 5.0f;

                // Enemy poisons are removed once they have travelled past this range, and ranged
                // enemies only fire within it.
                float Range = 200;

                float FiringPower = 5;

                float FiringSpeed;

                // Firing speed is 30 at level 3, falling to 20 at level 5, and 15 at every other
                // level.
                if (player.FinalLevel == 3)
                    FiringSpeed = 30;
                else if (player.FinalLevel == 4)
                    FiringSpeed = 25;
                else if (player.FinalLevel == 5)
                    FiringSpeed = 20;
                else
                    FiringSpeed = 15;

                // Enemies appear one view width plus 450 px from the player, e.g. 1730 px on a
                // 1280-wide view. That is off screen but inside the 3000 px despawn distance.
                int distFromCluster = view.Width + 450;
                // A random whole-degree angle, converted to radians and offset by the player
                // cluster's rotation.
                float angle = random.Next(0, 360) * (float)(Math.PI / 180);
                angle += You.Rotation;
                other.Position = new Vector2((float)Math.Cos(angle) * (distFromCluster), (float)Math.Sin(angle) * (distFromCluster)) + You.Position;

                // The colony is placed where the cluster spawns; Update later pulls the cluster
                // back whenever it strays more than two radii from it.
                if (OtherBaseChance > 0 && random.Next(0, OtherBaseChance) == 0 && player.FinalLevel > 0)
                    other.Colony = LoadColony(other.Position);

                int count = 0;
                // A cluster guarding a colony has 13 to 50 amoebas; one without a colony has 10 to
                // 68.
                if (other.Colony != null)
                {
                    if (player.FinalLevel == 1)
                        count = 13;
                    else if (player.FinalLevel == 2)
                        count = 18;
                    else if (player.FinalLevel == 3)
                        count = 25;
                    else if (player.FinalLevel == 4)
                        count = 30;
                    else
                        count = 50;
                }
                else
                {
                    if (player.FinalLevel == 0)
                        count = 10;
                    else if (player.FinalLevel == 1)
                        count = 15;
                    else if (player.FinalLevel == 2)
                        count = 20;
                    else if (player.FinalLevel == 3)
                        count = 30;
                    else if (player.FinalLevel == 4)
                        count = 40;
                    else
                        count = 68;
                }

                other.CircleUpdate = false;

                for (int i = 0; i < count; i++)
                {
                    // Every amoeba in the cluster shares the cluster's seed and starts within ±120
                    // px of its centre.
                    GeneratedAmoeba new_amoeba = new GeneratedAmoeba(new Vector2(random.Next(-120, 120), random.Next(-120, 120)), Seed, Game.GraphicsDevice, 20, Game.Content);
                    new_amoeba.Health = Health;
                    new_amoeba.Atkstrength = Attack;
                    new_amoeba.Defense = Defense;
                    new_amoeba.AtkRange = Range;

                    if (other.HasRanged)
                    {
                        int ChanceToBeRanged;

                        // The per-amoeba ranged chance depends on Animations.Stage, not
                        // FinalLevel: 1 in 10 at stage 3, 1 in 7 at stage 4, 1 in 4 at stage 5,
                        // and 1 in 2 otherwise.
                        if (Animations.Stage == 3)
                            ChanceToBeRanged = 10;
                        else if (Animations.Stage == 4)
                            ChanceToBeRanged = 7;
                        else if (Animations.Stage == 5)
                            ChanceToBeRanged = 4;
                        else
                            ChanceToBeRanged = 2;

                        new_amoeba.Ranged = random.Next(0, ChanceToBeRanged) == 0;
                    }

                    // Only the first amoeba generates textures. Each later one copies animation,
                    // size and colour from the previous one, so the whole cluster shares the first
                    // amoeba's look.
                    if (i == 0)
                    {
                        new_amoeba.GenerateComplexAmoebaTakeTwo(Game.GraphicsDevice, 20, 16, false);
                        new_amoeba.Size = 32;
                    }
                    else
                    {
                        new_amoeba.Animation = other.Amoebas[i - 1].Animation;
                        new_amoeba.Size = other.Amoebas[i - 1].Size;
                        new_amoeba.StartingSize = other.Amoebas[i - 1].StartingSize;
                        new_amoeba.FillColor = other.Amoebas[i - 1].FillColor;
                    }

                    other.AddAmoeba(new_amoeba);
                }

                // Range, firing power, firing speed and speed are set on the cluster after its
                // amoebas are added.
                other.Range = Range;
                other.FiringPower = FiringPower;
                other.FiringSpeed = FiringSpeed;
                other.Speed = Speed;

                // This heads in a direction built from two random components in -6.28..6.28. It is
                // not a uniform random angle.
                other.velocity = other.Speed * (1 / other.Acceleration) * OddsNEnds.NormalizeWithoutNA(new Vector2(random.Next(-628, 628), random.Next(-628, 628)) / 100.0f);

                // Five in six clusters hunt on their own; the others fight only once they have a
                // PursuingCluster.
                other.Aggressive = random.Next(0, 6) != 0;

                if (other.HasRanged) //if it has Ranged Amoebas, we don't want it aggressive, or it will be too easy
                    other.Aggressive = false;
                Others.Add(other);
            }
        }

        /// <summary>
        /// Per-frame logic, skipped entirely while the Guide overlay is visible. During loading it
        /// only waits for Start or Enter. While playing it runs the simulation and then reads
        /// input, and in other modes it routes input to the open form, the pause menu or the
        /// game-over screen. Previous input states are saved at the end for edge detection.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (!Guide.IsVisible)
            {
                GamePadState gp = GamePad.GetState(Animations.playerIndex);
                KeyboardState ks = Keyboard.GetState();

                if (Animations.gameMenu != GameMenu.Loading)
                {
                    // With Animations.Controller set, losing the pad pauses the game through the
                    // pause menu.
                    if (!gp.IsConnected && Animations.Controller)
                    {
                        Animations.gameMenu = GameMenu.Paused;
                        isPaused = true;
                    }

                    if (Animations.gameMenu == GameMenu.Playing)
                    {
                        // Player's counts are recopied from You each frame, so anything that saves
                        // Player sees the live numbers.
                        player.Ameobas = You.Amoebas.Count;

                        player.RangedAmoebas = 0;
                        for (int i = 0; i < You.Amoebas.Count; i++)
                        {
                            if (You.Amoebas[i].Ranged)
                                player.RangedAmoebas++;
                        }
                        HintFrames--;
                        Frame++;
                        // Starts the next song when playback has stopped and none is pending. The
                        // index wraps, so the two songs alternate, starting with index 1 after the
                        // loading screen has played index 0.
                        if (MediaPlayer.State == MediaState.Stopped && !IsPlayingSong)
                        {
                            IsPlayingSong = true;
                            MediaPlayer.Play(FinalSong[CurrentSong]);
                            CurrentSong++;
                            if (CurrentSong > FinalSong.Length - 1)
                                CurrentSong = 0;
                        }
                        else
                        {
                            if (MediaPlayer.State == MediaState.Playing)
                                IsPlayingSong = false;
                        }

                        if (AttackingTimeLeft > 0 && !IsAttacking)
                        {
                            // Cooldown countdown in whole seconds. For example, Y at 10 s gives 4
                            // − (12 − 10) = 2 at 12.5 s and 0 at 14 s, after which attacking can
                            // resume.
                            AttackingTimeLeft = 4 - ((int)gameTime.TotalGameTime.TotalSeconds - StartAttackTime);
                        }

                        // The player's cluster moves before the enemies, so their steering below
                        // uses its new position.
                        You.Update();

                        if (You.Colony != null)
                        {
                            for (int i = 0; i < You.Amoebas.Count; i++)
                            {
                                // Healing applies to every player amoeba within the colony radius
                                // while it is below max health, adding ColonyHealingRate each
                                // frame.
                                if ((You.Amoebas[i].Position - You.Colony.Position).Length() <= You.Colony.Radius)
                                {
                                    if (player.ColonyHealingAura && You.Amoebas[i].Health < player.AmoebaHealth)
                                        You.Amoebas[i].Health += player.ColonyHealingRate;
                                }
                            }
                        }

                        // Without enemies, the player's cluster simply moves as a whole (the else
                        // below).
                        if (Others.Count > 0)
                        {
                            AmoebaColony colonyTotarget = null;
                            AmoebaCluster AmoebaClusterToTarget;
                            float distanceFromColony = 100000;
                            // The search starts from the cluster already being pursued. With none,
                            // it starts from Others[0] and the under-attack flag is cleared.
                            if (You.PursuingCluster == null)
                            {
                                AmoebaClusterToTarget = Others[0];
                                You.IsUnderAttack = false;
                            }
                            else
                                AmoebaClusterToTarget = You.PursuingCluster;

                            float firstDistanceFromPlayer;
                            // An empty starting cluster gets a distance of 100000, so any live
                            // cluster found below replaces it.
                            if (AmoebaClusterToTarget.Amoebas.Count > 0)
                                firstDistanceFromPlayer = (AmoebaClusterToTarget.Position - You.Position).Length();
                            else
                                firstDistanceFromPlayer = 100000;

                            // One pass per enemy cluster: steer it, update it, track the nearest
                            // enemy and nearest enemy colony to the player, heal it, run its
                            // fights, and despawn it if needed. Removals inside the pass step l
                            // back.
                            for (int l = 0; l < Others.Count; l++)
                            {
                                AmoebaCluster other = Others[l];

                                if (other.Amoebas.Count > 0)
                                {
                                    // Because && binds tighter than ||, this reads as far away
                                    // with a 1-in-400 chance, or standing still. Either way the
                                    // cluster is pointed at the player.
                                    if ((You.Position - other.Position).Length() > view.Width && random.Next(0, 400) == 0 ||
                                        other.velocity == Vector2.Zero)
                                    {
                                        other.velocity = other.Speed * (1 / other.Acceleration) * OddsNEnds.NormalizeWithoutNA(You.Position - other.Position);
                                    }
                                }
                                Others[l].Update();

                                // Nearest live enemy cluster to the player, used below to decide
                                // whether the player attacks.
                                if (other.Amoebas.Count > 0 && (You.Position - other.Position).Length() < firstDistanceFromPlayer)
                                {
                                    AmoebaClusterToTarget = Others[l];
                                    firstDistanceFromPlayer = (Others[l].Position - You.Position).Length();
                                }

                                if (other.Colony != null)
                                {
                                    // Nearest enemy colony of any cluster; the player can attack
                                    // its wall when within 200 px.
                                    if ((You.Position - other.Colony.Position).Length() < distanceFromColony)
                                    {
                                        colonyTotarget = other.Colony;
                                        distanceFromColony = (You.Position - other.Colony.Position).Length();
                                    }
                                }



                                if (other.Colony != null && other.HasHealingAura)
                                {
                                    for (int amoeba = 0; amoeba < other.Amoebas.Count; amoeba++)
                                    {
                                        if ((other.Amoebas[amoeba].Position - other.Colony.Position).Length() < other.Colony.Radius)
                                        {
                                            // Enemy colony healing has no max-health check, unlike
                                            // the player's.
                                            other.Amoebas[amoeba].Health += other.ColonyHealingRate;
                                        }
                                    }
                                }

                                //AtA
                                if (other.Aggressive || other.PursuingCluster != null)
                                {
                                    // An aggressive or pursuing cluster targets the nearest other
                                    // cluster with amoebas, starting from the player's cluster as
                                    // the first candidate.
                                    AmoebaCluster secondCluster = null;
                                    float closestDistance = 0;

                                    secondCluster = You;
                                    closestDistance = (You.Position - other.Position).Length();

                                    for (int o = 0; o < Others.Count; o++)
                                    {
                                        if (Others[o] != other && (Others[o].Position - other.Position).Length() < closestDistance)
                                        {
                                            if (Others[o].Amoebas.Count > 0)
                                            {
                                                secondCluster = Others[o];
                                                closestDistance = (Others[o].Position - other.Position).Length();
                                            }
                                            else if (Others[o].Colony == null || Others[o].Colony.Circs.Count == 0)
                                            {
                                                // An empty cluster is despawned as at the end of a
                                                // pass (below), unless its colony wall stands. Both
                                                // loops step back with the list.
                                                Others.RemoveAt(o);
                                                // Example: removing index 1 while l is 3 makes l 2,
                                                // so Others[l] is still the cluster being processed.
                                                if (o < l)
                                                    l--;
                                                o--;
                                            }
                                        }
                                    }

                                    //Update which amoebas could attack player
                                    for (int amoeba = 0; amoeba < other.Amoebas.Count; amoeba++)
                                    {
                                        //Update each shot poison's movement
                                        for (int poison = 0; poison < other.Amoebas[amoeba].ShotPoisons.Count; poison++)
                                        {
                                            if (other.Amoebas[amoeba].ShotPoisons[poison] != null)
                                            {
                                                other.Amoebas[amoeba].ShotPoisons[poison].Update(Vector2.Zero, Vector2.Zero);

                                                // A shot is dropped once it has travelled past the
                                                // cluster's Range; the index steps back so the next
                                                // shot is not skipped.
                                                if (other.Amoebas[amoeba].ShotPoisons[poison].distanceTravelled > other.Range)
                                                {
                                                    other.Amoebas[amoeba].ShotPoisons.Remove(other.Amoebas[amoeba].ShotPoisons[poison]);
                                                    poison--;
                                                }
                                            }
                                            else
                                                other.Amoebas[amoeba].ShotPoisons.Remove(other.Amoebas[amoeba].ShotPoisons[poison]);
                                        }

                                        for (int p = 0; p < other.Amoebas[amoeba].IncomingPoisons.Count; p++)
                                        {
                                            // Contact is within 0.86 × Size, about 27.5 px for
                                            // size 32. Damage is applied every frame a poison
                                            // stays that close.
                                            if ((other.Amoebas[amoeba].IncomingPoisons[p].Position - other.Amoebas[amoeba].Position).Length() < other.Amoebas[amoeba].Size * 0.86f)
                                            {
                                                // Damage is the sender's attack divided by 1 +
                                                // Defense / 10, using the cluster's defense, e.g. 2
                                                // / (1 + 4 / 10) ≈ 1.43.
                                                other.Amoebas[amoeba].Health -= other.Amoebas[amoeba].IncomingPoisons[p].Sender.Atkstrength / (1 + (other.Defense / 10));
                                            }
                                        }

                                        // The fight logic runs only while this cluster is within
                                        // 1.5 view widths of the player's cluster, whichever
                                        // cluster it is targeting.
                                        if ((You.Position - other.Position).Length() < view.Width * 1.5f)
                                        {
                                            GeneratedAmoeba amoeba_to_attack;

                                            // An amoeba keeps its current prey; otherwise the
                                            // first amoeba of the target cluster is the starting
                                            // candidate.
                                            if (other.Amoebas[amoeba].PursuingAmoeba == null)
                                                amoeba_to_attack = secondCluster.Amoebas[0];
                                            else
                                                amoeba_to_attack = other.Amoebas[amoeba].PursuingAmoeba;

                                            float distanceFromPlayer = (amoeba_to_attack.Position - other.Amoebas[amoeba].Position).Length();

                                            // The nearest amoeba is searched again only when there
                                            // is no prey or the prey is more than 2 × Size away
                                            // (64 px at size 32). Close targets are kept rather
                                            // than switched every frame.
                                            if (other.Amoebas[amoeba].PursuingAmoeba == null || (other.Amoebas[amoeba].PursuingAmoeba.Position - other.Amoebas[amoeba].Position).Length() > other.Amoebas[amoeba].Size * 2)
                                            {
                                                for (int k = 1; k < secondCluster.Amoebas.Count; k++)
                                                {
                                                    if ((other.Amoebas[amoeba].Position - secondCluster.Amoebas[k].Position).Length() < distanceFromPlayer)
                                                    {
                                                        amoeba_to_attack = secondCluster.Amoebas[k];
                                                        distanceFromPlayer = (amoeba_to_attack.Position - other.Amoebas[amoeba].Position).Length();
                                                    }
                                                }
                                            }

                                            other.Amoebas[amoeba].PursuingAmoeba = amoeba_to_attack;

                                            // Each amoeba heads straight for its prey at Speed /
                                            // Acceleration; IndividualVelocity marks the cluster
                                            // as moving per amoeba.
                                            other.Amoebas[amoeba].velocity = other.Speed * (1 / other.Acceleration) *
                                                OddsNEnds.NormalizeWithoutNA((amoeba_to_attack.Position - other.Amoebas[amoeba].Position));
                                            other.IndividualVelocity = true;
                                            if (!other.Amoebas[amoeba].Ranged)
                                            {
                                                // Melee hits only on contact within 0.86 × Size.
                                                // Ranged amoebas take the branch below.
                                                if ((other.Amoebas[amoeba].Position - amoeba_to_attack.Position).Length() < other.Amoebas[amoeba].Size * 0.86f)
                                                {
                                                    secondCluster.IsUnderAttack = true;
                                                    // Same formula as poison damage but using the
                                                    // victim's own defense, e.g. attack 2 against
                                                    // defense 2 gives 2 / 1.2 ≈ 1.67 per frame.
                                                    amoeba_to_attack.Health -= other.Amoebas[amoeba].Atkstrength / (1 + (amoeba_to_attack.Defense / 10));

                                                    // The victim turns on its attacker unless it already
                                                    // has prey within 2 × Size.
                                                    if (amoeba_to_attack.PursuingAmoeba == null || (amoeba_to_attack.PursuingAmoeba.Position - amoeba_to_attack.Position).Length() > other.Amoebas[amoeba].Size * 2)
                                                    {
                                                        amoeba_to_attack.PursuingAmoeba = other.Amoebas[amoeba];
                                                    }

                                                    // The victim's cluster switches pursuit when it has
                                                    // none, when its current target is empty, or when
                                                    // the attacker is nearer than 80% of the current
                                                    // target's distance. Example: current target 1000 px
                                                    // away and attacker 700 px away gives 700 < 800, so
                                                    // it switches.
                                                    if (secondCluster.PursuingCluster == null || (secondCluster.Position - other.Position).Length() < (secondCluster.PursuingCluster.Position - secondCluster.Position).Length() * 0.8f
                                                        || secondCluster.PursuingCluster.Amoebas.Count == 0)
                                                    {
                                                        secondCluster.PursuingCluster = other;
                                                    }

                                                    // The attacker stops while biting and steps through
                                                    // its animation frames, wrapping to 0.
                                                    other.Amoebas[amoeba].velocity = Vector2.Zero;
                                                    other.Amoebas[amoeba].currentAnim++;
                                                    if (other.Amoebas[amoeba].currentAnim >= other.Amoebas[amoeba].Animation.Length)
                                                        other.Amoebas[amoeba].currentAnim = 0;

                                                    if (amoeba_to_attack.Health <= 0)
                                                    {
                                                        // RemoveAmoeba is called on the cluster that owns
                                                        // the victim, and the attacker drops its prey so it
                                                        // picks a new one next frame.
                                                        secondCluster.RemoveAmoeba(amoeba_to_attack);

                                                        other.Amoebas[amoeba].PursuingAmoeba = null;

                                                        if (secondCluster.Amoebas.Count == 0)
                                                        {
                                                            // When the player's cluster is emptied this Remove
                                                            // finds nothing, since You is never in Others.
                                                            Others.Remove(secondCluster);
                                                            other.PursuingCluster = null;
                                                            other.IndividualVelocity = false;
                                                            // Leaves this cluster's amoeba loop, because its
                                                            // target cluster has no amoebas left to pick from.
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Ranged amoebas fire while their prey is within the
                                                // cluster's Range. The pursuit updates follow the
                                                // melee rules, and enemies use no ammo.
                                                if ((other.Amoebas[amoeba].Position - amoeba_to_attack.Position).Length() < other.Range)
                                                {
                                                    if (amoeba_to_attack.PursuingAmoeba == null || (amoeba_to_attack.PursuingAmoeba.Position - amoeba_to_attack.Position).Length() > other.Amoebas[amoeba].Size * 2)
                                                    {
                                                        amoeba_to_attack.PursuingAmoeba = other.Amoebas[amoeba];
                                                    }

                                                    if (secondCluster.PursuingCluster == null || (secondCluster.Position - other.Position).Length() < (secondCluster.PursuingCluster.Position - secondCluster.Position).Length() * 0.8f
                                                        || secondCluster.PursuingCluster.Amoebas.Count == 0)
                                                    {
                                                        secondCluster.PursuingCluster = other;
                                                    }
                                                    PoisonCircle poison = other.Amoebas[amoeba].FinalStageShoot(amoeba_to_attack.Position - other.Amoebas[amoeba].Position);
                                                    // A shot only counts once it is on the prey's
                                                    // IncomingPoisons list, which the prey's own update
                                                    // pass uses for contact damage.
                                                    if (poison != null)
                                                    {
                                                        amoeba_to_attack.IncomingPoisons.Add(poison);
                                                    }
                                                }
                                            }
                                            // Leash: an amoeba farther from the cluster centre
                                            // than Count × Size × 2 (1280 px for 20 amoebas of
                                            // size 32) is turned back toward the centre and
                                            // updated directly.
                                            if ((other.Amoebas[amoeba].Position - other.Position).Length() > other.Amoebas.Count * other.Amoebas[amoeba].Size * 2)
                                            {
                                                other.Amoebas[amoeba].velocity = (other.Speed / other.Acceleration)
                                                    * OddsNEnds.NormalizeWithoutNA(other.Position - other.Amoebas[amoeba].Position);
                                                other.Amoebas[amoeba].Update(other.Position, Vector2.Zero, true, false);
                                            }
                                        }


                                    }



                                }

                                // A cluster halts once it is within half a view width of the
                                // cluster it pursues, leaving the closing-in to its amoebas.
                                if (other.PursuingCluster != null && (other.Position - other.PursuingCluster.Position).Length() < view.Width / 2)
                                    other.velocity = Vector2.Zero;
                                // A cluster that strays more than two radii from its own colony
                                // heads back to it as a whole, using its first amoeba's
                                // acceleration.
                                if (other.Amoebas.Count > 0 && other.Colony != null && (other.Position - other.Colony.Position).Length() > other.Colony.Radius * 2)
                                {
                                    other.velocity = other.Speed * (1 / other.Amoebas[0].Acceleration) * OddsNEnds.NormalizeWithoutNA(other.Colony.Position - other.Position);
                                    other.IndividualVelocity = false;
                                }

                                // Despawns clusters more than 3000 px from the player, and empty
                                // ones whose wall is gone; l steps back so the next cluster is not
                                // skipped.
                                if ((other.Position - You.Position).Length() > 3000)
                                {
                                    Others.Remove(other);
                                    l--;
                                }
                                else if (other.Amoebas.Count == 0 && (other.Colony == null || other.Colony.Circs.Count == 0))
                                {
                                    Others.Remove(other);
                                    l--;
                                }
                            }
                            // Once the cooldown has run out, the player's cluster engages the
                            // nearest live enemy within 400 px. If none is that close, it attacks
                            // an enemy colony wall within 200 px; otherwise it does nothing.
                            if (AttackingTimeLeft <= 0)
                            {
                                if ((You.Position - AmoebaClusterToTarget.Position).Length() < 400)
                                {
                                    IsAttacking = true;
                                    You.PursuingCluster = AmoebaClusterToTarget;
                                    You.IsPursuingColony = false;
                                }
                                else if (colonyTotarget != null && (You.Position - colonyTotarget.Position).Length() < 200)
                                {
                                    IsAttacking = true;
                                    You.IsPursuingColony = true;
                                    You.PursuingColony = colonyTotarget;
                                }
                                else
                                    IsAttacking = false;
                            }
                            else
                                IsAttacking = false;

                            // Each player amoeba moves its shots, takes poison damage, then fights
                            // the pursued cluster or attacks a colony wall.
                            for (int i = 0; i < You.Amoebas.Count; i++)
                            {
                                for (int j = 0; j < You.Amoebas[i].ShotPoisons.Count; j++)
                                {
                                    if (You.Amoebas[i].ShotPoisons[j] != null)
                                    {
                                        You.Amoebas[i].ShotPoisons[j].Update(Vector2.Zero, Vector2.Zero);
                                        // Player shots expire past You.Range, the player's attack
                                        // range copied in LoadYou.
                                        if (You.Amoebas[i].ShotPoisons[j].distanceTravelled > You.Range)
                                        {
                                            You.Amoebas[i].ShotPoisons.Remove(You.Amoebas[i].ShotPoisons[j]);
                                            j--;
                                        }
                                    }
                                    else
                                        You.Amoebas[i].ShotPoisons.Remove(You.Amoebas[i].ShotPoisons[j]);
                                }

                                bool PoisonKilledAmoeba = false;
                                // The loop checks Count > i on every step because a removal below
                                // can leave i past the end of the list.
                                for (int j = 0; You.Amoebas.Count > i && You.Amoebas[i].IncomingPoisons != null && j < You.Amoebas[i].IncomingPoisons.Count; j++)
                                {
                                    if ((You.Amoebas[i].IncomingPoisons[j].Position - You.Amoebas[i].Position).Length() < You.Amoebas[i].Size * 0.86f)
                                    {
                                        // Player amoebas use the cluster's defense against poison,
                                        // e.g. sender attack 1 against You.Defense 2 gives 1 / 1.2
                                        // ≈ 0.83.
                                        You.Amoebas[i].Health -= You.Amoebas[i].IncomingPoisons[j].Sender.Atkstrength / (1 + (You.Defense / 10));
                                        if (You.Amoebas[i].Health <= 0)
                                        {
                                            // After the removal another amoeba moves into slot i,
                                            // and j steps back to recheck the poison list entry it
                                            // came from.
                                            You.RemoveAmoeba(You.Amoebas[i]);
                                            j--;
                                            PoisonKilledAmoeba = true;
                                        }
                                    }
                                }
                                // An amoeba killed by poison this frame skips attacking, since
                                // slot i may now hold a different one.
                                if (!PoisonKilledAmoeba && IsAttacking && You.PursuingCluster != null && You.PursuingCluster.Amoebas.Count > 0)
                                {
                                    // Unlike enemies, each player amoeba re-picks the nearest
                                    // enemy amoeba every frame.
                                    GeneratedAmoeba amoeba_to_attack = You.PursuingCluster.Amoebas[0];
                                    float distanceFromPlayer = (You.PursuingCluster.Amoebas[0].Position - You.Amoebas[i].Position).Length();
                                    for (int k = 1; k < You.PursuingCluster.Amoebas.Count; k++)
                                    {
                                        if ((You.PursuingCluster.Amoebas[k].Position - You.Amoebas[i].Position).Length() < distanceFromPlayer)
                                        {
                                            amoeba_to_attack = You.PursuingCluster.Amoebas[k];
                                            distanceFromPlayer = (You.PursuingCluster.Amoebas[k].Position - You.Amoebas[i].Position).Length();
                                        }
                                    }

                                    You.Amoebas[i].PursuingAmoeba = amoeba_to_attack;

                                    You.Amoebas[i].velocity = You.Speed * (1 / You.Acceleration) *
                                                OddsNEnds.NormalizeWithoutNA((amoeba_to_attack.Position - You.Amoebas[i].Position));

                                    You.IndividualVelocity = true;
                                    if (!You.Amoebas[i].Ranged)
                                    {
                                        if ((You.Amoebas[i].Position - amoeba_to_attack.Position).Length() < You.Amoebas[i].Size * 0.86f)
                                        {
                                            if (amoeba_to_attack.PursuingAmoeba == null || (amoeba_to_attack.PursuingAmoeba.Position - amoeba_to_attack.Position).Length() > You.Amoebas[i].Size * 2)
                                            {
                                                amoeba_to_attack.PursuingAmoeba = You.Amoebas[i];
                                            }

                                            // The enemy cluster turns on the player when it has no
                                            // target, or when the player is nearer than 80% of its
                                            // current target's distance.
                                            if (You.PursuingCluster.PursuingCluster == null || (You.PursuingCluster.PursuingCluster.Position - You.Position).Length() <
                                                (You.PursuingCluster.PursuingCluster.Position - You.PursuingCluster.Position).Length() * 0.8f)
                                            {
                                                You.PursuingCluster.PursuingCluster = You;
                                            }

                                            amoeba_to_attack.Health -= You.Amoebas[i].Atkstrength / (1 + (amoeba_to_attack.Defense / 10));

                                            You.Amoebas[i].velocity = Vector2.Zero;

                                            You.Amoebas[i].currentAnim++;
                                            if (You.Amoebas[i].currentAnim >= You.Amoebas[i].Animation.Length)
                                                You.Amoebas[i].currentAnim = 0;
                                            if (You.Amoebas[i].Health <= 0)
                                            {
                                                You.RemoveAmoeba(You.Amoebas[i]);
                                                // i steps back so the amoeba moved into this slot is
                                                // handled in the same pass.
                                                i--;
                                            }
                                            if (amoeba_to_attack.Health <= 0) //amoeba killed
                                            {
                                                You.PursuingCluster.RemoveAmoeba(amoeba_to_attack);
                                                // One photon per kill, so a speed upgrade at 10
                                                // photons takes ten kills.
                                                player.CondensedLightPhotons += 1;

                                                // A wiped cluster without a colony is despawned. If
                                                // it had a colony and the player has none, the
                                                // player captures it. If the player already has one,
                                                // the cluster's colony wall becomes the next target.
                                                if (You.PursuingCluster.Amoebas.Count == 0)
                                                {
                                                    You.IsUnderAttack = false;
                                                    if (You.PursuingCluster.Colony == null)
                                                        Others.Remove(You.PursuingCluster);
                                                    You.IndividualVelocity = false;
                                                    if (You.PursuingCluster.Colony != null && You.Colony == null)
                                                    {
                                                        // Capture takes over the enemy's colony object and
                                                        // records its wall size in Player, so LoadYou can
                                                        // rebuild it.
                                                        You.Colony = You.PursuingCluster.Colony;
                                                        player.HasColony = true;
                                                        player.ColonyCircs = You.Colony.Circs.Count;
                                                        Others.Remove(You.PursuingCluster);
                                                    }
                                                    else if (You.PursuingCluster.Colony != null)
                                                    {
                                                        You.IsPursuingColony = true;
                                                        You.PursuingColony = You.PursuingCluster.Colony;
                                                    }
                                                    You.PursuingCluster = null;
                                                    // Stops this frame's amoeba loop, since the pursued
                                                    // cluster is now null.
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Ranged player amoebas need ammo in stock, and fire only
                                        // while their target is within You.Range.
                                        if ((You.Amoebas[i].Position - amoeba_to_attack.Position).Length() < You.Range && player.Ammo > 0)
                                        {
                                            if (amoeba_to_attack.PursuingAmoeba == null || (amoeba_to_attack.PursuingAmoeba.Position - amoeba_to_attack.Position).Length() > You.Amoebas[i].Size * 2)
                                            {
                                                amoeba_to_attack.PursuingAmoeba = You.Amoebas[i];
                                            }

                                            if (You.PursuingCluster.PursuingCluster == null || (You.PursuingCluster.PursuingCluster.Position - You.Position).Length() <
                                                (You.PursuingCluster.PursuingCluster.Position - You.PursuingCluster.Position).Length() * 0.8f)
                                            {
                                                You.PursuingCluster.PursuingCluster = You;
                                            }

                                            // Ammo is taken before FinalStageShoot is called.
                                            player.Ammo -= 1;
                                            PoisonCircle poison = You.Amoebas[i].FinalStageShoot(amoeba_to_attack.Position - You.Amoebas[i].Position);
                                            if (poison != null)
                                            {
                                                amoeba_to_attack.IncomingPoisons.Add(poison);
                                            }

                                            You.Amoebas[i].velocity = Vector2.Zero;
                                            You.Amoebas[i].currentAnim++;
                                            if (You.Amoebas[i].currentAnim >= You.Amoebas[i].Animation.Length)
                                                You.Amoebas[i].currentAnim = 0;
                                            if (You.Amoebas[i].Health <= 0)
                                            {
                                                You.RemoveAmoeba(You.Amoebas[i]);
                                                i--;
                                            }
                                        }
                                    }
                                }
                                else if (!PoisonKilledAmoeba && IsAttacking && You.PursuingColony != null && You.IsPursuingColony)
                                {
                                    // Wall attack: each amoeba picks a random wall circle, moves
                                    // toward it and wears it down.
                                    You.IndividualVelocity = true;
                                    // This pass drives amoeba i alone (the outer loop steps
                                    // through the amoebas), so each attacker hits its wall circle
                                    // once per frame.
                                    for (int j = i; j == i; j++)
                                    {
                                        GeneratedAmoeba amoeba = You.Amoebas[j];
                                        // A new circle is picked when the amoeba has none or its
                                        // last one was destroyed; an empty wall leaves it without
                                        // a target.
                                        if (!amoeba.IsAttackingCirc || amoeba.AttackingColonyCirc == null)
                                        {
                                            amoeba.IsAttackingCirc = true;
                                            if (You.PursuingColony.Circs.Count > 0)
                                                amoeba.AttackingColonyCirc = You.PursuingColony.Circs[random.Next(0, You.PursuingColony.Circs.Count)];
                                        }

                                        if (amoeba.IsAttackingCirc && amoeba.AttackingColonyCirc != null)
                                        {
                                            // This uses the amoeba's own speed rather than the
                                            // cluster's.
                                            amoeba.velocity =
                                                amoeba.Speed * (1 / You.Acceleration) *
                                                OddsNEnds.NormalizeWithoutNA(amoeba.AttackingColonyCirc.Position - amoeba.Position);

                                            // Wall damage is attack / 90 per frame, e.g. 1/90 ≈
                                            // 0.011 for attack 1.
                                            amoeba.AttackingColonyCirc.health -= amoeba.Atkstrength / 90;

                                            if (amoeba.AttackingColonyCirc.health <= 0)
                                            {
                                                amoeba.IsAttackingCirc = false;
                                                // Each wall circle destroyed yields one particle,
                                                // once, though several attackers may share it.
                                                if (You.PursuingColony.Circs.Remove(amoeba.AttackingColonyCirc))
                                                    player.UsableCircles++;
                                                // With the wall gone the colony stops being a
                                                // target, and its cluster is despawned if it has no
                                                // amoebas left.
                                                if (You.PursuingColony.Circs.Count == 0)
                                                {
                                                    You.PursuingColony = null;
                                                    You.IsPursuingColony = false;
                                                    if (You.PursuingCluster == null || You.PursuingCluster.Amoebas.Count == 0)
                                                        Others.Remove(You.PursuingCluster);
                                                    You.PursuingCluster = null;
                                                    You.IndividualVelocity = false;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                    You.IndividualVelocity = false;
                            }
                        }
                        else
                            You.IndividualVelocity = false;

                        // One spawn roll per playing frame; LoadOther itself refuses to add a
                        // fourth cluster.
                        if (random.Next(0, NewOtherChance) == 0)
                        {
                            LoadOther();
                        }
                    }
                    // The message forms update in every non-loading mode, so their close triggers
                    // work while paused.
                    frmInstructions.Update(gp, ks);
                    frmGameOver.Update(gp, ks);

                    // A connected pad takes all input; otherwise the mouse and keyboard branch
                    // below is used.
                    if (gp.IsConnected)
                    {
                        if (Animations.gameMenu == GameMenu.Playing)
                        {
                            // Stick steering is ignored while attacking; the cluster then follows
                            // its amoebas' targets.
                            if (!IsAttacking)
                            {
                                Vector2 Direction = gp.ThumbSticks.Left;
                                Direction = OddsNEnds.NormalizeWithoutNA(Direction);
                                if (Direction.Length() > 0.15f)
                                {
                                    You.IndividualVelocity = false;
                                    // New velocity is the old one divided by Acceleration plus the
                                    // stick direction. Y is negated because the stick's up is
                                    // positive while screen Y grows downward.
                                    You.velocity = (You.velocity) / You.Acceleration + new Vector2(Direction.X, -Direction.Y);
                                    // Speeds above Speed are scaled back to Speed / Acceleration
                                    // in the same direction.
                                    if (You.velocity.Length() > You.Speed)
                                        You.velocity = OddsNEnds.NormalizeWithoutNA(You.velocity) * You.Speed * (1 / You.Acceleration);
                                    ManualMove = true;
                                }
                                else
                                    ManualMove = false;
                            }

                            // Y only disengages. It starts the 4-second cooldown during which the
                            // automatic attack check stays off.
                            if (gp.IsButtonDown(Buttons.Y) && PrevGP.IsButtonUp(Buttons.Y))
                            {
                                if (IsAttacking)
                                {
                                    IsAttacking = false;
                                    StartAttackTime = (int)gameTime.TotalGameTime.TotalSeconds;
                                    AttackingTimeLeft = 4;
                                }
                            }
                            if (gp.IsButtonDown(Buttons.X) && PrevGP.IsButtonUp(Buttons.X))
                            {
                                // Opening a form pauses the simulation through gameMenu while
                                // leaving isPaused false, so the pause text stays hidden.
                                frmUpgradeShowing = true;
                                Animations.gameMenu = GameMenu.Paused;
                            }
                            if (gp.IsButtonDown(Buttons.A) && PrevGP.IsButtonUp(Buttons.A))
                            {
                                // The colony form is only offered inside the player's own colony
                                // radius. Its options are re-rolled before it opens.
                                if (You.Colony != null && (You.Position - You.Colony.Position).Length() < You.Colony.Radius)
                                {
                                    RefreshfrmColony();
                                    frmColonyShowing = true;
                                    Animations.gameMenu = GameMenu.Paused;
                                }
                            }
                            if (gp.IsButtonDown(Buttons.Start) && PrevGP.IsButtonUp(Buttons.Start))
                            {
                                Animations.gameMenu = GameMenu.Paused;
                                isPaused = true;
                            }
                        }
                        else if (frmUpgradeShowing)
                        {
                            // Start closes the upgrade form and returns to Playing. The other
                            // buttons go to frmUpgrade_OnClick through the form.
                            frmUpgrade.Update(gp, ks);

                            if (gp.IsButtonDown(Buttons.Start) && PrevGP.IsButtonUp(Buttons.Start))
                            {
                                frmUpgrade.Clear();
                                frmUpgradeShowing = false;
                                FormStatusString = "";
                                if (Animations.gameMenu == GameMenu.Paused)
                                    Animations.gameMenu = GameMenu.Playing;
                            }
                        }
                        else if (frmColonyShowing)
                        {
                            // Same close behaviour for the colony form.
                            frmColony.Update(gp, ks);

                            if (gp.IsButtonDown(Buttons.Start) && PrevGP.IsButtonUp(Buttons.Start))
                            {
                                frmColony.Clear();
                                frmColonyShowing = false;
                                ColonyStatusString = "";
                                if (Animations.gameMenu == GameMenu.Paused)
                                    Animations.gameMenu = GameMenu.Playing;
                            }
                        }
                        else if (Animations.gameMenu == GameMenu.Paused)
                        {
                            // Start resumes. Back copies the live amoeba count and each amoeba's
                            // health into Player, then raises MainMenu.
                            if (isPaused)
                            {
                                if (gp.IsConnected)
                                {
                                    if (gp.IsButtonDown(Buttons.Start) && PrevGP.IsButtonUp(Buttons.Start))
                                    {
                                        isPaused = false;
                                        Animations.gameMenu = GameMenu.Playing;
                                    }
                                    else if (gp.IsButtonDown(Buttons.Back) && PrevGP.IsButtonUp(Buttons.Back))
                                    {
                                        player.Ameobas = You.Amoebas.Count;
                                        player.AmoebaHealths = new List<float>();
                                        for (int i = 0; i < You.Amoebas.Count; i++)
                                        {
                                            player.AmoebaHealths.Add(You.Amoebas[i].Health);
                                        }

                                        if (MainMenu != null)
                                            MainMenu(player);
                                    }
                                }
                            }
                        }
                        else if (Animations.gameMenu == GameMenu.GameOver)
                        {
                            // The game-over form is shown once. Start is read as held, not as an
                            // edge, so one press restarts at once.
                            if (!frmGameOver.Visible)
                            {
                                frmGameOver.Show();
                            }
                            if (gp.IsButtonDown(Buttons.Start))
                            {
                                // Restores starting values in Player before LoadYou runs.
                                // AmoebaHealths is refilled with one 50 per amoeba first, because
                                // LoadYou reads health i from it.
                                You.Amoebas.Clear();
                                player.CondensedLightPhotons = 0;
                                player.Ameobas = StartingYouCount;
                                player.RangedAmoebas = 0;
                                player.AmoebaHealth = 50;
                                player.AmoebaHealths.Clear();
                                for (int a = 0; a < player.Ameobas; a++)
                                    player.AmoebaHealths.Add(50);
                                player.AmoebaAtkRange = 200;
                                player.AmoebaSpeed = 1.6f;
                                player.AmoebaDefense = 2;
                                player.AmoebaAtkStrength = 1;
                                player.AmoebaFiringPower = 5;
                                player.AmoebaFiringSpeed = 30;
                                player.ColonyCircs = 0;
                                player.AmoebaGenerator = false;
                                player.RangedAmoebaGenerator = false;
                                player.ColonyHealingAura = false;
                                player.ColonyPoisonField = false;
                                player.ColonyHealingRate = 1;
                                player.ColonyPoisonRate = 1;
                                player.UsableCircles = 0;
                                player.FinalLevel = 0;
                                player.HasColony = false;
                                player.MaxAmmo = 1000;
                                player.Ammo = 1000;

                                // Enemies, colony and pursuit targets are cleared so the rebuilt
                                // cluster starts fresh.
                                Others.Clear();
                                You.Colony = null;
                                You.PursuingCluster = null;
                                You.PursuingColony = null;
                                LoadYou();
                                Animations.gameMenu = GameMenu.Playing;
                            }
                        }
                    }
                    else
                    {
                        // Mouse steering points from the screen centre toward the cursor while the
                        // left button is held; no speed cap is applied on this path.
                        MouseState mouse = Mouse.GetState();

                        Vector2 Direction = new Vector2(mouse.X - view.Width / 2, mouse.Y - view.Height / 2);
                        Direction = OddsNEnds.NormalizeWithoutNA(Direction);
                        if (mouse.LeftButton == ButtonState.Pressed)
                        {
                            You.IndividualVelocity = false;
                            You.velocity = (You.velocity) / You.Acceleration + new Vector2(Direction.X, Direction.Y);
                            ManualMove = true;
                        }
                        else
                            ManualMove = false;

                        if (ks.IsKeyDown(Keys.Y) && PrevKS.IsKeyUp(Keys.Y))
                        {
                            // On this path, Y toggles Aggressive, and turning it off drops the
                            // current target cluster.
                            Aggressive = !Aggressive;
                            if (!Aggressive)
                                You.PursuingCluster = null;
                        }
                    }

                    PrevGP = gp;
                    // The keyboard is read again here, while the pad keeps the state read at the
                    // top of the frame.
                    PrevKS = Keyboard.GetState();
                }
                else
                {
                    // Loading branch: the loading screen animates until the worker clears Loading,
                    // then Start, or Enter without a pad, begins play.
                    loadScreen.Update();

                    //move on when load thread finishes
                    if (!Loading)
                    {
                        if (gp.IsConnected) //controller
                        {
                            if (gp.IsButtonDown(Buttons.Start))
                            {
                                Animations.gameMenu = GameMenu.Playing;
                                if (!IsPlayingSong)
                                {
                                    IsPlayingSong = true;
                                    // The first song starts here, so CurrentSong moves to 1 and
                                    // the Playing branch continues with the other song.
                                    MediaPlayer.Play(FinalSong[0]);
                                    CurrentSong++;
                                    // Storing this frame's pad state stops the same Start press
                                    // from being read as a new press in the Playing branch.
                                    PrevGP = gp;
                                }

                                if (!frmInstructionsShowed)
                                {
                                    // The instructions open the first time play starts, except on
                                    // Hard difficulty.
                                    if (Animations.Difficulty != Difficulty.Hard)
                                        frmInstructions.Show();
                                    frmInstructionsShowed = true;
                                }
                            }
                        }
                        else //computer
                        {
                            if (ks.IsKeyDown(Keys.Enter))
                            {
                                Animations.gameMenu = GameMenu.Playing;

                                if (!IsPlayingSong)
                                {
                                    IsPlayingSong = true;
                                    MediaPlayer.Play(FinalSong[0]);
                                    CurrentSong++;
                                    PrevKS = ks;
                                }

                                if (!frmInstructionsShowed)
                                {
                                    if (Animations.Difficulty != Difficulty.Hard)
                                        frmInstructions.Show();
                                    frmInstructionsShowed = true;
                                }
                            }
                        }
                    }
                }
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Draws the stage in one sprite batch, which is briefly ended and restarted so the grid is
        /// drawn under the shader. On top come clusters, radar, health bars, colony arrow, HUD
        /// prompts, forms and hints. While loading it draws the loading screen with the intro text
        /// instead.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);

            spriteBatch.Begin();
            if (Animations.gameMenu != GameMenu.Loading)
            {
                // The plain batch opened above is closed so the grid can be drawn in a batch with
                // the effect pass active.
                spriteBatch.End();
                // Fade grows with playing frames, e.g. 2.0 after 60 frames.
                effect.Parameters["Fade"].SetValue(Frame / 30.0f);

                effect.CurrentTechnique = effect.Techniques["Jello"];
                effect.Parameters["Potency"].SetValue(.02f);
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
                effect.Begin();
                effect.CurrentTechnique.Passes[0].Begin();
                // The loops cover half the screen plus two tiles in each direction. Each (i, j)
                // tile is drawn in up to four quadrants around the centre, and the i == 0 and j ==
                // 0 checks stop the centre row and column being drawn twice.
                for (int i = 0; i < view.Width / 2 + GridWidth * 2; i += GridWidth)
                {
                    for (int j = 0; j < view.Height / 2 + GridWidth * 2; j += GridWidth)
                    {
                        // The offset is the negated position modulo the tile width, so the grid
                        // scrolls against the player's movement. In C# the remainder keeps the
                        // dividend's sign, e.g. −300 % 128 = −44.
                        float x = -You.Position.X % GridWidth;
                        float y = -You.Position.Y % GridWidth;
                        spriteBatch.Draw(GridTexture, new Rectangle((int)(x + i + view.Width / 2), (int)(y + j + view.Height / 2), GridWidth, GridWidth), player.FillColor);
                        if (i != 0)
                        {
                            spriteBatch.Draw(GridTexture, new Rectangle((int)(x - i + view.Width / 2), (int)(y + j + view.Height / 2), GridWidth, GridWidth), player.FillColor);

                            if (j != 0)
                                spriteBatch.Draw(GridTexture, new Rectangle((int)(x - i + view.Width / 2), (int)(y - j + view.Height / 2), GridWidth, GridWidth), player.FillColor);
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
                // Back to a plain batch for everything else.
                spriteBatch.Begin();

                //Draw everyone
                You.Draw(spriteBatch, You.PlayerOffset);

                // Every enemy cluster is drawn with the player's offset, the same one the player's
                // cluster is drawn with.
                for (int i = 0; i < Others.Count; i++)
                {
                    Others[i].Draw(spriteBatch, You.PlayerOffset);
                }

                //Radar
                spriteBatch.Draw(Radar, new Vector2(view.Width / 2 - Radar.Width / 2, view.TitleSafeArea.Y),
                    new Color(Color.DarkBlue, 0.7f));
                // The player is always the white dot at the radar's centre.
                spriteBatch.Draw(Radar, new Rectangle(view.Width / 2 - 2, view.TitleSafeArea.Y + Radar.Height / 2 - 2, 4, 4), Color.White);

                if (You.Colony != null)
                {
                    if ((You.Colony.Position - You.Position).Length() < 2000)
                    {
                        // Radar scale maps 2000 px to the 50 px radius, e.g. a colony 1000 px
                        // right of the player is drawn 25 px right of centre; farther objects are
                        // not shown.
                        Vector2 ColonyPos = ((You.Colony.Position - You.Position) / 2000) * (float)Radar.Width / 2;
                        spriteBatch.Draw(Radar, new Rectangle((int)(view.Width / 2 + ColonyPos.X - 2), (int)(view.TitleSafeArea.Y + ColonyPos.Y + Radar.Height / 2 - 2), 4, 4), Color.Cyan);
                    }
                }

                for (int i = 0; i < Others.Count; i++)
                {
                    // Red dots mark enemy clusters that still have amoebas; yellow dots mark enemy
                    // colonies, even when their cluster is empty.
                    if (Others[i].Amoebas.Count > 0)
                    {
                        if ((Others[i].Position - You.Position).Length() < 2000)
                        {
                            Vector2 AmoebaPos = ((Others[i].Position - You.Position) / 2000) * (float)Radar.Width / 2;
                            spriteBatch.Draw(Radar, new Rectangle((int)(view.Width / 2 + AmoebaPos.X - 2), (int)(view.TitleSafeArea.Y + AmoebaPos.Y + Radar.Height / 2 - 2), 4, 4), Color.Red);
                        }
                    }

                    if (Others[i].Colony != null)
                    {
                        if ((Others[i].Colony.Position - You.Position).Length() < 2000)
                        {
                            Vector2 ColonyPos = ((Others[i].Colony.Position - You.Position) / 2000) * (float)Radar.Width / 2;
                            spriteBatch.Draw(Radar, new Rectangle((int)(view.Width / 2 + ColonyPos.X - 2), (int)(view.TitleSafeArea.Y + ColonyPos.Y + Radar.Height / 2 - 2), 4, 4), Color.Yellow);
                        }
                    }
                }

                //Health Bar
                int startPos = view.TitleSafeArea.Y + 100;
                // Bars start 100 px below the safe area's top and stop 100 px above its bottom.
                int endPos = view.TitleSafeArea.Y + view.TitleSafeArea.Height - 100;

                int heightHealth = 4;
                int spacing = 2;

                // Bars stop before endPos. Rows are placed at (spacing + heightHealth) × i.
                for (int i = 0; i < You.Amoebas.Count && (startPos + ((spacing + heightHealth) * i)) < endPos; i++)
                {
                    // Bar width is health × 2 + 1, e.g. 101 px at health 50.
                    spriteBatch.Draw(blankTexture, new Rectangle(view.TitleSafeArea.X, startPos + ((spacing + heightHealth) * i), ((int)You.Amoebas[i].Health * 2) + 1, heightHealth), Color.Green);
                }

                //Drawing arrow to colony
                {
                    if (You.Colony != null)
                    {
                        // The arrow sits on a ring of radius (safe height / 2 − 128) around the
                        // screen centre, e.g. 196 px for a 648 px safe height. It is rotated by
                        // the direction's angle plus π.
                        Vector2 tTarget = OddsNEnds.NormalizeWithoutNA(You.Colony.Position - You.Position);
                        tTarget *= (view.TitleSafeArea.Height / 2) - 128;

                        ArrowBase.Position = tTarget + new Vector2(view.Width / 2, view.Height / 2);
                        ArrowBase.Rotation = OddsNEnds.ATan(tTarget) + (float)Math.PI;
                        ArrowBase.Draw(spriteBatch);
                    }
                }

                //Displaying text on screen

                if (!frmUpgradeShowing && !frmColonyShowing)
                {
                    // These prompts only show while no form is open: Disengage while attacking, or
                    // the cooldown count after Y.
                    if (IsAttacking)
                    {
                        spriteBatch.Draw(ButtonY, new Rectangle(view.TitleSafeArea.X + view.TitleSafeArea.Width - 200, view.TitleSafeArea.Y + view.TitleSafeArea.Height - 64, 32, 32), Color.White);
                        spriteBatch.DrawString(MessageFont, "Disengage", new Vector2(view.TitleSafeArea.X + view.TitleSafeArea.Width - 168, view.TitleSafeArea.Y + view.TitleSafeArea.Height - 64), Color.Red);
                    }
                    else
                    {
                        if (AttackingTimeLeft > 0)
                        {
                            spriteBatch.Draw(ButtonY, new Rectangle(view.TitleSafeArea.X + view.TitleSafeArea.Width - 200, view.TitleSafeArea.Y + view.TitleSafeArea.Height - 64, 32, 32), new Color(Color.White, 0.7f));
                            spriteBatch.DrawString(MessageFont, "Attack (" + AttackingTimeLeft + ")", new Vector2(view.TitleSafeArea.X + view.TitleSafeArea.Width - 168, view.TitleSafeArea.Y + view.TitleSafeArea.Height - 64), new Color(Color.White, 0.7f));
                        }
                    }
                    // The Enter Colony prompt uses the same radius test as the A button in Update.
                    if (You.Colony != null && (You.Position - You.Colony.Position).Length() < You.Colony.Radius)
                    {
                        string EnterColonyString = "Enter Colony";
                        spriteBatch.Draw(ButtonA, new Rectangle((int)(view.Width / 2 - MessageFont.MeasureString(EnterColonyString).X / 2 - ButtonA.Width / 2), view.Height / 2 - 16, 32, 32), Color.White);
                        spriteBatch.DrawString(MessageFont, EnterColonyString, new Vector2((int)(view.Width / 2 - MessageFont.MeasureString(EnterColonyString).X / 2 + ButtonA.Width / 2 + 10), (int)(view.Height / 2 - MessageFont.MeasureString(EnterColonyString).Y / 2)), Color.Cyan);
                    }
                    spriteBatch.Draw(ButtonX, new Rectangle(view.TitleSafeArea.X + 10, view.TitleSafeArea.Y + view.TitleSafeArea.Height - 64, 32, 32), Color.White);
                    spriteBatch.DrawString(MessageFont, "Upgrade Amoebas", new Vector2(view.TitleSafeArea.X + 10 + ButtonX.Width, view.TitleSafeArea.Y + view.TitleSafeArea.Height - 64), Color.Yellow);
                }

                if (frmUpgradeShowing)
                {
                    // Each open form is drawn with its status line two text lines above the Start
                    // hint.
                    frmUpgrade.Draw(spriteBatch);
                    string String = "Press Start To Continue";
                    spriteBatch.DrawString(MessageFont, String, new Vector2(view.Width / 2 - MessageFont.MeasureString(String).X / 2, view.Y + view.Height - 10 - MessageFont.MeasureString(String).Y * 2), Color.White);

                    String = FormStatusString;
                    spriteBatch.DrawString(MessageFont, String, new Vector2(view.Width / 2 - MessageFont.MeasureString(String).X / 2, view.Y + view.Height - 10 - MessageFont.MeasureString(String).Y * 4), Color.White);

                }
                if (frmColonyShowing)
                {
                    frmColony.Draw(spriteBatch);
                    string String = "Press Start To Continue";
                    spriteBatch.DrawString(MessageFont, String, new Vector2(view.Width / 2 - MessageFont.MeasureString(String).X / 2, view.Y + view.Height - 10 - MessageFont.MeasureString(String).Y * 2), Color.White);

                    String = ColonyStatusString;
                    spriteBatch.DrawString(MessageFont, String, new Vector2(view.Width / 2 - MessageFont.MeasureString(String).X / 2, view.Y + view.Height - 10 - MessageFont.MeasureString(String).Y * 4), Color.White);
                }

                //Circles And Photons
                spriteBatch.Draw(CircleIcon, new Rectangle(view.TitleSafeArea.X + view.TitleSafeArea.Width - 200, view.TitleSafeArea.Y + 32, 32, 32), player.FillColor);
                // Particle count next to the icon, then the photon count vertically centred on the
                // photon texture.
                spriteBatch.DrawString(MessageFont, player.UsableCircles.ToString(), new Vector2(view.TitleSafeArea.X + view.TitleSafeArea.Width - 168, view.TitleSafeArea.Y + 32), Color.White);
                spriteBatch.Draw(photon.Texture, new Vector2(view.TitleSafeArea.X + view.TitleSafeArea.Width - 200, view.TitleSafeArea.Y + 96), Color.White);
                spriteBatch.DrawString(MessageFont, player.CondensedLightPhotons.ToString(), new Vector2(view.TitleSafeArea.X + view.TitleSafeArea.Width - 168, view.TitleSafeArea.Y + 96 + photon.Texture.Width / 2 - MessageFont.MeasureString(player.CondensedLightPhotons.ToString()).Y / 2), Color.White);

                //Draw Amoeba Count
                if (You.Amoebas.Count > 0)
                {
                    // The player's first amoeba's first animation frame serves as the icon for the
                    // amoeba count.
                    spriteBatch.Draw(You.Amoebas[0].Animation[0], new Vector2(view.TitleSafeArea.X + 10, view.TitleSafeArea.Y + 32), player.FillColor);
                    spriteBatch.DrawString(MessageFont, You.Amoebas.Count.ToString(), new Vector2(view.TitleSafeArea.X + 20 + You.Amoebas[0].Animation[0].Width, view.TitleSafeArea.Y + 32 + You.Amoebas[0].Animation[0].Height / 2 - MessageFont.MeasureString(You.Amoebas.Count.ToString()).Y / 2), Color.White);
                }

                // Ammo is shown only once the ranged generator exists, since only then can ammo be
                // used.
                if (player.RangedAmoebaGenerator)
                {
                    spriteBatch.Draw(CircleIcon, new Rectangle(view.TitleSafeArea.X, view.Height / 2 - 32, 32, 32), Color.Green);
                    spriteBatch.DrawString(MessageFont, player.Ammo + "/" + player.MaxAmmo, new Vector2(view.TitleSafeArea.X, view.Height / 2 - 32), Color.White);

                }
                // Forms are drawn after the HUD so they cover it; the pause text is drawn only for
                // the pause menu itself.
                frmInstructions.Draw(spriteBatch);
                frmGameOver.Draw(spriteBatch);
                if (isPaused)
                {
                    string PausedString = "Press Start to Continue or Back to Exit to Main Menu";
                    spriteBatch.DrawString(MessageFont, PausedString, new Vector2(view.Width / 2 - MessageFont.MeasureString(PausedString).X / 2, view.Height / 2 - MessageFont.MeasureString(PausedString).Y / 2), Color.White);

                }

                //Draws a hint if possible
                if (HintFrames > 0)
                {
                    // Alpha follows |sin(HintFrames / 12)|, so the hint pulses while its timer
                    // runs down in Update.
                    spriteBatch.DrawString(MessageFont, Hint, new Vector2(view.Width / 2 - MessageFont.MeasureString(Hint).X / 2, view.TitleSafeArea.Y + view.TitleSafeArea.Height - MessageFont.MeasureString(Hint).Y),
                        new Color(Color.White, (float)Math.Abs(Math.Sin(HintFrames / 12.0f))));
                }
                // A new hint is rolled every drawn frame while none is showing; values 0 to 4 of
                // 1200 can pick one.
                int hint = random.Next(0, 1200);
                // A roll of 0 always yields a hint, chosen by priority: speed below 2, no colony,
                // no amoeba generator, then a general tip, since the last two cases cover both
                // values of AmoebaGenerator.
                if (HintFrames <= 0 && You.Speed < 2 && hint == 0)
                {//speed hint
                    HintFrames = HintDuration;
                    Hint = "Upgrade speed to at least 2.";
                }
                else if (HintFrames <= 0 && You.Colony == null && hint == 0)
                {//Colony hint
                    HintFrames = HintDuration;
                    Hint = "Locate and capture a colony.";
                }
                else if (HintFrames <= 0 && !player.AmoebaGenerator && hint == 0)
                {//Amoeba Generator hint
                    HintFrames = HintDuration;
                    Hint = "Construct an Amoeba Generator.";
                }
                else if (HintFrames <= 0 && player.AmoebaGenerator && hint == 0)
                {
                    HintFrames = HintDuration;
                    Hint = "Continue to upgrade your amoebas and the colony.";
                }
                else if (HintFrames <= 0 && hint == 1)
                {
                    HintFrames = HintDuration;
                    Hint = "Use the radar to locate other amoeba armies.";
                }
                else if (HintFrames <= 0 && hint == 2)
                {
                    HintFrames = HintDuration;
                    Hint = "Destroy amoebas and collect light photons.";
                }
                else if (HintFrames <= 0 && You.Colony != null && hint == 3)
                {
                    HintFrames = HintDuration;
                    Hint = "Collect particles from amoeba colonies.";
                }
                else if (HintFrames <= 0 && player.AmoebaGenerator && hint == 4)
                {
                    HintFrames = HintDuration;
                    Hint = "Continue to build the army.";
                }
            }
            else
            {
                // Loading view: "Loading..." while the worker runs, then "Press Start", with the
                // intro story below.
                loadScreen.Draw();
                if (Loading)
                {
                    string LoadingString = "Loading...";
                    spriteBatch.DrawString(MessageFont, LoadingString, new Vector2(this.Game.GraphicsDevice.Viewport.Width / 2 - MessageFont.MeasureString(LoadingString).X / 2, this.Game.GraphicsDevice.Viewport.Height / 2 - MessageFont.MeasureString(LoadingString).Y / 2), Color.White);
                }
                else
                {
                    string PressStart = "Press Start";
                    spriteBatch.DrawString(MessageFont, PressStart, new Vector2(view.Width / 2 - MessageFont.MeasureString(PressStart).X / 2, view.Height / 2 - MessageFont.MeasureString(PressStart).Y / 2), Color.White);
                }
                // The intro is wrapped to the safe-area width, and each line is spaced by the
                // height of "Ay".
                List<string> Intro = AmoebaForm.WordWrap(MessageFont, "Just as the last amoeba was created, an army of amoebas overwhelmed the colony. Your amoebas were able to escape, but the colony was not so lucky. You are in control of a small army of amoebas now. Use them to take vengeance on those slimy, uncivilized, barbarian amoebas. Capture a colony, create another amoeba generator, " +
                    "and increase your amoeba army to take over as much of the microscopic world as you can.", view.TitleSafeArea.Width);
                for (int i = 0; i < Intro.Count; i++)
                {
                    spriteBatch.DrawString(MessageFont, Intro[i], new Vector2(view.TitleSafeArea.X, view.TitleSafeArea.Y + MessageFont.MeasureString("Ay").Y * i),
                        Color.Cyan);
                }
            }

            // This single End closes whichever batch is open, the restarted one in the playing
            // view or the first one in the loading view.
            spriteBatch.End();
            base.Draw(gameTime);
        }
    }
}
