// Stand-in for the WaveEngine 2.x engine, written from the game's calls.
using System;
using System.Globalization;

namespace WaveEngine.Common.Graphics
{
    public struct Color : IEquatable<Color>
    {
        public byte R;
        public byte G;
        public byte B;
        public byte A;

        public Color(byte r, byte g, byte b, byte a)
        {
            this.R = r;
            this.G = g;
            this.B = b;
            this.A = a;
        }

        public Color(float r, float g, float b, float a)
            : this(ToByte(r), ToByte(g), ToByte(b), ToByte(a))
        {
        }

        /// <summary>From "#rrggbb" or "#rrggbbaa".</summary>
        public Color(string hex)
        {
            string digits = hex.TrimStart('#');
            this.R = byte.Parse(digits.Substring(0, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            this.G = byte.Parse(digits.Substring(2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            this.B = byte.Parse(digits.Substring(4, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            this.A = digits.Length >= 8 ? byte.Parse(digits.Substring(6, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture) : (byte)255;
        }

        public static Color Black { get { return new Color(0, 0, 0, 255); } }
        public static Color White { get { return new Color(255, 255, 255, 255); } }
        public static Color Red { get { return new Color(255, 0, 0, 255); } }
        public static Color CornflowerBlue { get { return new Color(100, 149, 237, 255); } }
        public static Color Transparent { get { return new Color(0, 0, 0, 0); } }

        public string ToHexColorCode()
        {
            return string.Format(CultureInfo.InvariantCulture, "#{0:x2}{1:x2}{2:x2}{3:x2}", this.R, this.G, this.B, this.A);
        }

        public static bool operator ==(Color a, Color b) { return a.R == b.R && a.G == b.G && a.B == b.B && a.A == b.A; }
        public static bool operator !=(Color a, Color b) { return !(a == b); }

        public bool Equals(Color other) { return this == other; }
        public override bool Equals(object obj) { return obj is Color && this == (Color)obj; }
        public override int GetHashCode() { return (this.R << 24) | (this.G << 16) | (this.B << 8) | this.A; }
        public override string ToString() { return this.ToHexColorCode(); }

        private static byte ToByte(float value)
        {
            return (byte)System.Math.Round(System.Math.Max(0, System.Math.Min(1, value)) * 255);
        }
    }
}
