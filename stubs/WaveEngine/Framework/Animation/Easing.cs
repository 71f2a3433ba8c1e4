// Stand-in for the WaveEngine 2.x engine, written from the game's calls.
using System;

namespace WaveEngine.Framework.Animation
{
    public enum EasingMode
    {
        EaseIn,
        EaseOut,
        EaseInOut,
    }

    /// <summary>Maps a normalized time (0..1) to a progress; 0 gives 0 and 1 gives 1.</summary>
    public interface IEasingFunction
    {
        float Ease(float normalizedTime);
    }

    /// <summary>An ease-in curve applied as EaseIn, EaseOut (mirrored; the default) or EaseInOut (both halves).</summary>
    public abstract class EasingFunctionBase : IEasingFunction
    {
        protected EasingFunctionBase()
        {
            this.EasingMode = EasingMode.EaseOut;
        }

        public EasingMode EasingMode { get; set; }

        public float Ease(float normalizedTime)
        {
            double t = System.Math.Max(0, System.Math.Min(1, normalizedTime));
            switch (this.EasingMode)
            {
                case EasingMode.EaseIn:
                    return (float)this.EaseInCore(t);
                case EasingMode.EaseOut:
                    return (float)(1 - this.EaseInCore(1 - t));
                default:
                    return (float)(t < 0.5 ? this.EaseInCore(t * 2) / 2 : ((1 - this.EaseInCore(2 - (t * 2))) / 2) + 0.5);
            }
        }

        public float Ease(double normalizedTime)
        {
            return this.Ease((float)normalizedTime);
        }

        /// <summary>The ease-in curve.</summary>
        protected abstract double EaseInCore(double normalizedTime);
    }

    public class CubicEase : EasingFunctionBase
    {
        protected override double EaseInCore(double t)
        {
            return t * t * t;
        }
    }

    public class CircleEase : EasingFunctionBase
    {
        protected override double EaseInCore(double t)
        {
            return 1 - System.Math.Sqrt(1 - (t * t));
        }
    }

    /// <summary>Backs off by Amplitude before moving ahead.</summary>
    public class BackEase : EasingFunctionBase
    {
        public BackEase()
        {
            this.Amplitude = 1;
        }

        public double Amplitude { get; set; }

        protected override double EaseInCore(double t)
        {
            return (t * t * t) - (t * System.Math.Max(0, this.Amplitude) * System.Math.Sin(t * System.Math.PI));
        }
    }
}
