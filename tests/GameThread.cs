using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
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
            object platform = typeof(Game).GetField("Platform", Private).GetValue(game);
            MethodInfo events = platform.GetType().GetMethod("SdlRunLoop", Private);
            MethodInfo pending = typeof(Game).Assembly.GetType("Microsoft.Xna.Framework.Threading").GetMethod("Run", BindingFlags.NonPublic | BindingFlags.Static);
            for (int i = 0; i < count; i++)
            {
                events.Invoke(platform, null);
                game.RunOneFrame();
                pending.Invoke(null, null);
            }
        }

        /// <summary>
        /// Starts Game1 on an empty data folder, with the given progress saved (none for null),
        /// and steps it to the title screen.
        /// </summary>
        public static Game1 ToTitle(Player? saved)
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory().FullName);
            if (saved != null)
                OddsNEnds.SaveData(Storage(), typeof(Player), saved.Value, "Amoeba");
            DropArt();
            Game1 game = new Game1();
            Frames(game, 230);
            return game;
        }

        /// <summary>
        /// The game keeps the art it makes in static fields, once a process, on the graphics
        /// device of the process's one game. Each test's game has a device of its own, so that art
        /// is dropped first, as a new process starts without it. GeneratedVirus.BackAnimation is
        /// made with its class and filled anew each time, so it stays.
        /// </summary>
        static void DropArt()
        {
            foreach (Type type in typeof(Game1).Assembly.GetTypes())
                foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    if (typeof(Texture).IsAssignableFrom(field.FieldType.IsArray ? field.FieldType.GetElementType() : field.FieldType) && field.Name != "BackAnimation")
                        field.SetValue(null, null);
        }

        public static Game1 ToTitle(int unlockedStages)
        {
            Player saved = new Player(new Random(1));
            saved.UnlockedStages = unlockedStages;
            return ToTitle(unlockedStages > 0 ? saved : (Player?)null);
        }

        /// <summary>
        /// The progress saved on the local storage device, or null.
        /// </summary>
        public static Player? Saved()
        {
            StorageDevice storage = null;
            return (Player?)OddsNEnds.LoadData(Guide.BeginShowStorageDeviceSelector(PlayerIndex.One, null, null), ref storage, typeof(Player), "Amoeba");
        }

        static StorageDevice Storage()
        {
            return Guide.EndShowStorageDeviceSelector(Guide.BeginShowStorageDeviceSelector(PlayerIndex.One, null, null));
        }

        /// <summary>
        /// Picks the stage from the title menu as a player does: Start, the stick left from the
        /// highest unlocked stage to this one, A, the stick right to the difficulty, A (the Army
        /// stage has no difficulty choice). Without saved progress, the stage is the highest
        /// unlocked, with its Hard unlocked when that is the difficulty. Stages past Viral need
        /// the full version, which the test buys here.
        /// </summary>
        public static Game1 PickStage(int stage, Difficulty difficulty = Difficulty.Easy, Player? saved = null)
        {
            Guide.SimulateTrialMode = stage <= 2;
            Player progress = saved ?? new Player(new Random(1));
            if (saved == null)
            {
                progress.UnlockedStages = stage;
                progress.UnlockedHard[stage] = difficulty == Difficulty.Hard;
            }
            Game1 game = ToTitle(progress);
            Press(game, Buttons.Start);
            Frames(game, 3);
            for (int i = stage; i < progress.UnlockedStages; i++)
                Tilt(game, new Vector2(-1, 0));
            Press(game, Buttons.A);
            if (stage != 7)
            {
                for (int i = 0; i < (int)difficulty; i++)
                    Tilt(game, new Vector2(1, 0));
                Press(game, Buttons.A);
            }
            return game;
        }

        /// <summary>
        /// Tilts the left stick long enough to start one slide of the menu, then waits for the
        /// slide to end.
        /// </summary>
        static void Tilt(Game game, Vector2 direction)
        {
            VirtualGamePad.SetThumbSticks(direction, Vector2.Zero);
            Frames(game, 2);
            VirtualGamePad.SetThumbSticks(Vector2.Zero, Vector2.Zero);
            Frames(game, 18);
        }

        /// <summary>
        /// Waits for the stage's loader and starts it with Start; A closes a lesson that opens at
        /// once (on Hard they stay shut). Returns the stage.
        /// </summary>
        public static GameComponent Started(Game game)
        {
            GameComponent stage = Loaded(game);
            Press(game, Buttons.Start);
            Frames(game, 30);
            if (Animations.gameMenu == GameMenu.Paused)
                Press(game, Buttons.A);
            FramesUntil(game, () => Animations.gameMenu == GameMenu.Playing, 60);
            return stage;
        }

        /// <summary>
        /// Start pauses and Start resumes the stage; Start and Back leave it for the title, where
        /// Start brings the stage buttons back.
        /// </summary>
        public static void PauseResumeAndLeave(Game game)
        {
            Press(game, Buttons.Start);
            Assert.Equal(GameMenu.Paused, Animations.gameMenu);
            Press(game, Buttons.Start);
            Assert.Equal(GameMenu.Playing, Animations.gameMenu);
            Press(game, Buttons.Start);
            Press(game, Buttons.Back);
            Assert.DoesNotContain(game.Components, c => c.GetType().GetField("Loading", Private) != null);
            StartUpScreen title = game.Components.OfType<StartUpScreen>().Single();
            Assert.Equal(0, Animations.Stage);
            Press(game, Buttons.Start);
            Frames(game, 3);
            Assert.True(Field<bool>(title, "ShowButtons"));
        }

        /// <summary>
        /// Steps the game until the stage on screen has finished loading, and returns it.
        /// </summary>
        public static GameComponent Loaded(Game game)
        {
            GameComponent stage = game.Components.OfType<GameComponent>().Single(c => c.GetType().GetField("Loading", Private) != null);
            FramesUntil(game, () => !Field<bool>(stage, "Loading"), 3000);
            return stage;
        }

        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>
        /// A private field of the game's own code, read as the test needs it.
        /// </summary>
        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, Private).GetValue(owner);
        }

        public static void SetField(object owner, string name, object value)
        {
            owner.GetType().GetField(name, Private).SetValue(owner, value);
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
