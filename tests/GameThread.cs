using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Amoeba.Tests
{
    /// <summary>
    /// Runs test code on one thread: MonoGame binds the window and graphics device to the thread
    /// that first used them.
    /// </summary>
    static class GameThread
    {
        static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();

        static GameThread()
        {
            Thread thread = new Thread(() =>
            {
                foreach (Action action in work.GetConsumingEnumerable())
                    action();
            });
            thread.IsBackground = true;
            thread.Start();
        }

        public static void Run(Action action)
        {
            ExceptionDispatchInfo error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                work.Add(() =>
                {
                    try { action(); }
                    catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                    done.Set();
                });
                done.Wait();
            }
            error?.Throw();
        }

        /// <summary>
        /// Steps the game as its run loop does: SDL's events (the pad arriving, its buttons), one
        /// frame, then the work that other threads left for this one.
        /// </summary>
        public static void Frames(Game game, int count)
        {
            object platform = typeof(Game).GetField("Platform", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game);
            MethodInfo events = platform.GetType().GetMethod("SdlRunLoop", BindingFlags.NonPublic | BindingFlags.Instance);
            MethodInfo pending = typeof(Game).Assembly.GetType("Microsoft.Xna.Framework.Threading").GetMethod("Run", BindingFlags.NonPublic | BindingFlags.Static);
            for (int i = 0; i < count; i++)
            {
                events.Invoke(platform, null);
                game.RunOneFrame();
                pending.Invoke(null, null);
            }
        }

        /// <summary>
        /// Starts Game1 on an empty data folder, with progress up to the given stage saved (none
        /// for 0), and steps it to the title screen.
        /// </summary>
        public static Game1 ToTitle(int unlockedStages)
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory().FullName);
            if (unlockedStages > 0)
            {
                Player saved = new Player(new Random(1));
                saved.UnlockedStages = unlockedStages;
                OddsNEnds.SaveData(Guide.EndShowStorageDeviceSelector(Guide.BeginShowStorageDeviceSelector(PlayerIndex.One, null, null)), typeof(Player), saved, "Amoeba");
            }
            Game1 game = new Game1();
            Frames(game, 230);
            return game;
        }

        /// <summary>
        /// Picks the stage from the title menu as a player does: Start, then A on the stage (the
        /// cursor starts on the highest unlocked one), then A on Easy. Stages past Viral need the
        /// full version, which the test buys here.
        /// </summary>
        public static Game1 PickStage(int stage)
        {
            Guide.SimulateTrialMode = stage <= 2;
            Game1 game = ToTitle(stage);
            Press(game, Buttons.Start);
            Frames(game, 3);
            Press(game, Buttons.A);
            if (stage != 7)
                Press(game, Buttons.A);
            return game;
        }

        /// <summary>
        /// Steps the game until the condition holds, at most the given number of frames.
        /// </summary>
        public static void FramesUntil(Game game, Func<bool> condition, int most)
        {
            for (int i = 0; i < most && !condition(); i++)
                Frames(game, 1);
            Assert.True(condition());
        }

        /// <summary>
        /// Holds a button of the pad stand-in down for a few frames, then lets it go.
        /// </summary>
        public static void Press(Game game, Buttons button)
        {
            VirtualGamePad.SetButton(button, true);
            Frames(game, 2);
            VirtualGamePad.SetButton(button, false);
            Frames(game, 2);
        }
    }
}
