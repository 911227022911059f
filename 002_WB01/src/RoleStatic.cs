using System.Collections.Generic;

/// <summary>
/// 跟着角色（存档）走的静态值。AddToHolder 登记到 holder 后，换角色时可逐个 Reset 回初始值。
/// </summary>
public class RoleStatic<T> : IRoleStatic
{
    public T value;

    T initValue;

    public RoleStatic(T initValue = default(T))
    {
        this.initValue = initValue;
        this.value = initValue;
    }

    public void AddToHolder()
    {
        if (!RoleStaticHolder.holder.Contains(this))
            RoleStaticHolder.holder.Add(this);
    }

    public void Reset()
    {
        value = initValue;
    }
}

/// <summary>
/// 登记过的 RoleStatic
/// </summary>
public static class RoleStaticHolder
{
    public static readonly List<IRoleStatic> holder = new List<IRoleStatic>();
}
