namespace VallezaFramework
{
    /// <summary>
    /// 场景组件：由框架启动和结束
    /// </summary>
    public abstract class SceneComponent : FrameworkBehaviour
    {
        /// <summary> 场景组件启动方法 </summary>
        public abstract void StartComponent();

        /// <summary> 场景组件结束方法 </summary>
        public abstract void EndComponent();
    }
}
