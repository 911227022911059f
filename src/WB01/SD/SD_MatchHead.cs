/*
 * Seed row for one match avatar, with its name, description and needWinCount.
 */
using System;

using GDataTools;

namespace WB01.SD
{
    [Serializable]
    public class SD_MatchHead : IJsonEnable
    {
        public int id;
        public string name;
        public string desc;

        public int needWinCount;
    }
}
