/// <summary>
/// 操作模式
/// </summary>
public enum OperationModel
{
    None,
    /// <summary> 离线模式 </summary>
    Offline,
    /// <summary> 实物模式 </summary>
    InKind
}
