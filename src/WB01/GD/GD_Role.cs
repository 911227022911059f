/*
 * Root of the player's save: story, match and endless progress, item counts, achievements and
 * match wins per difficulty.
 */
using System.Collections.Generic;

namespace WB01.GD {
    public class GD_Role {
        public List<GD_Story> storySaves;
        public GD_Story story;

        public GD_Match match;
        public GD_Endless endless;

        public Dictionary<int, int> items;

        public int rmb;

        /// <summary>
        /// Maps an achievement's int value to 1 once earned, as written by
        /// GAchievement.FireAchievement.
        /// </summary>
        public Dictionary<int, int> achievements;

        public int[] matchHistory;

        public int saveCount = 0;

        public float adTick = 0;

        public int ADVideoCount;

        public int ADStaticCount;

        public float prevTimeTick = 0;

        public float bigRewardRate;

        public Dictionary<int, float> tickSaves;

        public Dictionary<int, string> stringSaves;

        public Dictionary<string, int> dataGather;

        public int GetItemNum(int id) {
            // Item counts default to 0, and the dictionary is created on first use.
            if (items == null) items = new Dictionary<int, int>();
            int r = 0;
            items.TryGetValue(id, out r);
            return r;
        }

        public void SetItemNum(int id, int num) {
            if (items == null) items = new Dictionary<int, int>();
            items[id] = num;
        }

        public int GetMatchWinCount(int diff)
        {
            if (matchHistory == null) matchHistory = new int[3];
            // matchHistory has three slots indexed 0 to 2, and -1 sums them, so [2, 1, 0] gives 3.
            // Any other value outside 0 to 2 throws.
            if (diff == -1) {
                return matchHistory[0] + matchHistory[1] + matchHistory[2];
            } else return matchHistory[diff];
        }

        public void AddMatchWin(int diff) {
            if (matchHistory == null) matchHistory = new int[3];
            matchHistory[diff]++;
        }
    }
}
