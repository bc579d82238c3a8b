/*
 * Shared System.Random seeded from the current UTC ticks. Range adds min to Next() modulo the
 * span, so Range(3, 7) gives 3 to 6; Rnage scales NextDouble between min and max.
 */
using System;

namespace TordeVia
{
    public static class SWRandom
    {
        private static Random random;

        static SWRandom()
        {
            random = new System.Random((int)DateTime.UtcNow.Ticks);
        }

        public static int Range(int min, int max)
        {
            return (random.Next() % (max - min)) + min;
        }

        public static float Rnage(float min, int max)
        {
            float R = (float)random.NextDouble();
            return (((max - min) * R) + min);
        }
    }
}
