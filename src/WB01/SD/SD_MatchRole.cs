/*
 * Match opponent returned by GD_Match.GetEnemy, with a skin id and text lines for start, win and
 * fail.
 */
using System;

using GDataTools;

namespace WB01.SD
{
    [Serializable]
    public class SD_MatchRole : IJsonEnable
    {
        public int id;
        public string name;
        public int skin;
        public string startTxt;
        public string winTxt;
        public string failTxt;
    }
}
