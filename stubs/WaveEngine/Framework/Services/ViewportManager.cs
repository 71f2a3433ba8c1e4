// Stand-in for the WaveEngine 2.x engine, written from the game's calls.
using System;
using WaveEngine.Common;
using WaveEngine.Common.Math;

namespace WaveEngine.Framework.Services
{
    /// <summary>
    /// Maps the virtual screen the game lays out on (set by Activate, 1440x1080 here) to the device screen
    /// (Platform.ScreenWidth/Height): scaled uniformly and centred.
    /// </summary>
    public class ViewportManager : Service
    {
        public ViewportManager()
        {
            this.VirtualWidth = 1440;
            this.VirtualHeight = 1080;
        }

        public enum StretchMode
        {
            Uniform,
        }

        public float VirtualWidth { get; private set; }

        public float VirtualHeight { get; private set; }

        public float ScreenWidth
        {
            get { return WaveServices.Platform.ScreenWidth; }
        }

        public float ScreenHeight
        {
            get { return WaveServices.Platform.ScreenHeight; }
        }

        /// <summary>Virtual units to screen pixels.</summary>
        private float RatioX
        {
            get { return System.Math.Min(this.ScreenWidth / this.VirtualWidth, this.ScreenHeight / this.VirtualHeight); }
        }

        private float OffsetX
        {
            get { return (this.ScreenWidth - (this.VirtualWidth * this.RatioX)) / 2; }
        }

        private float OffsetY
        {
            get { return (this.ScreenHeight - (this.VirtualHeight * this.RatioX)) / 2; }
        }

        /// <summary>Virtual X of the screen's left edge (negative when the screen is wider).</summary>
        public float LeftEdge
        {
            get { return -this.OffsetX / this.RatioX; }
        }

        public float RightEdge
        {
            get { return (this.ScreenWidth - this.OffsetX) / this.RatioX; }
        }

        public float TopEdge
        {
            get { return -this.OffsetY / this.RatioX; }
        }

        public float BottomEdge
        {
            get { return (this.ScreenHeight - this.OffsetY) / this.RatioX; }
        }

        public void Activate(float width, float height, StretchMode stretchMode, bool useDeviceOrientation)
        {
            this.VirtualWidth = width;
            this.VirtualHeight = height;
        }

        /// <summary>Screen position to virtual position.</summary>
        public void RecoverPosition(ref Vector2 position)
        {
            position = new Vector2((position.X - this.OffsetX) / this.RatioX, (position.Y - this.OffsetY) / this.RatioX);
        }

        /// <summary>Virtual X to screen X.</summary>
        public float TranslateX(float x)
        {
            return (x * this.RatioX) + this.OffsetX;
        }

        /// <summary>Screen X to virtual X.</summary>
        public float RecoverX(float x)
        {
            return (x - this.OffsetX) / this.RatioX;
        }
    }
}
