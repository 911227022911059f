/*
 * Seed string-to-string map, held as SD_AllSeeds.soundDict.
 */
using System;
using System.Collections.Generic;

using GDataTools;

namespace WB01.SD
{
    [Serializable]
    public class SD_SoundDict : IJsonEnable
    {
        public Dictionary<string, string> dict;
    }
}
