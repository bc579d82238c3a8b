/*
 * PvE progress list. Each Info pairs an index with a grade, best and last clear times, and a clear
 * count.
 */
using System;
using UnityEngine;

namespace WWWResponse
{

    public class GetPveData : Empty
    {
        [Serializable]
        public class Info
        {
            public int index;
            public int grade;
            public int best_clear_time;
            public int clear_count;
            public int last_clear_time;
        }

        public Info[] data;
    }
}
