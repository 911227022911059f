namespace GDataTools
{
    /// <summary>
    /// 标记可以用 JSON 读写的静态数据类（WB01.SD 下的 SD_*）
    /// </summary>
    public interface IJsonEnable
    {
    }
}
