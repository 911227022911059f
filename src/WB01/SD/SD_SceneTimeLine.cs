/*
 * One scheduled spawn: num units of uid for team at timeAt, with hp, attack and tower-fire
 * multipliers.
 */
using System;

using GDataTools;

namespace WB01.SD
{
    [Serializable]
    public class SD_SceneTimeLine : IJsonEnable
    {
        public int sceneId;
        public float timeAt;
        public int uid;
        public int num;
        public int team;
        public int offX;
        public float towerFireHpRate;
        public float hpRate;
        public float atkRate;
        public string popText;
        public int popFaceId;
    }
}
