/*
 * Checks two static helpers of OddsNEnds: saving a Player through a storage device and loading it
 * back, and per-pixel overlap between two drawn textures. The save test points XDG_DATA_HOME at a
 * new temporary folder first, and expects the first load there to find nothing.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Xunit;

namespace Amoeba.Tests
{
    public class OddsNEndsTests
    {
        [Fact]
        public void SavedProgressLoadsBackEqual()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory().FullName);
            StorageDevice storage = null;
            // On the empty folder the load must return null; the device it fills in through ref is
            // the one SaveData then writes to.
            Assert.Null(OddsNEnds.LoadData(Guide.BeginShowStorageDeviceSelector(PlayerIndex.One, null, null), ref storage, typeof(Player), "Amoeba"));

            Player player = new Player(new Random(5));
            player.UnlockedStages = 4;
            player.UnlockedHard[2] = true;
            player.CompletedDifficulties[3] = 2;
            OddsNEnds.SaveData(storage, typeof(Player), player, "Amoeba");

            StorageDevice again = null;
            // A second selection and load reads the file back, and every field checked, seeded
            // colour and seed included, must match the saved player.
            Player loaded = (Player)OddsNEnds.LoadData(Guide.BeginShowStorageDeviceSelector(PlayerIndex.One, null, null), ref again, typeof(Player), "Amoeba");
            Assert.Equal(4, loaded.UnlockedStages);
            Assert.Equal(player.UnlockedHard, loaded.UnlockedHard);
            Assert.Equal(player.CompletedDifficulties, loaded.CompletedDifficulties);
            Assert.Equal(player.AmoebaSeed, loaded.AmoebaSeed);
            Assert.Equal(player.FillColor, loaded.FillColor);
        }

        [Fact]
        public void PerPixelCollisionNeedsOpaquePixelsOverlapping()
        {
            GameThread.Run(() =>
            {
                using (Game game = new Game())
                {
                    // Creating the device by hand gives the textures a GraphicsDevice without
                    // running the game loop.
                    GraphicsDeviceManager graphics = new GraphicsDeviceManager(game);
                    ((IGraphicsDeviceManager)graphics).CreateDevice();
                    Texture2D solid = Filled(game.GraphicsDevice, Color.White);
                    Texture2D clear = Filled(game.GraphicsDevice, Color.Transparent);

                    // X and Y are the sprite centres; the width sets the scale.
                    Assert.True(OddsNEnds.IsColiidingPerPixel(solid, new Rectangle(10, 10, 8, 8), 0, solid, new Rectangle(16, 12, 8, 8), 0));
                    // Centres at 10 and 30 with 8-wide sprites span 6 to 14 and 26 to 34, leaving
                    // a gap, so no collision.
                    Assert.False(OddsNEnds.IsColiidingPerPixel(solid, new Rectangle(10, 10, 8, 8), 0, solid, new Rectangle(30, 10, 8, 8), 0));
                    // A width of 16 around centre 20 spans 12 to 28, reaching back into 6 to 14,
                    // so the larger scale makes them touch.
                    Assert.True(OddsNEnds.IsColiidingPerPixel(solid, new Rectangle(10, 10, 8, 8), 0, solid, new Rectangle(20, 10, 16, 16), 0));
                    // The rectangles overlap, but a fully transparent texture has no opaque pixel
                    // to collide with.
                    Assert.False(OddsNEnds.IsColiidingPerPixel(solid, new Rectangle(10, 10, 8, 8), 0, clear, new Rectangle(12, 10, 8, 8), 0));
                }
            });
        }

        /// <summary>
        /// Builds an 8 by 8 texture of one colour; 64 is the 8 times 8 pixel count.
        /// </summary>
        static Texture2D Filled(GraphicsDevice device, Color color)
        {
            Texture2D texture = new Texture2D(device, 8, 8);
            Color[] data = new Color[64];
            Array.Fill(data, color);
            texture.SetData(data);
            return texture;
        }
    }
}
