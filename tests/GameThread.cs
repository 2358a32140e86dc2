using System;
using System.Collections.Concurrent;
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
