/// <summary>
/// IBon 读写用的值，类型见 BonValueType
/// </summary>
public class BonValue
{
}
