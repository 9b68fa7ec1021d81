/*
 * Declares the options that visualization graph nodes read. Members without explicit values count
 * up from 0 in order, so an unset field holds the first member, such as NotStart, All or Global.
 * Unity stores enum fields as these integers, so reordering members changes what saved graphs
 * mean.
 */
namespace Visualization
{
    /// <summary>
    /// 执行模式：顺序（MySequence、Order、Blocking 为同一模式）或并行
    /// </summary>
    public enum ExecuteType
    {
        /// <summary>
        /// MySequence, Order and Blocking are one value, 0. Any two of them compare equal, and a
        /// switch can label only one of them.
        /// </summary>
        MySequence = 0,
        Order = 0,
        Blocking = 0,
        Parallel = 1
    }

    /// <summary>
    /// 执行状态
    /// </summary>
    public enum ExecuteStatus
    {
        NotStart,
        Started,
        Finished
    }

    /// <summary>
    /// 条件组合：全部满足或任一满足
    /// </summary>
    public enum ConditionType
    {
        All,
        Or
    }

    /// <summary>
    /// 全局事件的依附对象
    /// </summary>
    public enum TargetType
    {
        Global,
        Custom
    }

    /// <summary>
    /// ObjEventNode takes one of these; the example graph uses OnClickedLeft for a left click on
    /// the cube.
    /// </summary>
    public enum ObjEventType
    {
        OnClickedLeft,
        OnClickedRight,
        OnDoubleClicked,
        OnMouseEnter,
        OnMouseExit,
        OnMouseUp,
        OnMouseOver
    }

    public enum UIEventType
    {
        OnClickedLeft,
        OnClickedRight,
        OnDoubleClicked,
        OnPointerEnter,
        OnPointerExit,
        OnPointerUp
    }

    public enum ActiveType
    {
        Show,
        Hide
    }

    public enum ControlStatus
    {
        Play,
        Pause,
        Stop,
        Resume
    }

    public enum WarningType
    {
        Normal,
        Warning,
        Error
    }

    public enum SpaceType
    {
        World,
        Local
    }

    /// <summary>
    /// 运动曲线：默认缓动或自定义曲线
    /// </summary>
    public enum ConfigType
    {
        Default,
        Custom
    }

    public enum RotationType
    {
        EulerAngle,
        Quaternion
    }

    /// <summary>
    /// With Multiply, the example graph's scale step of (2, 2, 2) doubles the cube's size.
    /// </summary>
    public enum OperatorType
    {
        Add,
        Subtract,
        Multiply,
        Divide
    }

    /// <summary>
    /// 重复次数：指定次数或一直重复
    /// </summary>
    public enum RepeatTime
    {
        OnlyRepeatCount,
        Forever
    }

    public enum ColliderType
    {
        MeshCollider,
        BoxCollider,
        SphereCollider,
        CapsuleCollider
    }

    /// <summary>
    /// The example graph's Space condition uses Click.
    /// </summary>
    public enum PressType
    {
        Click,
        Pressing,
        Up
    }

    public enum MouseType
    {
        LeftButton,
        RightButton
    }

    public enum ActivateTarget
    {
        Self,
        InHierarchy
    }

    public enum ActivateStatus
    {
        Activate,
        DeActivate
    }

    public enum LookAtTargetType
    {
        GameObject,
        Point
    }

    public enum DistanceType
    {
        Obj,
        WorldPosition,
        LocalPosition
    }

    public enum RelationalOperatorType
    {
        Equal,
        NotEqual,
        GreaterThan,
        GreaterThanOrEqual,
        LessThan,
        LessThanOrEqual
    }
}
