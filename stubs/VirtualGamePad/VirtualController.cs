// Stand-in for an Xbox controller, for machines that have none: a virtual game controller
// attached to the SDL that MonoGame runs, so GamePad.GetState reads its buttons, sticks and
// triggers from the next frame on. Attach it after the Game is constructed.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace VirtualGamePad
{
    public sealed class VirtualController : IDisposable
    {
        private const string Sdl = "libSDL2-2.0.so.0";
        private const int GameControllerType = 1;

        // SDL's game controller layout.
        private static readonly Dictionary<Buttons, int> buttonIndex = new Dictionary<Buttons, int>
        {
            { Buttons.A, 0 }, { Buttons.B, 1 }, { Buttons.X, 2 }, { Buttons.Y, 3 },
            { Buttons.Back, 4 }, { Buttons.BigButton, 5 }, { Buttons.Start, 6 },
            { Buttons.LeftStick, 7 }, { Buttons.RightStick, 8 },
            { Buttons.LeftShoulder, 9 }, { Buttons.RightShoulder, 10 },
            { Buttons.DPadUp, 11 }, { Buttons.DPadDown, 12 }, { Buttons.DPadLeft, 13 }, { Buttons.DPadRight, 14 }
        };

        private const int LeftX = 0, LeftY = 1, RightX = 2, RightY = 3, TriggerLeft = 4, TriggerRight = 5;

        private readonly int deviceIndex;
        private readonly IntPtr joystick;

        public VirtualController()
        {
            deviceIndex = SDL_JoystickAttachVirtual(GameControllerType, 6, buttonIndex.Count, 0);
            if (deviceIndex < 0)
                throw new InvalidOperationException("SDL could not attach a virtual controller.");
            joystick = SDL_JoystickOpen(deviceIndex);
        }

        public void SetButton(Buttons button, bool pressed)
        {
            SDL_JoystickSetVirtualButton(joystick, buttonIndex[button], (byte)(pressed ? 1 : 0));
        }

        /// <summary>
        /// Stick values run from -1 to 1 with Y up, as GamePadState gives them.
        /// </summary>
        public void SetLeftStick(Vector2 value)
        {
            SetAxis(LeftX, value.X);
            SetAxis(LeftY, -value.Y);
        }

        public void SetRightStick(Vector2 value)
        {
            SetAxis(RightX, value.X);
            SetAxis(RightY, -value.Y);
        }

        /// <summary>
        /// Trigger values run from 0 to 1; SDL reads a trigger axis over its whole range.
        /// </summary>
        public void SetTriggers(float left, float right)
        {
            SetAxis(TriggerLeft, left * 2 - 1);
            SetAxis(TriggerRight, right * 2 - 1);
        }

        public void Dispose()
        {
            SDL_JoystickClose(joystick);
            SDL_JoystickDetachVirtual(deviceIndex);
        }

        private void SetAxis(int axis, float value)
        {
            SDL_JoystickSetVirtualAxis(joystick, axis, (short)(MathHelper.Clamp(value, -1, 1) * short.MaxValue));
        }

        [DllImport(Sdl)]
        private static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);

        [DllImport(Sdl)]
        private static extern int SDL_JoystickDetachVirtual(int deviceIndex);

        [DllImport(Sdl)]
        private static extern IntPtr SDL_JoystickOpen(int deviceIndex);

        [DllImport(Sdl)]
        private static extern void SDL_JoystickClose(IntPtr joystick);

        [DllImport(Sdl)]
        private static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);

        [DllImport(Sdl)]
        private static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
    }
}
