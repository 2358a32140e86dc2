// Stand-in for the Xbox 360 controller: an SDL virtual game controller, which MonoGame's GamePad
// reports as a connected pad (PlayerIndex.One), fed from the keyboard. GamerServicesComponent
// attaches it and copies the keys into it each update.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class VirtualGamePad
    {
        const string Sdl = "libSDL2-2.0.so.0";
        [DllImport(Sdl)] static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);
        [DllImport(Sdl)] static extern IntPtr SDL_JoystickOpen(int deviceIndex);
        [DllImport(Sdl)] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
        [DllImport(Sdl)] static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);

        // SDL's game controller button numbers.
        static readonly Dictionary<Buttons, int> ButtonNumbers = new Dictionary<Buttons, int>
        {
            { Buttons.A, 0 }, { Buttons.B, 1 }, { Buttons.X, 2 }, { Buttons.Y, 3 }, { Buttons.Back, 4 },
            { Buttons.Start, 6 }, { Buttons.DPadUp, 11 }, { Buttons.DPadDown, 12 }
        };

        static readonly Dictionary<Keys, Buttons> ButtonKeys = new Dictionary<Keys, Buttons>
        {
            { Keys.Space, Buttons.A }, { Keys.B, Buttons.B }, { Keys.X, Buttons.X }, { Keys.Y, Buttons.Y },
            { Keys.Escape, Buttons.Back }, { Keys.Enter, Buttons.Start },
            { Keys.PageUp, Buttons.DPadUp }, { Keys.PageDown, Buttons.DPadDown }
        };

        static IntPtr joystick;
        static KeyboardState previousKeys;

        internal static void Attach()
        {
            joystick = SDL_JoystickOpen(SDL_JoystickAttachVirtual(1, 6, 15, 0));
            previousKeys = new KeyboardState();
            SetTriggers(0, 0);
        }

        /// <summary>
        /// Copies the keyboard into the pad when a key went down or up, so that a press set by other
        /// code stays until the keys change.
        /// </summary>
        internal static void Update(KeyboardState keys)
        {
            if (keys == previousKeys)
                return;
            previousKeys = keys;
            foreach (KeyValuePair<Keys, Buttons> pair in ButtonKeys)
                SetButton(pair.Value, keys.IsKeyDown(pair.Key));
            SetThumbSticks(Stick(keys, Keys.Left, Keys.Right, Keys.Down, Keys.Up), Stick(keys, Keys.J, Keys.L, Keys.K, Keys.I));
            SetTriggers(keys.IsKeyDown(Keys.Q) ? 1 : 0, keys.IsKeyDown(Keys.E) ? 1 : 0);
        }

        static Vector2 Stick(KeyboardState keys, Keys left, Keys right, Keys down, Keys up)
        {
            return new Vector2((keys.IsKeyDown(right) ? 1 : 0) - (keys.IsKeyDown(left) ? 1 : 0), (keys.IsKeyDown(up) ? 1 : 0) - (keys.IsKeyDown(down) ? 1 : 0));
        }

        public static void SetButton(Buttons button, bool pressed)
        {
            SDL_JoystickSetVirtualButton(joystick, ButtonNumbers[button], (byte)(pressed ? 1 : 0));
        }

        /// <summary>
        /// Sticks run from -1 to 1, with Y up as in XNA (SDL's Y runs down).
        /// </summary>
        public static void SetThumbSticks(Vector2 left, Vector2 right)
        {
            SDL_JoystickSetVirtualAxis(joystick, 0, Axis(left.X));
            SDL_JoystickSetVirtualAxis(joystick, 1, Axis(-left.Y));
            SDL_JoystickSetVirtualAxis(joystick, 2, Axis(right.X));
            SDL_JoystickSetVirtualAxis(joystick, 3, Axis(-right.Y));
        }

        /// <summary>
        /// Triggers run from 0 to 1.
        /// </summary>
        public static void SetTriggers(float left, float right)
        {
            SDL_JoystickSetVirtualAxis(joystick, 4, Axis(left * 2 - 1));
            SDL_JoystickSetVirtualAxis(joystick, 5, Axis(right * 2 - 1));
        }

        static short Axis(float value)
        {
            return (short)MathHelper.Clamp(value * 32767, -32768, 32767);
        }
    }
}
