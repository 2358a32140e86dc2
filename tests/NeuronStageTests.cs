/*
 * Exercises the atom-roping stage, stage 4 on Hard, through a running Game1 stepped frame by
 * frame: each stage test picks the stage, waits for it to start, then drives a virtual gamepad or
 * writes private fields by name and checks the outcome. Two tests instead build a cell, an atom
 * and a rope directly on the title screen's graphics device to check their motion rules with no
 * stage around them. Menu state, stage number and saved progress are read from static members
 * right after the step that should change them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Amoeba.Tests
{
    public class NeuronStageTests
    {
        [Fact]
        public void AtomicLoadsMovesWithTheStickPausesAndGoesBackToTheTitle()
        {
            // The whole body goes inside GameThread.Run, as in every game test here; the game is
            // created, stepped and disposed within it.
            GameThread.Run(() =>
            {
                using (Game1 game = GameThread.PickStage(4, Difficulty.Hard))
                {
                    // The cast fails at once if stage 4 on Hard is not the neuron stage.
                    NeuronStage stage = (NeuronStage)GameThread.Started(game);
                    // The player's cell is a private field read by its name, so renaming it breaks
                    // the test only when it runs.
                    GeneratedNeuron you = GameThread.Field<GeneratedNeuron>(stage, "You");
                    Vector2 start = you.Position;
                    VirtualGamePad.SetThumbSticks(new Vector2(1, 0), Vector2.Zero);
                    // Fifteen frames with the left stick fully right must carry the cell's X past
                    // its start; the stick is zeroed afterwards so the pause steps are not
                    // steered.
                    GameThread.Frames(game, 15);
                    VirtualGamePad.SetThumbSticks(Vector2.Zero, Vector2.Zero);
                    Assert.True(you.Position.X > start.X);

                    GameThread.PauseResumeAndLeave(game);
                }
            });
        }

        [Fact]
        public void AnAtomRopedToTheCenterCountsAndTheTopOfTheLastLevelGoesOnToColonial()
        {
            GameThread.Run(() =>
            {
                // A seeded Player with stages up to 4 unlocked and Hard open on 4 and 5, so the
                // save after winning can be checked for exactly one more stage.
                Player progress = new Player(new Random(1));
                progress.UnlockedStages = 4;
                progress.UnlockedHard[4] = progress.UnlockedHard[5] = true;
                using (Game1 game = GameThread.PickStage(4, Difficulty.Hard, progress))
                {
                    NeuronStage stage = (NeuronStage)GameThread.Started(game);
                    GeneratedNeuron you = GameThread.Field<GeneratedNeuron>(stage, "You");
                    CenterMass center = GameThread.Field<CenterMass>(stage, "Center");
                    List<Neuron> atoms = GameThread.Field<List<Neuron>>(stage, "Neurons");
                    // The same atoms every run, so none other drifts into the player on the way.
                    GameThread.SetField(stage, "random", new Random(1));
                    // Atoms appear over time; up to 600 frames are allowed for the first one.
                    GameThread.FramesUntil(game, () => atoms.Count > 0, 600);
                    // The player touches an atom away from the center, then the center: the rope
                    // pulls the atom in, and it counts once it has faded into the center.
                    Neuron atom = atoms[0];
                    // Player and atom share one point 150 pixels right of the center, and the atom
                    // is stopped, so they touch in the single frame that follows.
                    you.Position = atom.Position = center.Position + new Vector2(150, 0);
                    atom.Velocity = Vector2.Zero;
                    GameThread.Frames(game, 1);
                    Assert.True(atom.strung);
                    you.Position = center.Position;
                    // While the atom is still being absorbed it has not counted yet, so the
                    // strength must still read 0.
                    GameThread.FramesUntil(game, () => atom.Absorbing, 600);
                    Assert.Equal(0, stage.ElectroStrength);
                    // Hard has 30 atoms in six levels: from the top of the fifth, this atom ends it.
                    stage.CurrentSubLevel = 5;
                    stage.ElectroStrength = 30;
                    // Up to 60 frames for the absorbing atom to finish the level and the stage to
                    // hand over to an AmoebaStage.
                    GameThread.FramesUntil(game, () => game.Components.OfType<AmoebaStage>().Any(), 60);
                    Assert.Empty(game.Components.OfType<NeuronStage>());
                    Assert.Equal(5, Animations.Stage);
                    // Winning saves progress: 5 stages unlocked, and the stage 4 slot of
                    // CompletedDifficulties set to Hard plus one.
                    Player saved = GameThread.Saved().Value;
                    Assert.Equal(5, saved.UnlockedStages);
                    Assert.Equal((int)Difficulty.Hard + 1, saved.CompletedDifficulties[4]);
                    GameThread.Loaded(game);
                }
            });
        }

        [Fact]
        public void HittingTheWallsUsesUpHealthToGameOverAndStartPlaysAgain()
        {
            GameThread.Run(() =>
            {
                using (Game1 game = GameThread.PickStage(4, Difficulty.Hard))
                {
                    NeuronStage stage = (NeuronStage)GameThread.Started(game);
                    // Each bump into a wall costs one health (Hard starts with 20): from 3, the
                    // third bump ends the game.
                    GameThread.SetField(stage, "health", 3);
                    VirtualGamePad.SetThumbSticks(new Vector2(-1, 0), Vector2.Zero);
                    // The stick held fully left drives the cell into the left wall; the first bump
                    // takes health from 3 to 2 and play goes on.
                    GameThread.FramesUntil(game, () => GameThread.Field<int>(stage, "health") == 2, 300);
                    Assert.Equal(GameMenu.Playing, Animations.gameMenu);
                    GameThread.FramesUntil(game, () => Animations.gameMenu == GameMenu.GameOver, 600);
                    VirtualGamePad.SetThumbSticks(Vector2.Zero, Vector2.Zero);
                    Assert.True(GameThread.Field<AmoebaForm>(stage, "frmGameOver").Visible);
                    // Strength is set to 4 before Start so its reset to 0 can be seen; Start must
                    // also give back Hard's 20 health.
                    stage.ElectroStrength = 4;
                    GameThread.Press(game, Buttons.Start);
                    Assert.Equal(GameMenu.Playing, Animations.gameMenu);
                    Assert.Equal(20, GameThread.Field<int>(stage, "health"));
                    Assert.Equal(0, stage.ElectroStrength);
                }
            });
        }

        [Fact]
        public void ThePlayersCellDrawsAtTopSpeedAndCoastsToAStop()
        {
            GameThread.Run(() =>
            {
                using (Game1 game = GameThread.ToTitle(0))
                {
                    // A lone cell on the title screen's device, with no stage around it.
                    GeneratedNeuron you = new GeneratedNeuron(game.GraphicsDevice, 1, Color.Red);
                    // A wall bounce doubles a speed of 8 into the top speed; its frame is still found.
                    you.Velocity = new Vector2(16, 0);
                    // The texture is read on a worker task with a five-second limit, so a frame
                    // lookup that hangs at top speed fails the test instead of stalling it.
                    Task<Texture2D> frame = Task.Run(() => you.Texture);
                    Assert.True(frame.Wait(5000));
                    // With the stick let go, drag slows the cell to a stop without turning it back.
                    you.Velocity = new Vector2(1, 0);
                    // Ten updates from a speed of 1 must reach exactly zero, with X never going
                    // negative on the way.
                    for (int i = 0; i < 10; i++)
                    {
                        you.Update();
                        Assert.True(you.Velocity.X >= 0);
                    }
                    Assert.Equal(Vector2.Zero, you.Velocity);
                }
            });
        }

        [Fact]
        public void AnAtomTooFastIsSlowedOnItsWayAndARopeOfOnePointEndsItsPull()
        {
            GameThread.Run(() =>
            {
                using (Game1 game = GameThread.ToTitle(0))
                {
                    Neuron atom = new Neuron(game.GraphicsDevice, 1);
                    // Writing 100 must leave a stored X between 0 and MaxVeloc, so the setter caps
                    // the speed.
                    atom.Velocity = new Vector2(100, 0);
                    Assert.InRange(atom.Velocity.X, 0, atom.MaxVeloc);

                    // A rope on a 1280 by 720 screen, anchored at the origin and holding the atom.
                    NeuronString rope = new NeuronString(game.GraphicsDevice, 1280, 720, Vector2.Zero, Color.White, atom);
                    rope.AddPoint(new Vector2(200, 300));
                    rope.Pulling = true;
                    // With only one point on the rope and pulling turned on, a single update must
                    // end the pull.
                    rope.Update(false);
                    Assert.True(rope.DonePulling);
                }
            });
        }

        [Fact]
        public void NoogiesAreMagentaWithAYellowNucleus()
        {
            GameThread.Run(() =>
            {
                using (Game1 game = GameThread.ToTitle(0))
                {
                    Noogie noogie = new Noogie(game.GraphicsDevice, 1);
                    Color[] pixels = new Color[noogie.Texture.Width * noogie.Texture.Height];
                    noogie.Texture.GetData(pixels);
                    // One fully opaque pure magenta pixel for the body, and one visible pixel with
                    // high red and green and low blue for the yellow nucleus.
                    Assert.Contains(pixels, c => c.A == 255 && c.R == 255 && c.G == 0 && c.B == 255);
                    Assert.Contains(pixels, c => c.A > 0 && c.R > 200 && c.G > 200 && c.B < 100);
                }
            });
        }
    }
}
