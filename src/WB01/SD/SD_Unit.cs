/*
 * Base stats of one unit type, keyed by id in SD_AllSeeds.units; GD_Unit adds its bonus fields to
 * hp, atk, def, spd, atkSpd, cost, costTime, sklCD and atkCD.
 */
using System;

using GDataTools;

namespace WB01.SD
{
    [Serializable]
    public class SD_Unit : IJsonEnable
    {
        public int id;
        public string name;
        public int job;
        public int hp;
        public int atk;
        public int def;
        public float spd;
        public float atkSpd;
        public float scanRange;
        public int cost;
        public int people;
        public float costTime;
        public float sklCD;
        public float atkCD;
        public float dmgRateForStatus;
        public int closeAtk;

        public int equipSklLvUp;
        public string skinName;
    }
}
