/*
 * Root of all seed data, reached through MainData.allSeeds.
 */
using System;
using System.Collections.Generic;

using GDataTools;

namespace WB01.SD
{
    [Serializable]
    public class SD_AllSeeds : IJsonEnable
    {
        public int version;
        public string createTime;
        public Dictionary<int, SD_Scene> scenes;
        public Dictionary<int, SD_Scene> endlessScenes;
        public Dictionary<int, SD_Scene> matchScenes;
        public Dictionary<int, SD_Unit> units;
        /// <summary>
        /// IsJobUpFull scans this list linearly; GD_Match.GetEnemy indexes matchroles by player id
        /// minus one.
        /// </summary>
        public List<SD_JobLvUp> joblvups;
        public Dictionary<int, SD_Item> items;
        public List<SD_MatchRole> matchroles;
        public List<SD_MatchHead> matchheads;
        public SD_SoundDict soundDict;
        public Dictionary<int, SD_Achievement> achievements;
    }
}
