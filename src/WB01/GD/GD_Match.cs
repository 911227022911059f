/*
 * Tournament save for match mode: bracket lists from 16 players down to 2, plus difficulty, mode
 * and skill levels.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using WB01.SD;

namespace WB01.GD
{
    public class GD_Match
    {
        public int sklP;
        public List<int> units;
        public Dictionary<int, int> JobLvUp;
        public int startGold;

        /// <summary>
        /// Each list holds player ids in bracket order, with the player as 0 and opponents as
        /// 1-based indexes into matchroles.
        /// </summary>
        public List<int> players16;
        public List<int> players8;
        public List<int> players4;
        public List<int> players2;

        public int winer;

        public int currentStep;
        public int matchMode = 0;

        /// <summary>
        /// 1, 2 or 3 (普通, 困难, 疯狂), as set by UIMatch.SetDiff.
        /// </summary>
        public int diff;
        public int playerRole;

        public double cd;

        public SD_MatchRole GetEnemy()
        {
            List<int> currentStepL = null;
            switch (currentStep)
            {
                case 0: currentStepL = players16; break;
                case 1: currentStepL = players8; break;
                case 2: currentStepL = players4; break;
                case 3: currentStepL = players2; break;
            }
            int myIndex = currentStepL.IndexOf(0);
            // Neighbouring slots pair up: index 4 faces 5 and index 7 faces 6. The player's 0 must
            // be in the list, since IndexOf returns -1 otherwise.
            int targetIndex = myIndex % 2 == 0 ? myIndex + 1 : myIndex - 1;
            int p = currentStepL[targetIndex];
            return MainData.allSeeds.matchroles[p - 1];
        }

        public int GetSkillLv(技能 sklType)
        {
            // Created on first use; an absent skill reads as 0.
            if (JobLvUp == null) JobLvUp = new Dictionary<int, int>();
            int r = 0;
            JobLvUp.TryGetValue((int)sklType, out r);
            return r;
        }

        public void SetSKillLv(技能 sklType, int val)
        {
            if (JobLvUp == null) JobLvUp = new Dictionary<int, int>();
            JobLvUp[(int)sklType] = val;
        }
    }
}
