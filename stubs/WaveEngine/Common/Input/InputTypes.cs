// Stand-in for the WaveEngine 2.x engine, written from the game's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using WaveEngine.Common.Math;

namespace WaveEngine.Common.Input
{
    public enum Keys
    {
        A, D, F, L, P, Q, R, S, W,
        D0, D1,
        NumPad1, NumPad2, NumPad3, NumPad4,
        Down, Enter, Space, RightShift, Oemtilde,
    }

    public enum ButtonState
    {
        Released,
        Pressed,
    }

    [Flags]
    public enum DisplayOrientation
    {
        Default = 0,
        LandscapeLeft = 1,
        LandscapeRight = 2,
        Portrait = 4,
    }

    /// <summary>The keys held down in this frame (a phone has no keyboard: none unless a host presses some).</summary>
    public struct KeyboardState
    {
        private readonly HashSet<Keys> pressed;

        internal KeyboardState(bool isConnected, IEnumerable<Keys> pressed)
        {
            this.IsConnected = isConnected;
            this.pressed = new HashSet<Keys>(pressed);
        }

        public bool IsConnected { get; private set; }

        public bool IsKeyPressed(Keys key)
        {
            return this.pressed != null && this.pressed.Contains(key);
        }

        public bool IsKeyReleased(Keys key)
        {
            return !this.IsKeyPressed(key);
        }
    }

    /// <summary>The mouse (a phone has none: not connected).</summary>
    public struct MouseState
    {
        public bool IsConnected { get; internal set; }

        public int X { get; internal set; }

        public int Y { get; internal set; }

        public Vector2 Position
        {
            get { return new Vector2(this.X, this.Y); }
        }

        public ButtonState LeftButton { get; internal set; }

        public ButtonState RightButton { get; internal set; }
    }

    /// <summary>A finger on the screen: its id and its position in screen coordinates.</summary>
    public struct TouchLocation
    {
        public TouchLocation(int id, Vector2 position)
        {
            this.Id = id;
            this.Position = position;
        }

        public int Id { get; private set; }

        public Vector2 Position { get; private set; }
    }

    /// <summary>The fingers on the screen in this frame, in the order they touched it.</summary>
    public struct TouchPanelState : IEnumerable<TouchLocation>
    {
        private readonly TouchLocation[] touches;

        internal TouchPanelState(TouchLocation[] touches)
        {
            this.touches = touches;
        }

        public int Count
        {
            get { return this.touches == null ? 0 : this.touches.Length; }
        }

        public TouchLocation this[int index]
        {
            get { return this.touches[index]; }
        }

        public IEnumerator<TouchLocation> GetEnumerator()
        {
            return ((IEnumerable<TouchLocation>)(this.touches ?? new TouchLocation[0])).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
