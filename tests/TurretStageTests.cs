/*
 * Drives the turret stage, stage 6 on Hard, through Game1: aiming and firing both turrets with the
 * sticks and triggers, the upgrade menu between waves, winning and losing the stage, and starting
 * it from the keyboard with no pad. Waves are ended by writing the stage's spawn counter and
 * emptying its amoeba list, not by shooting every amoeba. The keyboard test edits MonoGame's
 * private list of held keys, and removes SDL virtual joysticks through native calls so the game
 * sees no pad.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace Amoeba.Tests
{
    public class TurretStageTests
    {
        /// <summary>
        /// Native SDL2 calls from the shared library, one counting joysticks and one detaching a
        /// virtual joystick by index.
        /// </summary>
        [DllImport("libSDL2-2.0.so.0")] static extern int SDL_NumJoysticks();
        [DllImport("libSDL2-2.0.so.0")] static extern int SDL_JoystickDetachVirtual(int deviceIndex);

        /// <summary>
        /// The keys that MonoGame's window reports down, as its key events leave them.
        /// </summary>
        static List<Keys> KeysDown(Game1 game)
        {
            // Both lookups go by private field name; if either is renamed, GetField returns null
            // and the chained call throws.
            object platform = typeof(Game).GetField("Platform", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game);
            return (List<Keys>)platform.GetType().GetField("_keys", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(platform);
        }

        /// <summary>
        /// Ends the wave as shooting its last amoeba does: all of them spawned, none left.
        /// </summary>
        static void ClearWave(Game1 game, TurretStage stage)
        {
            // AmoebaCount equal to TurretAmoebaAmount marks every amoeba as spawned; two frames
            // let the stage see the empty list and close the wave.
            GameThread.SetField(stage, "AmoebaCount", stage.TurretAmoebaAmount);
            GameThread.Field<List<GeneratedAmoeba>>(stage, "Amoebas").Clear();
            GameThread.Frames(game, 2);
        }

        [Fact]
        public void DefensiveAimsAndFiresWithTheSticksAndTriggersPausesAndGoesBackToTheTitle()
        {
            GameThread.Run(() =>
            {
                using (Game1 game = GameThread.PickStage(6, Difficulty.Hard))
                {
                    TurretStage stage = (TurretStage)GameThread.Started(game);
                    GeneratedTurret left = GameThread.Field<GeneratedTurret>(stage, "LeftTurret");
                    GeneratedTurret right = GameThread.Field<GeneratedTurret>(stage, "RightTurret");
                    List<PoisonCircle> shots = GameThread.Field<List<PoisonCircle>>(stage, "PCircs");
                    // Up and right for the left turret, up and left for the right one.
                    VirtualGamePad.SetThumbSticks(new Vector2(1, 1), new Vector2(-1, 1));
                    // Full triggers on both sides fire both turrets over the ten frames.
                    VirtualGamePad.SetTriggers(1, 1);
                    GameThread.Frames(game, 10);
                    VirtualGamePad.SetTriggers(0, 0);
                    VirtualGamePad.SetThumbSticks(Vector2.Zero, Vector2.Zero);
                    // Stick (1, 1) turns the left turret to pi/4; for (-1, 1) the right turret
                    // reports 2pi minus pi/4 rather than a negative angle.
                    Assert.Equal(MathHelper.PiOver4, left.Rotation, 3);
                    Assert.Equal(MathHelper.TwoPi - MathHelper.PiOver4, right.Rotation, 3);
                    // Screen Y grows downward, so a shot going up has a negative Y velocity.
                    Assert.Contains(shots, p => p.velocity.X > 0 && p.velocity.Y < 0);
                    Assert.Contains(shots, p => p.velocity.X < 0 && p.velocity.Y < 0);

                    // A shot that finishes an amoeba leaves a photon, credited to the player once
                    // it has fallen off the screen.
                    GeneratedAmoeba amoeba = GameThread.Field<List<GeneratedAmoeba>>(stage, "Amoebas")[0];
                    // With no circles and size 4 the amoeba falls to one shot; it sits at Y 690,
                    // near the bottom edge, so its photon has little way to fall.
                    amoeba.Circles.Clear();
                    amoeba.Size = 4;
                    amoeba.Position = new Vector2(640, 690);
                    shots[0].velocity = Vector2.Zero;
                    // The stopped shot is parked where the amoeba will be after its next move, so
                    // the hit lands in the next frame.
                    shots[0].Position = amoeba.Position + amoeba.velocity;
                    GameThread.Frames(game, 1);
                    Assert.Single(GameThread.Field<List<Photon>>(stage, "Photons"));
                    // Up to 100 frames for the photon to leave the screen and be credited.
                    GameThread.FramesUntil(game, () => stage.player.CondensedLightPhotons == 1, 100);

                    GameThread.PauseResumeAndLeave(game);
                }
            });
        }

        [Fact]
        public void DefensiveWavesEndInTheUpgradeMenuAndTheFourthGoesOnToArmy()
        {
            GameThread.Run(() =>
            {
                Player progress = new Player(new Random(1));
                progress.UnlockedStages = 7;
                progress.UnlockedHard[6] = progress.UnlockedHard[7] = true;
                using (Game1 game = GameThread.PickStage(6, Difficulty.Hard, progress))
                {
                    TurretStage stage = (TurretStage)GameThread.Started(game);
                    // Clearing the first wave moves the count to 2 and opens the upgrade menu.
                    ClearWave(game, stage);
                    Assert.Equal(2, stage.TurretWave);
                    Assert.True(GameThread.Field<bool>(stage, "WaveComplete"));
                    // A accepts only a chosen upgrade; X chooses firing power, B a poison layer.
                    GameThread.Press(game, Buttons.A);
                    Assert.True(GameThread.Field<bool>(stage, "WaveComplete"));
                    GameThread.Press(game, Buttons.X);
                    GameThread.Press(game, Buttons.A);
                    Assert.False(GameThread.Field<bool>(stage, "WaveComplete"));
                    // X raised shooting power from its starting 5 to 8.
                    Assert.Equal(8, stage.TurretShootingPower);
                    ClearWave(game, stage);
                    GameThread.Press(game, Buttons.B);
                    GameThread.Press(game, Buttons.A);
                    Assert.NotEmpty(GameThread.Field<List<PoisonCircle>>(stage, "PLayer"));
                    ClearWave(game, stage);
                    // Y picks the third upgrade, which sets the overheat amount to 40.
                    GameThread.Press(game, Buttons.Y);
                    GameThread.Press(game, Buttons.A);
                    Assert.Equal(40, stage.TurretOverheatAmount);
                    Assert.Single(game.Components.OfType<TurretStage>());

                    // Clearing the fourth wave wins the stage.
                    ClearWave(game, stage);
                    Assert.Empty(game.Components.OfType<TurretStage>());
                    Assert.Single(game.Components.OfType<FinalStage>());
                    // Winning sets stage 7, unlocks 7 stages and sets the stage 6 slot of
                    // CompletedDifficulties to Hard plus one.
                    Assert.Equal(7, Animations.Stage);
                    Player saved = GameThread.Saved().Value;
                    Assert.Equal(7, saved.UnlockedStages);
                    Assert.Equal((int)Difficulty.Hard + 1, saved.CompletedDifficulties[6]);
                    GameThread.Loaded(game);
                }
            });
        }

        [Fact]
        public void DefensiveIsLostWhenTheColonyIsEatenAndStartPlaysItAgain()
        {
            GameThread.Run(() =>
            {
                using (Game1 game = GameThread.PickStage(6, Difficulty.Hard))
                {
                    TurretStage stage = (TurretStage)GameThread.Started(game);
                    ClearWave(game, stage);
                    GameThread.Press(game, Buttons.X);
                    GameThread.Press(game, Buttons.A);
                    // The stage is lost only when the last circle of the colony is eaten.
                    stage.bkg.Circs.RemoveRange(1, stage.bkg.Circs.Count - 1);
                    GameThread.Frames(game, 3);
                    Assert.Equal(GameMenu.Playing, Animations.gameMenu);
                    stage.bkg.Circs.Clear();
                    // 30 frames after the last circle is gone, the game over menu must be showing.
                    GameThread.Frames(game, 30);
                    Assert.Equal(GameMenu.GameOver, Animations.gameMenu);
                    Assert.True(GameThread.Field<AmoebaForm>(stage, "frmGameOver").Visible);
                    // Start plays the stage again from its first wave, without the upgrades bought.
                    GameThread.Press(game, Buttons.Start);
                    GameThread.Frames(game, 30);
                    Assert.Equal(GameMenu.Playing, Animations.gameMenu);
                    Assert.NotEmpty(stage.bkg.Circs);
                    // Wave back to 1 and shooting power back to 5, the X upgrade bought earlier
                    // dropped.
                    Assert.Equal(1, stage.TurretWave);
                    Assert.Equal(5, stage.TurretShootingPower);
                }
            });
        }

        [Fact]
        public void WithNoPadEnterStartsDefensiveAndItsSongComesRoundAgain()
        {
            GameThread.Run(() =>
            {
                using (Game1 game = GameThread.PickStage(6, Difficulty.Hard))
                {
                    // The game must still be on the loading screen after this, waiting for a start
                    // press, as the check below needs.
                    GameThread.Loaded(game);
                    // The pad is unplugged on the loading screen, and Enter on the keyboard starts.
                    for (int i = SDL_NumJoysticks() - 1; i >= 0; i--)
                        SDL_JoystickDetachVirtual(i);
                    GameThread.Frames(game, 2);
                    // Enter is held for two frames and then released for two, giving the game a
                    // whole press and release.
                    KeysDown(game).Add(Keys.Enter);
                    GameThread.Frames(game, 2);
                    KeysDown(game).Remove(Keys.Enter);
                    GameThread.Frames(game, 2);
                    Assert.NotEqual(GameMenu.Loading, Animations.gameMenu);
                    Assert.Equal(MediaState.Playing, MediaPlayer.State);
                    // The song ends, and the stage plays it again.
                    MediaPlayer.Stop();
                    GameThread.Frames(game, 2);
                    Assert.Equal(MediaState.Playing, MediaPlayer.State);
                }
            });
        }
    }
}
