/*
 * Seed scene shared by the story, endless and match modes; GD_Battle copies mines, width,
 * sceneType, unit lists and the timeline from it.
 */
using System;
using System.Collections.Generic;

using GDataTools;

namespace WB01.SD
{
    [Serializable]
    public class SD_Scene : IJsonEnable
    {
        public int id;
        public string name;
        public int ourMines;
        public int enemyMines;
        public int centerMines;
        public int sceneWidth;
        public int sceneType;
        public int startGold;
        public int enemyGold;
        public int sceneBG;
        public int[] ourUnits;
        public int[] enemyUnits;
        /// <summary>
        /// GD_Battle inverts these into each team's buildTimeRate, so a value of 0.5 gives a rate
        /// of 2.
        /// </summary>
        public float ourBuildCostTime;
        public float enemyBuildCostTime;
        public int enemyMaxPeople;
        public int atkBP;
        public int AIAttack;
        public int AIFallback;
        public List<SD_SceneTimeLine> timeLine;

        public string startDesc;
        public int startBP;
        public string winString;
        public string failString;
        public int rewardRMB;
        public string unlocks;
    }
}
