/*
 * Seed row naming and describing one achievement by id.
 */
using System;

using GDataTools;

namespace WB01.SD
{
    [Serializable]
    public class SD_Achievement : IJsonEnable
    {
        public int id;
        public string name;
        public string desc;
    }
}
