/*
 * Seed row for one item, with its name, description and price.
 */
using GDataTools;
using System;
using WB01;

namespace WB01.SD {
    [Serializable]
    public class SD_Item : IJsonEnable {
        public int id;
        public string name;
        public string desc;
        public int price;
    }
}
