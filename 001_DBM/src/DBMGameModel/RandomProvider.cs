using System;
using System.Collections.Generic;
using System.Linq;

namespace DBMGameModel
{
    /// <summary>
    /// The game's random numbers. The seeded sequence is shared by every client of an online game,
    /// so the same seed and the same calls give the same game.
    /// </summary>
    public static class RandomProvider
    {
        private static int seed;
        private static Random gameRandom = new Random(0);
        private static Random freeRandom = new Random();

        public static int Seed
        {
            get { return seed; }
            set
            {
                seed = value;
                gameRandom = new Random(seed);
                NumberOfCallsToNext = 0;
            }
        }

        public static int NumberOfCallsToNext { get; private set; }

        public static void SetNewRandomSeed()
        {
            Seed = freeRandom.Next();
        }

        /// <summary>
        /// A number between min and max, both inclusive.
        /// </summary>
        public static int NextRandom(int min, int max)
        {
            return Next(gameRandom, min, max + 1);
        }

        /// <summary>
        /// The elements in a random order: from the seeded game sequence, or, for choices that
        /// don't change the shared game (isGameRandom false), from an unseeded one.
        /// </summary>
        public static IEnumerable<T> Shuffle<T>(IEnumerable<T> source, bool isGameRandom = true)
        {
            var random = isGameRandom ? gameRandom : freeRandom;
            var list = source.ToList();
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = Next(random, 0, i + 1);
                var aux = list[i];
                list[i] = list[j];
                list[j] = aux;
            }

            return list;
        }

        private static int Next(Random random, int min, int max)
        {
            if (random == gameRandom)
            {
                NumberOfCallsToNext++;
            }

            return random.Next(min, max);
        }
    }
}
