/*
 * Per-battle setup built from seed scenes and the role's saves. Each Init method fills the same
 * fields for one mode. Story reads a scene by id, match reads the scene for the match mode,
 * endless maps the endless scene id onto a seed scene and scales attack and health, and the debug
 * path builds a fixed timeline. Each path rebuilds teamDict with the player's side at key 0 and
 * the enemy at key 1. The player's side gets the mode's saved JobLvUp dictionary and the enemy
 * gets a new empty one.
 */
using UnityEngine;
using System.Collections.Generic;

using System.Runtime.CompilerServices;
using System.Runtime.Remoting;
using WB01.SD;

namespace WB01.GD
{
    public class GD_Battle
    {
        /// <summary>
        /// Used as-is only when an Init method does not copy sceneWidth from a scene, as in
        /// InitFor_DEBUG.
        /// </summary>
        public int sceneWidth = 4000;

        /// <summary>
        /// Spawn schedule for the battle; each Init makes a fresh list, so entries added here never
        /// change the seed scene's list.
        /// </summary>
        public List<SD_SceneTimeLine> timeline;
        public int startGold;
        public float buildRate;
        public float atkRate;
        public float hpRate;
        public int ourMine;
        public int enemyMine;
        public int centerMine;

        /// <summary>
        /// In story mode lUnits comes from the scene's ourUnits and rUnits from its enemyUnits.
        /// </summary>
        public List<int> lUnits;
        public List<int> rUnits;

        public int winType;

        /// <summary>
        /// Key 0 is the player's side and key 1 the enemy, as each Init writes it.
        /// </summary>
        public Dictionary<int, GD_Team> teamDict = new Dictionary<int, GD_Team>();
            
        public SD_Scene sd;

        public void InitWithStory(int sid)
        {
            sd = MainData.allSeeds.scenes[sid];
            sceneWidth = sd.sceneWidth;
            timeline = new List<SD_SceneTimeLine>();
            timeline.AddRange(sd.timeLine);
            buildRate = 1;
            atkRate = 1;
            hpRate = 1;
            ourMine = sd.ourMines;
            enemyMine = sd.enemyMines;
            centerMine = sd.centerMines;
            winType = sd.sceneType;
            // Copied into new lists, so battle code can change them without editing the seed
            // arrays.
            lUnits = new List<int>(sd.ourUnits);
            rUnits = new List<int>(sd.enemyUnits);
            teamDict = new Dictionary<int, GD_Team>();
            {
                var data = new GD_Team();
                data.team = 0;
                // The same dictionary object as the story save rather than a copy, so the team and
                // the save read the same upgrade levels.
                data.JobLvUp = MainData.role.story.JobLvUp;
                data.gold = sd.startGold;
                data.maxPeople = 40;
                data.curPeople = 0;
                // The build rate is the inverse of the scene's cost time: a cost time of 2 gives
                // 0.5. A cost time of 0 gives positive infinity, since this is float division.
                data.buildTimeRate = 1f / sd.ourBuildCostTime;
                teamDict[0] = data;
            }
            {
                var data = new GD_Team();
                data.team = 0;
                data.JobLvUp = new Dictionary<int, int>();
                data.gold = sd.enemyGold;
                // The enemy population cap comes from the scene here; the match and endless paths
                // use fixed caps.
                data.maxPeople = sd.enemyMaxPeople;
                data.curPeople = 0;
                data.buildTimeRate = 1f / sd.enemyBuildCostTime;
                teamDict[1] = data;
            }
        }

        public void InitWithMatch()
        {
            // matchMode selects the scene, so it must be a key of matchScenes.
            sd = MainData.allSeeds.matchScenes[MainData.role.match.matchMode];
            sceneWidth = sd.sceneWidth;
            timeline = new List<SD_SceneTimeLine>();
            timeline.AddRange(sd.timeLine);
            buildRate = 1;
            atkRate = 1;
            hpRate = 1;
            ourMine = sd.ourMines;
            enemyMine = sd.enemyMines;
            centerMine = sd.centerMines;
            winType = sd.sceneType;
            lUnits = new List<int>();
            // All six unit ids, 1 to 6, are open to both sides in this mode.
            lUnits.Add(1);
            lUnits.Add(2);
            lUnits.Add(3);
            lUnits.Add(4);
            lUnits.Add(5);
            lUnits.Add(6);
            rUnits = new List<int>();
            rUnits.Add(1);
            rUnits.Add(2);
            rUnits.Add(3);
            rUnits.Add(4);
            rUnits.Add(5);
            rUnits.Add(6);

            teamDict = new Dictionary<int, GD_Team>();
            {
                var data = new GD_Team();
                data.team = 0;
                data.JobLvUp = MainData.role.match.JobLvUp;
                data.gold = sd.startGold;
                data.maxPeople = 40;
                data.curPeople = 0;
                data.buildTimeRate = 1f / sd.ourBuildCostTime;
                teamDict[0] = data;
            }
            {
                var data = new GD_Team();
                data.team = 0;
                data.JobLvUp = new Dictionary<int, int>();
                data.gold = sd.enemyGold;
                data.maxPeople = 40;
                data.curPeople = 0;
                data.buildTimeRate = 1f / sd.enemyBuildCostTime;
                teamDict[1] = data;
            }
        }

