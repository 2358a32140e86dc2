using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Amoeba.Tests
{
    public class VirusStageTests
    {
        /// <summary>
        /// Waits for the stage's loader threads and starts it with Start.
        /// </summary>
        static VirusStage Started(Game1 game)
        {
            VirusStage stage = (VirusStage)GameThread.Loaded(game);
            GameThread.Press(game, Buttons.Start);
            // Start on the loader must move the menu out of Loading; if it is still loading here,
            // the stage never began.
            Assert.NotEqual(GameMenu.Loading, Animations.gameMenu);
            return stage;
        }

        /// <summary>
        /// Plays until the condition holds, closing with A each tutorial form that pauses the stage.
        /// </summary>
        static void PlayUntil(Game1 game, VirusStage stage, Func<bool> condition)
        {
            // The loop is bounded: each pass is either one frame or a Press of four frames, so at
            // most 2000 × 4 = 8000 frames run.
            for (int i = 0; i < 2000 && !condition(); i++)
            {
                // A Paused menu while the stage's own isPaused flag is false means a tutorial form
                // stopped play rather than the player, so A closes it. A player pause is left
                // alone and frames keep stepping.
                if (Animations.gameMenu == GameMenu.Paused && !GameThread.Field<bool>(stage, "isPaused"))
                    GameThread.Press(game, Buttons.A);
                else
                    GameThread.Frames(game, 1);
            }
            // The condition is checked once more, so the test fails here if the bound ran out
            // first.
            Assert.True(condition());
        }

        /// <summary>
        /// Pauses with Start; a tutorial form that opens on the same frame takes the press, so it
        /// is closed and Start pressed again.
        /// </summary>
        static void Pause(Game1 game, VirusStage stage)
        {
            // At most five tries. Each waits for Playing, closing any form in the way, before
            // pressing Start.
            for (int i = 0; i < 5 && !GameThread.Field<bool>(stage, "isPaused"); i++)
            {
                PlayUntil(game, stage, () => Animations.gameMenu == GameMenu.Playing);
                GameThread.Press(game, Buttons.Start);
            }
            Assert.True(GameThread.Field<bool>(stage, "isPaused"));
        }

        /// <summary>
        /// Spawns an item through the stage's own spawner and puts it just ahead of the player, where
        /// the next frame's scroll brings it onto the virus's body.
        /// </summary>
        static GameObject SpawnOnPlayer(VirusStage stage, string spawner, string list)
        {
            // The spawner is private and takes no arguments; it is called exactly as the stage
            // would call it.
            typeof(VirusStage).GetMethod(spawner, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(stage, null);
            GeneratedVirus you = GameThread.Field<GeneratedVirus>(stage, "You");
            IList items = GameThread.Field<IList>(stage, list);
            // The new item is taken as the list's last entry, so this relies on the spawner
            // appending.
            GameObject item = (GameObject)items[items.Count - 1];
            // For example, a Speed of 4 and a Width of 60 put the item 4 + 10 = 14 pixels right of
            // the virus's drawn position.
            item.Position = you.Position + you.Offset + new Vector2(you.Speed + you.Width / 6, 0);
            return item;
        }

        [Fact]
        public void PickedFromTheMenuItLoadsPlaysPausesAndGoesBackToTheTitle()
        {
            // Run queues the body on the game thread and rethrows any failure here, so xUnit
            // reports it against this test.
            GameThread.Run(() =>
            {
                // PickStage(2) with Easy and no saved progress unlocks stage 2 only. No left tilts
                // are needed, no right tilts either, and trial mode is on since the stage is at
                // most 2.
                using (Game1 game = GameThread.PickStage(2))
                {
                    VirusStage stage = Started(game);
                    GeneratedVirus you = GameThread.Field<GeneratedVirus>(stage, "You");
                    // The start X is kept so the test can show the right stick really moves the
                    // virus by more than 50 pixels.
                    float left = you.Position.X;
                    VirtualGamePad.SetThumbSticks(new Vector2(1, 0), Vector2.Zero);
                    PlayUntil(game, stage, () => you.Position.X > left + 50);
                    VirtualGamePad.SetThumbSticks(Vector2.Zero, Vector2.Zero);
                    Pause(game, stage);
                    // Start while paused resumes play.
                    GameThread.Press(game, Buttons.Start);
                    Assert.False(GameThread.Field<bool>(stage, "isPaused"));
                    Pause(game, stage);
                    // Back from the pause menu removes the stage and leaves exactly one title
                    // screen.
                    GameThread.Press(game, Buttons.Back);
                    Assert.Empty(game.Components.OfType<VirusStage>());
                    Assert.Single(game.Components.OfType<StartUpScreen>());
                }
            });
        }

        [Fact]
        public void AFlashMineBlindsAndTheWallOrWhiteCellsLoseThenStartPlaysAgain()
        {
            GameThread.Run(() =>
            {
                using (Game1 game = GameThread.PickStage(2))
                {
                    VirusStage stage = Started(game);
                    SpawnOnPlayer(stage, "LoadFlashMine", "FlashMines");
                    // FlashTexture becomes non-null once the mine has gone off.
                    PlayUntil(game, stage, () => GameThread.Field<object>(stage, "FlashTexture") != null);
                    // The flash releases its screen copies when it ends.
                    Texture2D copy = GameThread.Field<Texture2D>(stage, "ResolveTex");
                    Texture2D flash = GameThread.Field<Texture2D>(stage, "FlashTexture");
                    PlayUntil(game, stage, () => !GameThread.Field<bool>(stage, "Flashed"));
                    Assert.True(copy.IsDisposed);
                    Assert.True(flash.IsDisposed);
                    // The stick is held up and play goes on until the stage reports GameOver.
                    VirtualGamePad.SetThumbSticks(new Vector2(0, 1), Vector2.Zero);
                    PlayUntil(game, stage, () => Animations.gameMenu == GameMenu.GameOver);
                    VirtualGamePad.SetThumbSticks(Vector2.Zero, Vector2.Zero);
                    // Thirty idle frames show that GameOver holds until the player presses
                    // something.
                    GameThread.Frames(game, 30);
                    Assert.Equal(GameMenu.GameOver, Animations.gameMenu);
                    GameThread.Press(game, Buttons.Start);
                    Assert.NotEqual(GameMenu.GameOver, Animations.gameMenu);
                    // White cells' damage loses too, and the run after it takes three hits again.
                    GeneratedVirus you = GameThread.Field<GeneratedVirus>(stage, "You");
                    // No frame is stepped between this and the assert, so the loss follows from
                    // the change to Hits itself.
                    you.Hits -= 3;
                    Assert.Equal(GameMenu.GameOver, Animations.gameMenu);
                    GameThread.Press(game, Buttons.Start);
                    // The restart after Start restores the full three hits.
                    Assert.Equal(3, you.Hits);
                }
            });
        }

        [Fact]
        public void EightAminoAcidsCompleteTheStageAndGame1SavesAndBuildsSplit()
        {
            GameThread.Run(() =>
            {
                using (Game1 game = GameThread.PickStage(2))
                {
                    VirusStage stage = Started(game);
                    for (int i = 0; i < 8; i++)
                    {
                        // Checked before every acid, so the stage cannot finish before the eighth
                        // one is taken.
                        Assert.Equal(2, Animations.Stage);
                        GameObject acid = SpawnOnPlayer(stage, "LoadAminoAcid", "AminoAcids");
                        // An acid stops being Collectible once it is taken.
                        PlayUntil(game, stage, () => !acid.Collectible);
                    }
                    Assert.Equal(3, Animations.Stage);
                    Assert.Empty(game.Components.OfType<VirusStage>());
                    Assert.Single(game.Components.OfType<AmoebaStage>());
                    // The save is read back from storage, so this checks what was written to disk,
                    // not only the in-memory state.
                    Assert.Equal(3, GameThread.Saved().Value.UnlockedStages);
                    // Loaded finds the single component that has a Loading field, now the amoeba
                    // stage, and waits for it to finish.
                    GameThread.Loaded(game);
                }
            });
        }

        [Fact]
        public void AfterALossTheVacuumPullsNothingInAndTheStageStaysUnfinished()
        {
            GameThread.Run(() =>
            {
                using (Game1 game = GameThread.PickStage(2))
                {
                    VirusStage stage = Started(game);
                    // Any opening tutorial form is closed first, so the fields set below are not
                    // overtaken by a pause.
                    PlayUntil(game, stage, () => Animations.gameMenu == GameMenu.Playing);
                    // The vacuum is pulling in the amino acid that would finish the stage when the virus is lost.
                    GameObject acid = SpawnOnPlayer(stage, "LoadAminoAcid", "AminoAcids");
                    // Moved 200 pixels further ahead, so only the vacuum, not contact, could bring
                    // it in during the frames below.
                    acid.Position.X += 200;
                    stage.AminoAcidCount = 91;
                    GameThread.SetField(stage, "Vaccuming", true);
                    // Losing all three hits at once ends the run while the vacuum is active.
                    GameThread.Field<GeneratedVirus>(stage, "You").Hits -= 3;
                    GameThread.Frames(game, 60);
                    // Still Collectible after 60 frames: nothing was pulled in once the virus was
                    // lost.
                    Assert.True(acid.Collectible);
                    Assert.Equal(2, Animations.Stage);
                }
            });
        }

        [Fact]
        public void AMeterFlashEndsOnItsStartColourAndEachOldTextureIsReleased()
        {
            GameThread.Run(() =>
            {
                // A bare Game1 is enough here: these checks need only its graphics device, not the
                // title or a stage.
                using (Game1 game = new Game1())
                {
                    GameThread.Frames(game, 2);
                    SpriteBatch sb = new SpriteBatch(game.GraphicsDevice);
                    Meter meter = new Meter(game.GraphicsDevice, Color.White);
                    // The first texture is kept so the test can check it is disposed once the
                    // meter replaces it.
                    Texture2D first = meter.Texture;
                    meter.Count = 50;
                    // Eighty draws; the colour is checked only from draw 40 on, after the flash
                    // has had time to finish.
                    for (int i = 0; i < 80; i++)
                    {
                        sb.Begin();
                        meter.Draw(sb);
                        sb.End();
                        // One brighten step and a dozen darken steps, then the flash is over.
                        if (i >= 40)
                            Assert.Equal(Color.White, meter.FillColor);
                    }
                    Assert.True(first.IsDisposed);
                }
            });
        }

        [Fact]
        public void PickupDotsStayInTheirRowAndOddBoltsRepeatTheEvenOnes()
        {
            GameThread.Run(() =>
            {
                using (Game1 game = new Game1())
                {
                    GameThread.Frames(game, 2);
                    // One Color per pixel of the 16 × 16 first frame.
                    Color[] pixels = new Color[16 * 16];
                    new Vaccum(game.GraphicsDevice, 1).GenerateVaccum(16)[0].GetData(pixels);
                    // The outer ring's dot at angle zero sits at column 15 of row 8; nothing spills into row 9.
                    Assert.Equal(default(Color), pixels[9 * 16]);

                    Texture2D[] bolts = new GeneratedVirus(game.GraphicsDevice, Color.Green, game.Content).GenerateLightningCover(128);
                    // Integer division gives 128 / 6 = 21 rows per bolt frame, so each buffer
                    // holds 128 × 21 = 2688 pixels.
                    int height = 128 / 6;
                    Color[] even = new Color[128 * height], odd = new Color[128 * height];
                    // Frames are compared in pairs (0, 1), (2, 3) and so on; with an odd count,
                    // the last frame is left unpaired.
                    for (int i = 1; i < bolts.Length; i += 2)
                    {
                        bolts[i - 1].GetData(even);
                        // With 21 rows, the mirror row is 21 / 2 × 2 − y = 20 − y, so row 0
                        // matches row 20 and row 10 matches itself.
                        bolts[i].GetData(odd);
                        // The odd frame draws the even frame's bolt mirrored about the centre row, and nothing else
                        // (the last column holds the first step's left neighbour, a row off).
                        for (int x = 0; x < 127; x++)
                            for (int y = 0; y < height; y++)
                                if (odd[x + y * 128] != default(Color))
                                    Assert.NotEqual(default(Color), even[x + (height / 2 * 2 - y) * 128]);
                    }
                }
            });
        }

        [Fact]
        public void LargePlaqueFadesToYellowOnItsRightHalf()
        {
            GameThread.Run(() =>
            {
                using (Game1 game = new Game1())
                {
                    GameThread.Frames(game, 2);
                    LargePlaqueBlob blob = new LargePlaqueBlob(game.GraphicsDevice, 1, true, game.Content);
                    Color[] pixels = new Color[200 * 200];
                    blob.GenerateLargePlaqueBlob(200)[0].GetData(pixels);
                    // Four fifths of the way to the edge: mostly the outer yellow, little of the orange border.
                    Color pixel = pixels[180 + 100 * 200];
                    // Full red with green above 240 is close to pure yellow (255, 255, 0).
                    Assert.Equal(255, pixel.R);
                    Assert.True(pixel.G > 240);
                }
            });
        }
    }
}
