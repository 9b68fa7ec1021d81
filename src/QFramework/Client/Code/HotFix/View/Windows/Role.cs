/// <summary>
/// 对讲机中的角色
/// </summary>
public enum Role
{
    士兵,
    同伴,
    战友,
    班长
}
