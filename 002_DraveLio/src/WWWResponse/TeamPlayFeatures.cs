/*
 * Serializable version number plus int switches for friends, parties, ranked 2v2, friend rooms and
 * practice; RefreshInfo carries it as teamplay.
 */
using System;

namespace WWWResponse
{
    [Serializable]
    public class TeamPlayFeatures
    {
        public int version;
        public int friends;
        public int parties;
        public int ranked2v2;
        public int friendrooms;
        public int practice;
    }
}