        /// <summary>
        /// Appends a timeline entry with neutral multipliers of 1 and returns it, so callers can
        /// adjust it.
        /// </summary>
        SD_SceneTimeLine AddUnitToTimeLine(List<SD_SceneTimeLine> list, 单位 uid, int team, int num, float timeAt)
        {
            var tl = new SD_SceneTimeLine();
            tl.uid = (int)uid;
            tl.num = num;
            tl.team = team;
            tl.timeAt = timeAt;
            tl.atkRate = 1;
            tl.hpRate = 1;
            tl.towerFireHpRate = 1;
            list.Add(tl);
            return tl;
        }

        public void InitWithEndless()
        {
            int sc = MainData.role.endless.curSceneId;
            atkRate = 1;
            hpRate = 1;
            if(sc > 10)
            {
                // Ids above 10 cycle through seed scenes 11 to 20: 23 maps to 14, 30 maps to 11
                // and 11 maps to 12. Ids 1 to 10 are used directly.
                sc = (sc % 10) + 11;
                // Each step of 10 ids past 10 adds 5%: ids 20 to 29 give rates of 1.05, 30 to 39
                // give 1.1.
                float hardMore = (MainData.role.endless.curSceneId - 10) / 10 * 0.05f;
                atkRate += hardMore;
                hpRate += hardMore;
            }
            sd = MainData.allSeeds.endlessScenes[sc];
            sceneWidth = sd.sceneWidth;
            // Both teams start with this gold in endless mode.
            startGold = 30;
            timeline = new List<SD_SceneTimeLine>();
            timeline.AddRange(sd.timeLine);
            buildRate = 1;
            ourMine = sd.ourMines;
            enemyMine = sd.enemyMines;
            centerMine = 0;
            winType = (int)胜利条件.坚守到底;

            lUnits = new List<int>();
            lUnits.Add(1);
            lUnits.Add(2);
            lUnits.Add(3);
            lUnits.Add(4);
            lUnits.Add(5);
            lUnits.Add(6);
            rUnits = new List<int>();
            rUnits.Add(1);
            rUnits.Add(2);
            rUnits.Add(3);
            rUnits.Add(4);
            rUnits.Add(5);
            rUnits.Add(6);


            SD_SceneTimeLine tl = null;
            // Only the first endless scene adds the player base, at time 0.
            if(MainData.role.endless.curSceneId == 1)
            {
                tl = AddUnitToTimeLine(timeline, 单位.玩家基地, 0, 1, 0);
            }
            else
            {
                for(int i = 0; i < MainData.role.endless.units.Count; i++)
                {
                }
            }
            // Skill 0 at level exactly 1 places a barricade on the 阵营.路障 side when the battle
            // starts.
            if (MainData.role.endless.GetSkillLv((技能)0) == 1)
            {
                tl = AddUnitToTimeLine(timeline, 单位.路障, (int)阵营.路障, 1, 0);
            }

            teamDict = new Dictionary<int, GD_Team>();
            {
                var data = new GD_Team();
                data.team = 0;
                data.JobLvUp = MainData.role.endless.JobLvUp;
                data.gold = startGold;
                data.maxPeople = 40;
                data.curPeople = 0;
                data.buildTimeRate = 1f;
                teamDict[0] = data;
            }
            {
                var data = new GD_Team();
                data.team = 0;
                data.JobLvUp = new Dictionary<int, int>();
                data.gold = startGold;
                // The enemy cap is 400, against the player's 40.
                data.maxPeople = 400;
                data.curPeople = 0;
                data.buildTimeRate = 1f;
                teamDict[1] = data;
            }
        }

        public void InitFor_DEBUG()
        {
            timeline = new List<SD_SceneTimeLine>();
            buildRate = 1;
            atkRate = 1;
            hpRate = 1;
            centerMine = 0;
            winType = (int)胜利条件.坚守到底;

            lUnits = new List<int>();
            lUnits.Add(1);
            lUnits.Add(2);
            lUnits.Add(3);
            lUnits.Add(4);
            lUnits.Add(5);
            lUnits.Add(6);
            rUnits = new List<int>();
            rUnits.Add(1);
            rUnits.Add(2);
            rUnits.Add(3);
            rUnits.Add(4);
            rUnits.Add(5);
            rUnits.Add(6);


            SD_SceneTimeLine tl = null;
            tl = AddUnitToTimeLine(timeline, 单位.玩家基地, 0, 1, 0);
            tl = AddUnitToTimeLine(timeline, 单位.矿工, 0, 1, 0);
            tl = AddUnitToTimeLine(timeline, 单位.精英矛兵, 0, 1, 0);

            teamDict = new Dictionary<int, GD_Team>();
            {
                var data = new GD_Team();
                data.team = 0;
                data.JobLvUp = new Dictionary<int, int>();
                // startGold is whatever this field already holds: 0 on a new object, or 30 after
                // InitWithEndless.
                data.gold = startGold;
                data.maxPeople = 40;
                data.curPeople = 0;
                teamDict[0] = data;
            }
            {
                var data = new GD_Team();
                data.team = 0;
                data.JobLvUp = new Dictionary<int, int>();
                data.gold = startGold;
                data.maxPeople = 400;
                data.curPeople = 0;
                teamDict[1] = data;
            }
        }
    }
}
