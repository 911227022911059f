using UnityEngine.UI;

/// <summary>
/// 扩展的 Text。recordLng 为 true 的文本会被 FixAllText.Test_CreateDict 收进语言表。
/// </summary>
public class TextEx : Text
{
    public bool recordLng = true;
}
