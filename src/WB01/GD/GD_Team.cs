/*
 * Per-side battle state; -1 marks gold and population as not yet set, and GD_Battle's Init methods
 * overwrite them.
 */
using System.Collections.Generic;

namespace WB01.GD
{
    public class GD_Team
    {
        public int team;
        public Dictionary<int, int> JobLvUp;
        public int gold = -1;
        public int curPeople = -1;
        public int maxPeople = -1;
        public List<int> buildList;
        public float buildDt;
        public float buildTimeRate;
    }
}
