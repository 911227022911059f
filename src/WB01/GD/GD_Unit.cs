/*
 * Runtime unit whose stats are seed values from MainData.allSeeds.units plus per-unit bonuses.
 */
using WB01.SD;

namespace WB01.GD
{
    public class GD_Unit
    {
        public int sdId;
        public int team;
        public int hp;

        /// <summary>
        /// Looked up on every access; an unknown sdId logs an error, and the dictionary indexer
        /// then throws.
        /// </summary>
        public SD_Unit sd { get { if (!MainData.allSeeds.units.ContainsKey(sdId)) { UnityEngine.Debug.LogError("未找到种子ID: " + sdId); } return MainData.allSeeds.units[sdId]; } }
        public float spdPlus;
        public float spd => sd.spd + spdPlus;
        public int hpMaxPlus;
        public int hpMax => sd.hp + hpMaxPlus;
        public float scanRange => sd.scanRange;
        public int atkPlus;
        /// <summary>
        /// Each stat is base plus bonus: a seed atk of 10 with atkPlus 3 gives 13. scanRange has no
        /// bonus field.
        /// </summary>
        public int atk => sd.atk + atkPlus;
        public int defPlus;
        public int def => sd.def + defPlus;
        public float atkSpdPlus;
        public float atkSpd => sd.atkSpd + atkSpdPlus;
        public int costPlus;
        public int cost => sd.cost + costPlus;
        public float costTimePlus;
        public float costTime => sd.costTime + costTimePlus;
        public float sklCDPlus;
        public float sklCD => sd.sklCD + sklCDPlus;
        public float atkCDPlus;
        public float atkCD => sd.atkCD + atkCDPlus;
    }
}
