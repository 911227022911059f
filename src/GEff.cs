/// <summary>
/// 特效，对应 GSpritesData.effList
/// </summary>
public static class GEff
{
    /// <summary>
    /// 特殊特效的编号，数值就是 GSpritesData.effList 里的下标（传给 CreateEff 时转成 int）。
    /// 其他下标在代码里直接写数字：3 基地，4、6 法师，7、8 单位，9 中毒，10 丧尸法师，11 附魔箭，12 地下丧尸。
    /// </summary>
    public enum EffSpeType
    {
        金钱落地 = 0,
        金钱飞出 = 1,
        震地波 = 13,
    }
}
