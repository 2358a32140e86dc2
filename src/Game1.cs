/*
 * Hosts the game and moves between a start screen and seven numbered stages by adding and removing
 * game components. The constructor queues an Awakening component, and its Finish event builds the
 * start screen. The start screen's play event and each stage's StageComplete and MainMenu events
 * call back into this class, which reads and advances the shared static Animations.Stage to choose
 * the next component. Player progress is updated when a stage is completed and saved to
 * Animations.Storage when a gamer is signed in.
 */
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


namespace Amoeba
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// The Player handed from stage to stage; every callback that receives a player overwrites
        /// this field with it.
        /// </summary>
        Player player;
        SpriteBatch spriteBatch;
        GraphicsDeviceManager graphics;
       
        /// <summary>
        /// Each field holds the most recent component of that kind, or null. RemoveComponents and
        /// the stage transitions check them with Components.Contains before disabling and removing
        /// them.
        /// </summary>
        StartUpScreen Start;
        AmoebaStage Amoeba;
        VirusStage Virus;
        NeuronStage Neuron;
        TurretStage Turret;
        FinalStage Final;

        Random random;

        public Game1()
        {
            // Gamer.SignedInGamers, which Save reads, depends on this gamer services component
            // being registered. It is added first, so it sits at index 0 of Components.
            Components.Add(new GamerServicesComponent(this));

            Animations.Difficulty = Difficulty.Normal;

            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferHeight = 720;
            graphics.PreferredBackBufferWidth = 1280;

            // A tick is 100 ns, so 333333 ticks is about 33.3 ms per fixed update, roughly 30
            // updates per second.
            TargetElapsedTime = TimeSpan.FromTicks(333333);
            
            Content.RootDirectory = "Content";
            // These shared arrays are only allocated here, before any content is loaded. The
            // Texture2D slots stay null until something assigns them.
            Animations.FillCirc = new Texture2D[7];
            Animations.OpenCirc = new Texture2D[7];
            Animations.playerIndex = PlayerIndex.One;
            Animations.Textures = new Texture2D[20, 30];

            player = new Player();

            random = new Random();
            
            MediaPlayer.IsRepeating = false;

           

            // Awakening runs first; when it raises Finish, the parameterless ReturnToMenu replaces
            // it with the start screen.
            Awakening awake = new Awakening(this);
            awake.Finish += new Awakening.OnFinish(ReturnToMenu);
            awake.Enabled = true;
            Components.Add(awake);
        }

        private void ExitGame()
        {
            if (Components.Contains(Start))
            {
                Start.Enabled = false;
                Components.Remove(Start);
            }
            
            Exit();
        }

        private void ReturnToMenu()
        {
            // The loop starts at 1 so the GamerServicesComponent at index 0 is kept. Each removal
            // shifts the later components down one place while i still advances.
            for (int i = 1; i < Components.Count; i++)
            {
                Components.Remove(Components[i]);
            }
            
            Start = new StartUpScreen(this, player);
            Start.player = player;
            // The start screen reports Play through ResetComponents, which builds whichever
            // component Animations.Stage selects.
            Start.play += new StartUpScreen.Play(ResetComponents);
            Start.exit += new StartUpScreen.ExitGame(ExitGame);
            Start.Enabled = true;
            Components.Add(Start);       
        }

        /// <summary>
        /// Called from a stage's MainMenu event and from Game1_StageComplete. Progress is saved
        /// only when the stage equals GameStage.PursueAndDestroy. Setting Stage to 0 before
        /// ResetComponents makes it build a fresh start screen.
        /// </summary>
        private void ReturnToMenu(Player player)
        {
            if (Animations.Stage == GameStage.PursueAndDestroy) Save(player);
            RemoveComponents();
            MediaPlayer.Stop();
            Animations.Stage = 0;
            
        
            ResetComponents(player);
           
        }

        /// <summary>
        /// Disables each tracked component before removing it. A field that is null or no longer in
        /// Components is skipped by the Contains check.
        /// </summary>
        private void RemoveComponents()
        {
            if (Components.Contains(Start))
            {
                Start.Enabled = false;
                Components.Remove(Start);
            }
            if (Components.Contains(Virus))
            {
                Virus.Enabled = false;
                Components.Remove(Virus);
            }
            if (Components.Contains(Neuron))
            {
                Neuron.Enabled = false;
                Components.Remove(Neuron);
            }
            if (Components.Contains(Amoeba))
            {
                Amoeba.Enabled = false;
                Components.Remove(Amoeba);
            }
            if (Components.Contains(Turret))
            {
                Turret.Enabled = false;
                Components.Remove(Turret);
            }
            if (Components.Contains(Final))
            {
                Final.Enabled = false;
                Components.Remove(Final);
            }
        }

        private void Save(Player player)
        {
            // Saving is skipped without notice unless a storage device has been set and a gamer is
            // signed in at Animations.playerIndex.
            if (Animations.Storage != null && Gamer.SignedInGamers[Animations.playerIndex] != null)
            {
                OddsNEnds.SaveData(Animations.Storage, typeof(Player), player, "Amoeba");
            }
        }
        /// <summary>
        /// Rebuilds the component for the current Animations.Stage. Stages 1, 3 and 5 all use
        /// AmoebaStage, and stage 7 has no StageComplete handler. A stage value outside 0 to 7 adds
        /// nothing. Apart from the start screen, it does not remove older stage components;
        /// ReturnToMenu(Player) calls RemoveComponents first for that.
        /// </summary>
        private void ResetComponents(Player player)
        {
            this.player = player;
            Animations.player = player;
            
            if (Components.Contains(Start))
            {
                Start.Enabled = false;
                Components.Remove(Start);
            }
            // Clearing Start means a non-zero stage leaves no start screen reference behind.
            Start = null;

            if (Animations.Stage == 0)
            {
                Start = new StartUpScreen(this, player);
                Start.play += new StartUpScreen.Play(ResetComponents);
                Start.exit += new StartUpScreen.ExitGame(ExitGame);
                Start.Enabled = true;
                Components.Add(Start);
            }
            else if (Animations.Stage == 1)
            {
                Amoeba = new AmoebaStage(this, player);
                Amoeba.StageComplete += new AmoebaStage.CompletedStage(Game1_StageComplete);
                Amoeba.MainMenu += new AmoebaStage.ToMainMenu(ReturnToMenu);
                Amoeba.Enabled = true;
                Components.Add(Amoeba);
            }
            else if (Animations.Stage == 2)
            {
                Virus = new VirusStage(this, player);
                Virus.StageComplete += new VirusStage.CompletedStage(Game1_StageComplete);
                Virus.MainMenu += new VirusStage.ToMainMenu(ReturnToMenu);
                Virus.Enabled = true;
                Components.Add(Virus);
            }
            else if (Animations.Stage == 3)
            {
                Amoeba = new AmoebaStage(this, player);
                Amoeba.StageComplete += new AmoebaStage.CompletedStage(Game1_StageComplete);
                Amoeba.MainMenu += new AmoebaStage.ToMainMenu(ReturnToMenu);
                Amoeba.Enabled = true;
                Components.Add(Amoeba);
            }
            else if (Animations.Stage == 4)
            {
                Neuron = new NeuronStage(this, player);
                Neuron.StageComplete += new NeuronStage.CompletedStage(Game1_StageComplete);
                Neuron.MainMenu += new NeuronStage.ToMainMenu(ReturnToMenu);
                Neuron.Enabled = true;
                Components.Add(Neuron);
            }
            else if (Animations.Stage == 5)
            {
                Amoeba = new AmoebaStage(this, player);
                Amoeba.StageComplete += new AmoebaStage.CompletedStage(Game1_StageComplete);
                Amoeba.MainMenu += new AmoebaStage.ToMainMenu(ReturnToMenu);
                Amoeba.Enabled = true;
                Components.Add(Amoeba);
            }
            else if (Animations.Stage == 6)
            {
                Turret = new TurretStage(this, player);
                Turret.StageComplete += new TurretStage.CompletedStage(Game1_StageComplete);
                Turret.MainMenu += new TurretStage.ToMainMenu(ReturnToMenu);
               
                Turret.Enabled = true;
                Components.Add(Turret);
            }
            else if (Animations.Stage == 7)
            {
                Final = new FinalStage(this, player);
                Final.MainMenu += new FinalStage.ToMainMenu(ReturnToMenu);
                Final.Enabled = true;
                Components.Add(Final);
            }
        }

        /// <summary>
        /// Handles completion of the stage in Animations.Stage. It records the result on the
        /// player, advances the stage, saves, then either returns to the menu or swaps in the next
        /// stage component.
        /// </summary>
        void Game1_StageComplete(Player player)
        {
            // Only a Normal completion unlocks Hard for the stage just finished.
            if (Animations.Difficulty == Difficulty.Normal)
                player.UnlockedHard[Animations.Stage] = true;
            // The record stores the difficulty's integer value plus one. It is only raised, so
            // replaying at an easier difficulty never lowers it.
            if (player.CompletedDifficulties[Animations.Stage] < (int)Animations.Difficulty + 1)
            {
                player.CompletedDifficulties[Animations.Stage] = (int)Animations.Difficulty + 1;
            }

            // The stage is advanced before saving so the saved UnlockedStages already includes the
            // next stage. For example, finishing stage 2 makes Stage 3, and UnlockedStages rises
            // to 3 if it was lower.
            Animations.Stage++;
            Animations.player = player;
            if (Animations.Stage > player.UnlockedStages) player.UnlockedStages = Animations.Stage;

            this.player = player;

            Save(player);
            MediaPlayer.Stop();
            // When playing Hard and Hard is still locked for the next stage, the game goes back to
            // the menu instead. The Length check keeps the index inside UnlockedHard when the
            // stage has run past its end.
            if (Animations.Difficulty == Difficulty.Hard && Animations.Stage < player.UnlockedHard.Length && !player.UnlockedHard[Animations.Stage])
                ReturnToMenu(player);
            else
            {
                // Each branch adds the new stage first, then disables and removes the stage that
                // came before it in the fixed order 1 Amoeba, 2 Virus, 3 Amoeba, 4 Neuron, 5
                // Amoeba, 6 Turret, 7 Final. A stage beyond 7 matches no branch and adds nothing.
                if (Animations.Stage == 2)
                {
                    Virus = new VirusStage(this, player);
                    Virus.StageComplete += new VirusStage.CompletedStage(Game1_StageComplete);
                    Virus.MainMenu += new VirusStage.ToMainMenu(ReturnToMenu);
                    Virus.Enabled = true;
                    Components.Add(Virus);
                    if (Components.Contains(Amoeba))
                    {
                        Amoeba.Enabled = false;
                        Components.Remove(Amoeba);
                    }
                    // Clearing the field lets the next AmoebaStage branch or RemoveComponents
                    // treat it as absent until a new instance is assigned.
                    Amoeba = null;
                }
                else if (Animations.Stage == 3)
                {
                    Amoeba = new AmoebaStage(this, player);
                    Amoeba.StageComplete += new AmoebaStage.CompletedStage(Game1_StageComplete);
                    Amoeba.Enabled = true;
                    Amoeba.MainMenu += new AmoebaStage.ToMainMenu(ReturnToMenu);
                    Components.Add(Amoeba);
                    if (Components.Contains(Virus))
                    {
                        Virus.Enabled = false;
                        Components.Remove(Virus);
                    }
                    Virus = null;
                }
                else if (Animations.Stage == 4)
                {
                    Neuron = new NeuronStage(this, player);
                    Neuron.StageComplete += new NeuronStage.CompletedStage(Game1_StageComplete);
                    Neuron.Enabled = true;
                    Neuron.MainMenu += new NeuronStage.ToMainMenu(ReturnToMenu);
                    Components.Add(Neuron);
                    if (Components.Contains(Amoeba))
                    {
                        Amoeba.Enabled = false;
                        Components.Remove(Amoeba);
                    }
                    Amoeba = null;
                }
                else if (Animations.Stage == 5)
                {
                    Amoeba = new AmoebaStage(this, player);
                    Amoeba.StageComplete += new AmoebaStage.CompletedStage(Game1_StageComplete);
                    Amoeba.MainMenu += new AmoebaStage.ToMainMenu(ReturnToMenu);
                    Amoeba.Enabled = true;
                    Components.Add(Amoeba);
                    if (Components.Contains(Neuron))
                    {
                        Neuron.Enabled = false;
                        Components.Remove(Neuron);
                    }
                    Neuron = null;
                }
                else if (Animations.Stage == 6)
                {
                    Turret = new TurretStage(this, player);
                    Turret.StageComplete += new TurretStage.CompletedStage(Game1_StageComplete);
                    Turret.MainMenu += new TurretStage.ToMainMenu(ReturnToMenu);
                    Turret.Enabled = true;
                    Components.Add(Turret);
                    if (Components.Contains(Amoeba))
                    {
                        Amoeba.Enabled = false;
                        Components.Remove(Amoeba);
                    }
                    Amoeba = null;
                }
                else if (Animations.Stage == 7)
                {
                    Final = new FinalStage(this, player);
                    Final.Enabled = true;
                    Final.MainMenu += new FinalStage.ToMainMenu(ReturnToMenu);
                    Components.Add(Final);
                    if (Components.Contains(Turret))
                    {
                        Turret.Enabled = false;
                        Components.Remove(Turret);
                    }
                    Turret = null;
                }
            }
        }

        /// <summary>
        /// The sprite batch and shared button textures are set up before base.Initialize, so
        /// components initialized by it can use them.
        /// </summary>
        protected override void Initialize()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            Animations.ButtonA = Content.Load<Texture2D>("ButtonA");
            Animations.ButtonB = Content.Load<Texture2D>("ButtonB");
            Animations.ButtonX = Content.Load<Texture2D>("ButtonX");
            Animations.ButtonY = Content.Load<Texture2D>("ButtonY");

            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {

            base.LoadContent();
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
           
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {

            // All per-frame logic runs in the enabled components updated by the base call; Game1
            // adds none of its own.
            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            // Drawing is left entirely to the drawable components that the base call draws.
            base.Draw(gameTime);
        }
    }
}
