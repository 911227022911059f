/*
 * Keeps the slot images of a DragonBones armature in step with up to three skill levels of the
 * chosen mode. Start points every listed body slot at its first display. Each frame, every
 * configured position reads its skill level and, only when the level has changed, switches its
 * slot to the display named jobName_slotName_NN.
 */
using UnityEngine;
using DragonBones;

public class UIUpgrade_Avatar : MonoBehaviour
{
    UnityArmatureComponent anim;
    public MainData.GMode mode = MainData.GMode.故事;
    string[] teamSkin = new string[]
    {
                "头", "左上臂", "左下臂", "右上臂", "右下臂", "上半身", "下半身", "左大腿", "左小腿", "右大腿", "右小腿", "左脚", "右脚"
    };

    public 技能 位置1 = 技能.矿工_包;
    public 技能 位置2 = 技能.矿工_包;
    public 技能 位置3 = 技能.矿工_包;
    public string 职业 = string.Empty;
    public string 部位1 = string.Empty;
    public string 部位2 = string.Empty;
    public string 部位3 = string.Empty;

    // Use this for initialization
    void Start()
    {
        if (anim == null)
        {
            anim = GetComponentInChildren<UnityArmatureComponent>();
        }
        // Slots that the armature lacks are skipped.
        for (int i = 0; i < teamSkin.Length; i++)
        {
            Slot slot = anim.armature.GetSlot(teamSkin[i]);
            if (slot != null)
            {
                slot.displayIndex = 0;
            }
        }
        Update();
    }
    /// <summary>
    /// Each cache starts at -1, so the first Update applies images to every configured position.
    /// </summary>
    int prev1Lv = -1, prev2Lv = -1, prev3Lv = -1;

    private void Update()
    {
        // An empty part name turns that position off.
        if (部位1 != string.Empty)
        {
            prev1Lv = SetSlotBySkillLv(位置1, 职业, 部位1, prev1Lv);
        }
        if (部位2 != string.Empty)
        {
            prev2Lv = SetSlotBySkillLv(位置2, 职业, 部位2, prev2Lv);
        }
        if (部位3 != string.Empty)
        {
            prev3Lv = SetSlotBySkillLv(位置3, 职业, 部位3, prev3Lv);
        }
    }
    public int SetSlotBySkillLv(技能 skl, string jobName, string slotName, int plv)
    {
        //当前等级
        int lv = 0;
        switch (mode)
        {
            case MainData.GMode.故事:
                MainData.role.story.JobLvUp.TryGetValue((int)skl, out lv);
                break;
            case MainData.GMode.无尽:
                MainData.role.endless.JobLvUp.TryGetValue((int)skl, out lv);
                break;
            case MainData.GMode.锦标赛:
                MainData.role.match.JobLvUp.TryGetValue((int)skl, out lv);
                break;
        }
        // The returned level is stored by the caller even if the swap fails, so no retry happens
        // until the level changes.
        if (plv != lv)
        {
            _SetSlotBySkillLv(skl, jobName, slotName, lv);
        }
        return lv;
    }
    public void _SetSlotBySkillLv(技能 skl, string jobName, string slotName, int lv)
    {
        // NN is the level plus one in two digits: level 0 gives "01", 9 gives "10" and 12 gives
        // "13".
        lv += 1;
        string strLv = lv < 10 ? "0" + lv : lv.ToString();

        Slot slot = anim.armature.GetSlot(slotName);
        if (slot == null)
        {
            Debug.LogError("找不到slot: " + slotName);
            return;
        }
        string imageName = jobName + "_" + slotName + "_" + strLv;
        // Picks the first display whose name matches; if none matches, an error is logged and the
        // display is left as it was.
        for (int i = 0; i < slot._displayDatas.Count; i++)
        {
            if (slot._displayDatas[i].name == imageName)
            {
                slot.displayIndex = i;
                return;
            }
        }
        Debug.LogError("Slot" + slotName + "找不到换装: " + imageName);
    }
}
