/*
 * One upgrade branch of a job; IsJobUpFull counts the job as full when every branch for its jobId
 * sits at maxLv.
 */
using System;

using GDataTools;

namespace WB01.SD
{
    /// <summary>
    /// 职业分支
    /// </summary>
    [Serializable]
    public class SD_JobLvUp : IJsonEnable
    {
        public int id;
        public string name;
        public int jobId;
        public int maxLv;
        public int unlocklv;
        public string desc;
    }
}
