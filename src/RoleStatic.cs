/// <summary>
/// 跟着角色（存档）走的静态值。Reset 把它清回默认值；没有登记表，AddToHolder 什么也不做。
/// </summary>
public class RoleStatic<T> : IRoleStatic
{
    public T value;

    public void AddToHolder()
    {
    }

    public void Reset()
    {
        value = default(T);
    }
}
