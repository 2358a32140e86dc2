// Stand-in for the Xbox 360 sign-in service, guide and marketplace (XNA's GamerServices), which
// can't be had off the console. Sign-in gives local profiles, the storage selector gives the one
// local disk, and the marketplace licence answers unpaid (trial).
using System;
using System.Threading;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// The component that runs the gamer services; the game adds it first, so it also runs the
    /// controller stand-in (VirtualGamePad) before the screens read the pad.
    /// </summary>
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }

        public override void Initialize()
        {
            VirtualGamePad.Attach();
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            VirtualGamePad.Update(Keyboard.GetState());
            base.Update(gameTime);
        }
    }

    public class Gamer
    {
        /// <summary>
        /// The profiles signed in, one slot a controller.
        /// </summary>
        public static SignedInGamerCollection SignedInGamers { get; } = new SignedInGamerCollection();
    }

    public class SignedInGamer : Gamer
    {
    }

    public class SignedInGamerCollection
    {
        internal readonly SignedInGamer[] Slots = new SignedInGamer[4];

        /// <summary>
        /// The gamer signed in at this controller, or null.
        /// </summary>
        public SignedInGamer this[PlayerIndex index]
        {
            get { return Slots[(int)index]; }
        }
    }

    public static class Guide
    {
        /// <summary>
        /// No overlay is ever shown.
        /// </summary>
        public static bool IsVisible
        {
            get { return false; }
        }

        /// <summary>
        /// The marketplace licence. No purchase can be made here, so it stays a trial unless a test
        /// sets it.
        /// </summary>
        public static bool SimulateTrialMode { get; set; } = true;

        public static bool IsTrialMode
        {
            get { return SimulateTrialMode; }
        }

        /// <summary>
        /// Signs a local profile into each of the first paneCount controller slots that have none.
        /// </summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            SignedInGamer[] slots = Gamer.SignedInGamers.Slots;
            for (int i = 0; i < paneCount && i < slots.Length; i++)
            {
                if (slots[i] == null)
                    slots[i] = new SignedInGamer();
            }
        }

        /// <summary>
        /// Picks the one local storage device and calls back at once.
        /// </summary>
        public static IAsyncResult BeginShowStorageDeviceSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            StorageSelection result = new StorageSelection(state, new StorageDevice());
            if (callback != null)
                callback(result);
            return result;
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return ((StorageSelection)result).Device;
        }

        private class StorageSelection : IAsyncResult
        {
            public readonly StorageDevice Device;

            public StorageSelection(object state, StorageDevice device)
            {
                AsyncState = state;
                Device = device;
            }

            public object AsyncState { get; }
            public WaitHandle AsyncWaitHandle { get; } = new ManualResetEvent(true);
            public bool CompletedSynchronously
            {
                get { return true; }
            }
            public bool IsCompleted
            {
                get { return true; }
            }
        }
    }
}
