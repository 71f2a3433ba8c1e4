using System;
using System.Collections.Generic;

namespace Xamarin
{

    /// <summary>
    ///   Represents a track handle.
    /// </summary>
    public interface ITrackHandle : IDisposable
    {
        /// <summary>
        /// Starts the track.
        /// </summary>
        void Start ();

        /// <summary>
        /// Stops the track.
        /// </summary>
        void Stop ();

        /// <summary>
        /// Gets the data.
        /// </summary>
        /// <value>The data.</value>
        IDictionary<string, string> Data { get; }
    }
}
