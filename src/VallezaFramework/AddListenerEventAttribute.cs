using System;

namespace VallezaFramework
{
    /// <summary>
    /// 标记需要发布到 ListenerFrameComponent 的方法
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class AddListenerEventAttribute : Attribute
    {
    }
}
