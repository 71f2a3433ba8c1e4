/*
 * Event-tracking message, API revision 1, holding a track id and the caller's property dictionary
 * by reference.
 */
using System.Collections.Generic;

namespace Xamarin.InsightsCore.Json
{
    internal class Track : Envelope
    {

        public IDictionary<string, string> Properties;

        public string TrackId;

        public Track(string linkedIdentity, string trackId, IDictionary<string, string> properties) : base(1, linkedIdentity)
        {            
            Properties = properties;
            TrackId = trackId;
        }
    }
}
