/*
 * Endless-mode save: the current scene id, kill and day counters, the unit list and skill levels.
 */
using System.Collections.Generic;
using WB01.SD;

namespace WB01.GD
{
    public class GD_Endless
    {
        public int sklP;
        public Dictionary<int, int> JobLvUp;
        public int startGold;
        
        public int curSceneId;

        public List<GD_Unit> units;

        public int killCount;
        public int passDay;

        public int GetSkillLv(技能 sklType)
        {
            // Skill levels live in JobLvUp, keyed by the skill's int value; this is the same
            // dictionary InitWithEndless gives team 0. An absent skill reads as 0, and the
            // dictionary is created on first use.
            if (JobLvUp == null) JobLvUp = new Dictionary<int, int>();
            int r = 0;
            JobLvUp.TryGetValue((int)sklType, out r);
            return r;
        }

        public void SetSkillLv(技能 sklType, int val)
        {
            if (JobLvUp == null) JobLvUp = new Dictionary<int, int>();
            JobLvUp[(int)sklType] = val;
        }
    }
}
