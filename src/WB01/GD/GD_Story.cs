/*
 * Story-mode save: the current scene, difficulty, seconds used and skill levels in JobLvUp, which
 * InitWithStory hands to the player's team.
 */
using System.Collections.Generic;
using WB01.SD;

namespace WB01.GD {
    public class GD_Story {
        public int sklP;
        public List<int> units;
        public Dictionary<int, int> JobLvUp;
        public int startGold;
        
        public int curSceneId;

        public int diff;
        public int useSeconds;

        public int GetSkillLv(技能 sklType) {
            // Created on first use; an absent skill reads as 0.
            if (JobLvUp == null) JobLvUp = new Dictionary<int, int>();
            int r = 0;
            JobLvUp.TryGetValue((int)sklType, out r);
            return r;
        }

        public void SetSKillLv(技能 sklType, int val) {
            if (JobLvUp == null) JobLvUp = new Dictionary<int, int>();
            JobLvUp[(int)sklType] = val;
        }
    }
}
