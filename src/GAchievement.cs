/*
 * Records one-time achievements in the save data and shows each one when it is first earned.
 * FireAchievement is the single entry point: it marks the achievement in
 * MainData.role.achievements, saves the game and queues the popup. UpdateUpgrade checks seven jobs
 * against the branch table in MainData.allSeeds.joblvups. For each job whose branches all sit at
 * their maximum, it fires the matching full-upgrade achievement.
 */
using System.Collections.Generic;
using WB01.SD;
using static GAchievement;

public class GAchievement
{
    /// <summary>
    /// Each member's int value is the key stored in role.achievements, so inserting or reordering
    /// members would remap saved progress.
    /// </summary>
    public enum 成就
    {
        简单难度完成,
        困难难度完成,
        疯狂难度完成,
        剑士首胜,
        弓箭手首胜,
        巫师首胜,
        矛士首胜,
        巨人首胜,
        背后伤害,
        投掷长矛,
        利剑之跃,
        掉落黄金,
        最高人数,
        全力经济,
        方阵,
        弓箭手队形,
        满级矿工,
        满级弓箭手,
        满级剑士,
        满级矛士,
        满级雕像,
        满级巫师,
        满级巨人,
        不屑升级,
        赢取简单皇冠,
        赢取困难皇冠,
        赢取疯狂皇冠,
        解锁所有头像,
        解锁弓箭手头像,
        解锁矛士头像,
        解锁巫师头像,
        解锁巨人头像,
        撑过1个夜晚,
        撑过5个夜晚,
        撑过10个夜晚,
        撑过20个夜晚,
        击败100个敌人,
        击败1000个敌人,
        击败卡伊,
        路障,
        阿特尤斯活下来,
    }

    public static void FireAchievement(成就 gaid)
    {
        if (MainData.role == null || MainData.role.achievements == null) return;
        int has = 0;
        // A missing key leaves has at 0, so an achievement never seen counts as unearned and fires
        // once; later calls find 1 and do nothing.
        MainData.role.achievements.TryGetValue((int)gaid, out has);
        if (has == 0)
        {
            MainData.role.achievements[(int)gaid] = 1;
            MainData.SaveGame();
            UIAchievementFire.AddShow(gaid);
        }
    }

    public static void UpdateUpgrade(Dictionary<int, int> jobUpLv)
    {
        if (IsJobUpFull(jobUpLv, 职业.剑士)) FireAchievement(成就.满级剑士);
        if (IsJobUpFull(jobUpLv, 职业.矿工)) FireAchievement(成就.满级矿工);
        if (IsJobUpFull(jobUpLv, 职业.基地)) FireAchievement(成就.满级雕像);
        if (IsJobUpFull(jobUpLv, 职业.弓手)) FireAchievement(成就.满级弓箭手);
        if (IsJobUpFull(jobUpLv, 职业.矛兵)) FireAchievement(成就.满级矛士);
        if (IsJobUpFull(jobUpLv, 职业.法师)) FireAchievement(成就.满级巫师);
        if (IsJobUpFull(jobUpLv, 职业.巨人)) FireAchievement(成就.满级巨人);
    }

    /// <summary>
    /// Compares each branch's level with its maxLv. A job with no branches counts as full.
    /// </summary>
    private static bool IsJobUpFull(Dictionary<int, int> jobUpLv, 职业 job)
    {
        int jobId = (int)job;
        for (int i = 0; i < MainData.allSeeds.joblvups.Count; i++)
        {
            var sk = MainData.allSeeds.joblvups[i];
            if (sk.jobId == jobId)
            {
                // A branch the player has never levelled is absent from jobUpLv and makes the
                // whole job count as not full.
                if (!jobUpLv.ContainsKey(sk.id)) return false;
                // The match must be exact, so a stored level above maxLv also fails.
                if (jobUpLv[sk.id] != sk.maxLv) return false;
            }
        }
        return true;
    }
}
