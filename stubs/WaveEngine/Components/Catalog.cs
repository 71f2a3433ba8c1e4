// Stand-in for the WaveEngine 2.x engine, written from the game's calls.
using System;
using System.Collections.Generic;

namespace WaveEngine.Components
{
    /// <summary>
    /// A global registry of one object per type (the game keeps its settings and stats here).
    /// </summary>
    public static class Catalog
    {
        private static readonly Dictionary<Type, object> Items = new Dictionary<Type, object>();

        public static void RegisterItem<T>(T item)
        {
            lock (Items)
            {
                Items[typeof(T)] = item;
            }
        }

        public static T GetItem<T>()
        {
            lock (Items)
            {
                object item;
                return Items.TryGetValue(typeof(T), out item) ? (T)item : default(T);
            }
        }
    }
}
