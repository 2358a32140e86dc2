/*
 * Plays the game's early stages through GameThread. Each test runs its body inside GameThread.Run
 * and opens a stage with PickStage, given a stage number, a difficulty and optionally a saved
 * Player. It then steers the stage by setting the shared VirtualGamePad, pressing buttons and
 * writing the stage's private members, which Field and SetField look up by string name, and steps
 * frames before checking positions, the game's components, Animations' static state and the Player
 * that GameThread.Saved returns. Because members are named by string, renaming one in a stage
 * still compiles but fails here at run time. Tests that reach the stage's worker threads end them
 * with Stop in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Amoeba.Tests
{
    public class AmoebaStageTests
    {
        [Fact]
        public void GrowthLoadsMovesWithTheStickPausesAndGoesBackToTheTitle()
        {
            GameThread.Run(() =>
            {
                using (Game1 game = GameThread.PickStage(1, Difficulty.Hard))
                {
                    AmoebaStage stage = (AmoebaStage)GameThread.Started(game);
                    AmoebaCluster you = GameThread.Field<AmoebaCluster>(stage, "You");
                    Vector2 start = you.Position;
                    // The pad is static, and VirtualGamePad.Update rewrites it only when the
                    // keyboard changes, so a stick set here stays for later frames and later tests
                    // until it is set back to zero.
                    VirtualGamePad.SetThumbSticks(new Vector2(1, 0), Vector2.Zero);
                    GameThread.Frames(game, 15);
                    VirtualGamePad.SetThumbSticks(Vector2.Zero, Vector2.Zero);
                    Assert.True(you.Position.X > start.X);

                    GameThread.PauseResumeAndLeave(game);
                }
            });
        }

        [Fact]
        public void GrowthIsLostWhenEatenAndWonWhenTheGoliathAbsorbsIt()
        {
            GameThread.Run(() =>
            {
                using (Game1 game = GameThread.PickStage(1, Difficulty.Normal))
                {
                    AmoebaStage stage = (AmoebaStage)GameThread.Started(game);
                    AmoebaCluster you = GameThread.Field<AmoebaCluster>(stage, "You");
                    // A rival three times the player's size, on top of it, absorbs it.
                    GeneratedAmoeba rival = GameThread.Field<List<GeneratedAmoeba>>(stage, "Others")[0];
                    // Three times the size of the player's first cell.
                    rival.Size = you.Amoebas[0].Size * 3;
                    rival.Passive = false;
                    rival.Position = you.Position;
                    // The round must reach GameOver within the 900-frame limit given to
                    // FramesUntil.
                    GameThread.FramesUntil(game, () => Animations.gameMenu == GameMenu.GameOver, 900);
                    Assert.Empty(you.Amoebas);
                    GameThread.Frames(game, 2);
                    Assert.True(GameThread.Field<AmoebaForm>(stage, "frmGameOver").Visible);
                    // Start on the game-over form plays the stage again, so You is read anew and
                    // must hold a single cell.
                    GameThread.Press(game, Buttons.Start);
                    Assert.Equal(GameMenu.Playing, Animations.gameMenu);
                    you = GameThread.Field<AmoebaCluster>(stage, "You");
                    Assert.Single(you.Amoebas);

                    // The Goliath joins the chase after the first zoom-out; its touch ends the stage.
                    GameThread.SetField(stage, "Growth", 1);
                    // With Growth set to 1, the Goliath is put on top of the player, and within
                    // ten frames the Virus stage must replace this one.
                    GameThread.Field<GeneratedAmoeba>(stage, "Goliath").Position = you.Position;
                    GameThread.FramesUntil(game, () => game.Components.OfType<VirusStage>().Any(), 10);
                    Assert.Empty(game.Components.OfType<AmoebaStage>());
                    Assert.Equal(2, Animations.Stage);
                    Player saved = GameThread.Saved().Value;
                    Assert.Equal(2, saved.UnlockedStages);
                    // CompletedDifficulties is indexed by stage number and stores the difficulty
                    // plus one, so a Normal win at stage 1 stores (int)Normal + 1.
                    Assert.Equal((int)Difficulty.Normal + 1, saved.CompletedDifficulties[1]);
                    Assert.True(saved.UnlockedHard[1]);
                    // Waits for the Virus stage's loader before the using block disposes the game.
                    GameThread.Loaded(game);
                }
            });
        }

        [Fact]
        public void SplitIsWonWithEnoughAmoebasAndOnHardGoesToTheTitleWhenTheNextHardIsLocked()
        {
            GameThread.Run(() =>
            {
                using (Game1 game = GameThread.PickStage(3, Difficulty.Hard))
                {
                    AmoebaStage stage = (AmoebaStage)GameThread.Started(game);
                    AmoebaCluster you = GameThread.Field<AmoebaCluster>(stage, "You");
                    // Hard asks for eight amoebas.
                    for (int i = 1; i < 7; i++)
                        you.Amoebas.Add(you.Amoebas[0]);
                    // The loop above leaves seven entries, the first cell plus six more references
                    // to it. That is one short of Hard's eight, so the stage must survive three
                    // frames. Only the count matters, not whether the cells are distinct.
                    GameThread.Frames(game, 3);
                    Assert.Single(game.Components.OfType<AmoebaStage>());
                    you.Amoebas.Add(you.Amoebas[0]);
                    // The eighth entry wins the stage; because the next stage's Hard mode is
                    // locked, the title screen follows and no Neuron stage starts.
                    GameThread.FramesUntil(game, () => game.Components.OfType<StartUpScreen>().Any(), 10);
                    Assert.Empty(game.Components.OfType<AmoebaStage>());
                    Assert.Empty(game.Components.OfType<NeuronStage>());
                    Player saved = GameThread.Saved().Value;
                    Assert.Equal(4, saved.UnlockedStages);
                    Assert.Equal((int)Difficulty.Hard + 1, saved.CompletedDifficulties[3]);
                }
            });
        }

        [Fact]
        public void ColonialIsWonWithTheWallBuiltAndAReplayNeitherLowersTheRecordNorTheUnlocks()
        {
            GameThread.Run(() =>
            {
                Player progress = new Player(new Random(1));
                progress.UnlockedStages = 7;
                progress.CompletedDifficulties[5] = (int)Difficulty.Normal + 1;
                // The progress already reaches stage 7 and holds a Normal record at stage 5; this
                // run plays stage 5 on Easy.
                using (Game1 game = GameThread.PickStage(5, Difficulty.Easy, progress))
                {
                    AmoebaStage stage = (AmoebaStage)GameThread.Started(game);
                    List<Circle> wall = GameThread.Field<List<Circle>>(stage, "BaseCircles");
                    GeneratedCircle circle = GameThread.Field<List<GeneratedCircle>>(stage, "GCircles")[0];
                    // Easy asks for 300 circles in the wall.
                    while (wall.Count < 300)
                        wall.Add(circle);
                    // The wall reaches 300 entries through repeated references to one circle, and
                    // the Turret stage must follow within ten frames.
                    GameThread.FramesUntil(game, () => game.Components.OfType<TurretStage>().Any(), 10);
                    Assert.Empty(game.Components.OfType<AmoebaStage>());
                    Player saved = GameThread.Saved().Value;
                    // The Easy win keeps the seven unlocks and the higher Normal record, and it
                    // does not unlock Hard at stage 5.
                    Assert.Equal(7, saved.UnlockedStages);
                    Assert.Equal((int)Difficulty.Normal + 1, saved.CompletedDifficulties[5]);
                    Assert.False(saved.UnlockedHard[5]);
                    GameThread.Loaded(game);
                }
            });
        }

        [Fact]
        public void GrowthShootsCaughtPoisonsNotLodgedOnesAndAddsTheShotUnderTheListLock()
        {
            GameThread.Run(() =>
            {
                using (Game1 game = GameThread.PickStage(1, Difficulty.Hard))
                {
                    AmoebaStage stage = (AmoebaStage)GameThread.Started(game);
                    // The finally block resets the right stick and ends the stage's threads even
                    // when an assertion fails.
                    try
                    {
                        GeneratedAmoeba cell = GameThread.Field<AmoebaCluster>(stage, "You").Amoebas[0];
                        List<PoisonCircle> poisons = GameThread.Field<List<PoisonCircle>>(stage, "Poisons");
                        // A rival's shot lodged in the cell is not the player's to fire.
                        PoisonCircle lodged = Poison(game, cell, true);
                        // This poison is hostile, so the right stick's fire must leave it inside
                        // the cell and out of Poisons.
                        cell.AddHostilePoison(lodged);
                        VirtualGamePad.SetThumbSticks(Vector2.Zero, new Vector2(1, 0));
                        GameThread.Frames(game, 15);
                        Assert.DoesNotContain(lodged, poisons);
                        Assert.Contains(lodged, cell.Circles);

                        // A caught one is fired, and joins the list only while no other thread holds it.
                        PoisonCircle caught = Poison(game, cell, false);
                        cell.AddNonHostilePoison(caught);
                        int before = -1, during = -1;
                        // The holder sets this once it owns the list's lock, so the frame below
                        // runs only while the lock is held.
                        using (ManualResetEventSlim held = new ManualResetEventSlim())
                        {
                            Thread holder = new Thread(() =>
                            {
                                // Locks the same object as the game's list, so any code that takes
                                // lock(poisons) before adding waits here until the 500 ms sleep
                                // ends.
                                lock (poisons)
                                {
                                    before = poisons.Count;
                                    held.Set();
                                    Thread.Sleep(500);
                                    during = poisons.Count;
                                }
                            });
                            holder.Start();
                            held.Wait();
                            // Runs one frame while the holder sleeps; if the stage adds the shot
                            // under the list lock, this frame waits for the holder's release.
                            GameThread.Frames(game, 1);
                            holder.Join();
                        }
                        // The count is the same before and after the sleep, so nothing joined the
                        // list while the lock was held; after the release, the caught poison must
                        // be in it.
                        Assert.Equal(before, during);
                        Assert.Contains(caught, poisons);
                    }
                    finally
                    {
                        VirtualGamePad.SetThumbSticks(Vector2.Zero, Vector2.Zero);
                        Stop(game, stage);
                    }
                }
            });
        }

        /// <summary>
        /// Ends the stage's worker threads, as leaving it does, before the game and its device go.
        /// </summary>
        static void Stop(Game game, AmoebaStage stage)
        {
            // Sets the stage's done flag, then steps frames, at most 300, until none of the three
            // threads read from those fields is alive.
            stage.done = true;
            GameThread.FramesUntil(game, () => !new[] { "CircleThread", "AmoebaAIThread", "CircleUpdateThread" }.Any(t => GameThread.Field<Thread>(stage, t).IsAlive), 300);
        }

        static PoisonCircle Poison(Game game, GeneratedAmoeba cell, bool hostile)
        {
            // A poison of size 10 at the cell's position, generated with a Random seeded with 1 so
            // that each run draws the same sequence.
            PoisonCircle poison = new PoisonCircle();
            poison.Generate(new Random(1), cell.Position, game.GraphicsDevice);
            poison.Size = 10;
            poison.Hostile = hostile;
            return poison;
        }

        [Fact]
        public void GrowthDropsARivalPast300OnlyUnderTheListLock()
        {
            GameThread.Run(() =>
            {
                using (Game1 game = GameThread.PickStage(1, Difficulty.Hard))
                {
                    AmoebaStage stage = (AmoebaStage)GameThread.Started(game);
                    try
                    {
                        AmoebaCluster you = GameThread.Field<AmoebaCluster>(stage, "You");
                        List<GeneratedAmoeba> others = GameThread.Field<List<GeneratedAmoeba>>(stage, "Others");
                        // The first rival the AI thread looks at, near but not touching the player.
                        GeneratedAmoeba rival = others[0];
                        // While this thread holds the Others lock, the rival is set 800 to the
                        // right with size 301, past 300. Throughout the 500 ms sleep, the AI
                        // thread must leave it in the list.
                        lock (others)
                        {
                            rival.Position = you.Position + new Vector2(800, 0);
                            rival.Size = 301;
                            Thread.Sleep(500);
                            Assert.Contains(rival, others);
                        }
                        // Once the lock is released, the rival must be dropped within 300 frames.
                        GameThread.FramesUntil(game, () => !others.Contains(rival), 300);
                    }
                    finally
                    {
                        Stop(game, stage);
                    }
                }
            });
        }

        [Fact]
        public void CirclesAreDrawnInAViewportSmallerThan1280x720()
        {
            GameThread.Run(() =>
            {
                using (Game1 game = new Game1())
                {
                    GameThread.Frames(game, 2);
                    PoisonCircle circle = new PoisonCircle();
                    // The circle sits at the centre of the 640×360 target, which is half of
                    // 1280×720 in each direction.
                    circle.Generate(new Random(1), new Vector2(320, 180), game.GraphicsDevice);
                    using (RenderTarget2D target = new RenderTarget2D(game.GraphicsDevice, 640, 360))
                    using (SpriteBatch batch = new SpriteBatch(game.GraphicsDevice))
                    {
                        game.GraphicsDevice.SetRenderTarget(target);
                        // The target is cleared to transparent, so any pixel with alpha above zero
                        // came from the circle.
                        game.GraphicsDevice.Clear(Color.Transparent);
                        batch.Begin();
                        circle.Draw(batch, Vector2.Zero);
                        batch.End();
                        game.GraphicsDevice.SetRenderTarget(null);
                        Color[] pixels = new Color[640 * 360];
                        target.GetData(pixels);
                        Assert.Contains(pixels, p => p.A > 0);
                    }
                }
            });
        }

        [Fact]
        public void ACellEasesAllTheWayToTheTargetItIsGiven()
        {
            // A Growth stage cell given a target, as a cluster gives its cells one.
            Animations.Stage = 1;
            // No game runs here; Animations.Stage is static and shared with the other tests, which
            // is why it is set before the cell is built.
            GeneratedAmoeba cell = new GeneratedAmoeba(new Vector2(100, 0), 1, null, 30, null);
            cell.MovingPosition = new Vector2(200, 0);
            for (int i = 0; i < 40; i++)
                cell.Update(Vector2.Zero, Vector2.Zero, false, false);
            // After 40 updates with zero sticks, the cell must be within 5 of its target at 200
            // and not past it.
            Assert.InRange(cell.Position.X, 195, 200);
        }
    }
}
