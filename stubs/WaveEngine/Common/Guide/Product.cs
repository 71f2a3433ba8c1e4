// Stand-in for the WaveEngine 2.x engine, written from the game's calls.
using System;

namespace WaveEngine.Common.Guide
{
    /// <summary>An in-app product as the store describes it.</summary>
    public class Product
    {
        public string ID { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string FormattedPrice { get; set; }

        public bool Purchased { get; set; }
    }
}
