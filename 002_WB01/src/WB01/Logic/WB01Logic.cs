namespace WB01.Logic
{
    /// <summary>
    /// 占位：有些文件 using WB01.Logic，但没有用到其中任何类型；C# 的 using 需要命名空间里至少有一个类型
    /// </summary>
    internal static class WB01LogicNamespace
    {
    }
}
