/*
 * Plays the Army stage, stage 7, through GameThread and the shared VirtualGamePad. Progress builds
 * a Player that reaches stage 7, and a test adjusts it before PickStage, so each run starts from
 * chosen levels, photons, particles or colony. Play then waits for the loader and gets past the
 * start and lesson forms. You reads the player's army, and Enemy regenerates one enemy army near
 * it through LoadOther. Tests then press buttons, set fields by name, step frames and check the
 * armies, stage.player, or the Player that GameThread.Saved returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Amoeba.Tests
{
    public class FinalStageTests
    {
        /// <summary>
        /// Progress that reaches Army, for a test to add to.
        /// </summary>
        static Player Progress()
        {
            // A Random seeded with 1 gives the same sequence on each run.
            Player progress = new Player(new Random(1));
            progress.UnlockedStages = 7;
            return progress;
        }

        /// <summary>
        /// Waits for the stage's loader, starts it with Start and closes its lesson with A.
        /// </summary>
        static FinalStage Play(Game1 game)
        {
            FinalStage stage = (FinalStage)GameThread.Loaded(game);
            GameThread.Press(game, Buttons.Start);
            // Start must open the instructions form; A closes it, and play must be running ten
            // frames later.
            Assert.True(GameThread.Field<AmoebaForm>(stage, "frmInstructions").Visible);
            GameThread.Frames(game, 10);
            GameThread.Press(game, Buttons.A);
            GameThread.Frames(game, 10);
            Assert.Equal(GameMenu.Playing, Animations.gameMenu);
            return stage;
        }

        static AmoebaCluster You(FinalStage stage)
        {
            return GameThread.Field<AmoebaCluster>(stage, "You");
        }

        /// <summary>
        /// Leaves one enemy army (one that has a colony when asked) and brings it next to the
        /// player's.
        /// </summary>
        static AmoebaCluster Enemy(FinalStage stage, bool withColony)
        {
            List<AmoebaCluster> others = GameThread.Field<List<AmoebaCluster>>(stage, "Others");
            // LoadOther adds one army to the cleared list, and the loop retries until whether that
            // army has a colony matches withColony. Per the test comments, colonies come only from
            // FinalLevel 1 on, so callers asking for one set that level first.
            do
            {
                others.Clear();
                stage.LoadOther();
            } while ((others[0].Colony != null) != withColony);
            // Placed 150 to the right of the player's army and set to aggressive.
            others[0].Position = You(stage).Position + new Vector2(150, 0);
            others[0].Aggressive = true;
            return others[0];
        }

        [Fact]
        public void ArmyMovesBuysUpgradesPausesAndGoesBackToTheTitleWithItsProgressSaved()
        {
            GameThread.Run(() =>
            {
                Player saved;
                using (Game1 game = GameThread.PickStage(7))
                {
                    FinalStage stage = Play(game);
                    AmoebaCluster you = You(stage);
                    Vector2 start = you.Position;
                    VirtualGamePad.SetThumbSticks(new Vector2(1, 0), Vector2.Zero);
                    GameThread.Frames(game, 30);
                    VirtualGamePad.SetThumbSticks(Vector2.Zero, Vector2.Zero);
                    // Thirty frames at full right must move the army more than 20 units.
                    Assert.True(you.Position.X > start.X + 20);

                    // X opens the upgrade menu; X marks speed and A buys it. Speed 2 reaches the
                    // first level.
                    stage.player.CondensedLightPhotons = 20;
                    GameThread.Press(game, Buttons.X);
                    Assert.True(GameThread.Field<bool>(stage, "frmUpgradeShowing"));
                    // Two rounds of X then A: the two purchases must use all 20 photons, leave
                    // speed at 2 to three decimals, and leave FinalLevel at 1.
                    for (int i = 0; i < 2; i++)
                    {
                        GameThread.Press(game, Buttons.X);
                        GameThread.Press(game, Buttons.A);
                    }
                    Assert.Equal(2, you.Speed, 3);
                    Assert.Equal(1, stage.player.FinalLevel);
                    Assert.Equal(0, stage.player.CondensedLightPhotons);
                    // Start closes the upgrade form and returns to play.
                    GameThread.Press(game, Buttons.Start);
                    Assert.Equal(GameMenu.Playing, Animations.gameMenu);

                    GameThread.PauseResumeAndLeave(game);
                    // Leaving Army saves the progress.
                    saved = GameThread.Saved().Value;
                    // This Player is read before the game is disposed, and the second game loads
                    // it.
                    Assert.Equal(1, saved.FinalLevel);
                }
                // The saved army comes back on the next start.
                using (Game1 game = GameThread.PickStage(7, Difficulty.Easy, saved))
                {
                    // Calls only Loaded, not Play, so the restored army is checked straight after
                    // loading.
                    FinalStage stage = (FinalStage)GameThread.Loaded(game);
                    Assert.Equal(2, You(stage).Speed, 3);
                    Assert.Equal(50, You(stage).Amoebas.Count);
                }
            });
        }

        [Fact]
        public void ArmyKillsEarnPhotonsAndKillingAColonysDefendersCapturesIt()
        {
            GameThread.Run(() =>
            {
                // From the first level on, enemy armies may come with a colony.
                Player progress = Progress();
                progress.FinalLevel = 1;
                using (Game1 game = GameThread.PickStage(7, Difficulty.Easy, progress))
                {
                    FinalStage stage = Play(game);
                    AmoebaCluster enemy = Enemy(stage, true);
                    // Counted before play starts, to compare with the photons earned.
                    int defenders = enemy.Amoebas.Count;
                    foreach (GeneratedAmoeba amoeba in enemy.Amoebas)
                        amoeba.Health = 0.5f;
                    // With the defenders at 0.5 health, the player's army has up to 600 frames to
                    // take the colony.
                    GameThread.FramesUntil(game, () => You(stage).Colony != null, 600);
                    Assert.Same(enemy.Colony, You(stage).Colony);
                    Assert.True(stage.player.HasColony);
                    // Photons must equal the defender count, one per defender killed.
                    Assert.Equal(defenders, stage.player.CondensedLightPhotons);
                    // Taking the colony leaves the army at its full 50.
                    Assert.Equal(50, You(stage).Amoebas.Count);
                }
            });
        }

        [Fact]
        public void ArmyColonyMenuOpensWithAInsideTheColonyAndBuysWithParticlesAndPhotons()
        {
            GameThread.Run(() =>
            {
                Player progress = Progress();
                progress.HasColony = true;
                // A colony of 100 circles, with large stocks of particles and photons so that each
                // purchase can be paid for.
                progress.ColonyCircs = 100;
                progress.UsableCircles = 20000;
                progress.CondensedLightPhotons = 5000;
                using (Game1 game = GameThread.PickStage(7, Difficulty.Easy, progress))
                {
                    FinalStage stage = Play(game);
                    AmoebaSelectionForm form = GameThread.Field<AmoebaSelectionForm>(stage, "frmColony");
                    // Each opening offers three upgrades at random; each one offered is bought.
                    for (int i = 0; i < 4; i++)
                    {
                        // A must open the colony form in each of four rounds; the offers are
                        // random, so several rounds cover more of them.
                        GameThread.Press(game, Buttons.A);
                        Assert.True(GameThread.Field<bool>(stage, "frmColonyShowing"));
                        // X, B and Y pick the three offers in turn, and A buys the picked one.
                        // Each purchase must lower UsableCircles; when it does not, xUnit shows
                        // ColonyStatusString as the failure message.
                        foreach (Buttons button in new[] { Buttons.X, Buttons.B, Buttons.Y })
                        {
                            int particles = stage.player.UsableCircles;
                            GameThread.Press(game, button);
                            GameThread.Press(game, Buttons.A);
                            Assert.True(stage.player.UsableCircles < particles, GameThread.Field<string>(stage, "ColonyStatusString"));
                        }
                        GameThread.Press(game, Buttons.Start);
                        Assert.Equal(GameMenu.Playing, Animations.gameMenu);
                    }
                }
            });
        }

        [Fact]
        public void ArmyIsLostWhenAllItsAmoebasAreEatenAndStartStartsItOver()
        {
            GameThread.Run(() =>
            {
                Player progress = Progress();
                progress.FinalLevel = 1;
                // Photons and level are set above zero so that the reset after Start can be seen.
                progress.CondensedLightPhotons = 30;
                using (Game1 game = GameThread.PickStage(7, Difficulty.Easy, progress))
                {
                    FinalStage stage = Play(game);
                    Enemy(stage, false);
                    foreach (GeneratedAmoeba amoeba in You(stage).Amoebas)
                        amoeba.Health = 0.1f;
                    GameThread.FramesUntil(game, () => Animations.gameMenu == GameMenu.GameOver, 600);
                    Assert.Empty(You(stage).Amoebas);
                    // Two frames pass before the game-over form is checked.
                    GameThread.Frames(game, 2);
                    Assert.True(GameThread.Field<AmoebaForm>(stage, "frmGameOver").Visible);
                    // Start plays the stage over with a new army of 50 and no progress.
                    GameThread.Press(game, Buttons.Start);
                    Assert.Equal(GameMenu.Playing, Animations.gameMenu);
                    Assert.Equal(50, You(stage).Amoebas.Count);
                    Assert.Equal(0, stage.player.FinalLevel);
                    Assert.Equal(0, stage.player.CondensedLightPhotons);
                }
            });
        }

        [Fact]
        public void ArmyColonyMenuStopsOfferingTheHealingRateAtItsCapAndCountsTheWallItBuilds()
        {
            GameThread.Run(() =>
            {
                // Ten purchases of 10 take the healing rate from 1 to 101, past the cap of 100.
                Player progress = Progress();
                progress.HasColony = true;
                progress.ColonyCircs = 100;
                progress.UsableCircles = 20000;
                progress.ColonyHealingAura = true;
                // Set directly to 101, past the cap of 100, in place of making the ten purchases.
                progress.ColonyHealingRate = 101;
                using (Game1 game = GameThread.PickStage(7, Difficulty.Easy, progress))
                {
                    FinalStage stage = Play(game);
                    AmoebaSelectionForm form = GameThread.Field<AmoebaSelectionForm>(stage, "frmColony");
                    // Ten openings, each closed with Start; with the rate past its cap, the top
                    // offer must always be the colony size.
                    for (int i = 0; i < 10; i++)
                    {
                        GameThread.Press(game, Buttons.A);
                        Assert.StartsWith("Increase Colony Size", form.TopText);
                        GameThread.Press(game, Buttons.Start);
                    }
                    // Open, pick Y and buy; the status must then end with a total equal to the
                    // colony's circle count.
                    GameThread.Press(game, Buttons.A);
                    GameThread.Press(game, Buttons.Y);
                    GameThread.Press(game, Buttons.A);
                    Assert.EndsWith("Total: " + You(stage).Colony.Circs.Count, GameThread.Field<string>(stage, "ColonyStatusString"));
                }
            });
        }

        [Fact]
        public void ArmyTearsAnEnemyWallDownOneHitPerAttackerAndOneParticlePerCircle()
        {
            GameThread.Run(() =>
            {
                // With a colony of its own, the army tears down the wall of a colony whose
                // defenders it kills, in place of taking it.
                Player progress = Progress();
                // FinalLevel 1 lets the enemy bring a colony, and owning a colony already makes
                // the army tear that wall down.
                progress.FinalLevel = 1;
                progress.HasColony = true;
                progress.ColonyCircs = 100;
                using (Game1 game = GameThread.PickStage(7, Difficulty.Easy, progress))
                {
                    FinalStage stage = Play(game);
                    AmoebaCluster enemy = Enemy(stage, true);
                    AmoebaColony colony = enemy.Colony;
                    // The colony is brought next to the army too, its wall with it.
                    Vector2 shift = You(stage).Position + new Vector2(100, 0) - colony.Position;
                    colony.Position += shift;
                    foreach (GeneratedCircle circle in colony.Circs)
                        circle.Position += shift;
                    foreach (GeneratedAmoeba amoeba in enemy.Amoebas)
                        amoeba.Health = 0.5f;
                    // Waits until the army pursues the colony, then records the circle count and
                    // the total health.
                    GameThread.FramesUntil(game, () => You(stage).IsPursuingColony, 600);
                    int circles = colony.Circs.Count;
                    float health = colony.Circs.Sum(c => c.health);
                    // One frame of attack: with 50 attackers, for example, the loss may be at most
                    // 50 / 90 ≈ 0.556, plus 0.001 of slack.
                    GameThread.Frames(game, 1);
                    // Each attacker drains strength / 90 a frame.
                    Assert.True(health - colony.Circs.Sum(c => c.health) <= You(stage).Amoebas.Count / 90f + 0.001f);

                    // Weak circles fall to the first hit; attackers often share one.
                    foreach (GeneratedCircle circle in colony.Circs)
                        circle.health = 0.001f;
                    // Particles before the wall falls; each circle removed must add exactly one.
                    int particles = stage.player.UsableCircles;
                    GameThread.FramesUntil(game, () => colony.Circs.Count == 0, 600);
                    Assert.Equal(circles, stage.player.UsableCircles - particles);
                }
            });
        }

        [Fact]
        public void ArmyEnemiesSetOutEveryWayAndAnAggressiveOneKeepsTheArmyItFacesBesideAnEmptyOne()
        {
            GameThread.Run(() =>
            {
                using (Game1 game = GameThread.PickStage(7))
                {
                    FinalStage stage = Play(game);
                    List<AmoebaCluster> others = GameThread.Field<List<AmoebaCluster>>(stage, "Others");
                    List<Vector2> headings = new List<Vector2>();
                    // Twelve fresh enemies, each loaded alone into a cleared list; their
                    // velocities must include one heading left and one heading up.
                    for (int i = 0; i < 12; i++)
                    {
                        others.Clear();
                        stage.LoadOther();
                        headings.Add(others[0].velocity);
                    }
                    Assert.Contains(headings, v => v.X < 0);
                    Assert.Contains(headings, v => v.Y < 0);

                    // An aggressive army, a live army nearer to it than the player, and an army
                    // just emptied, nearer still.
                    others.Clear();
                    for (int i = 0; i < 3; i++)
                        stage.LoadOther();
                    AmoebaCluster aggressive = others[0], live = others[1], empty = others[2];
                    Vector2 you = You(stage).Position;
                    // Measured from the aggressive army, the live one is 300 away and the emptied
                    // one 100 away, while the player is 600 away along X.
                    aggressive.Position = you + new Vector2(600, 0);
                    aggressive.Aggressive = true;
                    live.Position = you + new Vector2(600, 300);
                    empty.Position = you + new Vector2(600, 100);
                    empty.Amoebas.Clear();
                    GameThread.Frames(game, 1);
                    // After one frame, the emptied army must be gone from Others and the live one
                    // kept.
                    Assert.Contains(live, others);
                    Assert.DoesNotContain(empty, others);
                }
            });
        }

        [Fact]
        public void ArmyRangedEnemiesLeaveAnAmoebasCloseFightAlone()
        {
            GameThread.Run(() =>
            {
                using (Game1 game = GameThread.PickStage(7))
                {
                    FinalStage stage = Play(game);
                    // The player's last amoeba holds back (the attack cool-down runs on), while
                    // a ranged enemy army closes in.
                    AmoebaCluster you = You(stage);
                    // Leaves only the first amoeba, which gets 100000 health so it lives through
                    // the test.
                    while (you.Amoebas.Count > 1)
                        you.RemoveAmoeba(you.Amoebas[1]);
                    GeneratedAmoeba victim = you.Amoebas[0];
                    victim.Health = 100000;
                    GameThread.SetField(stage, "StartAttackTime", 1000000);
                    GameThread.SetField(stage, "AttackingTimeLeft", 4);
                    AmoebaCluster enemy = Enemy(stage, false);
                    // The enemy army is placed 350 to the right of the player's army, and all its
                    // amoebas are made ranged.
                    enemy.Position = you.Position + new Vector2(350, 0);
                    foreach (GeneratedAmoeba amoeba in enemy.Amoebas)
                        amoeba.Ranged = true;
                    // Once the first enemy fights it at close quarters, the shots of those still
                    // coming leave that be.
                    Func<bool> close = () => victim.PursuingAmoeba != null && (victim.PursuingAmoeba.Position - victim.Position).Length() < victim.Size * 2;
                    Func<bool> coming = () => enemy.Amoebas.Any(a => (a.Position - victim.Position).Length() > victim.Size * 2);
                    GameThread.FramesUntil(game, close, 600);
                    Assert.True(coming());
                    // For up to 600 frames, while enemies are still coming, every frame must keep
                    // the close fight in place.
                    for (int i = 0; i < 600 && coming(); i++)
                    {
                        GameThread.Frames(game, 1);
                        Assert.True(close());
                    }
                }
            });
        }

        [Fact]
        public void ArmyHealthBarsStopAtTheirEnd()
        {
            GameThread.Run(() =>
            {
                Player progress = Progress();
                // Ameobas is set to 100, and fifty healths of 50 are added for the amoebas
                // numbered 50 to 99.
                progress.Ameobas = 100;
                for (int i = 50; i < 100; i++)
                    progress.AmoebaHealths.Add(50);
                using (Game1 game = GameThread.PickStage(7, Difficulty.Easy, progress))
                {
                    FinalStage stage = Play(game);
                    // Bars are 4 pixels high, 6 apart, from 100 to before 620 (720 less 100).
                    using (RenderTarget2D target = new RenderTarget2D(game.GraphicsDevice, 1280, 720))
                    {
                        game.GraphicsDevice.SetRenderTarget(target);
                        // One draw into a 1280×720 target with a blank GameTime.
                        stage.Draw(new GameTime());
                        game.GraphicsDevice.SetRenderTarget(null);
                        Color[] pixels = new Color[1280 * 720];
                        target.GetData(pixels);
                        // Bar n's top row is 100 + 6n. Bar 86 starts at row 616 and ends at 619,
                        // before 620, so row 617 at x = 5 is green. Bar 87 would start at 622,
                        // past 620, so row 623 must not be green.
                        Assert.Equal(Color.Green, pixels[(100 + 6 * 86 + 1) * 1280 + 5]);
                        Assert.NotEqual(Color.Green, pixels[(100 + 6 * 87 + 1) * 1280 + 5]);
                    }
                }
            });
        }
    }
}
